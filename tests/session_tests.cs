/*
 * Tests of sessions and accounts: a dedicated server run, restarts that keep data, hosting,
 * joining and bans, account creation, sign-in with a password or Discord, sign-out, save loading
 * and autosave, and leaderboards. Some tests run the program through game.play with a data folder,
 * an argument and a command script, then read the log it returns. Others drive a game in process
 * and use new game(restart: true) to start again with the stored username and save kept. A
 * trailing class checks the save's level rule.
 */
using Unity.Netcode;
using Unity.Services.Authentication;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class session_tests
{
    [Fact]
    public void dedicated_server_started_with_runserver_runs_the_world_without_a_local_player()
    {
        // Starts the program with -runserver in a new data folder and returns the combined log and
        // show output as one string.
        string output = game.play(game.fresh_data_folder(), "-runserver", "wait 8", "show server_warning", "show network_manager_other.gameplay_ui", "show network_manager_other.ui_list",
            "show NetworkManager.LocalClient.PlayerObject", "show enemy_spawner.howManySpawned", "set field_A.farming_area_script.capacity 50", "wait 2.1", "show field_A.farming_area_script.capacity",
            "wait 52", "show weather_cycle.dL_.Light");
        Assert.Contains("server_warning: shown", output);
        Assert.Contains("gameplay_ui = gameplay_ui (shown)", output);
        Assert.Contains("ui_list = [menu_panel (hidden), server_list (hidden), sign_in_panel (hidden)]", output);
        Assert.Contains("PlayerObject = null", output);
        Assert.Contains("howManySpawned = 1", output);
        // Set to 50, the area capacity reads 60 after the 2.1 s wait.
        Assert.Contains("capacity = 60", output);
        // By the final show, about 62 s in, the weather cycle has brought the light to intensity
        // 0.
        Assert.Contains("Light = intensity 0", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void a_second_start_of_the_program_keeps_the_credentials_the_save_and_the_settings()
    {
        string data = game.fresh_data_folder();
        // The first run creates the account, digs once in field_A and sets fov to 90; the second
        // run in the same data folder must restore all three.
        game.play(data, "", "type auth_Manager.username_input pompom", "type auth_Manager.password_input Password1!", "click auth_Manager create_account", "wait 1",
            "type network_manager_other.ip_input 127.0.0.1", "click network_manager_other host_start", "wait 1", "goto field_A", "press fire1", "wait 1", "set fov_slider 90");
        string output = game.play(data, "", "wait 0.1", "show auth_Manager.username_input", "show auth_Manager.password_input", "type auth_Manager.password_input Password1!", "click auth_Manager sign_in", "wait 1",
            "click network_manager_other host_start", "wait 1", "show player_menu_manager.bones_txt", "show settings_manager.fov_slider", "show player_action_manager.camera_ref");
        Assert.Contains("username_input = \"pompom\"", output);
        // Only the username is kept between runs; the password field starts empty.
        Assert.Contains("password_input = \"\"", output);
        Assert.Contains("Signed-In", output);
        Assert.Contains("bones_txt = \"7\"", output);
        Assert.Contains("fov_slider = 90 / 120", output);
        Assert.Contains("camera_ref = fov 90", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void host_starts_the_world_and_spawns_the_local_player_at_a_spawn_point()
    {
        game g = new game().hosted();
        Assert.Equal("world", SceneManager.GetActiveScene().name);
        Assert.Equal("127.0.0.1", g.show("UnityTransport.ConnectionData.Address"));
        Assert.True(NetworkManager.Singleton.IsHost);
        Vector3 at = NetworkManager.Singleton.LocalClient.PlayerObject.transform.position;
        // Only x and z are compared, so a height offset from the spawn point is allowed.
        Assert.Contains(manager.instance.spawn_points, p => Mathf.Abs(p.position.x - at.x) < 0.01f && Mathf.Abs(p.position.z - at.z) < 0.01f);
        Assert.Contains("(hidden)", g.show("network_manager_other.ui_list[0]"));
        Assert.Contains("(shown)", g.show("network_manager_other.gameplay_ui"));
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void joining_from_the_server_list_connects_to_its_address_and_syncs_the_world()
    {
        game g = new game();
        g.run("type network_manager_other.ip_input 10.0.0.9", "click server_entry call_join_server", "wait 1");
        Assert.Equal("127.0.0.1", g.show("UnityTransport.ConnectionData.Address"));
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
        Assert.NotNull(NetworkManager.Singleton.LocalClient.PlayerObject);
        Assert.Equal("world", SceneManager.GetActiveScene().name);
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void joining_with_an_empty_address_is_refused()
    {
        game g = new game();
        // Typing with no text leaves the field empty, so the client start logs the refusal and no
        // client runs.
        string output = g.run("type network_manager_other.ip_input", "click network_manager_other client_start_btn", "wait 1");
        Assert.Contains("address is empty", output);
        Assert.False(NetworkManager.Singleton.IsClient);
        Assert.Null(NetworkManager.Singleton.LocalClient.PlayerObject);
    }

    [Fact]
    public void a_banned_player_gets_the_ban_message_and_goes_back_to_the_menu()
    {
        game g = new game().signed_up();
        // banned_players takes a comma separated list, here another id followed by the player's
        // own.
        g.run("set manager.banned_players someone," + manager.instance.player_ID, "click network_manager_other host_start", "wait 1");
        Assert.Contains("(shown)", g.show("manager.ban_msg"));
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        // The session is shut down and the player goes back to the menu scene with a free cursor.
        Assert.False(NetworkManager.Singleton.IsListening);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void a_player_not_on_the_ban_list_plays_on()
    {
        game g = new game();
        // The ban list is set before hosting, and neither entry is this player's id.
        g.run("set manager.banned_players someone,else");
        g.hosted();
        Assert.Contains("(hidden)", g.show("manager.ban_msg"));
        Assert.Equal("world", SceneManager.GetActiveScene().name);
        Assert.NotNull(NetworkManager.Singleton.LocalClient.PlayerObject);
        //a banned client that joins is dropped by the server, whatever id it sends
        g.run("join rex");
        // Invoked by hand with client 1 as the sender and "else", an id on the ban list, as the
        // first argument.
        manager.instance.check_player_status_ServerRpc("else", 0, new ServerRpcParams { Receive = new ServerRpcReceiveParams { SenderClientId = 1 } });
        Assert.False(NetworkManager.Singleton.ConnectedClients.ContainsKey(1));
        // Dropping the client must not show the ban message on the host.
        Assert.Contains("(hidden)", g.show("manager.ban_msg"));
    }

    [Fact]
    public void creating_an_account_begins_the_session_and_writes_the_first_save()
    {
        game g = new game().signed_up();
        Assert.Equal("pompom", AuthenticationService.Instance.PlayerName);
        Assert.Equal("pompom", PlayerPrefs.GetString("usr_name"));
        // The username is kept in PlayerPrefs, but the password is not stored.
        Assert.False(PlayerPrefs.HasKey("usr_pas"));
        Assert.Equal("pompom", manager.instance.playerUsername);
        Assert.Equal(AuthenticationService.Instance.PlayerId, manager.instance.player_ID);
        Assert.Contains("(hidden)", g.show("auth_Manager.sign_in_panel"));
        // The first save holds three containers, and three doodle slots are built.
        Assert.Equal(3, game.save.local_data.containers.Count);
        Assert.Equal(3, containers_manager.instance.doodles_.Count);
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void a_taken_or_empty_username_shows_the_error_until_error_msg_dur()
    {
        game g = new game().hosted("pompom");
        // Signing out while the same username is still in the field makes create_account hit a
        // name that already exists.
        AuthenticationService.Instance.SignOut();
        g.run("click auth_Manager create_account", "wait 1");
        Assert.Contains("exists", g.show("auth_Manager.error_msg_txt"));
        // Within five seconds the error text is cleared again.
        g.run("wait 5");
        Assert.Equal("", g.show("auth_Manager.error_msg_txt"));
        g.run("type auth_Manager.username_input", "click auth_Manager create_account", "wait 1");
        Assert.NotEqual("", g.show("auth_Manager.error_msg_txt"));
    }

    [Fact]
    public void sign_in_uses_the_kept_credentials_and_a_wrong_password_shows_the_error()
    {
        new game().hosted("pompom");
        game g = new game(restart: true);
        g.run("wait 0.1");
        Assert.Equal("pompom", g.show("auth_Manager.username_input"));
        Assert.Equal("", g.show("auth_Manager.password_input"));
        g.run("type auth_Manager.password_input Wrong-pass1", "click auth_Manager sign_in", "wait 1");
        // The error is matched on the word password, ignoring case.
        Assert.Contains("password", g.show("auth_Manager.error_msg_txt").ToLower());
        Assert.False(AuthenticationService.Instance.IsSignedIn);
        string output = g.run("type auth_Manager.password_input Password1!", "click auth_Manager sign_in", "wait 1");
        Assert.Contains("Signed-In", output);
        Assert.Contains("(hidden)", g.show("auth_Manager.sign_in_panel"));
    }

    [Fact]
    public void a_player_already_signed_in_gets_no_sign_in_panel_when_the_menu_loads_again()
    {
        game g = new game().signed_up();
        g.run("load menu", "wait 0.5");
        // auth_Manager#2 is the instance that the reloaded menu creates.
        Assert.Contains("(hidden)", g.show("auth_Manager#2.sign_in_panel"));
    }

    [Fact]
    public void discord_sign_in_takes_a_token_and_refuses_an_empty_one()
    {
        game g = new game();
        // Without a token, Discord sign-in logs an authentication error and stays signed out.
        Assert.Contains("Authentication error", g.run("click auth_Manager sign_in_with_discord", "wait 1"));
        Assert.False(AuthenticationService.Instance.IsSignedIn);
        string output = g.run("type auth_Manager.discord_token_input discord-token-1", "click auth_Manager sign_in_with_discord", "wait 1");
        Assert.Contains("User successfully signed in with Discord!", output);
        Assert.Contains("(hidden)", g.show("auth_Manager.sign_in_panel"));
        Assert.Equal(AuthenticationService.Instance.PlayerId, manager.instance.player_ID);
        g.run("click network_manager_other host_start", "wait 1");
        Assert.NotNull(NetworkManager.Singleton.LocalClient.PlayerObject);
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void sign_out_ends_the_session()
    {
        game g = new game().hosted();
        Assert.Contains("Signed-Out", g.run("click auth_Manager sign_out"));
        Assert.False(AuthenticationService.Instance.IsSignedIn);
    }

    [Fact]
    public void the_save_loads_back_into_the_managers_and_the_autosave_runs_every_time_before_save()
    {
        game g = new game().hosted().mobs_held_off();
        // One dig puts bones in the save; after a restart and sign-in they must load back
        // unchanged into both the save and the menu text.
        g.run("goto field_A", "press fire1", "wait 1");
        long bones = game.save.local_data.player_bones;
        Assert.True(bones > 0);
        g = new game(restart: true);
        g.run("wait 0.1", "type auth_Manager.password_input Password1!", "click auth_Manager sign_in", "wait 1", "click network_manager_other host_start", "wait 1");
        Assert.Equal(bones, game.save.local_data.player_bones);
        Assert.Equal(bones.ToString(), g.show("player_menu_manager.bones_txt"));
        Assert.Equal("Common Pom", g.show("pet_settings.name_txt_local[0]"));
        // With time_before_save set to 2, the autosave log line must appear within 60.5 s, and its
        // indicator text hides again one second later.
        g.run("set save_manager.time_before_save 2");
        Assert.Contains("Saved-Pet-Data", g.run("wait 60.5"));
        Assert.Contains("(shown)", g.show("save_manager.save_txt"));
        g.run("wait 1");
        Assert.Contains("(hidden)", g.show("save_manager.save_txt"));
    }

    [Fact]
    public void leaderboards_show_each_board_ranked()
    {
        game g = new game().hosted("alpha");
        // Bones are set directly on the save; the exchange turns alpha's 30 into 10 treats and
        // beta's 90 into 30.
        game.save.local_data.player_bones = 30;
        g.run("goto exchange_npc", "press interact", "wait 1");
        g = new game(restart: true).hosted("beta");
        game.save.local_data.player_bones = 90;
        g.run("goto exchange_npc", "press interact", "wait 1");
        g = new game(restart: true);
        g.run("wait 0.1", "type auth_Manager.username_input alpha", "type auth_Manager.password_input Password1!", "click auth_Manager sign_in", "wait 1");
        // Read after signing in as alpha without hosting, board 0 ranks beta's 30 above alpha's
        // 10.
        Assert.Equal("1. beta: 30\n2. alpha: 10\n", leaderboards_manager.instance.boards_txt[0].text);
    }
}

/// <summary>
/// Rule checks that need only a game instance for access to its save.
/// </summary>
public class rules_tests
{
    [Fact]
    public void a_player_level_takes_each_1000_xp_past_the_first()
    {
        new game();
        // 1000 XP is still level 0, one more XP reaches level 1, and 3500 gives level 3.
        Assert.Equal(0, game.save.return_lvl(1000));
        Assert.Equal(1, game.save.return_lvl(1001));
        Assert.Equal(3, game.save.return_lvl(3500));
    }
}
