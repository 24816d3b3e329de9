// The host's part of Unity: the build's scene list (0 menu, 1 world), the scenes' objects with their inspector
// values, the prefabs and the data assets. Art is blank placeholders; references that carry meaning are wired here.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// build_assets fills the static fields once per start, and both scene builders read them, so every
/// scene build wires the same data assets and prefabs.
/// </summary>
public static class scenes
{
    /// <summary>
    /// in each data array the position equals the id field set on the asset (container_id,
    /// doodle_ID, pet_id), so an id can index the array directly.
    /// </summary>
    static container_data[] containers;
    static doodle_data[] doodles;
    static all_pets_data[] pets;
    /// <summary>
    /// pets 0 to 2 use pet_abilities and pets 3 to 6 use royal_abilities.
    /// </summary>
    static ability_set pet_abilities, royal_abilities;
    /// <summary>
    /// made once each through Runner.make_prefab and handed to the managers that spawn them.
    /// </summary>
    static GameObject player_prefab, doodle_prefab, msg_prefab, popup_prefab, slam_prefab, star_prefab, attack_prefab;
    static GameObject[] mob_prefabs;

    //the world at the menu (scene 0), with PlayerPrefs and the services' data as kept in their files
    public static void start()
    {
        Runner.reset();
        // the static flag on discord_controller is cleared before the menu scene adds a
        // discord_controller again.
        discord_controller.instanceExists = false;
        // assets must come before the scenes are registered: build_player reads containers and
        // pets, and build_menu reads the prefabs.
        build_assets();
        // each scene has both an index and a name, so host's load command can use either.
        Runner.register_scene(0, "menu", build_menu);
        Runner.register_scene(1, "world", build_world);
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Runner.load_scene_now();
    }

    // ---------------- helpers: objects as the editor would hold them
    static GameObject obj(string name, Transform parent, bool active = true, string tag = "Untagged")
    {
        // the tag is given at creation; SetParent with false keeps the object's local transform
        // under its parent, so a later localPosition is relative to that parent.
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }
    /// <summary>
    /// a world-space position and a BoxCollider of the given size; with trigger set, the box marks
    /// an area to enter rather than a solid block.
    /// </summary>
    static GameObject at(string name, Transform parent, Vector3 position, Vector3 size, string tag = "Untagged", bool trigger = false)
    {
        GameObject go = obj(name, parent, true, tag);
        go.transform.position = position;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }
    static T add<T>(string name, Transform parent, bool active = true) where T : Component => obj(name, parent, active).AddComponent<T>();
    static TMP_Text text(string name, Transform parent) => add<TMP_Text>(name, parent);
    static Slider slider(string name, Transform parent, float max = 1f)
    {
        Slider s = add<Slider>(name, parent);
        s.maxValue = max;
        return s;
    }
    /// <summary>
    /// calls make with 0 up to count - 1 and collects the results in order.
    /// </summary>
    static T[] many<T>(int count, System.Func<int, T> make) => Enumerable.Range(0, count).Select(make).ToArray();
    /// <summary>
    /// the asset's name is set, and find and format use it to show which asset is in use.
    /// </summary>
    static T asset<T>(string name) where T : ScriptableObject
    {
        T a = ScriptableObject.CreateInstance<T>();
        a.name = name;
        return a;
    }
    /// <summary>
    /// material, sprite and clip carry only a name, which is what format prints for them.
    /// </summary>
    static Material mat(string name) => new Material { name = name };
    static Sprite sprite(string name) => new Sprite { name = name };
    static AudioClip clip(string name) => new AudioClip { name = name };

