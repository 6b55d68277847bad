// Stand-in for Unity's player loop (not a Unity class): the world's objects, the frame (Start, Update, coroutines, deferred Destroy) and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        private static int frameCount;
        private static double gameTime;

        // One frame: time, input, Start, Update, coroutines, then the Destroys asked for during the frame.
        public static void Frame(float deltaTime)
        {
            frameCount++;
            gameTime += deltaTime;
            Time.deltaTime = deltaTime;
            Input.NextFrame();

            List<Behaviour> all = new List<Behaviour>();
            foreach (GameObject g in Objects(true))
            {
                foreach (Component c in g.components)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null)
                    {
                        all.Add(b);
                    }
                }
            }
            // Each frame sends only Start and Update to scripts; Unity's frame also sends
            // FixedUpdate and LateUpdate, which Frame does not send.
            foreach (Behaviour b in all)
            {
                if (!b.started && b.awoken && IsRunning(b))
                {
                    b.started = true;
                    SendMessage(b, "Start");
                }
            }
            foreach (Behaviour b in all)
            {
                if (b.started && IsRunning(b))
                {
                    SendMessage(b, "Update");
                }
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (IsReady(c))
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);

            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    Object.DestroyNow(o);
                }
            }
        }

        // Runs frames in real time, about 60 a second, until Application.Quit is called. When its input is a
        // terminal, each key typed there that KeyCode names (ConsoleKey shares those names) is pressed in Input.
        public static void Run()
        {
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            float deltaTime = 1f / 60f;
            bool terminal = !Console.IsInputRedirected;
            while (!Application.QuitRequested)
            {
                while (terminal && Console.KeyAvailable)
                {
                    string key = Console.ReadKey(true).Key.ToString();
                    if (Enum.IsDefined(typeof(KeyCode), key))
                    {
                        Input.PressKey(Enum.Parse<KeyCode>(key));
                    }
                }
                Frame(deltaTime);
                double spent = clock.Elapsed.TotalSeconds - last;
                if (spent < 1.0 / 60.0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(1.0 / 60.0 - spent));
                }
                double now = clock.Elapsed.TotalSeconds;
                deltaTime = (float)Math.Min(now - last, 1.0 / 3.0);
                last = now;
            }
        }

        // Destroys every object at once (with OnDestroy) and clears coroutines, time, quit request and input.
        public static void Reset()
        {
            foreach (GameObject g in roots.ToArray())
            {
                Object.DestroyNow(g);
            }
            roots.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            frameCount = 0;
            gameTime = 0;
            Time.deltaTime = 0f;
            Application.QuitRequested = false;
            Input.Clear();
        }

        private static bool IsRunning(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        // The world's objects depth first from the roots (activeOnly: skipping inactive ones and what is below them).
        internal static List<GameObject> Objects(bool activeOnly)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject g in roots)
            {
                AddTree(g, activeOnly, list);
            }
            return list;
        }

        internal static void AddTree(GameObject g, bool activeOnly, List<GameObject> list)
        {
            if (activeOnly && !g.activeSelf)
            {
                return;
            }
            list.Add(g);
            foreach (Transform child in g.transform.children)
            {
                AddTree(child.gameObject, activeOnly, list);
            }
        }

        // Awake for every component, in the active part of this hierarchy, that has not had it yet.
        internal static void AwakeTree(GameObject root)
        {
            List<GameObject> tree = new List<GameObject>();
            AddTree(root, true, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (g.activeInHierarchy)
                    {
                        Awake(c);
                    }
                }
            }
        }

        internal static void Awake(Component c)
        {
            if (c.awoken || c.destroyed)
            {
                return;
            }
            c.awoken = true;
            SendMessage(c, "Awake");
        }

        internal static void StopCoroutinesIn(GameObject root)
        {
            foreach (Coroutine c in coroutines)
            {
                for (Transform t = c.owner.transform; !ReferenceEquals(t, null); t = t.parentTransform)
                {
                    if (ReferenceEquals(t.gameObject, root))
                    {
                        c.done = true;
                        break;
                    }
                }
            }
        }

        // Calls a parameterless method of that name, whatever its access, declared on the component's class or
        // a base class; an IEnumerator it returns runs as a coroutine. Exceptions are logged.
        internal static void SendMessage(Component c, string message)
        {
            if (!(c is Behaviour))
            {
                return;
            }
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                // Any message that returns an IEnumerator runs as a coroutine here, Awake and
                // Update included, while Unity allows this for Start but not for Awake or Update.
                IEnumerator routine = m.Invoke(c, null) as IEnumerator;
                MonoBehaviour mb = c as MonoBehaviour;
                if (routine != null && mb != null)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            string key = type.AssemblyQualifiedName + ":" + message;
            MethodInfo m;
            if (messages.TryGetValue(key, out m))
            {
                return m;
            }
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                m = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    break;
                }
            }
            messages[key] = m;
            return m;
        }

        internal static void LogException(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            // Only the exception's type name and message are logged, with no stack trace, where
            // Unity logs an exception from a script message in full with its stack trace.
            Debug.LogError(ex.GetType().Name + ": " + ex.Message);
        }

        // Runs a coroutine until it yields something to wait for, or ends. Nested IEnumerators run in place.
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack[c.stack.Count - 1];
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    c.done = true;
                    return;
                }
                if (!more)
                {
                    c.stack.RemoveAt(c.stack.Count - 1);
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    c.stack.Add((IEnumerator)y);
                    continue;
                }
                c.waitFor = y;
                c.waitFrame = frameCount;
                c.waitStart = gameTime;
                return;
            }
        }

        // Never in the frame it yielded; null, numbers and anything else wait one frame.
        private static bool IsReady(Coroutine c)
        {
            if (frameCount <= c.waitFrame)
            {
                return false;
            }
            WaitForSeconds seconds = c.waitFor as WaitForSeconds;
            if (seconds != null)
            {
                return gameTime + 1e-6 >= c.waitStart + seconds.seconds;
            }
            WWW www = c.waitFor as WWW;
            if (www != null)
            {
                return www.isDone;
            }
            Coroutine other = c.waitFor as Coroutine;
            if (other != null)
            {
                return other.done;
            }
            return true;
        }
    }
}
