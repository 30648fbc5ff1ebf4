// Stand-in for Unity's engine core: Object (with Unity's null), GameObject, Component, Behaviour,
// MonoBehaviour (messages found by name, coroutines, Invoke) and Transform, plus Player, the frame
// loop that the host (example/) drives in place of the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        string m_Name;
        internal bool destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static void Destroy(Object obj, float t = 0)
        {
            if (obj) Player.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be cloned here, and passing a component or any other Object
            // throws the same ArgumentException as null. Unity instead clones a component's whole
            // GameObject and returns the copied component.
            GameObject go = original as GameObject;
            if (!go) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Player.suspend++;
            GameObject clone;
            try
            {
                clone = GameObject.Clone(go, null, map);
                clone.name = go.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                }
            }
            finally
            {
                Player.suspend--;
            }
            clone.Refresh();
            return clone;
        }

        // Copies what Unity serialises: every field of the engine's own components, and the public or
        // [SerializeField] fields of scripts; references inside the copied hierarchy point at the copy.
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(engine || f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    object v = f.GetValue(src);
                    Object mapped;
                    if (v is Object o && map.TryGetValue(o, out mapped)) v = mapped;
                    f.SetValue(dst, v);
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        bool m_Active = true;
        /// <summary>
        /// This is a plain field, so any string can be assigned, whereas Unity's tag setter throws
        /// for a tag that is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Player.objects.Add(this);
        }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_Active || destroyed) return false;
                return transform.parent is null ? !isAsset : transform.parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Refresh();
        }

        // Brings every behaviour below this object in line with its active state: Awake and OnEnable
        // when it becomes active (parents first), OnDisable when it stops being so.
        internal void Refresh()
        {
            if (Player.suspend > 0 || destroyed) return;
            bool on = activeInHierarchy;
            foreach (Component c in components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed) b.Sync(on && activeInHierarchy);
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Refresh();
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Player.components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b && Player.suspend == 0) b.Sync(activeInHierarchy);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && c) return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.FindAll(c => c is T && c).ConvertAll(c => (T)(object)c).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(list);
            return list.ToArray();
        }

        void Collect<T>(List<T> list)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components)
            {
                if (c is T t && c) list.Add(t);
            }
            foreach (Transform child in transform.children) child.gameObject.Collect(list);
        }

        public static GameObject Find(string name)
        {
            // Matches on the object's name alone, so a name containing '/' finds only an object
            // literally named that way, whereas Unity's Find treats '/' as a path through the
            // hierarchy.
            return Player.objects.Find(go => go.name == name && go.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Player.objects.Find(go => go.tag == tag && go.activeInHierarchy);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray()) c.DestroyNow();
            destroyed = true;
            if (!(transform.parent is null)) transform.parent.children.Remove(transform);
            Player.objects.Remove(this);
        }

        internal static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, m_Active = src.m_Active };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            if (!(parent is null)) go.transform.Attach(parent);
            foreach (Component c in src.components)
            {
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            }
            foreach (Transform child in src.transform.children) Clone(child.gameObject, go.transform, map);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Behaviour b) b.Sync(false);
            if (this is MonoBehaviour m && m.awoken) m.Send("OnDestroy");
            destroyed = true;
            gameObject.components.Remove(this);
            Player.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so setting it sends neither OnEnable nor OnDisable as Unity's
        /// enabled property does. Frame's Running list leaves the behaviour out while it is false,
        /// but running and the messages change only when its GameObject is next refreshed.
        /// </summary>
        public bool enabled = true;

        internal virtual void Sync(bool on)
        {
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, running;
        readonly List<Coroutine> coroutines = new List<Coroutine>();
        readonly List<KeyValuePair<string, float[]>> invokes = new List<KeyValuePair<string, float[]>>();

        internal override void Sync(bool on)
        {
            on = on && enabled;
            if (on && !awoken)
            {
                awoken = true;
                Send("Awake");
                on = enabled && !destroyed && gameObject.activeInHierarchy;
            }
            if (on == running) return;
            running = on;
            if (on)
            {
                Send("OnEnable");
            }
            else
            {
                coroutines.Clear();
                Send("OnDisable");
            }
        }

        internal void Send(string method, params object[] args)
        {
            MethodInfo m = Player.FindMethod(GetType(), method);
            if (m == null) return;
            try
            {
                m.Invoke(this, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            coroutines.Clear();
        }

        void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    coroutines.Remove(co);
                    return;
                }
            }
            catch (Exception e)
            {
                coroutines.Remove(co);
                Debug.LogException(e);
                return;
            }
            co.frame = Time.frameCount;
            if (co.routine.Current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
        }

        internal void RunDelayed()
        {
            foreach (var call in invokes.ToArray())
            {
                if (!running || !invokes.Contains(call) || call.Value[0] > Time.time) continue;
                if (call.Value[1] > 0) call.Value[0] += call.Value[1];
                else invokes.Remove(call);
                if (Player.FindMethod(GetType(), call.Key) == null) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + call.Key + " couldn't be called.");
                Send(call.Key);
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!running || !coroutines.Contains(co) || co.frame >= Time.frameCount) continue;
                object wait = co.routine.Current;
                // Only WaitForSeconds and an unfinished WWW hold a coroutine back here. Any other
                // yielded value, a Coroutine or nested IEnumerator included, resumes it on the
                // next frame, whereas Unity waits for the nested routine to finish.
                if (wait is WaitForSeconds && Time.time < co.resumeAt) continue;
                if (wait is WWW www && !www.isDone) continue;
                Step(co);
            }
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(new KeyValuePair<string, float[]>(methodName, new float[] { Time.time + time, repeatRate }));
        }

        public void CancelInvoke(string methodName)
        {
            invokes.RemoveAll(call => call.Key == methodName);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        internal void Attach(Transform p)
        {
            if (!(m_Parent is null)) m_Parent.children.Remove(this);
            m_Parent = p;
            if (!(p is null)) p.children.Add(this);
        }

        // Keeps the world position and rotation, as Unity's SetParent(parent) does.
        public void SetParent(Transform p)
        {
            // localScale is left unchanged, while Unity's SetParent also adjusts it to keep the
            // world scale.
            Vector3 pos = position;
            Quaternion rot = rotation;
            Attach(p);
            position = pos;
            rotation = rot;
            gameObject.Refresh();
        }

        public Vector3 position
        {
            // World position ignores every ancestor's localScale, while Unity also scales
            // localPosition by the parent's scale. For example, a child at local (1, 0, 0) under
            // an unrotated parent at the origin with scale 2 sits at (1, 0, 0) here but at (2, 0,
            // 0) in Unity.
            get { return m_Parent is null ? localPosition : m_Parent.position + m_Parent.rotation * localPosition; }
            set { localPosition = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position); }
        }

        public Quaternion rotation
        {
            get { return m_Parent is null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; !(t is null); t = t.m_Parent)
            {
                if (t == parent) return true;
            }
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    // The Unity player's part: the scene's objects and one frame of the player loop at a time.
    public static class Player
    {
        internal static int suspend;
        internal static bool quit;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        public static bool HasQuit
        {
            get { return quit; }
        }

        // Builds a scene: nothing wakes while it is built, then every root wakes in creation order.
        public static void Load(Action build)
        {
            suspend++;
            try
            {
                build();
            }
            finally
            {
                suspend--;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent is null) go.Refresh();
            }
        }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects.FindAll(go => go.activeInHierarchy); }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), x => x.Name == name);
            }
            methods[key] = m;
            return m;
        }

        static List<T> Running<T>() where T : Behaviour
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T b && b.enabled && b.gameObject.activeInHierarchy) list.Add(b);
            }
            return list;
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * Time.deltaTime;
            Physics.Step(Time.deltaTime);
            foreach (MonoBehaviour b in Running<MonoBehaviour>())
            {
                if (b.running && !b.started)
                {
                    b.started = true;
                    b.Send("Start");
                }
            }
            foreach (MonoBehaviour b in Running<MonoBehaviour>())
            {
                if (b.running && b.started) b.Send("Update");
            }
            foreach (MonoBehaviour b in Running<MonoBehaviour>()) b.RunDelayed();
            foreach (Animator a in Running<Animator>()) a.Step(Time.deltaTime);
            foreach (MonoBehaviour b in Running<MonoBehaviour>())
            {
                if (b.running && b.started) b.Send("LateUpdate");
            }
            foreach (AudioSource s in Running<AudioSource>()) s.Tick();
            foreach (var pair in destroyQueue.ToArray())
            {
                if (pair.Value > Time.time) continue;
                destroyQueue.Remove(pair);
                if (pair.Key) pair.Key.DestroyNow();
            }
        }
    }
}
