// Stand-in for Unity's player loop: the frame runner that the host and the tests drive in game time (Awake,
// Start, Update, LateUpdate, coroutines, Invoke, delayed Destroy, physics, scene loads), with a single-threaded
// SynchronizationContext drained every frame so async script methods resume on the loop. Own code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitUntil : YieldInstruction
    {
        internal System.Func<bool> predicate;
        public WaitUntil(System.Func<bool> predicate) { this.predicate = predicate; }
    }
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal System.Func<bool> ready;
        internal bool done;
    }

    public static class Runner
    {
        /// <summary>
        /// Every frame advances game time by this fixed amount, however long the frame takes in
        /// real time; Unity's Time.deltaTime varies with the real frame time.
        /// </summary>
        public const float delta_time = 0.02f;
        //exceptions thrown by script callbacks, logged as Unity does; a test can assert there were none
        public static int exceptions;

        class frame_loop : SynchronizationContext
        {
            public Queue<(SendOrPostCallback, object)> posted = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (posted) posted.Enqueue((d, state)); }
            public override void Send(SendOrPostCallback d, object state) => d(state);
        }

        static readonly frame_loop context = new frame_loop();
        static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> to_awake = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static List<(Object target, float due)> destroys = new List<(Object, float)>();
        static List<System.Action> next_frame_work = new List<System.Action>();
        static int building;
        internal static readonly Dictionary<int, (string name, System.Action build)> scenes = new Dictionary<int, (string, System.Action)>();
        static (int index, bool network)? pending_scene;
        internal static int active_scene;

        //a fresh world: no objects, no pending work, game time at zero; PlayerPrefs and the services' data read from their files, as at a start of the program
        public static void reset()
        {
            objects.Clear(); to_awake.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); next_frame_work.Clear();
            building = 0; pending_scene = null; exceptions = 0;
            Time.time = 0; Time.frameCount = 0;
            lock (context.posted) context.posted.Clear();
            PlayerPrefs.load();
            Cursor.lockState = CursorLockMode.None;
            RenderSettings.fogColor = Color.gray;
            InputSystem.InputAction.enabled_actions.Clear();
            Unity.Netcode.NetworkManager.reset();
            Unity.Services.Authentication.AuthenticationService.load();
            Unity.Services.CloudSave.CloudSaveService.load();
            Unity.Services.Leaderboards.LeaderboardsService.load();
        }

        //runs work with the frame loop as the SynchronizationContext, so an async script method started here resumes on the loop
        public static void in_loop(System.Action work)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try { work(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        public static void run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / delta_time));
            for (int i = 0; i < frames; i++) step();
        }

        public static void step() => in_loop(frame);

        static void frame()
        {
            Time.frameCount++;
            Time.time += delta_time;
            List<System.Action> work = next_frame_work;
            next_frame_work = new List<System.Action>();
            foreach (System.Action action in work) safe(action);
            // Physics steps exactly once a frame, ahead of Start and Update; Unity's
            // fixed-timestep loop runs it zero or more times per frame, depending on how much time
            // has passed.
            Physics.simulate();
            List<MonoBehaviour> behaviours = live_behaviours().ToList();
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && runs(b)) { b.started = true; call(b, "Start"); }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && runs(b)) call(b, "Update");
            foreach (Component c in live_objects().SelectMany(g => g.components).OfType<IFrameUpdated>().Cast<Component>().ToList())
                if (!c.destroyed && c.gameObject.activeInHierarchy) safe(((IFrameUpdated)c).frame_update);
            run_coroutines();
            foreach (var invoke in invokes.Where(i => i.due <= Time.time + 0.0001f).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.owner.destroyed) call(invoke.owner, invoke.method);
            }
            drain();
            foreach (MonoBehaviour b in behaviours)
                if (b.started && runs(b)) call(b, "LateUpdate");
            foreach (var destroy in destroys.Where(d => d.due <= Time.time + 0.0001f).ToList())
            {
                destroys.Remove(destroy);
                destroy_now(destroy.target);
            }
            if (pending_scene.HasValue) load_scene_now();
        }

        static void drain()
        {
            int count;
            lock (context.posted) count = context.posted.Count;
            for (int i = 0; i < count; i++)
            {
                (SendOrPostCallback callback, object state) item;
                lock (context.posted) item = context.posted.Dequeue();
                safe(() => item.callback(item.state));
            }
        }

        static bool runs(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        public static void safe(System.Action action)
        {
            try { action(); }
            catch (System.Exception e)
            {
                exceptions++;
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        //calls a script's message method (Awake, Start, Update, OnTriggerEnter, an Invoke or an animation event) if it has one
        internal static void call(MonoBehaviour target, string method, params object[] args)
        {
            var key = (target.GetType(), method, args.Length);
            if (!messages.TryGetValue(key, out MethodInfo info))
                messages[key] = info = find_message(target.GetType(), method, args.Length);
            if (info != null) safe(() => info.Invoke(target, args));
        }
        static readonly Dictionary<(System.Type, string, int), MethodInfo> messages = new Dictionary<(System.Type, string, int), MethodInfo>();

        static MethodInfo find_message(System.Type type, string method, int count)
        {
            for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                // A method counts only if it takes exactly as many parameters as are passed, so an
                // OnCollisionEnter declared without a parameter is not called here, though Unity
                // calls that form too.
                MethodInfo info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == count);
                if (info != null) return info;
            }
            return null;
        }

        internal static void register(GameObject go) => objects.Add(go);
        public static IEnumerable<GameObject> live_objects() => objects.Where(g => !g.destroyed && !g.transform.root.gameObject.prefab);
        static IEnumerable<MonoBehaviour> live_behaviours() => live_objects().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => !b.destroyed);

        //a prefab: an asset that Instantiate copies; it is not part of any scene and never runs
        public static GameObject make_prefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        internal static void begin_build() => building++;
        internal static void end_build()
        {
            if (--building > 0) return;
            List<MonoBehaviour> queued = to_awake;
            to_awake = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in queued) awake(b);
        }
        internal static void added(Component component)
        {
            if (!(component is MonoBehaviour b)) return;
            if (building > 0) to_awake.Add(b);
            else awake(b);
        }
        static void awake(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed || b.gameObject.transform.root.gameObject.prefab || !b.gameObject.activeInHierarchy) return;
            b.awoken = true;
            call(b, "Awake");
        }
        internal static void awake_hierarchy(GameObject go)
        {
            if (building > 0) { to_awake.AddRange(go.GetComponents<MonoBehaviour>()); }
            else foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) awake(b);
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) awake_hierarchy(child.gameObject);
        }

        public static void next_frame(System.Action work) => next_frame_work.Add(work);

        internal static Coroutine start_coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            advance(coroutine);
            return coroutine;
        }

        static void advance(Coroutine coroutine)
        {
            coroutine.ready = null;
            while (coroutine.stack.Count > 0 && !coroutine.done)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool more = false;
                safe(() => more = top.MoveNext());
                if (!more) { coroutine.stack.Pop(); continue; }
                int frame_started = Time.frameCount;
                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        float due = Time.time + wait.seconds;
                        coroutine.ready = () => Time.time + 0.0001f >= due;
                        return;
                    case WaitUntil until:
                        coroutine.ready = until.predicate;
                        return;
                    case IEnumerator nested:
                        coroutine.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        coroutine.ready = () => other.done;
                        return;
                    default:
                        coroutine.ready = () => Time.frameCount > frame_started;
                        return;
                }
            }
            coroutine.done = true;
        }

        static void run_coroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy) coroutine.done = true;
                if (coroutine.done) { coroutines.Remove(coroutine); continue; }
                bool ready = false;
                safe(() => ready = coroutine.ready == null || coroutine.ready());
                if (ready) advance(coroutine);
            }
        }

        internal static void stop_coroutines(MonoBehaviour owner, IEnumerator routine, Coroutine which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && (routine == null || c.routine == routine) && (which == null || c == which)))
                c.done = true;
        }

        internal static void invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Time.time + time));

        internal static void destroy_later(Object target, float delay) => destroys.Add((target, Time.time + delay));

        internal static void destroy_now(Object target)
        {
            if (target.destroyed) return;
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) destroy_now(child.gameObject);
                foreach (Component component in go.components.ToList()) destroy_component(component);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (target is Component component)
            {
                destroy_component(component);
                component.gameObject.components.Remove(component);
            }
            else target.destroyed = true;
        }

        static void destroy_component(Component component)
        {
            // Only OnDestroy is sent; Unity first sends OnDisable to an enabled behaviour on an
            // active object that is being destroyed.
            if (component is MonoBehaviour b && b.awoken) call(b, "OnDestroy");
            safe(component.on_destroyed);
            component.destroyed = true;
        }

        //SceneManager's part: scenes registered by the host, loaded at the end of the frame
        public static void register_scene(int index, string name, System.Action build) => scenes[index] = (name, build);
        internal static void load_scene(int index, bool network) => pending_scene = (index, network);

        public static void load_scene_now()
        {
            (int index, bool network) = pending_scene.Value;
            pending_scene = null;
            foreach (GameObject go in objects.Where(g => !g.destroyed && g.transform.parent == null && !g.prefab && !g.persistent && !(network && g.network_kept)).ToList())
                destroy_now(go);
            objects.RemoveAll(g => g.destroyed);
            active_scene = index;
            begin_build();
            scenes[index].build();
            end_build();
            scene_loaded?.Invoke(index);
        }
        internal static event System.Action<int> scene_loaded;
    }

    //a built-in component with work of its own each frame (NavMeshAgent, Animator events)
    internal interface IFrameUpdated
    {
        void frame_update();
    }
}
