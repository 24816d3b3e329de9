// The tests' one helper: a fresh world at the menu, driven through the host's commands. The game is one world
// per process (singletons, PlayerPrefs, the services), so the tests run one at a time.
using System.Diagnostics;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class game
{
    readonly host commands = new host();

    //a fresh world keeps its data (PlayerPrefs, the services' files) in a fresh folder; a restart starts again on the same folder
    public game(bool restart = false)
    {
        // A restart keeps the folder of the last fresh world, so its saved data loads again.
        if (!restart) System.Environment.SetEnvironmentVariable("POMERANIAN_DATA", fresh_data_folder());
        scenes.start();
    }

    public static string fresh_data_folder() => System.IO.Directory.CreateTempSubdirectory("pomeranian_").FullName;

    //starts the host as a program on that data folder, types the commands, then quit, and returns all it printed
    public static string play(string data, string arguments, params string[] lines)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", $"\"{typeof(host).Assembly.Location}\" {arguments}") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["POMERANIAN_DATA"] = data;
        using Process program = Process.Start(start);
        // The trailing quit ends the program, so the read below can reach the end of its output.
        program.StandardInput.Write(string.Join("\n", lines) + "\nquit\n");
        // Reading to the end before waiting keeps a full output pipe from blocking the child while
        // the test waits on it.
        string output = program.StandardOutput.ReadToEnd();
        program.WaitForExit();
        return output;
    }

    //runs the commands, one a line, and returns all they printed
    public string run(params string[] lines) => string.Concat(lines.Select(commands.run));

    //the value `show OBJ.FIELD` prints, or the first line of `show OBJ`
    public string show(string spec)
    {
        string line = run("show " + spec).Split('\n')[0];
        // For OBJ.FIELD the value starts three characters after the spec in the printed line.
        return spec.Contains('.') ? line.Substring(spec.Length + 3).Trim().Trim('"') : line;
    }

    //signs up on the menu: the session begins and the save loads
    public game signed_up(string name = "pompom")
    {
        run("wait 0.1", "type auth_Manager.username_input " + name, "type auth_Manager.password_input Password1!", "click auth_Manager create_account", "wait 1");
        return this;
    }

    //signs up and hosts, as the README's session does
    public game hosted(string name = "pompom")
    {
        signed_up(name).run("type network_manager_other.ip_input 127.0.0.1", "click network_manager_other host_start", "wait 1");
        return this;
    }

    //moves the mob spawner far off, so that no mob wanders in on a test that has no part for one
    public game mobs_held_off()
    {
        run("set mob_spawner.transform.position 0,1,1000");
        return this;
    }

    public static save_manager save => save_manager.instance;
}
