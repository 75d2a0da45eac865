// Stand-in for the Unity player loop: scenes, the life cycle (Awake, Start, Update), coroutines, Destroy and
// the event system's button presses. The Player drives it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class World
    {
        public const double FrameTime = 1.0 / 60.0;

        /// <summary>Builds the named scene's objects; false for a name it doesn't know.</summary>
        public static Func<string, bool> SceneBuilder;
        /// <summary>Where every printed line goes: sounds, music, URLs, analytics, Android calls, logs.</summary>
        public static Action<string> Output = Console.WriteLine;

        static List<GameObject> s_Objects = new List<GameObject>();
        static List<Component> s_Components = new List<Component>();
        static List<Coroutine> s_Coroutines = new List<Coroutine>();
        static List<(Object obj, double time)> s_Destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static string s_PendingScene;
        static long s_Order;

        public static string SceneName { get; private set; }
        public static int FrameCount { get; private set; }
        public static double CurrentTime { get; private set; }
        public static bool Building { get; private set; }
        internal static IEnumerable<GameObject> Objects => s_Objects.ToArray();

        internal static void Print(string line) => Output?.Invoke(line);

        /// <summary>A fresh world: every object gone, time and input back to zero.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                    c.m_Destroyed = true;
            }
            s_Objects = new List<GameObject>();
            s_Components = new List<Component>();
            s_Coroutines = new List<Coroutine>();
            s_Destroys = new List<(Object, double)>();
            s_PendingScene = null;
            SceneName = null;
            FrameCount = 0;
            CurrentTime = 0;
            Input.Clear();
        }

        /// <summary>Templates made outside every scene: they never run and Find never returns them.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.m_Prefab = true;
            return go;
        }

        internal static void Register(GameObject go) => s_Objects.Add(go);

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            c.m_Order = s_Order++;
            go.m_Components.Add(c);
            s_Components.Add(c);
        }

        //______________________________________________________________________ scenes
        internal static void RequestScene(string name) => s_PendingScene = name;

        /// <summary>Builds a scene at once: all its objects first, then their Awakes in the order added.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (go.transform.parent == null && !go.m_Kept)
                    DestroyNow(go);
            Building = true;
            try
            {
                if (SceneBuilder == null || !SceneBuilder(name))
                    throw new ArgumentException("Scene '" + name + "' couldn't be loaded: it is not one of the Player's scenes.");
            }
            finally
            {
                Building = false;
            }
            SceneName = name;
            Print("scene: " + name);
            for (int i = 0; i < s_Components.Count; i++)
            {
                Component c = s_Components[i];
                if (!c.m_Awoken && c && !c.gameObject.IsPrefab && c.gameObject.activeInHierarchy)
                    Awake(c);
            }
        }

        //______________________________________________________________________ life cycle
        static MethodInfo Method(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                    break;
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        static void Call(Component c, string name)
        {
            MethodInfo m = Method(c.GetType(), name);
            if (m == null)
                return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        internal static void Awake(Component c)
        {
            c.m_Awoken = true;
            // Only Awake, Start and Update are ever called here. Unlike in Unity, OnEnable,
            // OnDisable, LateUpdate, FixedUpdate and OnDestroy never run.
            Call(c, "Awake");
        }

        /// <summary>Awake for every component of an active tree that has not had it yet.</summary>
        internal static void AwakeTree(GameObject go)
        {
            if (Building || go.IsPrefab || !go.activeInHierarchy)
                return;
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Awoken && c && go.activeInHierarchy)
                    Awake(c);
            for (int i = 0; i < go.transform.childCount; i++)
                AwakeTree(go.transform.GetChild(i).gameObject);
        }

        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
                AwakeTree(go);
            if (!now && wasActive)
                foreach (Coroutine co in s_Coroutines)
                    if (co.m_Owner.transform.IsInTree(go.transform))
                        co.m_Done = true;
        }

        internal static bool IsInTree(this Transform t, Transform root)
        {
            for (; t != null; t = t.m_Parent)
                if (t == root)
                    return true;
            return false;
        }

        //______________________________________________________________________ coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Routine == routine)
                    co.m_Done = true;
        }

        static void Advance(Coroutine co)
        {
            if (!co.m_Routine.MoveNext())
            {
                co.m_Done = true;
                return;
            }
            co.m_YieldFrame = FrameCount;
            // Any yield other than WaitForSeconds resumes next frame, including a nested Coroutine
            // or null. Unity waits for a yielded coroutine to finish.
            co.m_ResumeTime = co.m_Routine.Current is WaitForSeconds w ? CurrentTime + w.m_Seconds : -1;
        }

        //______________________________________________________________________ destroy
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj)
                s_Destroys.Add((obj, CurrentTime + t));
        }

        static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                for (int i = go.transform.childCount - 1; i >= 0; i--)
                    DestroyNow(go.transform.GetChild(i).gameObject);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                foreach (Component c in go.m_Components)
                    c.m_Destroyed = true;
                go.m_Destroyed = true;
                s_Objects.Remove(go);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        //______________________________________________________________________ Instantiate
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> copies = new List<Component>();
            GameObject copy = CloneTree(source, parent, map, copies);
            copy.name = source.name + "(Clone)";
            foreach (Component c in copies)
                Remap(c, map);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> copies)
        {
            GameObject go = new GameObject(source.name);
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)go.transform;
            map[from] = to;
            to.m_Parent = parent;
            parent?.m_Children.Add(to);
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform)
                    continue;
                // MemberwiseClone copies every field, private and non-serialized ones too. A list
                // or other reference field not remapped below stays shared with the original.
                // Unity's Instantiate copies serialized fields and gives the copy its own lists.
                Component cc = c.CloneRaw();
                cc.m_Awoken = cc.m_Started = false;
                Attach(go, cc);
                map[c] = cc;
                copies.Add(cc);
            }
            foreach (Transform child in source.transform.m_Children.ToArray())
                CloneTree(child.gameObject, to, map, copies);
            return go;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object mapped))
                        f.SetValue(c, mapped);
                    else if (v is UnityEventBase e)
                        f.SetValue(c, e.Copy());
                    else if (v is Object[] array)
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                            if (array[i] != null && map.TryGetValue(array[i], out Object m))
                                copy.SetValue(m, i);
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        //______________________________________________________________________ frames
        /// <summary>Objects in drawing order (later ones on top), with their depth.</summary>
        public static IEnumerable<(GameObject obj, int depth)> DrawOrder(bool activeOnly = true)
        {
            List<(GameObject, int)> list = new List<(GameObject, int)>();
            foreach (GameObject go in s_Objects)
                if (go.transform.parent == null && !go.IsPrefab)
                    Walk(go, 0, activeOnly, list);
            return list;
        }

        static void Walk(GameObject go, int depth, bool activeOnly, List<(GameObject, int)> list)
        {
            if (activeOnly && !go.activeSelf)
                return;
            list.Add((go, depth));
            foreach (Transform child in go.transform.m_Children)
                Walk(child.gameObject, depth + 1, activeOnly, list);
        }

        /// <summary>Runs one frame: input, Starts, the button press, Updates, coroutines, then Destroy and scene loads.</summary>
        public static void Step()
        {
            FrameCount++;
            CurrentTime += FrameTime;
            Input.BeginFrame();

            bool started = true;
            while (started)
            {
                started = false;
                for (int i = 0; i < s_Components.Count; i++)
                {
                    Component c = s_Components[i];
                    if (c.m_Awoken && !c.m_Started && c && c.gameObject.activeInHierarchy)
                    {
                        c.m_Started = true;
                        started = true;
                        Call(c, "Start");
                    }
                }
            }

            // The click fires on the frame the button goes down. Unity's Button fires onClick on
            // release over the same button.
            if (Input.GetMouseButtonDown(0))
                PressButton(Input.mousePosition);

            int count = s_Components.Count;
            for (int i = 0; i < count; i++)
            {
                Component c = s_Components[i];
                if (c.m_Started && c && c.gameObject.activeInHierarchy)
                    Call(c, "Update");
            }

            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                if (FrameCount > co.m_YieldFrame && (co.m_ResumeTime < 0 || CurrentTime + 1e-6 >= co.m_ResumeTime))
                    Advance(co);
            }
            s_Coroutines.RemoveAll(co => co.m_Done);

            foreach ((Object obj, double time) in s_Destroys.ToArray())
                if (CurrentTime + 1e-6 >= time)
                {
                    s_Destroys.Remove((obj, time));
                    DestroyNow(obj);
                }
            s_Components.RemoveAll(c => !c);

            if (s_PendingScene != null)
            {
                string name = s_PendingScene;
                s_PendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>The event system: a press on the topmost active button under the point invokes it.</summary>
        static void PressButton(Vector2 point)
        {
            Button hit = null;
            Vector3[] corners = new Vector3[4];
            foreach ((GameObject go, int _) in DrawOrder())
            {
                // Only Buttons are tested here, so an image drawn above a button doesn't block the
                // press. In Unity, a raycast target would block it.
                Button b = go.GetComponent<Button>();
                if (b == null || !go.activeInHierarchy)
                    continue;
                ((RectTransform)go.transform).GetWorldCorners(corners);
                float minX = Math.Min(corners[0].x, corners[2].x), maxX = Math.Max(corners[0].x, corners[2].x);
                float minY = Math.Min(corners[0].y, corners[2].y), maxY = Math.Max(corners[0].y, corners[2].y);
                if (point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY)
                    hit = b;
            }
            hit?.onClick.Invoke();
        }
    }
}
