// Stand-in for Unity's scene objects: GameObject, Component, Transform, Behaviour and MonoBehaviour, with
// Instantiate, Destroy, and Awake, Update and OnDestroy called by name as the engine does. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Copies the whole hierarchy, each component with its fields; plain data is copied, references to
        /// other Unity objects are kept. The copy wakes when it is active.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            // The clone keeps the original's name, where Unity appends "(Clone)" to it.
            GameObject clone = Copy(original, parent);
            if (clone.activeInHierarchy)
            {
                GameObject.Awaken(clone);
            }
            return clone;
        }

        /// <summary>
        /// Destruction takes effect at once here, while Unity defers it to the end of the frame; a
        /// destroyed component also gets no OnDestroy call here, unlike in Unity.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
                foreach (GameObject each in gameObject.Tree(true).ToList())
                {
                    each.destroyed = true;
                    GameObject.all.Remove(each);
                    foreach (MonoBehaviour behaviour in each.components.OfType<MonoBehaviour>().Where(b => b.awake))
                    {
                        GameObject.Call(behaviour, "OnDestroy");
                    }
                }
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static GameObject Copy(GameObject original, Transform parent)
        {
            var clone = new GameObject(original.name) { activeSelf = original.activeSelf };
            clone.transform.SetParent(parent);
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)System.Activator.CreateInstance(component.GetType());
                CopyFields(component, copy);
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, clone.transform);
            }
            return clone;
        }

        private static void CopyFields(object from, object to)
        {
            for (System.Type type = from.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(to, CopyData(field.GetValue(from)));
                }
            }
        }

        private static object CopyData(object value)
        {
            if (value is System.Delegate)
            {
                return null;
            }
            if (value == null || value is Object || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
            CopyFields(value, copy);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// The primitive gets a plain Collider and Renderer, whereas Unity adds a MeshFilter, a
        /// MeshRenderer and a collider of the matching shape.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var primitive = new GameObject(type.ToString());
            primitive.AddComponent<Collider>();
            primitive.AddComponent<Renderer>();
            return primitive;
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!wasActive && activeInHierarchy)
            {
                Awaken(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(System.Type type)
        {
            var component = (Component)System.Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
            {
                Wake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            Tree(includeInactive).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeSelf)
            {
                yield break;
            }
            yield return this;
            foreach (Transform child in transform.children.ToList())
            {
                foreach (GameObject each in child.gameObject.Tree(includeInactive))
                {
                    yield return each;
                }
            }
        }

        // Awake runs once for each MonoBehaviour of the active hierarchy.
        internal static void Awaken(GameObject root)
        {
            foreach (GameObject each in root.Tree(false).ToList())
            {
                foreach (MonoBehaviour behaviour in each.components.OfType<MonoBehaviour>().ToList())
                {
                    Wake(behaviour);
                }
            }
        }

        private static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awake)
            {
                behaviour.awake = true;
                Call(behaviour, "Awake");
            }
        }

        /// <summary>
        /// Only Awake, Update and OnDestroy are called through here, whereas Unity also sends
        /// OnEnable, Start, OnDisable and other messages, which never run in this stub.
        /// </summary>
        internal static void Call(Component component, string method) =>
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null)
                ?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public class Component : Object
    {
        internal bool awake;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        /// <summary>
        /// worldPositionStays is ignored, and the local position, rotation and scale stay as they
        /// were, which Unity does only when it is false.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        /// <summary>The child with this name, or null.</summary>
        public Transform Find(string childName) => children.Find(c => c.gameObject.name == childName);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }

        /// <summary>The host's frame: calls Update on each enabled MonoBehaviour of each active object.</summary>
        public static void Step(float delta)
        {
            deltaTime = delta;
            foreach (GameObject each in GameObject.all.ToList())
            {
                foreach (MonoBehaviour behaviour in each.components.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour.enabled && !behaviour.destroyed && !each.destroyed && each.activeInHierarchy)
                    {
                        GameObject.Call(behaviour, "Update");
                    }
                }
            }
        }
    }
}
