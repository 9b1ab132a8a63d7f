// Stand-in for the Unity engine: GameObject, Component, Behaviour and Transform with Unity's life
// cycle (Awake and OnEnable on activation, OnDisable, OnDestroy). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        private bool active = true;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, while in Unity a plain GameObject gets a
            // Transform.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            ChangeHierarchy(this, () => active = value);
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            components.Add(c);
            if (c is Behaviour b && activeInHierarchy)
                b.Wake();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                // Inactive objects are searched too; Unity's GetComponentInParent<T>() skips
                // components on inactive GameObjects.
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Subtree(this))
                if (includeInactive || go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t)
                            found.Add(t);
            return found.ToArray();
        }

        /// <summary>Calls the named method, private ones too, on every MonoBehaviour of this object, as animation events do.</summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed)
                    continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName, 1) ?? Engine.FindMethod(c.GetType(), methodName, 0);
                if (m == null)
                    continue;
                received = true;
                Engine.Invoke(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.children)
                    list.Add(child.gameObject);
            return list;
        }

        /// <summary>Applies a change to the hierarchy, then wakes or puts to sleep the objects whose activeInHierarchy changed.</summary>
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            List<GameObject> subtree = Subtree(root);
            bool[] was = subtree.ConvertAll(go => go.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                bool now = subtree[i].activeInHierarchy;
                if (now == was[i])
                    continue;
                foreach (Component c in subtree[i].components.ToArray())
                {
                    if (!(c is Behaviour b))
                        continue;
                    if (now)
                        b.Wake();
                    else
                        b.Sleep();
                }
            }
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b)
                b.Finish();
            components.Remove(c);
            c.destroyed = true;
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyTree();
            foreach (Component c in components.ToArray())
                if (c is Behaviour b)
                    b.Finish();
            foreach (Component c in components)
                c.destroyed = true;
            destroyed = true;
            if (transform.parent != null)
                transform.parent.children.Remove(transform);
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool enabledField = true;
        internal bool awoken;
        internal bool on;
        internal bool started;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                enabledField = value;
                if (value)
                    Wake();
                else
                    Sleep();
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && gameObject.activeInHierarchy; } }

        internal void Wake()
        {
            if (destroyed || !gameObject.activeInHierarchy)
                return;
            if (!awoken)
            {
                awoken = true;
                Engine.Send(this, "Awake");
            }
            if (enabledField && !on && !destroyed && gameObject.activeInHierarchy)
            {
                on = true;
                Engine.Send(this, "OnEnable");
            }
        }

        internal void Sleep()
        {
            if (this is MonoBehaviour mb && !gameObject.activeInHierarchy)
                mb.StopAllCoroutines();
            if (on)
            {
                on = false;
                Engine.Send(this, "OnDisable");
            }
        }

        internal void Finish()
        {
            if (destroyed)
                return;
            if (on)
            {
                on = false;
                Engine.Send(this, "OnDisable");
            }
            if (this is MonoBehaviour mb)
                mb.StopAllCoroutines();
            if (awoken)
                Engine.Send(this, "OnDestroy");
        }
    }

    public class Transform : Component
    {
        private Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        /// <summary>
        /// Kept as a plain value; in Unity rotation is world-space and follows the parent's
        /// rotation.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value); }
        }

        public Transform root { get { return parentField == null ? this : parentField.root; } }

        /// <summary>
        /// worldPositionStays is ignored and localPosition is left as it was, so the object moves
        /// with its new parent; Unity by default adjusts localPosition to keep the world position.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            GameObject.ChangeHierarchy(gameObject, () =>
            {
                if (parentField != null)
                    parentField.children.Remove(this);
                parentField = newParent;
                if (newParent != null)
                    newParent.children.Add(this);
            });
        }
    }

    public class RectTransform : Transform
    {
    }
}
