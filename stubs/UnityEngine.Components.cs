// Stand-in for Unity's built-in components and modules (UnityEngine, .Events, .UI, .Video,
// .SceneManagement): they hold what a screen would show, audio plays out its clip's length on the
// simulated clock, and scenes are made by builders that the host registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class CanvasRenderer : Component
    {
        private float alpha = 1;

        public float GetAlpha()
        {
            return alpha;
        }

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
        }
    }

    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
    }

    public class Animator : Behaviour
    {
        // The state last played, for the host to show.
        public string state { get; private set; }

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    /// <summary>
    /// A box of half-size extent around the object's position.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public float extent = 0.5f;

        internal bool Overlaps(Collider other)
        {
            Vector3 distance = transform.position - other.transform.position;
            float reach = extent + other.extent;
            return Math.Abs(distance.x) <= reach && Math.Abs(distance.y) <= reach && Math.Abs(distance.z) <= reach;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        private float playedTime;
        private bool paused;

        public bool isPlaying { get; private set; }

        // Resumes a paused source, else plays from the start.
        public void Play()
        {
            if (!paused)
            {
                playedTime = 0;
            }
            paused = false;
            isPlaying = clip != null;
        }

        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }

        public void Stop()
        {
            paused = false;
            isPlaying = false;
        }

        private void Update()
        {
            if (isPlaying && (playedTime += Engine.FrameTime) >= clip.length)
            {
                Stop();
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    public abstract class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // Nothing to load: the stand-in shows no frames.
        public void Prepare()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;

        public GameObject[] GetRootGameObjects()
        {
            return Engine.objects.Where(o => o.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        // What the host registers: the builder of each scene, by build index.
        public static Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static int active = -1;
        internal static int? pending;

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = active };
        }

        // Carried out at the end of the frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            pending = sceneBuildIndex;
        }
    }
}
