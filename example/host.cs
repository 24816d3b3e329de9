// The host's commands: the player's hands (clicks, typing, keys, mouse) and eyes (show), one command a line.
// Each command runs, then the world runs one frame (wait runs as many as it takes).
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// the command in progress writes its answers to output, and run points Debug.output at the same
/// writer, so one string holds both the answer and the log lines in the order they happened.
/// </summary>
public class host
{
    /// <summary>
    /// instance members of any visibility, so path can reach private inspector fields and
    /// properties as well as public ones.
    /// </summary>
    const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// a fresh writer per run call; execute, set and go_to write to it, so it only means something
    /// while run is on the stack.
    /// </summary>
    StringWriter output;

    //runs one command line and returns what it printed (its own answer and the log lines meanwhile)
    public string run(string line)
    {
        // a new writer for every call keeps each command's printout apart from the last one.
        output = new StringWriter();
        Debug.output = output;
        // any exception is caught inside the delegate and printed as "error: ...", so a bad
        // command still reaches the frame step and the restore below; reflection wraps what an
        // invoked method throws in TargetInvocationException, so its inner message is the one
        // shown.
        Runner.in_loop(() =>
        {
            try { execute(line.Trim()); }
            catch (System.Exception e) { output.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message); }
        });
        // one frame runs after every command, including failing and unknown ones.
        Runner.step();
        // log lines written between commands go back to the console until the next run.
        Debug.output = System.Console.Out;
        return output.ToString();
    }

    void execute(string line)
    {
        // words come from single spaces with empty entries dropped, and rest joins them again with
        // one space, so "type chat_input hi   there" types "hi there".
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // blank lines and lines beginning with # do nothing, so # works as a comment marker.
        if (words.Length == 0 || line.StartsWith("#")) return;
        string rest(int from) => string.Join(" ", words.Skip(from));
        switch (words[0])
        {
            case "click":
                // a hidden target is refused before anything runs; with only a name, the Button's
                // onClick listeners are invoked directly, otherwise the third word names a public
                // method and the words after it are its arguments.
                if (!component_of<Component>(find(words[1])).gameObject.activeInHierarchy) throw new System.Exception(words[1] + " is hidden");
                if (words.Length == 2) component_of<Button>(find(words[1])).onClick.Invoke();
                else click(find(words[1]), words[2], words.Skip(3).ToArray());
                break;
            // type and set are the same command; both go through set below.
            case "type": set(words[1], rest(2)); break;
            case "set": set(words[1], rest(2)); break;
            // press holds the action at 1 for the extra frame stepped here and releases it before
            // run's own closing step, so the action is down for exactly one frame.
            case "press":
                InputAction.send(words[1], 1f, true, false);
                Runner.step();
                InputAction.send(words[1], 0f, false, true);
                break;
            case "hold": InputAction.send(words[1], 1f, true, false); break;
            case "release": InputAction.send(words[1], 0f, false, true); break;
            // the movement vector stays in effect until the next move; "move 0 0" sends zero with
            // the same final flag release uses, so it ends the movement the way release ends a
            // key.
            case "move": InputAction.send("movement", new Vector2(number(words[1]), number(words[2])), true, words[1] == "0" && words[2] == "0"); break;
            case "look": look(new Vector2(number(words[1]), number(words[2]))); break;
            // each IPointerClickHandler on the target's object gets an event that carries only the
            // right button, with no position or raycast filled in.
            case "rclick":
                foreach (IPointerClickHandler handler in component_of<Component>(find(words[1])).GetComponents<IPointerClickHandler>())
                    handler.OnPointerClick(new PointerEventData { button = PointerEventData.InputButton.Right });
                break;
            case "goto": go_to(component_of<Component>(find(words[1])).transform); break;
            // the count is parsed as a float, so "wait 2.5" is accepted.
            case "wait": Runner.run(number(words[1])); break;
            // show with no argument prints the whole screen summary; with one it describes that
            // object or member.
            case "show": output.WriteLine(words.Length == 1 ? screen() : show(words[1])); break;
            // the new client gets the rest of the line as its username. It is placed 3 m off the
            // first spawn point on x and z, so with spawn point 0 at (0, 1.1, 0) it stands at (3,
            // 1.1, 3). Its stats are then checked with max regeneration, and its client id is
            // printed.
            case "join":
                NetworkObject other = NetworkManager.Singleton.connect_client();
                other.GetComponent<player_visual_manager>().username_player_net.Value = rest(1);
                other.transform.position = manager.instance.spawn_points[0].position + new Vector3(3, 0, 3);
                other.GetComponent<player_health_manager>().call_check_stats(should_Max_Regen: true);
                output.WriteLine($"{rest(1)} joined as client {other.OwnerClientId}");
                break;
            case "load":
                // a number loads by build index ("load 1"), anything else by scene name ("load
                // world").
                if (int.TryParse(words[1], out int index)) UnityEngine.SceneManagement.SceneManager.LoadScene(index);
                else UnityEngine.SceneManagement.SceneManager.LoadScene(words[1]);
                break;
            // quit does nothing here; Program's loop stops after run returns.
            case "quit": break;
            default: output.WriteLine("error: unknown command " + words[0]); break;
        }
    }

    /// <summary>
    /// invariant culture, so "0.5" parses the same under any locale; a malformed number throws and
    /// run prints it as an error.
    /// </summary>
    static float number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // ---------------- finding things: a GameObject name or a component type name, #N for the Nth
    public static object find(string spec)
    {
        // "name#N" picks the Nth match counted from 1; without "#" the first is taken. Object
        // names are tried before component type names, so "Slider#3" with no object named Slider
        // returns the third Slider component among the live objects.
        string[] parts = spec.Split('#');
        int nth = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        var objects = Runner.live_objects().ToList();
        var by_name = objects.Where(g => g.name == parts[0]).ToList();
        // when fewer objects carry the name than N asks for, the search falls back to component
        // types instead of failing.
        if (by_name.Count >= nth) return by_name[nth - 1];
        var by_type = objects.SelectMany(g => g.GetComponents<Component>()).Where(c => c.GetType().Name == parts[0]).ToList();
        if (by_type.Count >= nth) return by_type[nth - 1];
        throw new System.Exception("nothing called " + spec);
    }

    /// <summary>
    /// returns the target itself when it already is a T, the T on it when it is a GameObject, and
    /// null when it is a component of some other type.
    /// </summary>
    static T component_of<T>(object target) where T : class => target as T ?? (target as GameObject)?.GetComponent<T>();

    //OBJ.FIELD.FIELD[i]: the object that holds the last member, and that member
    static (object holder, MemberInfo member, int index) path(string spec)
    {
        // for "player.player_health_manager.health_bar", find gives the player object, the second
        // segment switches to that component, and health_bar becomes the member, with the
        // component as its holder.
        string[] parts = spec.Split('.');
        object current = find(parts[0]);
        object holder = null;
        MemberInfo member = null;
        int index = -1;
        for (int i = 1; i < parts.Length; i++)
        {
            // the previous member is read only when another segment follows, so the last member
            // stays unread and set can assign to it.
            if (member != null) current = read(holder, member, index);
            member = null;
            string name = parts[i].Split('[')[0];
            // a segment naming a component on the current GameObject moves onto that component
            // without becoming a member.
            Component typed = (current as GameObject)?.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == name);
            if (typed != null) { current = typed; continue; }
            // "items[2]" splits on the brackets to give index 2; a segment without brackets gets
            // -1.
            index = parts[i].Contains('[') ? int.Parse(parts[i].Split('[', ']')[1]) : -1;
            // on a GameObject, the holder is the first component with any instance member of that
            // name, so a bare field name finds its component; First throws when none has one.
            holder = current is GameObject go ? go.GetComponents<Component>().First(c => c.GetType().GetMember(name, members).Length > 0) : current;
            member = holder.GetType().GetField(name, members) ?? (MemberInfo)holder.GetType().GetProperty(name, members)
                ?? throw new System.Exception("no field " + name);
        }
        // a path ending on a component step returns that component with no member, and read hands
        // it back unchanged.
        return member == null ? (current, null, -1) : (holder, member, index);
    }

    static object read(object holder, MemberInfo member, int index)
    {
        // with no member the holder is the value, which covers paths that end on an object or
        // component.
        if (member == null) return holder;
        object value = member is FieldInfo f ? f.GetValue(holder) : ((PropertyInfo)member).GetValue(holder);
        // a non-negative index reads one element of the member through IList.
        return index >= 0 ? ((IList)value)[index] : value;
    }

    // ---------------- the hands
    static void click(object target, string method, string[] args)
    {
        // the components are tried in order (or only the given one), and the first with a public
        // instance method of that name is called; later components are not tried once one matches.
        foreach (Component c in target is GameObject go ? go.GetComponents<Component>() : new[] { (Component)target })
        {
            MethodInfo info = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
            if (info == null) continue;
            ParameterInfo[] ps = info.GetParameters();
            // each parameter gets Type.Missing when no word is left and it is optional, so its
            // default applies. A last string parameter gets all remaining words joined. Any other
            // parameter gets its word parsed to its type. For a method taking (int, string), the
            // words "3 hi there" give 3 and "hi there". Too few words for a required parameter
            // throws.
            object[] values = ps.Select((p, i) => i >= args.Length && p.IsOptional ? System.Type.Missing : p.ParameterType == typeof(string) && i == ps.Length - 1 ? string.Join(" ", args.Skip(i)) : parse(args[i], p.ParameterType)).ToArray();
            Runner.safe(() => info.Invoke(c, values));
            return;
        }
        throw new System.Exception("no method " + method);
    }

    void set(string spec, string text)
    {
        // the path is resolved once, and the same holder, member and index serve the read, the
        // write and the echo below.
        var (holder, member, index) = path(spec);
        object current = read(holder, member, index);
        // a GameObject target is edited through its Selectable, or through its TMP_Text when it
        // has no Selectable.
        if (current is GameObject go) current = (object)go.GetComponent<Selectable>() ?? go.GetComponent<TMP_Text>();
        // UI controls get their visible value: a slider's number, a toggle from "true" or "false",
        // or an input field's or label's text.
        switch (current)
        {
            case Slider s: s.value = number(text); break;
            case Toggle t: t.isOn = bool.Parse(text); break;
            case TMP_InputField input: input.text = text; break;
            case TMP_Text label: label.text = text; break;
            // a NetworkVariable is changed through its Value field on the variable object itself,
            // not by replacing the variable. A list element is written back into the list, which
            // is read with index -1, parsing to the element's current runtime type. Any other
            // field or property is assigned, parsed to its declared type.
            default:
                if (current != null && current.GetType().Name.StartsWith("NetworkVariable"))
                {
                    FieldInfo value = current.GetType().GetField("Value");
                    value.SetValue(current, parse(text, value.FieldType));
                }
                else if (index >= 0) ((IList)read(holder, member, -1))[index] = parse(text, current.GetType());
                else if (member is FieldInfo f) f.SetValue(holder, parse(text, f.FieldType));
                else ((PropertyInfo)member).SetValue(holder, parse(text, ((PropertyInfo)member).PropertyType));
                break;
        }
        // the member is read back after the write, so the printout shows the value as it was
        // stored.
        output.WriteLine(spec + " = " + format(read(holder, member, index)));
    }

    /// <summary>
    /// turns command text into a member's type. Enum names must match exactly, a LayerMask comes
    /// from its integer, a Vector3 comes from "x,y,z" ("1,2.5,0" gives (1, 2.5, 0)), and any other
    /// generic type is built and filled from comma-separated items parsed one by one. Everything
    /// else goes through Convert with invariant culture.
    /// </summary>
    static object parse(string text, System.Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return System.Enum.Parse(type, text);
        if (type == typeof(LayerMask)) return (LayerMask)int.Parse(text);
        if (type == typeof(Vector3)) { float[] v = text.Split(',').Select(number).ToArray(); return new Vector3(v[0], v[1], v[2]); }
        if (type.IsGenericType)
        {
            IList list = (IList)System.Activator.CreateInstance(type);
            foreach (string item in text.Split(',')) list.Add(parse(item.Trim(), type.GetGenericArguments()[0]));
            return list;
        }
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    //the mouse moves for one frame
    static void look(Vector2 delta)
    {
        // a nonzero camera delta for one stepped frame, then zero with the release flag, so the
        // turn lasts that single frame.
        InputAction.send("camera", delta, true, false);
        Runner.step();
        InputAction.send("camera", Vector2.zero, false, true);
    }

    //walks up to the thing (two metres from it) and turns the mouse until the eyes face it
    void go_to(Transform target)
    {
        // acts on the local client's player object, so a host or client must already be running.
        GameObject player = NetworkManager.Singleton.LocalClient.PlayerObject.gameObject;
        Collider collider = target.GetComponent<Collider>();
        // the target's collider bounds are used when it has one; otherwise the target is treated
        // as a single point at its position.
        Vector3 min = collider != null ? collider.bounds.min : target.position, max = collider != null ? collider.bounds.max : target.position;
        Vector3 center = (min + max) / 2;
        // the horizontal direction from the target to the player, so the player ends up on the
        // side it already stood on.
        Vector3 away = player.transform.position - center;
        away.y = 0;
        // standing on the centre gives no usable direction, so a fixed one is taken.
        if (away.magnitude < 0.01f) away = Vector3.back;
        // half the wider horizontal extent plus 2 m; a field 4 m wide gives 4/2 + 2 = 4 m from its
        // centre, which is 2 m from its edge.
        float reach = Mathf.Max(max.x - min.x, max.z - min.z) / 2 + 2f;
        Vector3 stand = center + away.normalized * reach;
        // the height is the bottom of the bounds, no lower than 0, plus 1.01; a field whose box
        // spans y 0 to 1 puts the player at y 1.01.
        player.transform.position = new Vector3(stand.x, Mathf.Max(min.y, 0) + 1.01f, stand.z);
        // a frame runs after the move, so the eye transform read next reflects the new position.
        Runner.step();
        Transform eye = player.GetComponent<player_action_manager>().ray_point;
        player_camera_movement camera = player.GetComponent<player_action_manager>().camera_rig_ref.GetComponent<player_camera_movement>();
        Vector3 aim = center - eye.position;
        // for farm fields the aim point lies on the top face, at the spot nearest the eye but kept
        // 0.3 m inside each edge, so the view meets the surface rather than the box's middle.
        if (target.CompareTag("farm_area")) aim = new Vector3(Mathf.Clamp(eye.position.x, min.x + 0.3f, max.x - 0.3f), max.y, Mathf.Clamp(eye.position.z, min.z + 0.3f, max.z - 0.3f)) - eye.position;
        // the signed turn from the body's heading to the target's heading, wrapped into -180..180
        // by DeltaAngle.
        float yaw = Mathf.DeltaAngle(player.transform.eulerAngles.y, Mathf.Atan2(aim.x, aim.z) * Mathf.Rad2Deg);
        // the camera x angle the target needs (negative when it is above) minus the current one,
        // with the current angle first made signed, so 350 counts as -10.
        float pitch = -Mathf.Atan2(aim.y, new Vector2(aim.x, aim.z).magnitude) * Mathf.Rad2Deg - Mathf.DeltaAngle(0, camera.transform.localEulerAngles.x);
        // dividing the angles by mouse_Sens times deltaTime gives the delta for one look frame; a
        // yaw of 90 with sensitivity 10 and deltaTime 0.02 sends 450.
        float per_unit = camera.mouse_Sens * Time.deltaTime;
        look(new Vector2(yaw / per_unit, -pitch / per_unit));
        output.WriteLine($"at {target.name}, {Vector3.Distance(player.transform.position, center):0.0} m");
    }

    // ---------------- the eyes
    static string show(string spec)
    {
        // a dotted spec reads one member through path; otherwise the whole object is described.
        if (spec.Contains('.'))
        {
            var (holder, member, index) = path(spec);
            return spec + " = " + format(read(holder, member, index));
        }
        object target = find(spec);
        // a component target reports the object it sits on; a GameObject target is used as it is.
        GameObject go = component_of<Component>(target)?.gameObject ?? (GameObject)target;
        string text = $"{go.name}: {(go.activeInHierarchy ? "shown" : "hidden")} at {go.transform.position}";
        // a GameObject lists every component, a component lists only itself, and Transforms are
        // skipped because the position is already in the first line.
        foreach (Component c in target is GameObject ? go.GetComponents<Component>() : new[] { (Component)target })
        {
            if (c is Transform) continue;
            text += "\n  " + c.GetType().Name;
            // components defined outside the assembly of UnityEngine.Object list their public
            // instance fields except those holding Unity objects, so null references still appear;
            // the others get one line from format.
            if (c.GetType().Assembly != typeof(Object).Assembly)
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !(f.GetValue(c) is Object)))
                    text += $"\n    {f.Name} = {format(f.GetValue(c))}";
            else text += " " + format(c);
        }
        return text;
    }

    //what the screen holds: the texts shown, the bars, the cursor
    static string screen()
    {
        // only components on objects active in the hierarchy count.
        var shown = Runner.live_objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>());
        // each non-empty text appears as "name: text", each slider as value / max, and then the
        // fog colour and the cursor lock state.
        string text = string.Join("\n", shown.OfType<TMP_Text>().Where(t => t.text != "").Select(t => $"{t.name}: {t.text}"));
        text += "\n" + string.Join("\n", shown.OfType<Slider>().Select(s => $"{s.name}: {format(s)}"));
        return text + "\nfog: " + RenderSettings.fogColor + "\ncursor: " + Cursor.lockState;
    }

    /// <summary>
    /// a switch takes the first matching case in order. So specific components come before the
    /// general Unity object case, which prints only a name, and string comes before IEnumerable,
    /// which would otherwise print a string as a list of characters.
    /// </summary>
    public static string format(object value)
    {
        switch (value)
        {
            case null: return "null";
            case TMP_Text t: return "\"" + t.text + "\"";
            case TMP_InputField i: return "\"" + i.text + "\"";
            // at most two decimals, so 12.5 of 100 prints as "12.5 / 100".
            case Slider s: return $"{s.value:0.##} / {s.maxValue:0.##}";
            case Toggle t: return t.isOn ? "on" : "off";
            case GameObject g: return g.name + (g.activeInHierarchy ? " (shown)" : " (hidden)");
            case Image i: return "sprite " + (i.sprite == null ? "none" : i.sprite.name);
            case Renderer r: return (r.enabled ? "drawn" : "not drawn") + " [" + string.Join(", ", r.materials.Select(m => m == null ? "none" : m.name)) + "]";
            case Light l: return "intensity " + l.intensity;
            case Camera c: return "fov " + c.fieldOfView + (c.enabled ? "" : " (off)");
            case AudioSource a: return $"{(a.clip == null ? "no clip" : a.clip.name)} {(a.isPlaying ? "playing" : "stopped")} volume {a.volume:0.##} pitch {a.pitch:0.##} one-shots [{string.Join(", ", a.one_shots.Select(o => o?.name))}]";
            case Animator a: return "{" + string.Join(", ", a.parameters.Select(p => p.Key + ": " + p.Value)) + "}";
            case Object o: return o.name;
            case LayerMask m: return m.value.ToString();
            case string s: return s;
            // other sequences become bracketed lists, with each item formatted by the same rules.
            case IEnumerable list: return "[" + string.Join(", ", list.Cast<object>().Select(format)) + "]";
        }
        // the Value field is looked up for every remaining value but used only for
        // NetworkVariables, which show their inner value.
        FieldInfo field = value.GetType().GetField("Value");
        if (value.GetType().Name.StartsWith("NetworkVariable")) return format(field.GetValue(value));
        // serializable classes from outside the core library, structs excluded, print their public
        // fields as {name: value}; everything else falls back to invariant-culture text, so 0.5
        // prints with a dot.
        if (value.GetType().IsDefined(typeof(System.SerializableAttribute), false) && value.GetType().Assembly != typeof(object).Assembly && !value.GetType().IsValueType)
            return "{" + string.Join(", ", value.GetType().GetFields().Select(f => f.Name + ": " + format(f.GetValue(value)))) + "}";
        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