    // ---------------- data assets and prefabs
    static void build_assets()
    {
        // each tuple is (name, loot luck, damage, yield), and the position becomes container_id,
        // so Stick is 0, Puppuchino 1 and Iron 2.
        containers = new[] { ("Stick", 1, 1, 1), ("Puppuchino", 0, 0, 0), ("Iron", 3, 4, 2) }.Select((c, i) =>
        {
            container_data d = asset<container_data>(c.Item1);
            d.itemName = c.Item1; d.container_id = i; d.itemLootLuck = c.Item2; d.itemDamage = c.Item3; d.itemYield = c.Item4;
            d.containterIcon = sprite(c.Item1);
            return d;
        }).ToArray();
        // doodle 0 is Blank with zero stats; the fields can only give doodles 1 and 2.
        doodles = new[] { ("Blank", 0, 0, 0), ("Sun Doodle", 5, 2, 3), ("Moon Doodle", 8, 1, 1) }.Select((c, i) =>
        {
            doodle_data d = asset<doodle_data>(c.Item1);
            d.doodle_ID = i; d.doodle_Name = c.Item1; d.itemLootLuck = c.Item2; d.itemDamage = c.Item3; d.itemYield = c.Item4;
            d.doodle_Icon = sprite(c.Item1);
            return d;
        }).ToArray();
        string[] rarities = { "Common", "Uncommon", "Rare", "Epic", "Legendary", "Mythic", "Special" };
        // pet i has rarity i, and its stats grow with i; pet 2 is "Rare Pom" with damage 3, karma
        // 2, defense 3, oh 300 and yield 3.
        pets = many(7, i =>
        {
            all_pets_data p = asset<all_pets_data>("pet_" + i);
            p.pet_id = i; p.rarity_id = i; p.pet_rarity = rarities[i]; p.pet_name = rarities[i] + " Pom";
            p.pet_dmg = 1 + i; p.pet_karma = i; p.pet_defense = 1 + i; p.pet_oh = 100 * (i + 1); p.pet_yield = 1 + i;
            p.pet_icon = sprite(p.pet_name);
            return p;
        });

        // one projectile prefab serves the melee and throw abilities of both sets.
        GameObject projectile = Runner.make_prefab(at("bone_projectile", null, Vector3.zero, Vector3.one * 0.3f));
        projectile.AddComponent<Rigidbody>();
        projectile.AddComponent<projectile_logic>();
        pet_abilities = abilities("pom_abilities", new[] { "Pom Slash", "Bone Slam", "Bone Throw", "Bark Beam" }, projectile);
        royal_abilities = abilities("royal_abilities", new[] { "Royal Pounce", "Crown Slam", "Jewel Throw", "Royal Howl" }, projectile);

        // a RectTransform, so inventory doodle entries are UI elements, each with a counter text
        // and an icon.
        doodle_prefab = Runner.make_prefab(new GameObject("doodle_obj", typeof(RectTransform)));
        doodle d_ = doodle_prefab.AddComponent<doodle>();
        d_.item_counter = text("counter", doodle_prefab.transform);
        d_.icon = add<Image>("icon", doodle_prefab.transform);

        msg_prefab = Runner.make_prefab(new GameObject("item_msg"));
        item_msg m = msg_prefab.AddComponent<item_msg>();
        m.item_name_txt = text("name", msg_prefab.transform);
        m.item_change_txt = text("sign", msg_prefab.transform);

        popup_prefab = Runner.make_prefab(new GameObject("popup"));
        popup_prefab.AddComponent<pop_up_refs>().txt_ = text("value", popup_prefab.transform);

        // the falling slam is the only entry of manager.ab_obj_List, which area abilities reach
        // through ab_obj_id 0; its vfx child starts inactive.
        slam_prefab = Runner.make_prefab(at("falling_slam", null, Vector3.zero, new Vector3(2, 1, 2)));
        slam_prefab.AddComponent<Rigidbody>();
        slam_prefab.AddComponent<NetworkObject>();
        falling_attack_ability slam = slam_prefab.AddComponent<falling_attack_ability>();
        slam.audio_source = slam_prefab.AddComponent<AudioSource>();
        slam.slam_sfx = clip("slam");
        slam.slam_vfx = obj("slam_vfx", slam_prefab.transform, false);

        // a trigger tagged damage_area with damage 15; the boss uses it for its attacks and its
        // area defence.
        attack_prefab = Runner.make_prefab(at("boss_attack", null, Vector3.zero, new Vector3(3, 3, 3), "damage_area", true));
        attack_prefab.AddComponent<damage_area_logic>().damage = 15;
        attack_prefab.AddComponent<NetworkObject>();

        // gravity is off on the star. Its model starts shown, while the explosion and damage area
        // children start inactive.
        star_prefab = Runner.make_prefab(at("starfall_star", null, Vector3.zero, Vector3.one));
        star_prefab.AddComponent<Rigidbody>().useGravity = false;
        star_prefab.AddComponent<NetworkObject>();
        starfall_star_logic star = star_prefab.AddComponent<starfall_star_logic>();
        star.audio_source = star_prefab.AddComponent<AudioSource>();
        star.explosion_sfx = clip("explosion");
        star.star_model_obj = obj("star_model", star_prefab.transform);
        star.explosion_obj = obj("explosion", star_prefab.transform, false);
        star.dmg_area = obj("star_dmg_area", star_prefab.transform, false);
        star.t_speed = 0.3f;

        // each tuple is (name, level, max health), and the position becomes mob_id, so Bonehound
        // King is 1, the mob_ID that quest_ gives quests.
        mob_prefabs = new[] { ("Bonehound", 1, 4), ("Bonehound King", 3, 12), ("Mole", 1, 6), ("Mole King", 3, 14), ("Angel", 5, 20) }
            .Select((m_, i) => mob(i, m_.Item1, m_.Item2, m_.Item3)).ToArray();
        // the player is built last because its tool materials and per-pet arrays are sized from
        // containers and pets.
        player_prefab = build_player();
    }

    //an ability set: one ability of each kind (melee, played as type 0 through its animation event; area attack, projectile throw, raycast throw)
    static ability_set abilities(string name, string[] names, GameObject projectile)
    {
        // SP costs are 20, 30, 10 and 10 and cooldowns 2, 3, 1 and 1 across the four slots.
        projectile_throw_ability melee = asset<projectile_throw_ability>(names[0]);
        melee.name_ = names[0]; melee.type = 0; melee.sp_cost = 20; melee.activeTime = 1; melee.cooldownTime_ = 2; melee.throw_force = 15; melee.projectile = projectile;
        area_attack_ability area = asset<area_attack_ability>(names[1]);
        // ab_obj_id 0 indexes manager.ab_obj_List, where build_menu puts the slam prefab.
        area.name_ = names[1]; area.type = 1; area.sp_cost = 30; area.activeTime = 1; area.cooldownTime_ = 3; area.ab_obj_id = 0; area.area_dur = 6;
        projectile_throw_ability throw_ = asset<projectile_throw_ability>(names[2]);
        throw_.name_ = names[2]; throw_.type = 1; throw_.sp_cost = 10; throw_.activeTime = 0.5f; throw_.cooldownTime_ = 1; throw_.throw_force = 25; throw_.throw_up_force = 1; throw_.projectile = projectile;
        raycast_throw_ability ray = asset<raycast_throw_ability>(names[3]);
        ray.name_ = names[3]; ray.type = 1; ray.sp_cost = 10; ray.activeTime = 0.5f; ray.cooldownTime_ = 1;
        ability_set set = asset<ability_set>(name);
        set.abs = new ability[] { melee, area, throw_, ray };
        // only slot 0 names a clip, "ab_melee", which build_player gives an
        // onAnimationTriggerAction event at 0.3.
        set.abs_anim = new[] { "ab_melee", "", "", "" };
        // four zeros, one per ability slot.
        set.mastery_requiremnt = new int[4];
        return set;
    }

