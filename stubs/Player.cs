// Stand-in for Unity's player: it loads a scene that the host built, runs its frames (Start,
// Update, coroutines, Invoke, tweens), delivers pointer and key input, and shows the screen as
// text. Run reads typed commands: click|enter|exit PATH, key KEY, wait SECONDS, show, quit.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        internal static bool loading, quit;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float at, MonoBehaviour owner, Action action)> scheduled = new List<(float, MonoBehaviour, Action)>();
        static readonly List<Tweener> tweens = new List<Tweener>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;
        static int frameCount;

        /// <summary>Unloads the current scene; objects made until EndLoad get no messages.</summary>
        public static void BeginLoad()
        {
            // When Unity unloads a scene it sends OnDisable and OnDestroy, but no message is sent
            // here: every object and component is only marked destroyed.
            foreach (GameObject g in GameObject.all) g.components.Cast<Object>().Append(g).ToList().ForEach(o => o.destroyed = true);
            GameObject.all.Clear();
            coroutines.Clear();
            scheduled.Clear();
            tweens.Clear();
            keysDown.Clear();
            quit = false;
            loading = true;
        }

        /// <summary>Awake and OnEnable for every active object, as when a scene loads.</summary>
        public static void EndLoad()
        {
            loading = false;
            foreach (GameObject root in GameObject.all.Where(g => g.transform.parent == null).ToList()) Activate(root);
        }

        static IEnumerable<GameObject> Enabled(GameObject g, bool top = true) =>
            top || g.activeSelf ? new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Enabled(c.gameObject, false))) : Enumerable.Empty<GameObject>();

        internal static void Activate(GameObject root)
        {
            foreach (GameObject g in Enabled(root).ToList().Where(g => g.activeInHierarchy))
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Awake(b);
        }

        internal static void Awake(Component c)
        {
            if (c is not MonoBehaviour b) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            Send(b, "OnEnable");
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (MonoBehaviour b in Enabled(root).ToList().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                StopCoroutines(b);
                Send(b, "OnDisable");
            }
        }

        /// <summary>Calls a message method (private ones too); one that returns IEnumerator runs as a coroutine.</summary>
        internal static void Send(MonoBehaviour b, string message)
        {
            if (!messages.TryGetValue((b.GetType(), message), out MethodInfo m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                messages[(b.GetType(), message)] = m;
            }
            if (m != null)
                Guard(() =>
                {
                    if (m.Invoke(b, null) is IEnumerator routine) b.StartCoroutine(routine);
                });
        }

        /// <summary>An exception is logged and the frame goes on, as in Unity.</summary>
        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError((e is TargetInvocationException { InnerException: Exception inner } ? inner : e).ToString());
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.frame = frameCount;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; return;
                    case Coroutine other: c.waitFor = other; return;
                    default: return;
                }
            }
            c.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => coroutines.Where(c => c.owner == owner).ToList().ForEach(c => c.done = true);

        internal static void Schedule(float delay, MonoBehaviour owner, Action action) => scheduled.Add((Time.time + delay, owner, action));

        internal static Tweener AddTween(Tweener tween)
        {
            tweens.Add(tween);
            return tween;
        }

        /// <summary>One frame: Start, Update, coroutines, Invoke, tweens.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            // deltaTime is the real time since the previous frame, with no upper limit. The first
            // frame is measured from the clock's start, so it can be long, as can one after a
            // stall; Unity caps deltaTime at Time.maximumDeltaTime.
            Time.deltaTime = (float)(now - lastFrame);
            Time.time += Time.deltaTime;
            lastFrame = now;
            frameCount++;
            // Behaviours have no enabled flag in this stub, so each one on an active object gets
            // Start and Update, whereas Unity skips disabled ones.
            List<MonoBehaviour> live = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b.gameObject.activeInHierarchy)) Send(b, "Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.owner == null) coroutines.Remove(c);
                else if (c.frame < frameCount && Time.time >= c.resumeAt && (c.waitFor == null || c.waitFor.done))
                {
                    c.waitFor = null;
                    Step(c);
                }
            }
            foreach (var s in scheduled.Where(s => s.at <= Time.time).ToList())
            {
                scheduled.Remove(s);
                if (s.owner is null || !s.owner.destroyed) Guard(s.action);
            }
            foreach (Tweener t in tweens.ToList())
                if (t.target == null || t.Step(Time.deltaTime)) tweens.Remove(t);
            keysDown.Clear();
        }

        /// <summary>Runs frames, about sixty a second, for this long.</summary>
        public static void Wait(float seconds)
        {
            float end = Time.time + seconds;
            do
            {
                Thread.Sleep(15);
                Frame();
            } while (Time.time < end);
        }

        static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

        public static GameObject Find(string path) =>
            GameObject.all.FirstOrDefault(g => g.activeInHierarchy && PathOf(g) == path) ?? throw new ArgumentException("nothing active at " + path);

        /// <summary>Delivers a pointer event to the first handler on the object or above it, then runs a frame.</summary>
        static void Pointer<T>(string path, Action<T> send)
        {
            // The target is found by its path, not by a raycast, so nothing drawn over it stops
            // the event. Only the first handler component on the chosen object is called, whereas
            // Unity's event system calls every component there that implements the interface.
            for (Transform t = Find(path).transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T handler)
                {
                    Guard(() => send(handler));
                    break;
                }
            Wait(0);
        }

        public static void Click(string path) => Pointer<IPointerClickHandler>(path, h => h.OnPointerClick(new PointerEventData()));
        public static void Enter(string path) => Pointer<IPointerEnterHandler>(path, h => h.OnPointerEnter(new PointerEventData()));
        public static void Exit(string path) => Pointer<IPointerExitHandler>(path, h => h.OnPointerExit(new PointerEventData()));

        public static void Press(KeyCode key)
        {
            keysDown.Add(key);
            Wait(0);
        }

        /// <summary>Each active object's path with what it shows.</summary>
        public static string Show()
        {
            var screen = new StringBuilder();
            foreach (GameObject g in GameObject.all.Where(g => g.transform.parent == null).ToList().SelectMany(r => Enabled(r)).Where(g => g.activeInHierarchy))
            {
                screen.Append(PathOf(g));
                foreach (Component c in g.components)
                    screen.Append(c switch
                    {
                        TextMeshProUGUI t => $" \"{t.text?.Replace("\n", " / ")}\"",
                        Toggle t => t.isOn ? " [x]" : " [ ]",
                        Image i => $" colour {i.color}" + (i.sprite != null ? " picture " + i.sprite.name : "") + (i.fillAmount < 1 ? $" fill {i.fillAmount:0.##}" : ""),
                        CanvasGroup cg => $" alpha {cg.alpha:0.##}" + (cg.interactable ? "" : " locked"),
                        Transform t => (t.localScale.ToString() != "1,1,1" ? " scale " + t.localScale : "") + (t.localEulerAngles.ToString() != "0,0,0" ? " rotation " + t.localEulerAngles : ""),
                        _ => ""
                    });
                screen.AppendLine();
            }
            return screen.ToString();
        }

        public static void Command(string line)
        {
            string[] parts = line.Trim().Split(' ', 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "click": Click(rest); break;
                    case "enter": Enter(rest); break;
                    case "exit": Exit(rest); break;
                    case "key": Press(Enum.Parse<KeyCode>(rest, true)); break;
                    case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "show": Console.Write(Show()); break;
                    case "quit": quit = true; break;
                    case "": break;
                    default: Console.WriteLine("commands: click|enter|exit PATH, key KEY, wait SECONDS, show, quit"); break;
                }
            }
            catch (Exception e) when (e is ArgumentException or FormatException)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>Runs frames and the typed commands until quit, Application.Quit or the end of the input.</summary>
        public static void Run(TextReader input)
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (string l; (l = input.ReadLine()) != null;) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (!quit && !lines.IsCompleted)
            {
                if (lines.TryTake(out string line)) Command(line);
                else Wait(0);
            }
        }
    }
}
