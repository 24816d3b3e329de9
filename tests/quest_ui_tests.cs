/*
 * Tests of NPC, inventory and interface flows in a hosted session: quest dialogue and rewards,
 * hamster souls, the bone exchange, the market, doodles, the player menu, item messages and
 * popups, chat, settings and the character editor. Each test drives a game with run commands such
 * as goto, press, click, type and set. It then checks the text returned by show, the log returned
 * by run, or the state of the manager singletons and the save. Flows that open a panel freeze the
 * player and free the cursor, and the tests check that closing the panel undoes both.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class quest_ui_tests
{
    static GameObject me => NetworkManager.Singleton.LocalClient.PlayerObject.gameObject;
    /// <summary>
    /// Moves the player to the quest NPC; each quest test follows it with an interact press.
    /// </summary>
    const string talk = "goto quest_npc";

    [Fact]
    public void the_quest_npc_talks_then_gives_its_quest_and_returns_control()
    {
        game g = new game().hosted();
        // Interacting opens the dialogue: the player and the camera are frozen, the gameplay UI is
        // hidden and the cursor is freed until the quest is taken.
        g.run(talk, "press interact");
        Assert.Equal("Old Pom", g.show("quest_master.name_txt"));
        Assert.Equal("Hello, pup!", g.show("quest_master.dialouge_txt"));
        Assert.Contains("wave: trigger", g.show("quest_master.npc_animator"));
        Assert.Contains("(shown)", g.show("quest_master.npc_camera"));
        Assert.True(manager.instance.player_mov_script_ref.isFrozen && manager.instance.player_camera_mov_ref.isFrozen);
        Assert.Contains("(hidden)", g.show("player_action_manager.player_ui"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        g.run("click continue_btn");
        Assert.Equal("Dig me some bones.", g.show("quest_master.dialouge_txt"));
        // The last continue accepts the quest and undoes each step of the opening: dialogue
        // hidden, player unfrozen, UI shown, cursor locked again.
        g.run("click continue_btn");
        Assert.True(quest_manager.instance.quest_.isActive);
        Assert.Equal("Bone Collector", g.show("quest_manager.title"));
        Assert.Contains("(hidden)", g.show("quest_master.dialouge_obj"));
        Assert.False(manager.instance.player_mov_script_ref.isFrozen);
        Assert.Contains("(shown)", g.show("player_action_manager.player_ui"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void an_npc_with_no_quest_left_does_nothing()
    {
        game g = new game().hosted();
        // A quest line value of 5 leaves this NPC with no quest, so interacting must neither open
        // the dialogue nor freeze the player.
        g.run("set save_manager.local_data.quest_line_all_npc[0] 5", talk, "press interact");
        Assert.Contains("(hidden)", g.show("quest_master.dialouge_obj"));
        Assert.False(manager.instance.player_mov_script_ref.isFrozen);
    }

    [Fact]
    public void a_reached_quest_pays_its_rewards_advances_the_line_and_saves()
    {
        game g = new game().hosted();
        // Accepting the quest and digging once in field_A gives 7 of the 20 bones, and the
        // progress bar shows the same text as the counter.
        g.run(talk, "press interact", "click continue_btn", "click continue_btn", "goto field_A", "press fire1");
        Assert.Equal("7 / 20", g.show("quest_manager.progress_text"));
        Assert.Equal("7 / 20", g.show("quest_manager.progress_bar"));
        Assert.Equal("Dig 20 bones from the fields.", g.show("quest_manager.description"));
        // Two more digs reach 21 of 20, which completes the quest and pays 500 player XP, 100 XP
        // to pet slot 3, 100 treats and one Puppuchino into container 1.
        string output = g.run("wait 1", "press fire1", "wait 1", "press fire1");
        Assert.Equal(500, game.save.local_data.player_xp);
        Assert.Equal(100, game.save.local_data.pet_xp[3]);
        Assert.Equal(100, game.save.local_data.player_treats);
        Assert.Equal(1, containers_manager.instance.containers_[1].count);
        Assert.Equal(new[] { "XP (500)", "Treats (100)", "container_Puppuchino (container) (1)" }, Object.FindObjectsOfType<item_msg>().Select(m => m.item_name_txt.text).ToArray());
        Assert.Equal(1, game.save.local_data.quest_line_all_npc[0]);
        // Completion writes the save, so the log holds its JSON with the advanced quest line.
        Assert.Contains("\"quest_line_all_npc\":[1]", output);
        Assert.Contains("(hidden)", g.show("quest_manager.panel"));
    }

    [Fact]
    public void a_hamster_soul_found_on_its_quest_is_claimed_and_stays_hidden_after_a_reload()
    {
        game g = new game().hosted();
        g.run("set save_manager.local_data.quest_line_all_npc[0] 1", talk, "press interact", "click continue_btn", "goto hamster_soul_1", "press interact", "wait 1");
        Assert.Contains(": hidden", g.show("hamster_soul_1"));
        // Written as value minus one: claiming the soul must move the line from 1 to 2.
        Assert.Equal(1, game.save.local_data.quest_line_all_npc[0] - 1);
        // The restart keeps the account, so only the password is typed before signing in and
        // hosting again.
        g = new game(restart: true);
        g.run("wait 0.1", "type auth_Manager.password_input Password1!", "click auth_Manager sign_in", "wait 1", "click network_manager_other host_start", "wait 1");
        Assert.Contains(": hidden", g.show("hamster_soul_1"));
        // hamster_soul_0 still shows, so only the claimed soul stays hidden.
        Assert.Contains(": shown", g.show("hamster_soul_0"));
    }

    [Fact]
    public void the_exchange_turns_bones_into_a_third_as_many_treats()
    {
        game g = new game().hosted();
        // 100 bones become 33 treats by integer division, the remainder is lost, and all 100 bones
        // are spent.
        string output = g.run("set save_manager.local_data.player_bones 100", "goto exchange_npc", "press interact", "wait 0.1");
        Assert.Equal(33, game.save.local_data.player_treats);
        Assert.Equal(0, game.save.local_data.player_bones);
        // The same 33 appears in the save JSON and as a Score value of 33.0 in the log.
        Assert.Contains("\"player_treats\":33", output);
        Assert.Contains("\"Score\":33.0", output);
    }

    [Fact]
    public void the_market_shows_the_tools_stats_and_freezes_the_player_until_closed()
    {
        game g = new game().hosted();
        // tool_head 2 with tool_doodle 1 gives the stat lines below and a display tool that
        // carries both the stick and the iron material.
        g.run("set save_manager.local_data.tool_head 2", "set save_manager.local_data.tool_doodle 1", "goto market_npc", "press interact");
        Assert.Equal(" •Loot Luck: 9", g.show("market_npc.stats_txts_refs[0]"));
        Assert.Equal(" •Damage: 7", g.show("market_npc.stats_txts_refs[1]"));
        Assert.Equal(" •Yield: 6", g.show("market_npc.stats_txts_refs[2]"));
        Assert.Contains("[display_Stick, display_Iron]", g.show("market_npc.display_tool"));
        Assert.Equal("Sun Doodle", g.show("market_npc.doodle_image.sprite"));
        Assert.True(manager.instance.player_mov_script_ref.isFrozen);
        Assert.Contains("(hidden)", g.show("manager.gameplay_UI"));
        g.run("click market_npc market_close");
        Assert.Contains(": hidden", g.show("market_ui"));
        Assert.False(manager.instance.player_mov_script_ref.isFrozen);
        Assert.Contains("(shown)", g.show("manager.gameplay_UI"));
    }

    [Fact]
    public void doodles_are_built_behind_the_loading_screen_and_only_those_held_show()
    {
        game g = new game();
        // Creating an account starts the loading screen; the loop polls every 0.02 s and collects
        // the progress text while the screen is active.
        g.run("wait 0.1", "type auth_Manager.username_input pompom", "type auth_Manager.password_input Password1!", "click auth_Manager create_account");
        string seen = "";
        for (int i = 0; i < 20; i++) { g.run("wait 0.02"); if (game_load_manager.instance.loading_screen.activeSelf) seen += game_load_manager.instance.current_action_txt.text; }
        // Three doodles are built, and the second step must have been seen on screen.
        Assert.Contains("( Loading Doodles | 2 / 3 )", seen);
        Assert.Contains("(hidden)", g.show("game_load_manager.loading_screen"));
        Assert.Equal(3, containers_manager.instance.doodles_.Count);
        // All doodle slots are built inactive while none is held.
        Assert.DoesNotContain(containers_manager.instance.doodles_, d => d.gameObject.activeSelf);
        // A loot luck of 1000 makes one dig drop a doodle; exactly one slot must then be visible
        // with a count of 1, while the empty Puppuchino container stays hidden.
        g.run("click network_manager_other host_start", "wait 1", "set player_action_manager.base_loot_luck 1000", "goto field_A", "press fire1");
        Assert.Single(containers_manager.instance.doodles_, d => d.gameObject.activeSelf && d.item_counter.text == "1");
        Assert.Contains(": hidden", g.show("container_Puppuchino"));
    }

    [Fact]
    public void the_doodle_menu_adds_a_doodle_to_the_shovel_or_discards_some()
    {
        game g = new game().hosted();
        // Called directly to put 3 of doodle index 1 into the inventory before its context menu is
        // opened.
        containers_manager.instance.add_item_to_containers(1, 1, 3);
        g.run("rclick doodle#2");
        Assert.Equal("Sun Doodle", g.show("doodle_cntx_menu.doodle_name_txt"));
        Assert.Equal("3", g.show("doodle_cntx_menu.doodle_count_txt"));
        Assert.Equal("•Yield: 3", g.show("doodle_cntx_menu.doodle_yield_txt"));
        Assert.Equal("•Amount : 1", g.show("doodle_cntx_menu.discard_count_txt"));
        // Adding to the shovel takes one from the stack, 3 to 2, and records index 1 as the tool's
        // doodle.
        g.run("click doodle_cntx_menu add_to_shovel", "wait 0.5");
        Assert.Equal(2, containers_manager.instance.doodles_[1].count);
        Assert.Equal(1, game.save.local_data.tool_doodle);
        Assert.Equal("Sun Doodle", g.show("player_visual_manager.doodle_image.sprite"));
        // Discarding the 2 that remain, chosen on the slider, empties the stack in both the
        // manager and the save.
        g.run("rclick doodle#2", "set discard_slider 2", "click doodle_cntx_menu discard_doodle", "wait 0.5");
        Assert.Equal(0, containers_manager.instance.doodles_[1].count);
        Assert.Equal(0, game.save.local_data.doodles[1]);
    }

    [Fact]
    public void the_menu_key_opens_and_closes_the_player_menu_with_its_tabs_and_texts()
    {
        game g = new game().signed_up();
        // The first menu press comes before any session exists; once hosted, the menu must still
        // be hidden.
        g.run("press menu", "type network_manager_other.ip_input 127.0.0.1", "click network_manager_other host_start", "wait 1");
        Assert.Contains("(hidden)", g.show("player_menu_manager.ui_menu"));
        // The XP and bones set here appear in the menu texts the next time it opens.
        g.run("set save_manager.local_data.player_xp 2500", "set save_manager.local_data.player_bones 42", "press menu");
        Assert.Contains("(shown)", g.show("player_menu_manager.ui_menu"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(manager.instance.player_mov_script_ref.isFrozen);
        Assert.Equal("2500", g.show("player_menu_manager.player_xp_txt"));
        Assert.Equal("42", g.show("player_menu_manager.bones_txt"));
        g.run("click player_menu_manager switch_to_tab 2");
        // Only the tab chosen by index 2 is active.
        Assert.Equal(new[] { false, false, true }, player_menu_manager.instance.tabs.Select(t => t.activeSelf).ToArray());
        g.run("press menu");
        Assert.Contains("(hidden)", g.show("player_menu_manager.ui_menu"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(manager.instance.player_mov_script_ref.isFrozen);
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void item_messages_and_value_popups_are_shown_then_gone()
    {
        game g = new game().hosted();
        // An amount of 0 gives a message with no count or sign, while 5 with '-' prints both; the
        // popup gets its colour as a tag.
        g.run("click item_msg_manager create_msg_obj - Treats 5", "click item_msg_manager create_msg_obj + Bones 0", "click value_change_popUp call_a_dmg_popUp 00FF00 +3 0,0,0 0");
        Assert.Equal(new[] { "Treats (5)-", "Bones" }, Object.FindObjectsOfType<item_msg>().Select(m => m.item_name_txt.text + m.item_change_txt.text).ToArray());
        Assert.Equal("<#00FF00>+3", Object.FindObjectOfType<pop_up_refs>().txt_.text);
        // The popup is gone after 2 s while both messages remain; one more second removes the
        // messages.
        g.run("wait 2");
        Assert.Empty(Object.FindObjectsOfType<pop_up_refs>());
        Assert.Equal(2, Object.FindObjectsOfType<item_msg>().Length);
        g.run("wait 1");
        Assert.Empty(Object.FindObjectsOfType<item_msg>());
    }

    [Fact]
    public void chat_posts_plain_text_to_every_client_and_fades()
    {
        game g = new game().hosted().mobs_held_off();
        g.run("press Chat");
        Assert.True(communication_manager.instance.isTyping);
        // After a second of typing, the chat panel has faded in to an alpha of 0.6 to 0.7.
        g.run("wait 1");
        Assert.InRange(me.GetComponent<communication_manager>().chatUI.GetComponent<UnityEngine.UI.Image>().color.a, 0.6f, 0.7f);
        // Markup stays literal: the message is wrapped in noparse, and its inner closing noparse
        // tag is split with a zero-width space so it cannot end the wrapper early.
        g.run("click communication_manager Send hi </noparse><b>all");
        Assert.Equal("\n<noparse>[pompom]: hi </\u200Bnoparse><b>all</noparse>", me.GetComponent<communication_manager>().chat_txt.text);
        Assert.False(communication_manager.instance.isTyping);
        // A message of spaces only is not posted, so one newline remains; after 30 s the panel has
        // faded to transparent.
        g.run("click communication_manager Send   ", "wait 30");
        Assert.Equal(1, me.GetComponent<communication_manager>().chat_txt.text.Count(c => c == '\n'));
        Assert.InRange(me.GetComponent<communication_manager>().chatUI.GetComponent<UnityEngine.UI.Image>().color.a, 0f, 0.01f);
    }

    [Fact]
    public void a_client_sends_its_chat_through_the_server()
    {
        game g = new game().signed_up("rex");
        g.run("click server_entry call_join_server", "wait 1");
        // The client's Send logs the server call and comes back into its own chat text.
        Assert.Contains("Client-Chat-Call", g.run("click communication_manager Send woof"));
        Assert.Equal("\n<noparse>[rex]: woof</noparse>", me.GetComponent<communication_manager>().chat_txt.text);
    }

    [Fact]
    public void settings_apply_to_the_player_and_are_kept()
    {
        game g = new game().hosted();
        // Slider values are applied at once: master 0.1 reaches the mixer as 20·log10(0.1) = -20
        // dB and music 0.5 as 20·log10(0.5) ≈ -6.02 dB.
        g.run("set fov_slider 90", "set sens_slider 25", "set master_slider 0.1", "set music_slider 0.5");
        Assert.Equal(90f, me.GetComponent<player_action_manager>().camera_ref.fieldOfView);
        Assert.Equal(25f, manager.instance.player_camera_mov_ref.mouse_Sens);
        Assert.Equal(-20f, Object.FindObjectOfType<settings_manager>().mixer.values["Master"], 2);
        Assert.Equal(-6.02f, Object.FindObjectOfType<settings_manager>().mixer.values["music"], 2);
        // The fov and music values are also written to PlayerPrefs, so they outlast the session.
        Assert.Equal(90f, PlayerPrefs.GetFloat("fov_value"));
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("music_value"));
    }

    [Fact]
    public void the_character_editor_shows_the_picked_hair_and_colours()
    {
        game g = new game();
        // No session is needed; the editor's option values alone switch the shown hair style and
        // the materials.
        g.run("set hair_style_opt.value 1", "set hair_color_opt.value 2", "set skin_tone_opt.value 1");
        Assert.Contains("(hidden)", g.show("player_editor.hair_styles[0]"));
        Assert.Contains("(shown)", g.show("player_editor.hair_styles[1]"));
        Assert.Contains("[hair_black]", g.show("player_editor.hair_renderers[1]"));
        Assert.Contains("[body_0, body_1, body_2, skin_tan]", g.show("player_editor.body_renderer"));
    }
}