    static GameObject mob(int id, string name, int lvl, int health)
    {
        // spaces become underscores in the object name, so "Bonehound King" is found as
        // Bonehound_King; every mob is tagged hostile.
        GameObject go = Runner.make_prefab(at(name.Replace(' ', '_'), null, Vector3.zero, new Vector3(1, 2, 1), "hostile"));
        go.AddComponent<NetworkObject>();
        go.AddComponent<NavMeshAgent>();
        entity_ai ai = go.AddComponent<entity_ai>();
        ai.mob_name = name; ai.mob_id = id; ai.mob_lvl = lvl; ai.mob_maxHealth = health; ai.mob_damage = 5; ai.mob_karma = 3;
        ai.mob_range = 3; ai.mob_alert_range = 25; ai.mob_attack_delay = 1f;
        // two loot entries: item 1 once at chance 100, and item 2 twice at chance 50.
        ai.mob_loot_table = new List<lootTable> { new lootTable { lootType = 0, itemID = 1, lootAmount = 1, lootChance = 100 }, new lootTable { lootType = 0, itemID = 2, lootAmount = 2, lootChance = 50 } };
        ai.audio_source = go.AddComponent<AudioSource>();
        ai.attack_sfx = clip("bite"); ai.death_sfx = clip("whimper"); ai.gib_sfx = clip("gib");
        ai.model_ref = obj("model", go.transform);
        // the animator sits on the model child, not on the mob root.
        ai.animator = ai.model_ref.AddComponent<Animator>();
        ai.gib_stain_vfx = add<ParticleSystem>("gib_stain", go.transform);
        // each mob has its own health bar, health count and info texts.
        ai.health_bar = slider("health_bar", go.transform);
        ai.health_count_txt = text("health_count", go.transform);
        ai.info_txt = text("info", go.transform);
        return go;
    }

