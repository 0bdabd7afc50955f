// Stand-in for the Unity engine, not Unity itself: scene objects, components and the frame loop
// that the game's scripts call, written from those callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (other as Object);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal virtual void OnDestroy()
        {
            destroyed = true;
        }

        /// <summary>
        /// Takes effect at once and sends no OnDisable or OnDestroy message to scripts, whereas
        /// Unity delays destruction until after the current frame's update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null))
                obj.OnDestroy();
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            Destroy(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)original.Clone();
        }

        internal virtual Object Clone()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();

        readonly List<Component> components = new List<Component>();

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            scene.Add(this);
        }

        internal bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal IEnumerable<Component> Components
        {
            get { return components; }
        }

        public T AddComponent<T>() where T : Component
        {
            // Awake runs at once even on an inactive object, whereas Unity waits until the object
            // is first active.
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            component.Invoke("Awake");
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
            {
                if (component is T)
                    return component as T;
            }
            return null;
        }

        public void SetActive(bool value)
        {
            // Only records the flag and calls no OnEnable or OnDisable, unlike Unity.
            activeSelf = value;
        }

        /// <summary>
        /// Finds a live object by name or by a path of names such as "root/child/leaf", whether active or not.
        /// </summary>
        public static GameObject Find(string name)
        {
            // Unity's Find skips inactive objects, and this one does not.
            string[] parts = name.Split('/');
            foreach (GameObject go in scene)
            {
                if (PathMatches(go.transform, parts, parts.Length - 1))
                    return go;
            }
            return null;
        }

        static bool PathMatches(Transform t, string[] parts, int i)
        {
            return t != null && t.name == parts[i] && (i == 0 ? t.parent == null : PathMatches(t.parent, parts, i - 1));
        }

        /// <summary>
        /// Calls the method of that name, public or not, on every behaviour of this object, as
        /// UnitySendMessage from native code does.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            // A method name that no behaviour defines is ignored silently here, whereas Unity's
            // default RequireReceiver option logs an error.
            foreach (Component component in components.ToArray())
                component.Invoke(methodName, value);
        }

        internal override void OnDestroy()
        {
            base.OnDestroy();
            scene.Remove(this);
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.OnDestroy();
            foreach (Component component in components)
                component.OnDestroy();
            transform.SetParent(null);
        }

        internal override Object Clone()
        {
            GameObject copy = new GameObject(name + "(Clone)");
            copy.activeSelf = activeSelf;
            foreach (Component component in components)
            {
                if (component is Transform)
                    continue;
                // Components are shallow copies, unlike in Unity's Instantiate: reference fields
                // stay shared, the started flag carries over so Start may never run, and Awake is
                // not called.
                Component c = (Component)component.Clone();
                c.gameObject = copy;
                copy.components.Add(c);
            }
            foreach (Transform child in transform.children)
            {
                GameObject childCopy = (GameObject)child.gameObject.Clone();
                childCopy.name = child.name;
                childCopy.transform.SetParent(copy.transform);
            }
            return copy;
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

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        internal void Invoke(string methodName, params object[] args)
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Array.ConvertAll(args, a => a == null ? typeof(object) : a.GetType()), null);
                if (method != null)
                {
                    method.Invoke(this, args);
                    return;
                }
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            if (parent != null)
                parent.children.Remove(this);
            parent = newParent;
            if (newParent != null)
                newParent.children.Add(this);
        }

        /// <summary>
        /// Finds a descendant by a path of child names such as "a/b".
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield now; the frame loop resumes it afterwards.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine, owner = this };
            Host.Step(coroutine);
            if (!coroutine.done)
                Host.coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class AsyncOperation
    {
        volatile bool done;

        public bool isDone
        {
            get { return done; }
            internal set { done = value; }
        }
    }

    /// <summary>
    /// The part that the Unity player plays: runs frames over the scene.
    /// </summary>
    public static class Host
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs one frame: advances Time, calls Start once and then Update on every active
        /// behaviour, and resumes the coroutines whose awaited operation has finished. Returns the
        /// number of coroutines still running.
        /// </summary>
        public static int RunFrame(float deltaTime = 1f / 30)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.scene.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component component in go.Components)
                {
                    if (component is MonoBehaviour)
                        behaviours.Add((MonoBehaviour)component);
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && behaviour)
                {
                    behaviour.started = true;
                    behaviour.Invoke("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour)
                    behaviour.Invoke("Update");
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                object awaited = coroutine.routine.Current;
                // Any other yielded value, including a timed wait, resumes on the next frame.
                if ((awaited is AsyncOperation && !((AsyncOperation)awaited).isDone) || (awaited is Coroutine && !((Coroutine)awaited).done))
                    continue;
                Step(coroutine);
            }
            coroutines.RemoveAll(c => c.done);
            return coroutines.Count;
        }

        internal static void Step(Coroutine coroutine)
        {
            // Only a destroyed owner ends the routine, whereas Unity also stops a behaviour's
            // coroutines when its object is deactivated.
            coroutine.done = !coroutine.owner || !coroutine.routine.MoveNext();
        }
    }
}
