// A stand-in for the Unity engine: the host's side, what its player loop, scene loader and physics do for the scripts.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        class Coroutine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public double ResumeAt;
            public int Frame;
        }

        // The live objects, in the order they were made
        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<GameObject> _destroyed = new List<GameObject>();
        static int _frame;

        // Game time: the sum of the frames' delta times
        public static double Time { get; private set; }

        /*------------------------------------------*/
        /* --------------- FRAME LOOP ---------------*/
        /*------------------------------------------*/

        public static void Step(float deltaTime)
        {
            _frame++;
            Time += deltaTime;
            UnityEngine.Time.deltaTime = deltaTime;

            // Start runs just before the same behaviour's first Update, so one behaviour may
            // already Update before another has started; in Unity all pending Start calls of a
            // frame run before any Update.
            foreach (MonoBehaviour behaviour in Behaviours.ToList())
            {
                if (behaviour.enabled && behaviour.gameObject.Active)
                {
                    if (!behaviour._started)
                    {
                        behaviour._started = true;
                        Send(behaviour, "Start");
                    }
                    Send(behaviour, "Update");
                }
            }

            foreach (Coroutine coroutine in _coroutines.ToList())
            {
                if (_coroutines.Contains(coroutine) && coroutine.Frame < _frame && Time >= coroutine.ResumeAt)
                {
                    Resume(coroutine);
                }
            }

            // Moves each body once a frame by velocity times delta time, after Update and
            // coroutines, with no fixed step and no gravity, whereas a Unity Rigidbody is moved in
            // fixed steps and falls under gravity by default.
            foreach (Rigidbody body in Objects.Where(o => o.Active).SelectMany(o => o._components.OfType<Rigidbody>()).ToList())
            {
                body.transform.position += body.velocity * deltaTime;
            }

            Input._heldLastFrame = new HashSet<string>(Input.Held);
            while (_destroyed.Count > 0)
            {
                Remove(_destroyed[0]);
                _destroyed.RemoveAt(0);
            }
        }

        // A fresh start: every object is destroyed, the clock and the gamepad are back at rest
        public static void Reset()
        {
            foreach (GameObject root in Objects.Where(o => o.transform.parent == null).ToList())
            {
                Remove(root);
            }
            _destroyed.Clear();
            Time = 0;
            _frame = 0;
            Input.Axes.Clear();
            Input.Held.Clear();
            Input._heldLastFrame.Clear();
        }

        internal static object Send(MonoBehaviour behaviour, string method, params object[] args)
        {
            MethodInfo m = behaviour.GetType().GetMethod(method, Any);
            return m?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // Awake for each behaviour whose object is now active for the first time; coroutines end on inactive objects
        internal static void ActivityChanged()
        {
            foreach (MonoBehaviour behaviour in Behaviours.ToList())
            {
                if (!behaviour._awoken && behaviour.gameObject.Active)
                {
                    behaviour._awoken = true;
                    Send(behaviour, "Awake");
                }
            }
            _coroutines.RemoveAll(c => !c.Owner.gameObject.Active);
        }

        /*------------------------------------------*/
        /* --------------- COROUTINES ---------------*/
        /*------------------------------------------*/

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Coroutine coroutine = new Coroutine { Owner = owner, Body = body };
            _coroutines.Add(coroutine);
            Resume(coroutine);
        }

        // WaitForSeconds waits game time; any other yield waits one frame
        static void Resume(Coroutine coroutine)
        {
            if (!coroutine.Body.MoveNext())
            {
                _coroutines.Remove(coroutine);
                return;
            }
            WaitForSeconds wait = coroutine.Body.Current as WaitForSeconds;
            coroutine.ResumeAt = wait == null ? 0 : Time + wait._seconds;
            coroutine.Frame = _frame;
        }

        /*------------------------------------------*/
        /* --------------- SCENE ---------------------*/
        /*------------------------------------------*/

        // As a scene or prefab sets a serialized field before Awake
        public static void SetField(Component component, string fieldName, object value)
        {
            for (System.Type t = component.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(fieldName, Any | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(component, value);
                    return;
                }
            }
            throw new System.MissingFieldException(component.GetType().Name, fieldName);
        }

        public static GameObject Find(string name)
        {
            return Objects.FirstOrDefault(o => o.name == name && o.Active);
        }

        // A prefab is an inactive object: its clone, with its children and their components' fields, is placed and activated
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject clone = Copy(original, null, copies);
            clone.name = original.name + "(Clone)";
            // Every field of each cloned component is carried over by memberwise copy, and
            // references into the copied hierarchy are then redirected to the copies; Unity copies
            // only serialized fields and gives serialized lists and arrays their own copies, while
            // here the clone shares them with the original.
            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (System.Type t = component.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(Any | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object reference && copies.TryGetValue(reference, out Object copy))
                        {
                            field.SetValue(component, copy);
                        }
                    }
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // The clone is activated even when the original is inactive; in Unity a clone keeps
            // the original's active state.
            clone.SetActive(true);
            return clone;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name) { layer = original.layer, _activeSelf = parent != null && original._activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original._components.Where(c => !(c is Transform)))
            {
                Component c = (Component)component.Clone();
                if (c is MonoBehaviour behaviour)
                {
                    behaviour._awoken = false;
                    behaviour._started = false;
                }
                copy.Attach(c);
                copies[component] = c;
            }
            foreach (Transform child in original.transform._children)
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        internal static void Destroy(GameObject obj)
        {
            _destroyed.Add(obj);
        }

        static void Remove(GameObject obj)
        {
            if (!Objects.Contains(obj))
            {
                return;
            }
            foreach (Transform child in obj.transform._children.ToList())
            {
                Remove(child.gameObject);
            }
            foreach (MonoBehaviour behaviour in obj._components.OfType<MonoBehaviour>())
            {
                if (behaviour._awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
                Behaviours.Remove(behaviour);
            }
            _coroutines.RemoveAll(c => c.Owner.gameObject == obj);
            obj.transform.parent = null;
            Objects.Remove(obj);
        }

        /*------------------------------------------*/
        /* --------------- PHYSICS -------------------*/
        /*------------------------------------------*/

        // A contact, as physics reports it: triggers get OnTriggerEnter, solid colliders OnCollisionEnter
        public static void Contact(Collider a, Collider b)
        {
            if (!a.enabled || !b.enabled)
            {
                return;
            }
            bool trigger = a.isTrigger || b.isTrigger;
            Touch(a.gameObject, b, trigger);
            Touch(b.gameObject, a, trigger);
        }

        static void Touch(GameObject obj, Collider other, bool trigger)
        {
            // Only enabled behaviours hear the contact, while Unity sends collision and trigger
            // messages to disabled behaviours as well.
            foreach (MonoBehaviour behaviour in obj._components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
            {
                if (trigger)
                {
                    Send(behaviour, "OnTriggerEnter", other);
                }
                else
                {
                    Send(behaviour, "OnCollisionEnter", new Collision(other.gameObject));
                }
            }
        }
    }
}