    // ---------------- the player prefab (NetworkConfig.PlayerPrefab)
    static GameObject build_player()
    {
        // tagged Player; the manager scripts below are all on this root object.
        GameObject p = Runner.make_prefab(new GameObject("player") { tag = "Player" });
        CharacterController cc = p.AddComponent<CharacterController>();
        p.AddComponent<NetworkObject>();
        p.AddComponent<ClientNetworkTransform>();
        player_movement mov = p.AddComponent<player_movement>();
        player_action_manager act = p.AddComponent<player_action_manager>();
        player_health_manager hp = p.AddComponent<player_health_manager>();
        player_visual_manager vis = p.AddComponent<player_visual_manager>();
        player_ability_manager ab = p.AddComponent<player_ability_manager>();
        communication_manager chat = p.AddComponent<communication_manager>();
        Transform t = p.transform;

        mov.ground_Check = obj("ground_check", t).transform;
        // the ground check sits 1 m below the player's origin.
        mov.ground_Check.localPosition = new Vector3(0, -1, 0);
        mov.woosh_air = clip("woosh");
        mov.speed_fx = obj("speed_fx", t, false);
        mov.air_sfx = obj("air_sfx", t, false);

        // the chain is camera_rig (0.6 m up) → head → camera, with ray_point, the ability spawn
        // point and hands under the camera. host's go_to aims from ray_point and turns through the
        // rig's player_camera_movement.
        GameObject rig = obj("camera_rig", t);
        rig.transform.localPosition = new Vector3(0, 0.6f, 0);
        player_camera_movement look = rig.AddComponent<player_camera_movement>();
        // the rig turns the player body through this reference.
        look.char_body = t;
        GameObject head = obj("head", rig.transform);
        head.AddComponent<headbob>().p_mov = mov;
        GameObject cam = obj("camera", head.transform);
        Camera camera = cam.AddComponent<Camera>();
        camera_Shake shake = cam.AddComponent<camera_Shake>();
        Transform ray_point = obj("ray_point", cam.transform).transform;
        Transform ab_point = obj("ability_spawn_point", cam.transform).transform;
        // abilities spawn 2 m in front of the camera.
        ab_point.localPosition = new Vector3(0, 0, 2f);
        GameObject hands = obj("hands", cam.transform);
        hands.AddComponent<hand_shake_fx>();
        GameObject hands_model = obj("hands_model", hands.transform);
        Animator hands_anim = hands_model.AddComponent<Animator>();
        animation_action_manager anim_events = hands_model.AddComponent<animation_action_manager>();
        anim_events.slash_fx = add<ParticleSystem>("slash_fx", hands_model.transform);
        anim_events.block_fx = add<ParticleSystem>("block_fx", hands_model.transform);
        anim_events.slash_sfx = clip("slash"); anim_events.block_sfx = clip("block");
        anim_events.ab_manager = ab;
        //the clips' animation events
        hands_anim.add_event("swing", 0.25f, "call_slash_fx");
        hands_anim.add_event("quick", 0.5f, "call_slash_fx");
        // the type-0 melee ability is tied to this event on "ab_melee", the clip named in slot 0
        // of each ability set.
        hands_anim.add_event("ab_melee", 0.3f, "onAnimationTriggerAction");
        GameObject tool = obj("tool", hands_model.transform);
        vis.tool_mesh_filter = tool.AddComponent<MeshFilter>();
        vis.tool_mesh_renderer = tool.AddComponent<MeshRenderer>();
        // one tool material per container in container order, so material i goes with container_id
        // i.
        vis.all_tool_mats = containers.Select(c => mat("tool_" + c.itemName)).ToArray();

        GameObject body = obj("body", t);
        vis.body = body.AddComponent<SkinnedMeshRenderer>();
        vis.animator = body.AddComponent<Animator>();
        vis.accesories = new[] { obj("hat", body.transform), obj("collar", body.transform) };
        body.AddComponent<AudioSource>();
        body.AddComponent<animation_sfx_player>().sfx_list = new[] { clip("step"), clip("jump") };
        // the int is the sfx_list index: walk plays "step" (0) and jump plays "jump" (1).
        vis.animator.add_event("walk", 0.1f, "play_sfx", 0);
        vis.animator.add_event("jump", 0f, "play_sfx", 1);
        vis.username_ = text("username", t);

        //the player's own UI
        GameObject ui = obj("player_ui", t);
        act.player_ui = ui;
        act.state_txt = text("state_txt", ui.transform);
        act.dmg_stack_txt = text("dmg_stack_txt", ui.transform);
        act.ray_point = ray_point;
        // a mask with only layer 31 set.
        act.ignoreLayer = 1 << 31;
        act.camera_rig_ref = rig;
        act.camera_ref = camera;
        act.cam_shake_ref = shake;
        act.ability_manager_ref = ab;
        act.health_Manager_ref = hp;
        act.dig_clip = clip("dig");
        act.animator = hands_anim;
        act.swing_anim = "swing"; act.dig_anim = "dig"; act.collide_anim = "collide"; act.quick_anim = "quick";
        // the swing clip lasts 0.6 s and the dig clip 0.5 s.
        act.swing_anim_clip = new AnimationClip { name = "swing", length = 0.6f };
        act.dig_anim_clip = new AnimationClip { name = "dig", length = 0.5f };

        hp.health_bar = slider("health_bar", ui.transform);
        hp.krm_bar = slider("karma_bar", ui.transform);
        hp.health_state_txt = text("health_state_txt", ui.transform);
        hp.sp_bar = slider("sp_bar", ui.transform);
        hp.sp_state_txt = text("sp_state_txt", ui.transform);
        hp.defense_txt = text("defense_txt", ui.transform);
        hp.karma_txt = text("karma_txt", ui.transform);
        hp.external_anim = vis.animator;
        hp.hands_anim_ect = new[] { hands };
        // three buff slots, parallel in order to the three effect objects built next:
        // death_immunity, fire_immunity and karma.
        hp.Buffs_N_DeBuffs = new int[3];
        hp.Buffs_N_DeBuffs_ref = new[] { "death_immunity", "fire_immunity", "karma" }.Select(n =>
        {
            effect e = add<effect>("effect_" + n, ui.transform);
            e.duration_txt = text("duration", e.transform);
            e.duration_slider_bar = slider("duration_bar", e.transform);
            return e;
        }).ToArray();
        hp.safezone_icon = obj("safezone_icon", ui.transform, false);
        vis.doodle_image = add<Image>("tool_doodle_icon", ui.transform);

        // four slots, one per ability in a set, each slider carrying its own text child.
        ab.ab_ui_slider = many(4, i => slider("ability_slider_" + i, ui.transform));
        ab.ab_ui_txt = many(4, i => text("ability_txt_" + i, ab.ab_ui_slider[i].transform));
        // one hidden display object per pet, in pet order.
        ab.displayPets = many(pets.Length, i => obj("display_pet_" + i, hands.transform, false));
        ab.animator = hands_anim;
        // one ability set per pet: indices 0 to 2 get pet_abilities and the rest get
        // royal_abilities.
        ab.ability_sets_ = many(pets.Length, i => i < 3 ? pet_abilities : royal_abilities);
        ab.ability_spawn_point = ab_point;
        ab.camera_ = cam.transform;

        GameObject chat_ui = obj("chat", ui.transform);
        // a fully transparent image.
        chat_ui.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        chat.chatUI = chat_ui;
        chat.chat_txt = text("chat_txt", chat_ui.transform);
        chat.inputField = add<TMP_InputField>("chat_input", chat_ui.transform);
        return p;
    }

