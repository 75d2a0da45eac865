// Stand-in for Unity's UI, events, scene manager, analytics and video player.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray())
                call();
        }
        internal override UnityEventBase Copy()
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.m_Calls = new List<UnityAction>(m_Calls);
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Calls.ToArray())
                call(arg0);
        }
        internal override UnityEventBase Copy()
        {
            UnityEvent<T0> copy = (UnityEvent<T0>)MemberwiseClone();
            copy.m_Calls = new List<UnityAction<T0>>(m_Calls);
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text;
        }
        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int m_Value;

        /// <summary>Setting a new value raises onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                int v = options.Count == 0 ? 0 : System.Math.Max(0, System.Math.Min(value, options.Count - 1));
                if (v == m_Value)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>Lays its active children out from the top-left, constraintCount to a row.</summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public int constraintCount = 1;

        void Update()
        {
            RectTransform rt = (RectTransform)transform;
            int n = 0;
            for (int i = 0; i < rt.childCount; i++)
            {
                RectTransform child = (RectTransform)rt.GetChild(i);
                if (!child.gameObject.activeSelf)
                    continue;
                // Columns always number constraintCount and the grid starts at the top-left, with
                // no padding or child alignment. Unity's constraint and start-corner settings
                // would change this.
                int col = n % constraintCount, row = n / constraintCount;
                child.sizeDelta = cellSize;
                child.anchoredPosition = new Vector2(-rt.sizeDelta.x / 2 + cellSize.x / 2 + col * (cellSize.x + spacing.x),
                                                     rt.sizeDelta.y / 2 - cellSize.y / 2 - row * (cellSize.y + spacing.y));
                n++;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        /// <summary>At the end of the frame, every object not kept goes and the named scene is built.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => World.RequestScene(sceneName);
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>No analytics service here: each event prints a line.</summary>
    public static class AnalyticsEvent
    {
        public static void LevelStart(int levelIndex) => World.Print("analytics: level start " + levelIndex);
        public static void LevelComplete(int levelIndex) => World.Print("analytics: level complete " + levelIndex);
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public VideoClip(string name, double length) { this.name = name; this.length = length; }
        public double length { get; }
    }

    /// <summary>No decoder here: Play prints the clip, and loopPointReached comes after its length of game time.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public VideoClip clip;
        double m_Elapsed = -1;

        public void Play()
        {
            World.Print("video: " + clip.name);
            m_Elapsed = 0;
        }

        void Update()
        {
            if (m_Elapsed < 0)
                return;
            m_Elapsed += Time.deltaTime;
            if (m_Elapsed + 1e-6 >= clip.length)
            {
                // Playback stops after one pass here. A Unity VideoPlayer with isLooping set plays
                // on from the start.
                m_Elapsed = -1;
                loopPointReached?.Invoke(this);
            }
        }
    }
}
