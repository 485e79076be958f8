// Stand-in for the Unity engine: objects, components and the transform hierarchy (z rotation only).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal virtual bool IsGone => destroyed;
        public virtual string name { get; set; }

        public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);
        public static GameObject Instantiate(GameObject original) => Engine.Instantiate(original);
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find<T>().ToArray();

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsGone, bNull = b is null || b.IsGone;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool IsGone => destroyed || gameObject.destroyed;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// MemberwiseClone leaves arrays and lists shared between the original and the copy, unlike
        /// Unity's Instantiate, which gives the copy its own.
        /// </summary>
        internal virtual Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        internal override Component Clone()
        {
            var copy = (MonoBehaviour)base.Clone();
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (!value) Engine.StopInactiveCoroutines();
        }

        public bool CompareTag(string value) => tag == value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive objects are searched too, unlike Unity, whose default search returns components
        /// only from active objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            var found = GetComponent<T>();
            foreach (var child in transform.children)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = Attach(new T());
            Engine.Awake(component);
            return component;
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public static GameObject FindGameObjectWithTag(string tag) => Engine.LiveObjects().FirstOrDefault(g => g.tag == tag);
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        float localAngle;
        public Vector3 localPosition;
        /// <summary>
        /// Scale is only stored and position ignores it, unlike Unity, where a parent's scale also
        /// scales its children's positions.
        /// </summary>
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>Setting the parent keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var (p, a) = (position, Angle);
                SetParentLocal(value);
                (position, Angle) = (p, a);
            }
        }

        internal void SetParentLocal(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        internal float Angle
        {
            get => parentTransform == null ? localAngle : parentTransform.Angle + localAngle;
            set => localAngle = value - (parentTransform == null ? 0 : parentTransform.Angle);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition.Turned(parentTransform.Angle);
            set => localPosition = parentTransform == null ? value : (value - parentTransform.position).Turned(-parentTransform.Angle);
        }

        public Quaternion rotation { get => Quaternion.Euler(0, 0, Angle); set => Angle = value.angle; }
        public Vector3 eulerAngles { get => new Vector3(0, 0, Wrap(Angle)); set => Angle = value.z; }
        public Vector3 localEulerAngles { get => new Vector3(0, 0, Wrap(localAngle)); set => localAngle = value.z; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        static float Wrap(float angle)
        {
            float wrapped = Mathf.Repeat(angle, 360);
            return wrapped >= 360 ? 0 : wrapped;
        }
    }

    /// <summary>Added beside the Transform of a UI object; only its anchored position is kept.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }
}
