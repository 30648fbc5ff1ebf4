// Stand-in for Unity's animation, audio, textures, WWW and Android bridge. An animator's states come
// from its prefab's table (name, length, tag, loop or next state); the speaker is a log line when a
// clip starts; EncodeToJPG writes a real JPEG; WWW loads file:// and http(s) addresses; there is
// no Java here, so each Android call is a log line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AnimatorState
    {
        public string name, tag, next;
        public float length = 1;
        public bool loop;
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorState state;
        public float normalizedTime;

        public string name
        {
            get { return state.name; }
        }

        public bool IsName(string name)
        {
            return state.name == name;
        }

        public bool IsTag(string tag)
        {
            return state.tag == tag;
        }
    }

    public class Animator : Behaviour
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        public float speed = 1;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        AnimatorState m_State;
        float m_Time;
        bool m_On;

        public void AddState(string name, float length, string tag = null, bool loop = false, string next = null)
        {
            // Animation clips and layers are not modelled here; a state is only a name, length,
            // tag, loop flag and next-state name, and time runs on from Step.
            states.Add(new AnimatorState { name = name, length = length, tag = tag, loop = loop, next = next });
        }

        AnimatorState State(string name)
        {
            return states.Find(s => s.name == name) ?? new AnimatorState { name = name };
        }

        // Like Unity's, an animator starts again from its first state when its object is shown.
        internal override void Sync(bool on)
        {
            if (on && !m_On && states.Count > 0) Play(states[0].name, 0, 0);
            m_On = on;
        }

        internal void Step(float dt)
        {
            if (m_State == null) return;
            m_Time += dt * speed;
            if (m_State.next != null && !m_State.loop && m_Time >= m_State.length) Play(m_State.next, 0, 0);
        }

        // Without a normalized time, playing the state already playing goes on with it.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime) && m_State != null && m_State.name == stateName) return;
            m_State = State(stateName);
            m_Time = Math.Max(0, normalizedTime) * m_State.length;
        }

        /// <summary>
        /// The transition duration is ignored and the state starts at once, unlike Unity, which
        /// blends into it over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration)
        {
            Play(stateName);
        }

        public void SetTrigger(string name)
        {
            // Here a trigger plays the state of the same name, unlike Unity, where it sets a
            // parameter that transitions read.
            Play(name);
        }

        public void SetFloat(string name, float value)
        {
            // Values are stored but drive no state change here, unlike Unity, where parameters
            // feed transition conditions.
            floats[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            ints[name] = value;
        }

        /// <summary>
        /// The layer index is ignored here; Unity keeps separate state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorState s = m_State ?? new AnimatorState { name = "" };
            return new AnimatorStateInfo { state = s, normalizedTime = m_Time / s.length };
        }
    }

    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool playOnAwake = true;
        float m_Start = -1, m_PausedAt = -1;
        bool m_Started, m_On;

        public bool isPlaying
        {
            get { return clip && m_Start >= 0 && m_PausedAt < 0 && (loop || Time.time < m_Start + clip.length); }
        }

        internal override void Sync(bool on)
        {
            if (on && !m_On && playOnAwake && clip) Play();
            if (!on) Stop();
            m_On = on;
        }

        public void Play()
        {
            PlayDelayed(0);
        }

        public void PlayDelayed(float delay)
        {
            m_Start = Time.time + delay;
            m_PausedAt = -1;
            m_Started = false;
            Tick();
        }

        public void Stop()
        {
            m_Start = -1;
        }

        public void Pause()
        {
            if (m_Start >= 0 && m_PausedAt < 0) m_PausedAt = Time.time;
        }

        public void UnPause()
        {
            if (m_PausedAt < 0) return;
            m_Start += Time.time - m_PausedAt;
            m_PausedAt = -1;
        }

        internal void Tick()
        {
            if (m_Started || m_Start < 0 || Time.time < m_Start) return;
            m_Started = true;
            if (clip) Debug.Log("Sound: " + clip.name + " @ " + name);
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        public int width, height;
        internal byte[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        internal void Fill(Color color)
        {
            byte[] rgb = { (byte)(color.r * 255), (byte)(color.g * 255), (byte)(color.b * 255) };
            for (int i = 0; i < pixels.Length; i++) pixels[i] = rgb[i % 3];
        }
    }

    public class Texture2D : Object
    {
        public int width, height;
        byte[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        // Copies the given rectangle of the active render texture to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
            {
                int from = (((int)source.y + y) * rt.width + (int)source.x) * 3, to = ((destY + y) * width + destX) * 3;
                Array.Copy(rt.pixels, from, pixels, to, Math.Min((int)source.width, width - destX) * 3);
            }
        }

        public void Apply()
        {
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
                return stream.ToArray();
            }
        }
    }

    public class AssetBundle : Object
    {
        internal byte[] bytes;
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();
        readonly Task<byte[]> load;
        readonly string url;
        AssetBundle bundle;

        public WWW(string url)
        {
            this.url = url;
            load = url.StartsWith("file://") ? Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath)) : http.GetByteArrayAsync(url);
        }

        WWW(string url, Task<byte[]> load)
        {
            this.url = url;
            this.load = load;
        }

        // Served from the cache when this address and version were loaded before.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // This cache lives in memory for this process only, unlike Unity's, which keeps
            // downloads on disk.
            string key = url + "_" + version;
            byte[] bytes;
            if (cache.TryGetValue(key, out bytes)) return new WWW(url, Task.FromResult(bytes));
            var www = new WWW(url);
            www.load.ContinueWith(t => { lock (cache) cache[key] = t.Result; }, TaskContinuationOptions.OnlyOnRanToCompletion);
            return www;
        }

        public bool isDone
        {
            get { return load.IsCompleted; }
        }

        public float progress
        {
            // Only 0 or 1 here, unlike Unity, which reports fractions while loading.
            get { return isDone ? 1 : 0; }
        }

        public string error
        {
            get { return load.IsFaulted ? load.Exception.GetBaseException().Message : null; }
        }

        public byte[] bytes
        {
            get { return load.IsCompletedSuccessfully ? load.Result : new byte[0]; }
        }

        public AssetBundle assetBundle
        {
            // The bytes are wrapped as they are and never parsed, so any file that loads gives a
            // bundle, unlike Unity.
            get
            {
                if (bundle == null && error == null) bundle = new AssetBundle { name = url, bytes = bytes };
                return bundle;
            }
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        void Log(string member, object[] args)
        {
            Debug.Log("Android: " + className + "." + member + "(" + string.Join(", ", args) + ")");
        }

        public void Call(string methodName, params object[] args)
        {
            Log(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Log(methodName, args);
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject
        {
            Log(fieldName, new object[0]);
            return (T)new AndroidJavaObject(className + "." + fieldName);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
