/*
 * Tests of the local player in a hosted session: walking and mouse look, freezing, jumping and air
 * strafing, speed effects, cursor lock, head bob and hand sway, body and username visibility,
 * health, SP and karma, death and respawn, damage areas and healing items. Each test creates a
 * game, hosts it and drives it with text commands through run. It then reads results either from
 * the text that show returns or straight from the components on the local player object. Several
 * tests end by checking that Runner.exceptions stayed at 0.
 */
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class player_tests
{
    /// <summary>
    /// Resolved on every access, so after a respawn it reads whichever player object the local
    /// client owns at that moment; a session with a spawned player must already exist.
    /// </summary>
    static GameObject me => NetworkManager.Singleton.LocalClient.PlayerObject.gameObject;
    /// <summary>
    /// Looks the component up on the local player object on each call.
    /// </summary>
    static T my<T>() => me.GetComponent<T>();

    [Fact]
    public void walking_and_mouse_look_move_the_body_and_clamp_the_pitch()
    {
        game g = new game().hosted();
        float z = me.transform.position.z;
        // One second of forward input; the 7 to 9 unit window below brackets a walking speed of
        // about 8 units per second and leaves room for frame timing.
        g.run("move 0 1", "wait 1");
        Assert.InRange(me.transform.position.z - z, 7f, 9f);
        Assert.Contains("walk: True", g.show("player_visual_manager.animator"));
        // A huge vertical look drives the pitch into its clamp; Unity reports -90 degrees as 270
        // in localEulerAngles, and the opposite clamp reads as 90.
        g.run("move 0 0", "look 0 100000");
        Assert.Equal(270f, my<player_action_manager>().camera_rig_ref.transform.localEulerAngles.x, 1);
        g.run("look 0 -100000");
        Assert.Equal(90f, my<player_action_manager>().camera_rig_ref.transform.localEulerAngles.x, 1);
        // Inverse of an assumed per-frame yaw of input times 10 times deltaTime, so an input of 45
        // * per_degree turns the body exactly 45 degrees in one frame; at a deltaTime of 0.02, one
        // degree needs an input of 5.
        float per_degree = 1f / (10f * Time.deltaTime);
        g.run($"look {45 * per_degree} 0");
        Assert.Equal(45f, me.transform.eulerAngles.y, 1);
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void a_frozen_player_neither_walks_nor_looks_and_block_x_keeps_the_body_yaw()
    {
        game g = new game().hosted();
        Vector3 at = me.transform.position;
        // Both freezes are set before any input, so the half second of walking and the 500,500
        // look must leave x, z and yaw unchanged.
        g.run("set player_movement.isFrozen true", "set player_camera_movement.isFrozen true", "move 1 1", "wait 0.5", "look 500 500", "move 0 0");
        Assert.Equal(at.x, me.transform.position.x, 2);
        Assert.Equal(at.z, me.transform.position.z, 2);
        Assert.Equal(0f, me.transform.eulerAngles.y, 1);
        // Only the camera is unfrozen; with blockX on, horizontal look must still leave the body
        // yaw at 0.
        g.run("set player_camera_movement.isFrozen false", "set player_camera_movement.blockX true", "look 500 0");
        Assert.Equal(0f, me.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void holding_jump_hops_again_on_landing_only_with_auto_hop()
    {
        game g = new game().hosted().mobs_held_off();
        g.run("hold jump", "wait 0.1");
        Assert.False(my<player_movement>().iS_grounded);
        Assert.Contains("jump: True", g.show("player_visual_manager.animator"));
        int hops = 0;
        // Samples the grounded flag every 0.02 s for 3 s and counts each change from grounded to
        // airborne as one hop; two or more mean the held jump fired again on landing.
        for (int i = 0; i < 150; i++) { bool was = my<player_movement>().iS_grounded; g.run("wait 0.02"); if (was && !my<player_movement>().iS_grounded) hops++; }
        Assert.True(hops >= 2);
        // The two-second wait lets the player land before auto hop is turned off, so the held key
        // must then leave the player grounded half a second later.
        g.run("release jump", "wait 2", "set player_movement.iSautoHop false", "hold jump", "wait 0.5");
        Assert.True(my<player_movement>().iS_grounded);
    }

    [Fact]
    public void air_strafing_speeds_up_past_walking_until_max_speed_limit()
    {
        game g = new game().hosted().mobs_held_off();
        // Three seconds of diagonal input with jump held lets the air speed build up before one
        // second of horizontal distance is measured.
        g.run("move 1 1", "hold jump", "wait 3");
        Vector3 from = me.transform.position;
        g.run("wait 1");
        // The lower bound of 12 units is above the 7 to 9 walking window, and the upper bound
        // stands for the default cap; raising max_speed_limit to 30 must then allow more than 18.
        Assert.InRange(new Vector2(me.transform.position.x - from.x, me.transform.position.z - from.z).magnitude, 12f, 17.5f);
        g.run("set player_movement.max_speed_limit 30", "wait 1");
        from = me.transform.position;
        g.run("wait 1");
        Assert.True(new Vector2(me.transform.position.x - from.x, me.transform.position.z - from.z).magnitude > 18f);
    }

    [Fact]
    public void speed_effects_show_above_walking_speed_plus_four()
    {
        game g = new game().hosted();
        // The player is lifted off the ground first; 12.5 lies above the threshold and 12 does
        // not, so the two values bracket it.
        g.run("hold jump", "wait 0.1", "set player_movement.p_speed 12.5");
        Assert.Contains("(shown)", g.show("player_movement.speed_fx"));
        Assert.Contains("(shown)", g.show("player_movement.air_sfx"));
        g.run("set player_movement.p_speed 12");
        Assert.Contains("(hidden)", g.show("player_movement.speed_fx"));
    }

    [Fact]
    public void unlock_mouse_toggles_the_cursor_lock()
    {
        game g = new game().hosted();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        g.run("press unlockMouse");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        g.run("press unlockMouse");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Once the menu scene is loaded, the key no longer toggles the lock, so it stays Locked.
        g.run("load menu", "wait 1", "press unlockMouse");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void head_bob_and_strafe_tilt_follow_the_walk_and_the_hands_sway_with_the_mouse()
    {
        game g = new game().hosted();
        Transform head = me.GetComponentInChildren<headbob>().transform;
        Transform hands = me.GetComponentInChildren<hand_shake_fx>().transform;
        // After 0.3 s of sideways walking the head is offset vertically and rolled slightly
        // negative, which localEulerAngles reports as 300 to 359.9 degrees.
        g.run("move 1 0", "wait 0.3");
        Assert.NotEqual(0f, head.localPosition.y, 3);
        Assert.InRange(head.localEulerAngles.z, 300f, 359.9f);
        // Two seconds without input must bring the bob back to a height of 0.
        g.run("move 0 0", "wait 2");
        Assert.Equal(0f, head.localPosition.y, 3);
        g.run("look 20 0");
        Assert.NotEqual(0f, hands.localEulerAngles.y, 1);
    }

    [Fact]
    public void own_body_is_hidden_and_a_remote_player_shows_body_and_username()
    {
        game g = new game().hosted();
        Assert.False(my<player_visual_manager>().body.enabled);
        Assert.Equal("", my<player_visual_manager>().username_.text);
        // The stick material fills both slots of the tool renderer, and the doodle slot starts on
        // its Blank sprite.
        Assert.Equal("tool_Stick, tool_Stick", string.Join(", ", System.Linq.Enumerable.Select(my<player_visual_manager>().tool_mesh_renderer.materials, m => m.name)));
        Assert.Equal("Blank", my<player_visual_manager>().doodle_image.sprite.name);
        g.run("join rex", "wait 2.5");
        // The second player_visual_manager in the host's scene belongs to the joined client rex.
        player_visual_manager other = (player_visual_manager)host.find("player_visual_manager#2");
        Assert.True(other.body.enabled);
        Assert.Equal("rex", other.username_.text);
        // The manager's shared references must point at the local player's scripts, not at those
        // of the remote player.
        Assert.Same(my<player_movement>(), manager.instance.player_mov_script_ref);
        Assert.Same(my<player_action_manager>().camera_rig_ref.GetComponent<player_camera_movement>(), manager.instance.player_camera_mov_ref);
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void health_and_sp_sum_the_pets_and_regenerate_each_second()
    {
        game g = new game().hosted();
        g.run("wait 2");
        Assert.Equal(500, my<player_health_manager>().max_health_local);
        Assert.Equal("5", g.show("player_health_manager.defense_txt"));
        Assert.Equal("HP : 500", g.show("player_health_manager.health_state_txt"));
        // Starting from 100 HP and 50 SP, one second of regeneration must add 2 HP and 5 SP.
        g.run("set player_health_manager.health_net 100", "set player_health_manager.sp 50", "wait 1");
        Assert.Equal("HP : 102", g.show("player_health_manager.health_state_txt"));
        Assert.Equal("SP : 55", g.show("player_health_manager.sp_state_txt"));
    }

    [Fact]
    public void karma_shows_its_bar_ticks_down_and_hurts_each_tick()
    {
        game g = new game().hosted().mobs_held_off();
        // Regeneration is set to 0 so that only karma changes health; effect 2 with a duration of
        // 20 shows its bar with 20 or 19 left, depending on whether a tick has already passed.
        g.run("wait 2", "set player_health_manager.regen_efficiency 0", "click player_health_manager receive_effect 2 20", "wait 0.1");
        Assert.Contains("(shown)", g.show("player_health_manager.Buffs_N_DeBuffs_ref[2].gameObject"));
        Assert.Matches("^(20|19)$", g.show("player_health_manager.Buffs_N_DeBuffs_ref[2].duration_txt"));
        g.run("wait 3");
        // After 3 s the pending karma in the health text is 15 to 17, while actual health has
        // fallen by 6 to 15 from 500.
        Assert.Matches(@"HP : \d+ <#FF00DC>KRM \( -1[5-7] \)", g.show("player_health_manager.health_state_txt"));
        Assert.InRange(my<player_health_manager>().health_net.Value, 485, 494);
        g.run("wait 20");
        Assert.Contains("(hidden)", g.show("player_health_manager.Buffs_N_DeBuffs_ref[2].gameObject"));
        int hp = my<player_health_manager>().health_net.Value;
        // Effect 1 is applied together with a 5 s karma; over 7 s health must fall by only 4 or 5
        // in total.
        g.run("click player_health_manager receive_effect 1 10", "click player_health_manager receive_effect 2 5", "wait 7");
        Assert.InRange(hp - my<player_health_manager>().health_net.Value, 4, 5);
    }

    [Fact]
    public void death_freezes_hides_the_hands_and_respawns_after_four_seconds()
    {
        game g = new game().hosted().mobs_held_off();
        // The half second of walking moves the body off the spawn point, so the later spawn point
        // check shows that a teleport happened.
        g.run("wait 2", "move 0 1", "wait 0.5", "move 0 0", "set player_health_manager.health_net 0", "wait 0.1");
        Assert.True(my<player_movement>().isFrozen);
        Assert.Contains("death: trigger", g.show("player_health_manager.external_anim"));
        Assert.Contains("(hidden)", g.show("player_health_manager.hands_anim_ect[0]"));
        g.run("wait 4");
        Assert.False(my<player_movement>().isFrozen);
        Assert.Contains("(shown)", g.show("player_health_manager.hands_anim_ect[0]"));
        Assert.Equal("HP : 500", g.show("player_health_manager.health_state_txt"));
        Assert.Contains(manager.instance.spawn_points, p => Vector3.Distance(p.position, me.transform.position) < 0.5f);
    }

    [Fact]
    public void under_death_immunity_the_respawn_does_not_teleport()
    {
        game g = new game().hosted().mobs_held_off();
        // Effect 0 is applied for 30 s, then the 1.1 s wait and the walk place the player away
        // from spawn before death.
        g.run("wait 2", "click player_health_manager receive_effect 0 30", "wait 1.1", "move 0 1", "wait 1", "move 0 0");
        Vector3 at = me.transform.position;
        g.run("set player_health_manager.health_net 0", "wait 4.5");
        Assert.Contains("death_immunity: trigger", g.show("player_health_manager.external_anim"));
        Assert.Equal(at.z, me.transform.position.z, 1);
        // Only the first eight characters are compared, so anything that follows the HP value is
        // ignored.
        Assert.Equal("HP : 500", g.show("player_health_manager.health_state_txt").Substring(0, 8));
    }

    [Fact]
    public void in_the_safe_zone_no_health_change_lands_and_a_damage_area_hurts_on_entry()
    {
        game g = new game().hosted().mobs_held_off();
        g.run("wait 2", "goto safe_zone", "move 0 1", "wait 0.3", "move 0 0");
        Assert.Contains("(shown)", g.show("player_health_manager.safezone_icon"));
        // A health change sent while the safe zone icon is shown must leave health at 500.
        g.run("click manager health_change_Player_ServerRpc 0 100 0");
        Assert.Equal(500, my<player_health_manager>().health_net.Value);
        g.run("goto damage_area", "move 0 1", "wait 0.3", "move 0 0");
        Assert.Contains("(hidden)", g.show("player_health_manager.safezone_icon"));
        // Entering the damage area once costs 25 points, from 500 to 475.
        Assert.Equal(475, my<player_health_manager>().health_net.Value);
        g.run("join rex", "set player_health_manager#2.transform.position 30,1,-20", "wait 0.3");
        Assert.Equal(500, ((player_health_manager)host.find("player_health_manager#2")).health_net.Value);
    }

    [Fact]
    public void continuous_or_own_damage_areas_do_not_hurt_on_entry()
    {
        game g = new game().hosted().mobs_held_off();
        // Walking in, stepping back out and moving for a second inside a continuous area still
        // deals no entry damage.
        g.run("wait 2", "set damage_area_logic.isContinous true", "goto damage_area", "move 0 1", "wait 0.3", "move 0 1", "move 0 -1", "wait 1", "move 0 0");
        Assert.Equal(500, my<player_health_manager>().health_net.Value);
        g.run("set damage_area_logic.isContinous false", "set damage_area_logic.isCreatedByPlayer true");
        // An area flagged as created by the player logs this message instead of dealing damage.
        Assert.Contains("Entered My Area.", g.run("move 0 1", "wait 1", "move 0 0"));
        Assert.Equal(500, my<player_health_manager>().health_net.Value);
    }

    [Fact]
    public void using_a_puppuchino_heals_to_full()
    {
        game g = new game().hosted();
        // With none in the container, using the drink only logs that it is hidden, so health stays
        // at 40.
        Assert.Contains("is hidden", g.run("wait 2", "set player_health_manager.health_net 40", "click container_Puppuchino onUseItem_Event"));
        Assert.Equal("HP : 40", g.show("player_health_manager.health_state_txt"));
        // Once one item has been added to container 0, the same use heals to the 500 maximum.
        g.run("click containers_manager add_item_to_containers 0 1 1", "click container_Puppuchino onUseItem_Event");
        Assert.Equal("HP : 500", g.show("player_health_manager.health_state_txt"));
    }
}
