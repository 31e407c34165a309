// Stand-in for the Unity engine: objects, components and the transform hierarchy.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool Dead => destroyed;

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, while Unity waits until the end of the
            // current update loop. A destroyed component also stays in its object's list.
            obj.destroyed = true;
            if (obj is GameObject gameObject) PlayerLoop.objects.Remove(gameObject);
        }

        /// <summary>
        /// A Component passed here throws InvalidCastException, while Unity keeps the component's
        /// object.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => ((GameObject)obj).keep = true;

        static bool Alive(Object obj) => obj is not null && !obj.Dead;

        public static implicit operator bool(Object obj) => Alive(obj);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool activeSelf = true, keep;

        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            PlayerLoop.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A Transform subclass (RectTransform) takes the place of the object's transform.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            if (component is Transform replacement)
            {
                replacement.parent = transform.parent;
                components.Remove(transform);
                transform = replacement;
            }
            PlayerLoop.Awaken();
            return component;
        }

        T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) PlayerLoop.Awaken();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override bool Dead => destroyed || gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    /// <summary>Awake, Start, Update and OnAnimatorIK are found by name and called by the player loop.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        /// <summary>
        /// This is a plain field: setting it keeps localPosition, so the world position moves.
        /// Unity's parent setter keeps the world position instead.
        /// </summary>
        public Transform parent;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
    }

    /// <summary>Anchored at its parent's centre: the anchored position is the local x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
