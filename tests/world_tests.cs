/*
 * Integration tests that drive a hosted game session through text commands, advance time with
 * waits, and check component state, either through show or by reading scene objects directly. Each
 * test builds its own session. hosted_with_cycle shortens the weather cycle so that day and night
 * changes happen within seconds. The static me property reads the local client's player object, so
 * it only works once a session is hosted.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class world_tests
{
    /// <summary>
    /// Resolved again through the network singleton on every access, so it always reflects the
    /// current local player.
    /// </summary>
    static GameObject me => NetworkManager.Singleton.LocalClient.PlayerObject.gameObject;

    /// <summary>
    /// Signs up, starts hosting, then sets the cycle length in seconds; the returned session also
    /// has mobs held off.
    /// </summary>
    static game hosted_with_cycle(int seconds)
    {
        game g = new game().signed_up();
        g.run("click network_manager_other host_start", "set weather_cycle.time_for_cycle " + seconds);
        return g.mobs_held_off();
    }

    [Fact]
    public void night_falls_after_time_for_cycle_then_day_comes_with_the_events_of_its_weekday()
    {
        // With a one-second cycle, night has fallen by 1.1 s (light intensity 0, black fog). One
        // more second brings day one (intensity 1, grey fog, days equal to 1). The later waits
        // step through the events of the following weekdays.
        game g = hosted_with_cycle(1);
        g.run("wait 1.1");
        Assert.Equal("intensity 0", g.show("weather_cycle.dL_.Light"));
        Assert.Contains("fog: RGBA(0.000, 0.000, 0.000, 1.000)", g.run("show"));
        g.run("wait 1");
        Assert.Equal("intensity 1", g.show("weather_cycle.dL_.Light"));
        Assert.Contains("fog: RGBA(0.500, 0.500, 0.500, 1.000)", g.run("show"));
        Assert.Equal("1", g.show("weather_cycle.days"));
        g.run("wait 2");
        Assert.Equal("< Prehistoric bones have appeared around the map. >", g.show("weather_cycle.event_txt"));
        Assert.Equal("True", g.show("weather_cycle.iS_prehistoricBone_event"));
        g.run("wait 4");
        Assert.Equal("< The Greenhouse has increased sunlight today, more bones have sprouted. >", g.show("weather_cycle.event_txt"));
        Assert.Equal("False", g.show("weather_cycle.iS_prehistoricBone_event"));
        g.run("wait 4");
        Assert.Equal("True", g.show("weather_cycle.iS_angel_event"));
        g.run("wait 5.3");
        Assert.Equal("", g.show("weather_cycle.event_txt"));
        g.run("wait 40.8");
        Assert.Equal("True", g.show("weather_cycle.iS_starfall_event"));
        Assert.StartsWith("< The Stars Are Falling", g.show("weather_cycle.event_txt"));
    }

    [Fact]
    public void during_a_starfall_a_star_homes_in_on_each_player_explodes_and_is_despawned()
    {
        game g = new game().hosted().mobs_held_off();
        // Turning the starfall flag on and then off inside one run is enough to spawn stars; the
        // host plus rex gives the two stars asserted below.
        g.run("join rex", "set weather_cycle.iS_starfall_event true", "set weather_cycle.iS_starfall_event false");
        starfall_star_logic[] stars = Object.FindObjectsOfType<starfall_star_logic>();
        Assert.Equal(2, stars.Length);
        starfall_star_logic mine = stars.First(s => s.currentTarget == me);
        // The star starts between 28 and 30 units above the player it targets.
        Assert.InRange(mine.transform.position.y - me.transform.position.y, 28f, 30f);
        g.run("wait 2.5");
        Assert.False(mine.star_model_obj.activeSelf);
        Assert.True(mine.explosion_obj.activeSelf);
        Assert.Equal("explosion", mine.audio_source.clip.name);
        g.run("wait 6");
        // Unity's overloaded equality makes a destroyed object compare equal to null, so this
        // confirms the star was despawned.
        Assert.True(mine == null);
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void music_fades_to_the_night_track_and_sounds_play()
    {
        game g = hosted_with_cycle(5);
        AudioSource music = music_manager.instance.GetComponent<AudioSource>();
        g.run("wait 6.1");
        // With a five-second cycle, 6.1 s is just past nightfall and the music is fading out. By
        // 7.6 s the night clip is playing, and by 9.6 s it is back at full volume with a lowered
        // pitch.
        Assert.True(music.volume < 0.5f);
        g.run("wait 1.5");
        Assert.Equal("night_theme", music.clip.name);
        g.run("wait 2");
        Assert.Equal(1f, music.volume);
        Assert.InRange(music.pitch, 0.7f, 0.71f);
        g.run("move 0 1", "wait 0.3", "hold jump", "wait 0.1");
        // Distinct and sorted, so the check ignores how often and in what order the step and jump
        // clips played.
        Assert.Equal(new[] { "jump", "step" }, me.GetComponentInChildren<animation_sfx_player>().GetComponent<AudioSource>().one_shots.Select(c => c.name).Distinct().OrderBy(n => n).ToArray());
        Assert.Contains("woosh", g.show("play_SFX.AudioSource"));
    }

    [Fact]
    public void the_camera_shakes_in_a_shake_area()
    {
        game g = new game().hosted();
        Transform camera = me.GetComponent<player_action_manager>().camera_ref.transform;
        g.run("goto shake_area", "move 0 1", "wait 0.4");
        Assert.NotEqual(Vector3.zero, camera.localPosition);
        g.run("move 0 -1", "wait 1.5", "move 0 0", "wait 0.5");
        // Records the camera position once movement has stopped, then confirms it stays still
        // after the shake ends.
        Vector3 settled = camera.localPosition;
        g.run("wait 0.5");
        Assert.Equal(settled, camera.localPosition);
    }

    [Fact]
    public void the_circus_dog_spins_the_watcher_faces_the_local_player_and_discord_shows_the_presence()
    {
        game g = new game().hosted();
        float yaw = ((GameObject)host.find("circus_dog")).transform.eulerAngles.y;
        g.run("wait 1");
        // DeltaAngle handles wrap-around at 360, so one second of spinning shows up as roughly 90
        // degrees.
        Assert.InRange(Mathf.DeltaAngle(yaw, ((GameObject)host.find("circus_dog")).transform.eulerAngles.y), 89f, 93f);
        Transform watcher = ((GameObject)host.find("watcher_npc")).transform;
        Vector3 to_me = me.transform.position - watcher.position;
        // The watcher looks toward the player, with an extra 90 degree yaw applied after
        // LookRotation.
        Assert.Equal(Quaternion.LookRotation(to_me, Vector3.up) * Quaternion.Euler(0, 90, 0), watcher.rotation);
        Assert.Equal("Exploring The Wilderness", Object.FindObjectOfType<discord_controller>().discord.GetActivityManager().current.Details);
        Assert.Equal(0, Runner.exceptions);
    }
}
