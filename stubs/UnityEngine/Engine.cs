// A stand-in for the engine, which is not rebuilt: the player loop that the host drives. It loads
// the host's levels, and runs frames of 0.02 s: Start, FixedUpdate with the physics step, Update,
// the coroutines, then audio and animation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The host's level builders, by level number.</summary>
        public static Action[] levels;
        /// <summary>Where the engine reports levels, triggers, screenshots, quitting and script errors.</summary>
        public static Action<string> print = delegate { };
        public static bool quit;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static int pendingLevel = -1;
        static int frame;
        static float fixedTime;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float until;
            public int frame;
        }

        public static IEnumerable<GameObject> Objects { get { return objects; } }

        public static GameObject Find(string name)
        {
            return objects.Find(g => g.name == name);
        }

        /// <summary>Takes an object and its children out of the running scene, as a template.</summary>
        public static void MakePrefab(GameObject g)
        {
            g.inScene = false;
            objects.Remove(g);
            foreach (Transform child in g.transform.children) MakePrefab(child.gameObject);
        }

        internal static void Join(GameObject g)
        {
            g.inScene = true;
            objects.Add(g);
            foreach (Transform child in g.transform.children)
            {
                if (!child.gameObject.inScene) Join(child.gameObject);
            }
            Wake(g);
        }

        /// <summary>Awake for the behaviours of an active object and its children, once each.</summary>
        internal static void Wake(GameObject g)
        {
            if (loading || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake", null);
                }
            }
            foreach (Transform child in g.transform.children.ToArray()) Wake(child.gameObject);
        }

        public static void Load(int level)
        {
            foreach (GameObject g in objects) g.inScene = false;
            objects.Clear();
            routines.Clear();
            Physics.Clear();
            // Time.time and timeScale start over at each load here. In Unity, Time.time counts
            // from the start of the game and timeScale carries over from one scene to the next.
            Time.time = 0;
            Time.timeScale = 1;
            fixedTime = 0;
            pendingLevel = -1;
            loading = true;
            levels[level]();
            loading = false;
            print("level " + level);
            foreach (GameObject g in objects.ToArray()) Wake(g);
        }

        internal static void LoadLater(int level) { pendingLevel = level; }

        public static void Frame()
        {
            frame++;
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            foreach (MonoBehaviour b in Running())
            {
                if (!b.started && b.enabled)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }

            float frameDelta = Time.deltaTime;
            Time.deltaTime = 0.02f;
            for (fixedTime += frameDelta; fixedTime >= 0.0199f; fixedTime -= 0.02f)
            {
                Update("FixedUpdate");
                Physics.Step(0.02f);
            }
            Time.deltaTime = frameDelta;

            Update("Update");

            // Any yielded value other than WaitForSeconds resumes the routine on a later frame
            // here, after Update. Unity also honours other yield instructions, such as
            // WaitForFixedUpdate and WaitForEndOfFrame, and waits on a yielded Coroutine until it
            // ends.
            foreach (Routine r in routines.ToArray())
            {
                if (!r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (r.frame != frame && Time.time >= r.until - 1e-4f) Resume(r);
            }

            foreach (GameObject g in objects.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (c is AudioSource a) a.Advance(Time.deltaTime);
                    else if (c is Animator anim && anim.enabled) anim.Advance(Time.deltaTime);
                }
            }

            if (pendingLevel >= 0) Load(pendingLevel);
        }

        static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in objects)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour b && b.awoken) list.Add(b);
                }
            }
            return list;
        }

        static void Update(string message)
        {
            foreach (MonoBehaviour b in Running())
            {
                if (b.enabled && b.started && b.gameObject.activeInHierarchy) Call(b, message, null);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body, frame = frame };
            routines.Add(r);
            Resume(r);
        }

        static void Resume(Routine r)
        {
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Report(r.owner, e); more = false; }
            if (!more) { routines.Remove(r); return; }
            WaitForSeconds wait = r.body.Current as WaitForSeconds;
            r.until = wait == null ? 0f : Time.time + wait.seconds;
        }

        /// <summary>Calls a message on each behaviour of the object, enabled or not.</summary>
        internal static void Send(GameObject g, string message, object argument)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour b) Call(b, message, argument);
            }
        }

        /// <summary>Finds a message by name, public or not, taking no parameter or the one passed.</summary>
        static void Call(MonoBehaviour b, string message, object argument)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                m = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(type, message)] = m;
            }
            if (m == null) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { argument }); }
            catch (TargetInvocationException e) { Report(b, e.InnerException); }
        }

        static void Report(MonoBehaviour b, Exception e)
        {
            print("error in " + b.GetType().Name + ": " + e.GetType().Name + ": " + e.Message);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.quit = true;
            Engine.print("quit");
        }

        /// <summary>Replaces the running scene with the host's level at the end of the frame.</summary>
        public static void LoadLevel(int level) { Engine.LoadLater(level); }

        /// <summary>
        /// No image is taken or written here; only the file name is reported. Unity saves a PNG
        /// screenshot under that name.
        /// </summary>
        public static void CaptureScreenshot(string filename) { Engine.print("screenshot " + filename); }
    }
}
