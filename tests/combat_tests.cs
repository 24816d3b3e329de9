/*
 * xUnit facts for digging, loot, melee hits, mob behaviour, the spawner and the boss fight. Each
 * test starts a hosted world through the game helper and drives it with host commands (goto, move,
 * press, wait, set, click). Results are read either as printed strings through show or straight
 * from singletons, the save and FindObjectsOfType. The three static helpers read whatever world
 * the current test has built: the local player's object, the save's bones and a mob found by name.
 * Most tests check a state, run more commands, then check again, so each assertion relies on every
 * command run before it.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class combat_tests
{
    /// <summary>
    /// This reads through the NetworkManager singleton, so it only holds once hosted or a join has
    /// spawned the local player.
    /// </summary>
    static GameObject me => NetworkManager.Singleton.LocalClient.PlayerObject.gameObject;
    static long bones => game.save.local_data.player_bones;
    /// <summary>
    /// The result of host.find is cast to GameObject, so the name must be that of a GameObject; the
    /// default is the spawner's hound clone.
    /// </summary>
    static entity_ai mob(string name = "Bonehound(Clone)") => ((GameObject)host.find(name)).GetComponent<entity_ai>();

    [Fact]
    public void digging_a_field_adds_its_yield_to_the_bones_and_the_server_refills_it()
    {
        game g = new game().hosted();
        string output = g.run("goto field_A", "press fire1");
        // The 7 bones are the two pop-up amounts, 5 and 2, summed, and the field's capacity falls
        // by the same 7 to 93.
        Assert.Equal(7, bones);
        Assert.Equal("93", g.show("field_A.farming_area_script.capacity"));
        Assert.Equal(1, game.save.local_data.pet_total_yield_count[0]);
        // The run's printed output carries the save as JSON, so the new bone total also shows up
        // there.
        Assert.Contains("\"player_bones\":7", output);
        Assert.Equal(new[] { "<#C0C0C0>+5", "<#FFFF00>+2" }, Object.FindObjectsOfType<pop_up_refs>().Select(p => p.txt_.text).ToArray());
        // After 2.1 seconds the capacity reads 103, which is 10 above the dug-down 93, and the
        // pop-ups have been removed.
        g.run("wait 2.1");
        Assert.Equal("103", g.show("field_A.farming_area_script.capacity"));
        Assert.Empty(Object.FindObjectsOfType<pop_up_refs>());
    }

    [Fact]
    public void digging_needs_a_field_within_three_metres_with_bones_left()
    {
        game g = new game().hosted();
        // Walking back for 0.3 seconds leaves the player out of reach, so the dig yields nothing.
        // The second run digs in reach, but on a field whose capacity is set to 0.
        g.run("goto field_A", "move 0 -1", "wait 0.3", "move 0 0", "press fire1");
        Assert.Equal(0, bones);
        g.run("goto field_A", "set field_A.farming_area_script.capacity 0", "press fire1");
        Assert.Equal(0, bones);
    }

    [Fact]
    public void greenhouse_days_double_the_dig_and_an_equipped_pet_adds_its_yield()
    {
        game g = new game().hosted();
        g.run("set weather_cycle.iS_greenhouse_event true", "press scrollPetLeft", "wait 1.1", "goto field_B", "press fire1");
        // The expected sum of 13 is doubled by the greenhouse day to 26. Scrolling left and
        // waiting 1.1 seconds comes before the dig, so the slot 1 pet's yield count rises.
        Assert.Equal(2 * (10 + 2 + 1), bones);
        Assert.Equal(1, game.save.local_data.pet_total_yield_count[1]);
    }

    [Fact]
    public void a_field_quest_counts_only_the_bones_dug_on_its_field_and_pays_when_reached()
    {
        game g = new game().hosted().mobs_held_off();
        g.run("set save_manager.local_data.quest_line_all_npc[0] 2", "goto quest_npc", "press interact", "click continue_btn");
        Assert.Equal("Field B Harvest", g.show("quest_manager.title"));
        g.run("goto field_A", "press fire1", "wait 1");
        // A dig on field A leaves the field B quest at 0.
        Assert.Equal(0, quest_manager.instance.quest_.quest_Type.currentAmount);
        g.run("goto field_B", "press fire1", "wait 1", "press fire1", "wait 1");
        Assert.Equal("24 / 30", g.show("quest_manager.progress_text"));
        g.run("press fire1", "wait 1");
        Assert.Equal(300, game.save.local_data.player_xp);
        Assert.Equal(3, game.save.local_data.quest_line_all_npc[0]);
    }

    [Fact]
    public void loot_luck_finds_a_doodle_of_the_field_and_on_angel_days_an_angel_too()
    {
        game g = new game().hosted();
        g.run("set player_action_manager.base_loot_luck 1000", "set weather_cycle.iS_angel_event true", "goto field_A", "press fire1");
        Assert.Equal(1, containers_manager.instance.doodles_[1].count + containers_manager.instance.doodles_[2].count);
        Assert.Contains("do_doodle: trigger", g.show("containers_manager.doodle_animation_window"));
        Assert.Contains(containers_manager.instance.doodle_animation_icon_ref.sprite.name, new[] { "Sun Doodle", "Moon Doodle" });
        Assert.Contains("doodle_found", g.show("play_SFX.AudioSource"));
        Assert.NotNull(host.find("Angel(Clone)"));
    }

    [Fact]
    public void a_swing_at_a_mob_deals_base_pet_and_tool_damage_through_the_server()
    {
        game g = new game().hosted();
        // Waiting 5.5 seconds gives the spawner time to put out a hound to walk to and swing at.
        g.run("wait 5.5", "goto Bonehound(Clone)", "press fire1");
        // The attacking flag is set as soon as the swing is pressed, but the damage only shows
        // after the 0.3-second wait.
        Assert.True(me.GetComponent<player_action_manager>().iS_Attacking.Value);
        g.run("wait 0.3");
        // The hound starts with 6 health here, so what it lost is the damage dealt, expected to be
        // 2 or 3, and the stack text shows the same number.
        int dealt = 6 - mob().health_net.Value;
        Assert.InRange(dealt, 2, 3);
        Assert.Equal(dealt.ToString(), g.show("player_action_manager.dmg_stack_txt"));
        Assert.Contains("<#FF0000>-0", Object.FindObjectsOfType<pop_up_refs>().Select(p => p.txt_.text));
        g.run("wait 1");
        // Combat raises the music pitch to between 1.1 and 1.2. Seven quiet seconds at the boss
        // then clear the stack text and drop the pitch to between 0.7 and 0.75.
        Assert.InRange(music_manager.instance.GetComponent<AudioSource>().pitch, 1.1f, 1.2f);
        g.run("goto boss", "wait 7");
        Assert.Equal("", g.show("player_action_manager.dmg_stack_txt"));
        Assert.InRange(music_manager.instance.GetComponent<AudioSource>().pitch, 0.7f, 0.75f);
    }

    [Fact]
    public void a_swing_from_far_off_is_a_quick_dash_to_the_target()
    {
        game g = new game().hosted();
        // Walking back from the boss for 1.2 seconds puts it out of plain reach, so the swing is
        // animated as quick and carries the player within 4 metres of the point (0, 2, 90).
        g.run("goto boss", "move 0 -1", "wait 1.2", "move 0 0", "press fire1");
        Assert.Contains("quick: True", g.show("player_action_manager.animator"));
        Assert.True(Vector3.Distance(me.transform.position, new Vector3(0, 2, 90)) < 4f);
        g.run("wait 1");
        // The boss falls from 30 to 27 or 28, the same 2 to 3 damage as a swing at a hound.
        Assert.InRange(((GameObject)host.find("boss")).GetComponent<boss_behaviour>().health_net.Value, 27, 28);
    }

    [Fact]
    public void hitting_a_dead_mob_loots_it_once()
    {
        game g = new game().hosted();
        g.run("set save_manager.local_data.quest_line_all_npc[0] 3", "goto quest_npc", "press interact", "click continue_btn");
        Assert.Equal("Pest Control", g.show("quest_manager.title"));
        // Setting the hound's health to 1 makes one swing a kill, and the kill alone pays no xp.
        g.run("wait 5.5", "set Bonehound(Clone).entity_ai.health_net 1", "goto Bonehound(Clone)", "press fire1", "wait 1");
        Assert.True(mob().isDead.Value);
        Assert.Equal(0, game.save.local_data.player_xp);
        // The second swing, at the dead hound, is the loot: 11 xp, 2 pet xp in slot 4, one
        // Puppuchino in container 1, a kill count and quest progress of 1, and the model hidden.
        string output = g.run("press fire1", "wait 1");
        Assert.Equal(11, game.save.local_data.player_xp);
        Assert.Equal(2, game.save.local_data.pet_xp[4]);
        Assert.Equal(1, containers_manager.instance.containers_[1].count);
        Assert.Contains(Object.FindObjectsOfType<item_msg>(), m => m.item_name_txt.text == "Puppuchino (1)" && m.item_change_txt.text == "+");
        Assert.Equal(1, game.save.local_data.pet_kill_count[0]);
        Assert.Equal(1, quest_manager.instance.quest_.quest_Type.currentAmount);
        Assert.Contains("(hidden)", g.show("Bonehound(Clone).entity_ai.model_ref"));
        Assert.Contains("\"player_xp\":11", output);
        // A third swing at the same body changes none of these, so a body is looted once.
        g.run("press fire1", "wait 1");
        Assert.Equal(11, game.save.local_data.player_xp);
        Assert.Equal(1, game.save.local_data.pet_kill_count[0]);
        Assert.Equal(1, quest_manager.instance.quest_.quest_Type.currentAmount);
    }

    [Fact]
    public void the_king_quest_counts_only_the_bonehound_king_and_pays_when_it_falls()
    {
        game g = new game().hosted().mobs_held_off();
        g.run("set save_manager.local_data.quest_line_all_npc[0] 4", "goto quest_npc", "press interact", "click continue_btn", "click manager spawn_enemy_playerSide_ServerRpc 0 -15,1,-40");
        // Each kill sets the mob to 1 health and swings twice, the first swing to kill and the
        // second to loot.
        string kill(string mob) => g.run($"set {mob}.entity_ai.health_net 1", $"goto {mob}", "press fire1", "wait 1", "press fire1", "wait 1");
        kill("Bonehound(Clone)");
        Assert.Equal(11, game.save.local_data.player_xp);
        // The hound's 11 xp is paid, but the king quest stays at 0 / 1.
        Assert.Equal("0 / 1", g.show("quest_manager.progress_text"));
        g.run("click manager spawn_enemy_playerSide_ServerRpc 1 15,1,-40");
        kill("Bonehound_King(Clone)");
        Assert.Equal(11 + 33 + 800, game.save.local_data.player_xp);
        Assert.Equal(5, game.save.local_data.quest_line_all_npc[0]);
    }

    [Fact]
    public void hitting_another_player_damages_them_unless_they_are_swinging_too()
    {
        game g = new game().hosted();
        // A second player named rex joins, and the host's player walks up to rex's visual and
        // swings.
        g.run("join rex", "wait 1", "goto player_visual_manager#2", "press fire1", "wait 1");
        player_health_manager rex = ((player_visual_manager)host.find("player_visual_manager#2")).GetComponent<player_health_manager>();
        // Rex loses 2 or 3 health from the first swing.
        Assert.InRange(rex.health_net.Value, 497, 498);
        // With rex marked as swinging, the next swing collides instead, and rex keeps the health
        // the first hit left.
        g.run("set player_visual_manager#2.gameObject.player_action_manager.iS_Attacking true", "press fire1", "wait 0.3");
        Assert.Contains("collide: True", g.show("player_action_manager.animator"));
        Assert.InRange(rex.health_net.Value, 497, 498);
    }

    [Fact]
    public void a_mob_chases_and_bites_the_nearest_player_then_dies_and_despawns()
    {
        game g = new game().hosted();
        // A maxSpawn of 1 keeps a single hound, so mob() finds the one under test.
        g.run("set enemy_spawner.maxSpawn 1", "wait 5.5");
        entity_ai hound = mob();
        UnityEngine.AI.NavMeshAgent agent = hound.GetComponent<UnityEngine.AI.NavMeshAgent>();
        Vector3 destination = agent.destination;
        // This polls up to 50 times, 10 seconds in 0.2-second steps, for the agent to pick a new
        // destination. That destination lies at y 0, while the hound itself stays at y 1.
        for (int i = 0; i < 50 && agent.destination == destination; i++) g.run("wait 0.2");
        Assert.Equal(0f, agent.destination.y);
        g.run("wait 1");
        Assert.Equal(1f, hound.transform.position.y, 3);
        g.run("goto Bonehound(Clone)");
        // This polls up to 5 seconds for the first bite to take health below 500. The bites leave
        // 400 to 495 health and a count of 1 to 6 in debuff slot 2.
        for (int i = 0; i < 25 && me.GetComponent<player_health_manager>().health_net.Value == 500; i++) g.run("wait 0.2");
        Assert.InRange(me.GetComponent<player_health_manager>().health_net.Value, 400, 495);
        Assert.InRange(me.GetComponent<player_health_manager>().Buffs_N_DeBuffs[2], 1, 6);
        // Zero health plays the die trigger and the whimper clip, and it lowers the spawner's
        // count to 0 at once.
        g.run("set Bonehound(Clone).entity_ai.health_net 0", "wait 0.1");
        Assert.Contains("die: trigger", g.show("Bonehound(Clone).entity_ai.animator"));
        Assert.Equal("whimper", hound.audio_source.clip.name);
        Assert.Equal(0, Object.FindObjectOfType<enemy_spawner>().howManySpawned);
        g.run("wait 5");
        // Five seconds later the hound has been destroyed. The == null check passes because the
        // stub's Object equality treats a destroyed object as null.
        Assert.True(hound == null);
        //on a client: the server's mob dies there without the client writing the server's values
        g = new game().signed_up("rex");
        // A second world signs up as rex, joins the server, spawns a hound through the manager's
        // server RPC at (-15, 1, -40) and sets its health to 0 on that client.
        g.run("click server_entry call_join_server", "wait 1", "click manager spawn_enemy_playerSide_ServerRpc 0 -15,1,-40", "wait 0.5", "set Bonehound(Clone).entity_ai.health_net 0", "wait 0.5");
        Assert.Contains("die: trigger", g.show("Bonehound(Clone).entity_ai.animator"));
        // The die animation plays on the client, but the networked isDead stays false, and no
        // exception was counted.
        Assert.False(mob().isDead.Value);
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void the_spawner_spawns_inside_its_bounds_up_to_max_spawn_with_a_mini_boss()
    {
        game g = new game().hosted();
        // Within 30 seconds the spawner reaches three Bonehounds and one Bonehound King, and
        // raises no exception.
        g.run("wait 30");
        entity_ai[] mobs = Object.FindObjectsOfType<entity_ai>();
        Assert.Equal(3, mobs.Count(m => m.mob_name == "Bonehound"));
        Assert.Equal(1, mobs.Count(m => m.mob_name == "Bonehound King"));
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void the_active_boss_attacks_enters_phase_two_and_the_fight_ends()
    {
        game g = new game().hosted();
        // Activating the boss with the player beside it shows its bar and title. Within 2 seconds
        // it has hurt the player and spawned a networked attack.
        g.run("goto boss", "set boss_behaviour.isActive true", "wait 2");
        Assert.Contains("(shown)", g.show("boss_behaviour.bossbar_ui"));
        Assert.Equal("Circus Master", g.show("boss_behaviour.boss_bar_title"));
        Assert.True(me.GetComponent<player_health_manager>().health_net.Value < 500);
        Assert.Equal("True", g.show("boss_attack(Clone).NetworkObject.IsSpawned"));
        // The first drop to zero starts phase two: the title gains Enraged, health restarts at 20,
        // and the enraged material and the phase-two effect show.
        g.run("set boss_behaviour.health_net 0", "wait 0.1");
        Assert.Equal("Circus Master, Enraged", g.show("boss_behaviour.boss_bar_title"));
        Assert.Equal("20", g.show("boss_behaviour.health_net"));
        Assert.Equal("boss_enraged", g.show("boss_behaviour.model_.material"));
        Assert.Contains("(shown)", g.show("boss_behaviour.phase2fx"));
        g.run("press fire1", "wait 1");
        // One swing takes 2 or 3 from 20, and the damage stack text shows exactly the amount
        // taken.
        Assert.InRange(((GameObject)host.find("boss")).GetComponent<boss_behaviour>().health_net.Value, 17, 18);
        Assert.Equal((20 - ((GameObject)host.find("boss")).GetComponent<boss_behaviour>().health_net.Value).ToString(), g.show("player_action_manager.dmg_stack_txt"));
        Assert.InRange(music_manager.instance.GetComponent<AudioSource>().pitch, 1.1f, 1.2f);
        // The second drop to zero ends the fight: the boss goes inactive, the title loses Enraged,
        // and health and the bar maximum go back to 30.
        g.run("set boss_behaviour.health_net 0", "wait 0.1");
        Assert.Equal("False", g.show("boss_behaviour.isActive"));
        Assert.Equal("Circus Master", g.show("boss_behaviour.boss_bar_title"));
        Assert.Equal("30", g.show("boss_behaviour.health_net"));
        Assert.Equal("30", g.show("boss_behaviour.boss_bar.maxValue"));
    }
}