    // ---------------- scene 0: the menu, with the persistent root
    static void build_menu()
    {
        // every menu-scene system hangs under this root with the dontDestroy component.
        GameObject root = new GameObject("dontDestroy");
        root.AddComponent<dontDestroy>();
        Transform r = root.transform;
        add<UnityEngine.EventSystems.EventSystem>("EventSystem", r);

        GameObject net = obj("NetworkManager", r);
        NetworkManager nm = net.AddComponent<NetworkManager>();
        net.AddComponent<UnityTransport>();
        // joining clients spawn from the player prefab; server_scene "world" matches the name
        // registered for scene 1.
        nm.NetworkConfig.PlayerPrefab = player_prefab;
        nm.server_scene = "world";

        //the UI
        GameObject canvas = obj("canvas", r);
        canvas.AddComponent<Canvas>();
        Transform c = canvas.transform;
        GameObject menu_panel = obj("menu_panel", c);
        GameObject server_list = obj("server_list", c);
        GameObject sign_in = obj("sign_in_panel", c);
        server_instance_info server = add<server_instance_info>("server_entry", server_list.transform);
        server.server_name_txt = text("server_name", server.transform);
        server.server_desc_txt = text("server_desc", server.transform);
        server.server_info_txt = text("server_info", server.transform);
        server.server_name_txt.text = "Pom Fields";
        // the one server entry points at the loopback address.
        server.ip_adress_ = "127.0.0.1";
        // the gameplay UI starts hidden, and the HUD pieces built below (inventory, quest panel,
        // settings, messages) sit under it.
        GameObject gameplay = obj("gameplay_ui", c, false);
        Transform g = gameplay.transform;

        network_manager_other other = add<network_manager_other>("network_manager_other", r);
        other.gameObject.AddComponent<NetworkObject>();
        // "world" matches the name of scene 1.
        other.scenes = new[] { "world" };
        other.ip_input = add<TMP_InputField>("ip_input", menu_panel.transform);
        // the menu, server list and sign-in panels.
        other.ui_list = new[] { menu_panel, server_list, sign_in };
        other.gameplay_ui = gameplay;
        other.server_warning = obj("server_warning", c, false);

        manager m = add<manager>("manager", r);
        m.gameObject.AddComponent<NetworkObject>();
        m.enemy_List = mob_prefabs;
        m.ab_obj_List = new[] { slam_prefab };
        // two spawn points, at (0, 1.1, 0) and (4, 1.1, 0); host's join places clients relative to
        // the first.
        m.spawn_points = many(2, i => obj("spawn_point_" + i, m.transform).transform).ToList();
        for (int i = 0; i < 2; i++) m.spawn_points[i].position = new Vector3(i * 4, 1.1f, 0);
        m.gameplay_UI = gameplay;
        m.ban_msg = obj("ban_msg", c, false);

        save_manager save = add<save_manager>("save_manager", r);
        save.save_txt = obj("save_indicator", g, false);

        auth_Manager auth = add<auth_Manager>("auth_Manager", r);
        auth.sign_in_panel = sign_in;
        auth.error_msg_txt = text("error_msg_txt", sign_in.transform);
        auth.username_input = add<TMP_InputField>("username_input", sign_in.transform);
        auth.password_input = add<TMP_InputField>("password_input", sign_in.transform);
        auth.discord_token_input = add<TMP_InputField>("discord_token_input", sign_in.transform);

        leaderboards_manager boards = add<leaderboards_manager>("leaderboards_manager", r);
        // one leaderboard id with its matching text, in the same order.
        boards.board_ids = new[] { "mtc" };
        boards.boards_txt = new[] { text("leaderboard_mtc", c) };

        GameObject inventory = obj("inventory", g);
        containers_manager cm = add<containers_manager>("containers_manager", r);
        // item_puppuchino shares the containers manager's object.
        item_puppuchino puppuchino = cm.gameObject.AddComponent<item_puppuchino>();
        cm.container_data = containers;
        cm.doodle_data = doodles;
        // one container per data asset under the inventory, named container_Stick,
        // container_Puppuchino and container_Iron.
        cm.containers_ = containers.Select(d =>
        {
            container box = add<container>("container_" + d.itemName, inventory.transform);
            box.containerData = d;
            box.item_counter = text("counter", box.transform);
            return box;
        }).ToArray();
        // index 1 is the Puppuchino container, and using it calls the puppuchino component.
        cm.containers_[1].used_item.AddListener(puppuchino.onUseItem);
        cm.doodle_obj = doodle_prefab;
        cm.doodle_parent_object = obj("doodles", inventory.transform).transform;
        GameObject find_window = obj("doodle_find_window", g);
        cm.doodle_animation_window = find_window.AddComponent<Animator>();
        cm.doodle_animation_icon_ref = add<Image>("doodle_find_icon", find_window.transform);
        cm.doodle_sfx = clip("doodle_found");
        // 2 and a two-slot array, one per hamster soul (ids 0 and 1) in the world scene.
        cm.hamstersoul_data = 2;
        cm.hamstersoul_ = new int[2];

        quest_manager qm = add<quest_manager>("quest_manager", r);
        // one, matching the single quest_master built in the world scene.
        qm.npc_in_game = 1;
        qm.panel = obj("quest_panel", g, false);
        qm.title = text("quest_title", qm.panel.transform);
        qm.description = text("quest_description", qm.panel.transform);
        qm.progress_bar = slider("quest_progress_bar", qm.panel.transform);
        qm.progress_text = text("quest_progress_txt", qm.panel.transform);

        //pet panel and evolution (evl_manager reads pet_settings on its own object)
        GameObject pet_panel = obj("pet_panel", g);
        pet_settings ps = add<pet_settings>("pet_settings", r);
        evl_manager evl = ps.gameObject.AddComponent<evl_manager>();
        ps.all_pets_data_ref = pets;
        // the pet panel has five slots; each field below is a parallel array of five, indexed by
        // slot.
        ps.pet_icon_local = many(5, i => add<Image>("pet_icon_" + i, pet_panel.transform));
        // five texts named after n with the slot index, such as pet_name_0 through pet_name_4.
        TMP_Text[] pet_texts(string n) => many(5, i => text(n + "_" + i, pet_panel.transform));
        ps.name_txt_local = pet_texts("pet_name");
        ps.lvl_txt_local = pet_texts("pet_lvl");
        ps.dmg_txt_local = pet_texts("pet_dmg");
        ps.karma_txt_local = pet_texts("pet_karma");
        ps.defense_txt_local = pet_texts("pet_defense");
        ps.oh_txt_local = pet_texts("pet_oh");
        ps.yield_txt_local = pet_texts("pet_yield");
        ps.rarity_txt_local = pet_texts("pet_rarity");
        // five star managers with five hidden stars each.
        ps.stars_manager_local = many(5, i =>
        {
            pet_star_manager stars = add<pet_star_manager>("pet_stars_" + i, pet_panel.transform);
            stars.stars = many(5, s => obj("star_" + s, stars.transform, false));
            return stars;
        });
        // each evolution tier holds the one pet of that rarity, from pets[1] for uncommon to
        // pets[6] for special.
        evl.pet_data_uncommon = new[] { pets[1] };
        evl.pet_data_rare = new[] { pets[2] };
        evl.pet_data_epic = new[] { pets[3] };
        evl.pet_data_legendary = new[] { pets[4] };
        evl.pet_data_mythic = new[] { pets[5] };
        evl.pet_data_special = new[] { pets[6] };
        evl.evl_panel = obj("evl_panel", g, false);
        // six hidden ribbons.
        evl.ribbons = many(6, i => obj("ribbon_" + i, evl.evl_panel.transform, false));
        evl.name_txt_local_evl = text("evl_name", evl.evl_panel.transform);
        evl.dmg_txt_local_evl = text("evl_dmg", evl.evl_panel.transform);
        evl.karma_txt_local_evl = text("evl_karma", evl.evl_panel.transform);
        evl.defense_txt_local_evl = text("evl_defense", evl.evl_panel.transform);
        evl.oh_txt_local_evl = text("evl_oh", evl.evl_panel.transform);
        evl.yield_txt_local_evl = text("evl_yield", evl.evl_panel.transform);
        evl.rarity_txt_local_evl = text("evl_rarity", evl.evl_panel.transform);
        evl.tillLegendary = add<Toggle>("till_legendary", evl.evl_panel.transform);
        evl.tillMythic = add<Toggle>("till_mythic", evl.evl_panel.transform);
        // tillJackOfAllTrades is the toggle named till_special.
        evl.tillJackOfAllTrades = add<Toggle>("till_special", evl.evl_panel.transform);

        item_msg_manager msgs = add<item_msg_manager>("item_msg_manager", r);
        msgs.item_msg_obj = msg_prefab;
        msgs.item_msg_parent = obj("item_msgs", g).transform;
        add<value_change_popUp>("value_change_popUp", r).obj_to_spawn = popup_prefab;

        game_load_manager load = add<game_load_manager>("game_load_manager", r);
        load.loading_screen = obj("loading_screen", c, false);
        load.progress_bar = slider("loading_bar", load.loading_screen.transform);
        load.current_action_txt = text("loading_txt", load.loading_screen.transform);

        doodle_cntx_menu cntx = add<doodle_cntx_menu>("doodle_cntx_menu", r);
        cntx.cntx_menu_obj = obj("doodle_menu", g, false);
        cntx.canvas = canvas.GetComponent<Canvas>();
        Transform dm = cntx.cntx_menu_obj.transform;
        cntx.doodle_name_txt = text("doodle_name", dm);
        cntx.doodle_count_txt = text("doodle_count", dm);
        cntx.doodle_lootluck_txt = text("doodle_lootluck", dm);
        cntx.doodle_dmg_txt = text("doodle_dmg", dm);
        cntx.doodle_yield_txt = text("doodle_yield", dm);
        cntx.discard_count_txt = text("discard_count", dm);
        cntx.discard_Slider = slider("discard_slider", dm);
        // whole numbers, so the discard count can only be an integer.
        cntx.discard_Slider.wholeNumbers = true;

        player_menu_manager pm = add<player_menu_manager>("player_menu_manager", r);
        pm.ui_menu = obj("player_menu", c, false);
        pm.player_xp_txt = text("player_xp", pm.ui_menu.transform);
        pm.player_lvl_txt = text("player_lvl", pm.ui_menu.transform);
        pm.treats_txt = text("treats", pm.ui_menu.transform);
        pm.bones_txt = text("bones", pm.ui_menu.transform);
        // three tabs, with stats shown first and pets and settings hidden.
        pm.tabs = new[] { obj("tab_stats", pm.ui_menu.transform), obj("tab_pets", pm.ui_menu.transform, false), obj("tab_settings", pm.ui_menu.transform, false) };

        // settings_manager is created under gameplay_ui, which starts inactive.
        settings_manager settings = add<settings_manager>("settings_manager", g);
        Transform st = pm.tabs[2].transform;
        // the FOV slider runs from 60 to 120; the sensitivity slider has a maximum of 50 and
        // starts at 10.
        settings.fov_slider = slider("fov_slider", st, 120);
        settings.fov_slider.minValue = 60;
        settings.sens_slider = slider("sens_slider", st, 50);
        settings.sens_slider.value = 10;
        settings.mixer = new AudioMixer { name = "master_mixer" };
        settings.master_slider = slider("master_slider", st);
        settings.sfx_slider = slider("sfx_slider", st);
        settings.music_slider = slider("music_slider", st);
        // the volume sliders run from 0.0001 to 1 and start at 1.
        foreach (Slider s in new[] { settings.master_slider, settings.sfx_slider, settings.music_slider }) { s.minValue = 0.0001f; s.value = 1; }
        // the listeners drop the slider value; the volume ones pass channel 0 for master, 1 for
        // sfx and 2 for music.
        settings.fov_slider.onValueChanged.AddListener(v => settings.change_fov());
        settings.sens_slider.onValueChanged.AddListener(v => settings.change_sens());
        settings.master_slider.onValueChanged.AddListener(v => settings.change_volume(0));
        settings.sfx_slider.onValueChanged.AddListener(v => settings.change_volume(1));
        settings.music_slider.onValueChanged.AddListener(v => settings.change_volume(2));

        add<AudioSource>("play_SFX", r).gameObject.AddComponent<play_SFX>();
        music_manager music = add<AudioSource>("music_manager", r).gameObject.AddComponent<music_manager>();
        // two clips, day first and night second.
        music.music_ = new[] { clip("day_theme"), clip("night_theme") };
        add<discord_controller>("discord_controller", r).applicationID = 1;

        player_editor editor = add<player_editor>("player_editor", r);
        editor.body_renderer = add<SkinnedMeshRenderer>("editor_body", editor.transform);
        // four body materials.
        editor.body_renderer.materials = many(4, i => mat("body_" + i));
        // two hair styles, with only the first active.
        editor.hair_styles = many(2, i => obj("hair_" + i, editor.transform, i == 0));
        editor.hair_renderers = editor.hair_styles.Select(h => h.AddComponent<MeshRenderer>()).ToArray();
        editor.hair_colors = new[] { mat("hair_brown"), mat("hair_white"), mat("hair_black") };
        editor.skin_tones = new[] { mat("skin_light"), mat("skin_tan"), mat("skin_dark") };
        editor.hair_style_opt = add<TMP_Dropdown>("hair_style_opt", c);
        editor.hair_color_opt = add<TMP_Dropdown>("hair_color_opt", c);
        editor.skin_tone_opt = add<TMP_Dropdown>("skin_tone_opt", c);
        // each dropdown's new index goes straight to the matching editor handler.
        editor.hair_style_opt.onValueChanged.AddListener(editor.OnHairStyleValueChanged);
        editor.hair_color_opt.onValueChanged.AddListener(editor.OnHairColorValueChanged);
        editor.skin_tone_opt.onValueChanged.AddListener(editor.OnSkinToneValueChanged);
    }

