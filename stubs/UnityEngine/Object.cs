// Stand-in for Unity's object model: Object (with Unity's null semantics), GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int instanceId = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static implicit operator bool(Object o) => Alive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = Alive(a);
            bool aliveB = Alive(b);
            if (!aliveA || !aliveB)
            {
                return aliveA == aliveB;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj))
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // The root of the hierarchy is marked, whereas Unity acts only on root GameObjects
                // and warns for any other.
                go.transform.Root.gameObject.keptOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null, Quaternion.Identity);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, null, Quaternion.Identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        internal bool keptOnLoad;
        Transform ownTransform;

        public GameObject(string name)
        {
            this.name = name;
            // Each new GameObject here gets a RectTransform, while Unity gives it a plain
            // Transform.
            ownTransform = new RectTransform();
            ownTransform.go = this;
            components.Add(ownTransform);
            Engine.objects.Add(this);
        }

        internal GameObject(string name, bool asset) : this(name)
        {
            isAsset = asset;
        }

        public Transform transform => ownTransform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public bool activeSelf => active;

        internal bool activeInHierarchy
        {
            get
            {
                for (Transform t = ownTransform; t != null; t = t.parentTransform)
                {
                    if (!t.gameObject.active || t.gameObject.isAsset)
                    {
                        return false;
                    }
                }
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now)
            {
                Engine.Activated(this);
            }
            else if (was && !now)
            {
                Engine.Deactivated(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (activeInHierarchy)
            {
                Engine.Woke(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && Alive(c))
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && Alive(c))
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.activeInHierarchy && Engine.MatchesPath(go.transform, name))
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
        /// a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized]
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        public override string name
        {
            get => go != null ? go.name : "";
            set
            {
                if (go != null)
                {
                    go.name = value;
                }
            }
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(transform, found, true);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found, bool root)
        {
            if (!root && !t.gameObject.active)
            {
                return;
            }
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children)
            {
                Collect(child, found, false);
            }
        }

        internal virtual void EngineFrame()
        {
        }

        internal virtual void EngineEnable()
        {
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour mb && go != null && go.activeInHierarchy && mb.awoken)
                {
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => isEnabled && Alive(this) && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool awoken;
        [NonSerialized]
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                Engine.StopCoroutine(routine);
            }
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);

        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitFor;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool endOfFrame;
        internal bool done;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal virtual bool isDone => true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped here; Unity's HeaderAttribute keeps it in its header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so AddComponent here never adds the required component, unlike
        /// Unity, which adds it along with the script.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }
}
