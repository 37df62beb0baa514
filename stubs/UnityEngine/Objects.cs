// A stand-in for the Unity engine: game objects, their components and what the game's scripts call on them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute
    {
    }

    /// <summary>
    /// No equality operator is overloaded, so a destroyed object still compares unequal to null,
    /// unlike Unity, where it compares equal.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Host.Instantiate(original, position, rotation);
        }

        // Removed at the end of the frame
        public static void Destroy(GameObject obj)
        {
            Host.Destroy(obj);
        }

        // There is only one scene, so every object outlives its loading
        public static void DontDestroyOnLoad(GameObject target)
        {
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }
    }

    public class GameObject : Object
    {
        public int layer;
        internal bool _activeSelf = true;
        internal readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Host.Objects.Add(this);
        }

        public Transform transform { get; }

        internal bool Active
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.Active); }
        }

        public void SetActive(bool value)
        {
            _activeSelf = value;
            Host.ActivityChanged();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Host.Behaviours.Add(behaviour);
                Host.ActivityChanged();
            }
        }

        public T GetComponent<T>() where T : class
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Inactive children are searched too; Unity skips inactive objects by default.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform._children.Count; i++)
            {
                found = transform._children[i].gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>
        /// Inactive ancestors are searched as well, which Unity skips by default.
        /// </summary>
        public T GetComponentInParent<T>() where T : class
        {
            return GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() where T : class { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: turning it off or on calls no OnDisable or OnEnable, as Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        // Runs the named IEnumerator method at once up to its first yield; the frame loop resumes it
        public void StartCoroutine(string methodName)
        {
            Host.StartCoroutine(this, (IEnumerator)Host.Send(this, methodName));
        }
    }

    /// <summary>Position and rotation, kept relative to the parent; there is no scale.</summary>
    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        // Keeps the world position and rotation, as Unity does
        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                _parent?._children.Remove(this);
                _parent = value;
                _parent?._children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0f, 0f, 1f); }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up { get { return rotation * new Vector3(0f, 1f, 0f); } }
        public Vector3 right { get { return rotation * new Vector3(1f, 0f, 0f); } }

        public void LookAt(Vector3 worldPosition)
        {
            forward = worldPosition - position;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class Collision
    {
        internal Collision(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; }
    }

    public enum ForceMode
    {
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force;
        }
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
    }

    // A device stand-in: it makes no sound
    public class AudioSource : Behaviour
    {
        public void Play()
        {
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }
}