    // ---------------- scene 1: the world (network_manager_other.scenes[0])
    static void build_world()
    {
        // a 400 by 400 box whose top face is at y 0.
        at("ground", null, new Vector3(0, -0.5f, 0), new Vector3(400, 1, 400));
        GameObject canvas = obj("world_canvas", null);
        Transform c = canvas.transform;

        for (int i = 0; i < 2; i++)
        {
            // field_A at (-6, 0.5, 8) and field_B at (-14, 0.5, 8), each 4 m square.
            // farming_land_ID follows the loop index, so field B is 1, and yield is 5 and 10. The
            // farm_area tag makes go_to aim at the top face.
            GameObject field = at("field_" + (char)('A' + i), null, new Vector3(-6 - 8 * i, 0.5f, 8), new Vector3(4, 1, 4), "farm_area");
            field.AddComponent<NetworkObject>();
            farming_area_script f = field.AddComponent<farming_area_script>();
            f.farming_land_ID = i; f.time_before_fill = 2; f.amount_per_fill = 10; f.max_Capacity = 100; f.farming_yield_from_field = 5 + 5 * i;
            // only doodles 1 and 2 can be found; Blank is left out.
            f.all_possible_doodles = new[] { doodles[1], doodles[2] };
            f.mat_states = new[] { mat("soil"), mat("burned"), mat("glitched") };
            f.model_ref = obj("soil_model", field.transform);
        }

        GameObject npc = at("quest_npc", null, new Vector3(10, 1, 8), new Vector3(1, 2, 1), "quest_npc");
        quest_master qm = npc.AddComponent<quest_master>();
        // raising call_quest calls the npc's own call_quest_give.
        qm.call_quest.AddListener(qm.call_quest_give);
        qm.npc_name = "Old Pom"; qm.npc_ID = 0;
        qm.npc_camera = obj("npc_camera", npc.transform, false);
        qm.npc_animator = npc.AddComponent<Animator>();
        qm.quest_accept = clip("quest_accept");
        qm.dialouge_obj = obj("dialogue", c, false);
        qm.name_txt = text("dialogue_name", qm.dialouge_obj.transform);
        qm.dialouge_txt = text("dialogue_txt", qm.dialouge_obj.transform);
        qm.continue_txt_btn = add<Button>("continue_btn", qm.dialouge_obj.transform);
        // five quests, one for each kind used; the last three numbers are the required amount, xp
        // and treats.
        qm.quests = new[]
        {
            quest_(npc, "Bone Collector", "Dig 20 bones from the fields.", new[] { "Hello, pup!", "Dig me some bones." }, new[] { "wave", "" }, quest_Type.bone_gather, 20, 500, 100),
            quest_(npc, "Lost Souls", "Find a hamster soul.", new[] { "Something squeaks in the fields..." }, new[] { "" }, quest_Type.hamptersoul_find, 1, 200, 50),
            quest_(npc, "Field B Harvest", "Dig 30 bones from field B.", new[] { "Field B is full of bones." }, new[] { "" }, quest_Type.specific_bone_gather, 30, 300, 60),
            quest_(npc, "Pest Control", "Defeat 3 mobs.", new[] { "Mobs are digging up my fields!" }, new[] { "wave" }, quest_Type.mobs_kill, 3, 400, 80),
            quest_(npc, "The King", "Defeat the Bonehound King.", new[] { "Their king leads them." }, new[] { "" }, quest_Type.specific_mob_kill, 1, 800, 150),
        };

        // the exchange npc is just a box with its component.
        at("exchange_npc", null, new Vector3(14, 1, 8), new Vector3(1, 2, 1)).AddComponent<currency_exchange_npc>();
        market_npc market = at("market_npc", null, new Vector3(18, 1, 8), new Vector3(1, 2, 1)).AddComponent<market_npc>();
        // one display material per container, in container order.
        market.display_materials = containers.Select(d => mat("display_" + d.itemName)).ToArray();
        market.doodle_image = add<Image>("market_doodle", c);
        market.display_tool = add<MeshRenderer>("display_tool", market.transform);
        market.display_tool.materials = new[] { mat("handle"), mat("head") };
        GameObject market_ui = obj("market_ui", c, false);
        market.market_objs = new[] { market_ui };
        market.item_change_menu = obj("item_change_menu", market_ui.transform);
        market.accept_craft_btn = obj("accept_craft_btn", market_ui.transform);
        market.stats_txts_refs = many(3, i => text("market_stat_" + i, market_ui.transform));
        market.treat_cost_txt = text("treat_cost", market_ui.transform);
        market.material_cost_txt = text("material_cost", market_ui.transform);
        market.tool_icon_refs = many(3, i => add<Image>("tool_icon_" + i, market_ui.transform));

        // two souls, at x -10 and -6 with z -10, holding ids 0 and 1.
        for (int i = 0; i < 2; i++)
            at("hamster_soul_" + i, null, new Vector3(-10 + 4 * i, 1, -10), Vector3.one).AddComponent<hamstersoul>().hamstersoul_id = i;

        GameObject spawner = obj("mob_spawner", null);
        spawner.transform.position = new Vector3(0, 1, 40);
        spawner.AddComponent<NetworkObject>();
        enemy_spawner es = spawner.AddComponent<enemy_spawner>();
        // enemy_obj 0 indexes manager.enemy_List, which is Bonehound; spawns spread up to 5 m
        // either way on x and z from the spawner at (0, 1, 40).
        es.enemy_obj = 0; es.timer_before_spawn = 5; es.maxSpawn = 3; es.till_boss = 2;
        es.Min_x = -5; es.Max_x = 5; es.Min_z = -5; es.Max_z = 5;

        // the boss stands at z 90, tagged hostile, and uses the boss_attack prefab for its attacks
        // and its area defence.
        GameObject boss = at("boss", null, new Vector3(0, 2, 90), new Vector3(4, 4, 4), "hostile");
        boss.AddComponent<NetworkObject>();
        boss_behaviour b = boss.AddComponent<boss_behaviour>();
        b.attacks_ = new[] { attack_prefab };
        b.area_defense_attack = attack_prefab;
        b.bossbar_ui = obj("boss_bar_ui", c, false);
        b.boss_bar = slider("boss_bar", b.bossbar_ui.transform);
        b.boss_bar_title = text("boss_bar_title", b.bossbar_ui.transform);
        b.titlePhase1 = "Circus Master"; b.titlePhase2 = "Circus Master, Enraged";
        b.phase2fx = obj("phase2_fx", boss.transform);
        b.model_ = add<MeshRenderer>("boss_model", boss.transform);
        b.all_model_states = new[] { mat("boss_calm"), mat("boss_enraged") };
        b.attack_range = 30;
        // 30 health in phase one and 20 in phase two.
        b.phase1health = 30; b.phase2health = 20;

        // trigger areas: a safe zone, a damage area dealing 25 (the boss attack deals 15) and a
        // shake area.
        at("safe_zone", null, new Vector3(-30, 1, -20), new Vector3(8, 4, 8), "safezone", true);
        at("damage_area", null, new Vector3(30, 1, -20), new Vector3(4, 4, 4), "damage_area", true).AddComponent<damage_area_logic>().damage = 25;
        at("shake_area", null, new Vector3(0, 1, -30), new Vector3(6, 4, 6), "shake_area", true);

        GameObject sun = obj("sun", null);
        sun.AddComponent<Light>();
        weather_cycle weather = add<weather_cycle>("weather_cycle", null);
        weather.gameObject.AddComponent<NetworkObject>();
        weather.dL_ = sun;
        // the sun is rotated between 50° about x for day and -30° for night, over a 60-unit cycle.
        weather.day_time = Quaternion.Euler(50, 0, 0);
        weather.night_time = Quaternion.Euler(-30, 0, 0);
        weather.event_txt = text("event_txt", c);
        weather.time_for_cycle = 60;

        starfall_event starfall = add<starfall_event>("starfall_event", null);
        starfall.gameObject.AddComponent<NetworkObject>();
        starfall.starfall_star_obj = star_prefab;
        // stars fall from a height of 30.
        starfall.falling_height = 30;

        // the circus dog and the watcher are plain objects carrying only their script.
        GameObject dog = obj("circus_dog", null);
        dog.transform.position = new Vector3(0, 1, 70);
        dog.AddComponent<circus_dog>();
        GameObject watcher = obj("watcher_npc", null);
        watcher.transform.position = new Vector3(6, 1, -6);
        watcher.AddComponent<look_at_player>();
    }

    static quest_giver quest_(GameObject npc, string title, string description, string[] lines, string[] moves, quest_Type type, int required, int xp, int treats)
    {
        // each quest giver is a child of the npc, named "quest_" plus the title.
        quest_giver giver = add<quest_giver>("quest_" + title, npc.transform);
        // the quest object the giver already holds is filled in place.
        quest q = giver.quest;
        q.npc_ID = 0; q.title = title; q.description = description; q.dialouge = lines; q.dialouge_moves = moves;
        // the reward lists give one of item 1.
        q.xpReward = xp; q.treatsReward = treats; q.rewardID = 0; q.rewardsIDs = new[] { 1 }; q.rewardsAmount = new[] { 1 };
        q.quest_Type.quest_type = type;
        q.quest_Type.requiredAmount = required;
        q.quest_Type.field_ID = 1; //field B and the Bonehound King: read only by the specific kinds
        q.quest_Type.mob_ID = 1;
        return giver;
    }
}
