// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): plain objects that the frame loop in Engine.cs runs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave }

    public class Object
    {
        string ownName;
        public HideFlags hideFlags;

        /// <summary>A component goes by its GameObject's name.</summary>
        public string name
        {
            get { return this is Component component ? component.gameObject.ownName : ownName; }
            set { if (this is Component component) component.gameObject.ownName = value; else ownName = value; }
        }

        /// <summary>Clones a GameObject with its components and children, or a component's GameObject.</summary>
        public static Object Instantiate(Object original)
        {
            var component = original as Component;
            if (component == null) return ((GameObject)original).Clone(null);
            var clone = component.gameObject.Clone(null);
            return clone.components[component.gameObject.components.IndexOf(component)];
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Engine.destroyed.Add(obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        bool active = true;
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            foreach (Type type in components) AddComponent(type);
            Engine.objects.Add(this);
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
                if (component is T found) return found;
            return null;
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            // A deactivated GameObject's coroutines stop, its children's too.
            if (!value) Engine.coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        internal GameObject Clone(Transform parent)
        {
            var clone = new GameObject(name + (parent == null ? "(Clone)" : ""));
            clone.active = active;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localScale = transform.localScale;
            clone.transform.eulerAngles = transform.eulerAngles;
            if (parent != null) clone.transform.SetParent(parent);
            else clone.transform.position = transform.position;
            foreach (Component component in components)
            {
                if (component is Transform) continue;
                // MemberwiseClone leaves reference fields pointing at the original's objects,
                // whereas Unity's Instantiate remaps references within the copied hierarchy to the
                // copies.
                var copy = (Component)component.Copy();
                if (copy is Behaviour behaviour) behaviour.started = false;
                clone.Attach(copy);
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Clone(clone.transform);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        internal object Copy()
        {
            return MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // A name with no such method throws a NullReferenceException here, whereas Unity logs
            // an error and starts nothing.
            var routine = (IEnumerator)Engine.Find(GetType(), methodName).Invoke(this, null);
            return Engine.Start(this, routine, methodName);
        }

        /// <summary>Stops only the coroutines started by that name.</summary>
        public void StopCoroutine(string methodName)
        {
            Engine.coroutines.RemoveAll(c => c.owner == this && c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.coroutines.RemoveAll(c => c.owner == this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        /// <summary>Keeps the world position, as the engine does.</summary>
        internal void SetParent(Transform value)
        {
            Vector3 world = position;
            if (_parent != null) _parent.children.Remove(this);
            _parent = value;
            if (value != null) value.children.Add(this);
            // Only the world position is kept; eulerAngles and localScale stay as they were,
            // whereas Unity also keeps world rotation and scale.
            position = world;
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }

        public Vector3 position
        {
            // World position is the plain sum of local positions and ignores the parents' rotation
            // and scale, which Unity applies.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
            set { eulerAngles = value.eulerAngles; }
        }

        /// <summary>The local y axis after the rotation: z first, then x, then y, as the engine applies them.</summary>
        public Vector3 up
        {
            get
            {
                float x = eulerAngles.x * Mathf.Deg2Rad, y = eulerAngles.y * Mathf.Deg2Rad, z = eulerAngles.z * Mathf.Deg2Rad;
                var v = new Vector3(-Mathf.Sin(z), Mathf.Cos(z), 0);
                v = new Vector3(v.x, v.y * Mathf.Cos(x) - v.z * Mathf.Sin(x), v.y * Mathf.Sin(x) + v.z * Mathf.Cos(x));
                return new Vector3(v.x * Mathf.Cos(y) + v.z * Mathf.Sin(y), v.y, -v.x * Mathf.Sin(y) + v.z * Mathf.Cos(y));
            }
        }

        public void Rotate(Vector3 angles)
        {
            // Euler angles are added component by component without wrapping, whereas Unity
            // composes the rotation in local space and reports eulerAngles within 0 to 360.
            eulerAngles += angles;
        }
    }
}
