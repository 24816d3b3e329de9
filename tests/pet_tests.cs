/*
 * xUnit facts for the pet panel, equipping pets by scrolling, the four pet abilities and evolution
 * rolls, each on a fresh hosted world from the game helper. The two static helpers read the local
 * player's health and ability managers through the NetworkManager singleton, so they only hold
 * once a host or a join has spawned that player. Values are seeded with set commands or by writing
 * the save directly, then read back through show or the managers' own fields.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class pet_tests
{
    static player_health_manager health => NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<player_health_manager>();
    static player_ability_manager abilities => NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<player_ability_manager>();

    [Fact]
    public void the_pet_panel_shows_levels_per_1000_xp_stars_per_200_kills_and_boosted_stats()
    {
        game g = new game().hosted();
        g.run("set save_manager.local_data.pet_xp[0] 2500", "set save_manager.local_data.pet_kill_count[0] 450", "set save_manager.local_data.pet_total_yield_count[1] 199", "click save_manager save_", "wait 1");
        // 2500 xp gives level 3, one level for each full 1000 above level 1, and a pet with no xp
        // shows LVL:1.
        Assert.Equal("LVL:3", g.show("pet_settings.lvl_txt_local[0]"));
        Assert.Equal("LVL:1", g.show("pet_settings.lvl_txt_local[1]"));
        Assert.Equal("DMG:9", g.show("pet_settings.dmg_txt_local[0]"));
        Assert.Equal("YLD:9", g.show("pet_settings.yield_txt_local[0]"));
        Assert.Equal("OH:108", g.show("pet_settings.oh_txt_local[0]"));
        Assert.Equal("Common Pom", g.show("pet_settings.name_txt_local[0]"));
        Assert.Equal("Common Pom", g.show("pet_settings.pet_icon_local[0].sprite"));
        // 450 kills light two of the five stars, one for each full 200, while the second pet's 199
        // yields light none.
        Assert.Equal(new[] { true, true, false, false, false }, pet_settings.instance.stars_manager_local[0].stars.Select(s => s.activeSelf).ToArray());
        Assert.DoesNotContain(pet_settings.instance.stars_manager_local[1].stars, s => s.activeSelf);
    }

    [Fact]
    public void scrolling_equips_the_pets_in_turn_and_the_unequip_key_puts_it_away()
    {
        game g = new game().hosted();
        // Pet id 3 is written into slot 4 straight in the save, so the equipped slot (4) and the
        // shown display (index 3) differ and can be told apart.
        game.save.local_data.pet_id[4] = 3;
        g.run("press scrollPetRight");
        Assert.Equal(4, abilities.currentPetEquiped);
        Assert.True(abilities.iS_A_PetEquiped);
        Assert.Contains("(shown)", g.show("player_ability_manager.displayPets[3]"));
        // The ability labels follow the equipped pet: pet 3's four names here, and pet 0's after
        // scrolling back.
        Assert.Equal(new[] { "Royal Pounce", "Crown Slam", "Jewel Throw", "Royal Howl" }, abilities.ab_ui_txt.Select(t => t.text).ToArray());
        g.run("press scrollPetLeft", "wait 1.1");
        Assert.Equal(0, abilities.currentPetEquiped);
        Assert.Equal(new[] { "Pom Slash", "Bone Slam", "Bone Throw", "Bark Beam" }, abilities.ab_ui_txt.Select(t => t.text).ToArray());
        Assert.Contains("(shown)", g.show("player_ability_manager.displayPets[0]"));
        Assert.Contains("(hidden)", g.show("player_ability_manager.displayPets[3]"));
        // Unequipping clears the flag, sets the animator's equip_pet to false and hides the first
        // ability slider.
        g.run("press unequip_pets");
        Assert.False(abilities.iS_A_PetEquiped);
        Assert.Contains("equip_pet: False", g.show("player_ability_manager.animator"));
        Assert.Contains("(hidden)", g.show("player_ability_manager.ab_ui_slider[0].gameObject"));
    }

    [Fact]
    public void a_melee_ability_costs_sp_runs_through_its_animation_event_then_cools_down()
    {
        game g = new game().hosted();
        // Pressing ability 1 after the 2-second wait leaves 80 SP.
        g.run("wait 2", "press petAb1");
        Assert.Equal(80, health.sp);
        Assert.Contains("ab_melee: trigger", g.show("player_ability_manager.animator"));
        // The projectile is not there on the press but exists 0.3 seconds later, after the
        // ability's animation event.
        Assert.Empty(Object.FindObjectsOfType<projectile_logic>());
        g.run("wait 0.3");
        Assert.Single(Object.FindObjectsOfType<projectile_logic>());
        // The slider's maximum is 1 at first and 2 by 1.2 seconds later, with the value between 1
        // and 2. After 2 more seconds the value is back at 0.
        Assert.Equal(1f, abilities.ab_ui_slider[0].maxValue);
        g.run("wait 1.2");
        Assert.Equal(2f, abilities.ab_ui_slider[0].maxValue);
        Assert.InRange(abilities.ab_ui_slider[0].value, 1f, 2f);
        g.run("press petAb1");
        // Pressing again during the cool-down leaves SP between 80 and 90.
        Assert.InRange(health.sp, 80, 90);
        g.run("wait 2");
        Assert.Equal(0f, abilities.ab_ui_slider[0].value);
    }

    [Fact]
    public void an_ability_without_enough_sp_does_nothing()
    {
        game g = new game().hosted();
        // With 4 SP the press of ability 3 spends nothing and throws nothing.
        g.run("wait 2", "set player_health_manager.sp 4", "press petAb3");
        Assert.Equal(4, health.sp);
        Assert.Empty(Object.FindObjectsOfType<projectile_logic>());
    }

    [Fact]
    public void the_area_attack_slam_empties_a_field_into_the_casters_bones()
    {
        game g = new game().hosted().mobs_held_off();
        // The slam moves field A's 100 bones into the caster's total and sets the field's capacity
        // to 0. The slam object is gone 4 seconds later.
        g.run("goto field_A", "press petAb2", "wait 3");
        Assert.Equal(100, game.save.local_data.player_bones);
        Assert.Equal("0", g.show("field_A.farming_area_script.capacity"));
        Assert.Contains("(shown)", g.show("falling_slam(Clone).falling_attack_ability.slam_vfx"));
        g.run("wait 4");
        Assert.Empty(Object.FindObjectsOfType<falling_attack_ability>());
        // The same slam, cast by a client that joined, also shows its effect.
        g = new game().signed_up("rex");
        g.run("click server_entry call_join_server", "wait 1", "goto field_A", "press petAb2", "wait 4");
        Assert.Contains("(shown)", g.show("falling_slam(Clone).falling_attack_ability.slam_vfx"));
    }

    [Fact]
    public void the_projectile_throw_hits_a_mob_for_100_and_the_raycast_throw_casts()
    {
        game g = new game().hosted();
        // A mob set to 150 health drops to 50 from the thrown projectile's 100, and the projectile
        // is gone after the hit.
        g.run("wait 5.5", "set Bonehound(Clone).entity_ai.health_net 150", "goto Bonehound(Clone)", "press petAb3", "wait 0.3");
        Assert.Equal("50", g.show("Bonehound(Clone).entity_ai.health_net"));
        Assert.Empty(Object.FindObjectsOfType<projectile_logic>());
        // The raycast ability leaves SP between 80 and 90 and raises no exception.
        g.run("wait 1.5", "press petAb4");
        Assert.InRange(health.sp, 80, 90);
        Assert.Equal(0, Runner.exceptions);
    }

    [Fact]
    public void an_evolution_roll_pays_treats_and_replaces_the_pet()
    {
        game g = new game().hosted();
        g.run("wait 2", "set save_manager.local_data.player_treats 1500", "set save_manager.local_data.pet_xp[2] 3000");
        // One roll costs 1000 of the 1500 treats. It shows the evolution panel with the new pet's
        // name and rarity and one ribbon per rarity step, resets the slot's xp and posts a Treats
        // (1000) message.
        string output = g.run("click evl_manager evl_chance_roll 2");
        Assert.Equal(500, game.save.local_data.player_treats);
        Assert.Contains("(shown)", g.show("evl_manager.evl_panel"));
        all_pets_data pet = pet_settings.instance.all_pets_data_ref[game.save.local_data.pet_id[2]];
        Assert.NotEqual(0, pet.pet_id);
        Assert.Equal(pet.pet_name, g.show("evl_manager.name_txt_local_evl"));
        Assert.Equal(pet.pet_rarity, g.show("evl_manager.rarity_txt_local_evl"));
        Assert.Equal(pet.rarity_id, evl_manager_ribbons().Count(r => r.activeSelf));
        Assert.Equal(0, game.save.local_data.pet_xp[2]);
        Assert.Contains("Treats (1000)", Object.FindObjectsOfType<item_msg>().Select(m => m.item_name_txt.text));
        Assert.Contains("\"player_treats\":500", output);
        // A second later the pet panel names the new pet in slot 2.
        g.run("wait 1");
        Assert.Equal(pet.pet_name, g.show("pet_settings.name_txt_local[2]"));
        //a table that only the first tier weighs: every draw lands in it
        Object.FindObjectOfType<evl_manager>().rarity_table = new[] { 1f, 0, 0, 0, 0, 0 };
        // With only the first tier weighted, the roll gives pet id 1.
        g.run("set save_manager.local_data.player_treats 1000", "click evl_manager evl_chance_roll 2");
        Assert.Equal(1, game.save.local_data.pet_id[2]);
    }

    static GameObject[] evl_manager_ribbons() => Object.FindObjectOfType<evl_manager>().ribbons;

    [Fact]
    public void an_evolution_roll_without_enough_treats_does_nothing()
    {
        game g = new game().hosted();
        // 999 treats is one short of a roll's 1000, so the treats, the pet and the panel all stay
        // as they were.
        g.run("set save_manager.local_data.player_treats 999", "click evl_manager evl_chance_roll 2");
        Assert.Equal(999, game.save.local_data.player_treats);
        Assert.Equal(0, game.save.local_data.pet_id[2]);
        Assert.Contains("(hidden)", g.show("evl_manager.evl_panel"));
    }

    [Fact]
    public void the_reroll_toggles_roll_again_until_their_rarity_or_the_treats_run_out()
    {
        game g = new game().hosted();
        // With till_legendary set, rolls repeat while the treats last, so the run stops at pet id
        // 4 or with fewer than 1000 treats left.
        g.run("set save_manager.local_data.player_treats 100000", "set till_legendary true", "click evl_manager evl_chance_roll 1");
        Assert.True(game.save.local_data.player_treats < 100000 - 1000 || game.save.local_data.pet_id[1] == 4);
        Assert.True(game.save.local_data.pet_id[1] == 4 || game.save.local_data.player_treats < 1000);
        // With till_special set, 3000 treats pay for three rolls, so the run stops at pet id 6 or
        // with all 3000 spent.
        g.run("set till_legendary false", "set till_special true", "set save_manager.local_data.player_treats 3000", "click evl_manager evl_chance_roll 1");
        Assert.True(game.save.local_data.pet_id[1] == 6 || game.save.local_data.player_treats == 0);
    }

    [Fact]
    public void specific_evolution_with_a_negative_index_evolves_that_pet_as_ancient()
    {
        game g = new game().hosted();
        // A slot given as -3 evolves slot 3 to pet id 5, shown as Mythic Pom with five ribbons
        // lit.
        g.run("click evl_manager specific_evl -3 5 false");
        Assert.Equal(5, game.save.local_data.pet_id[3]);
        Assert.Equal("Mythic Pom", g.show("evl_manager.name_txt_local_evl"));
        Assert.Equal(5, evl_manager_ribbons().Count(r => r.activeSelf));
    }
}
