// Stand-in for Unity's engine: game objects, their components and behaviours.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies a game object with its children and its components' field values.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            return ((GameObject)original).Clone(null);
        }

        public static void Destroy(Object obj)
        {
            // Only game objects are handled: a component passed here is left as it is, and the
            // object is deactivated and dropped at once, whereas Unity also removes components and
            // destroys at the end of the frame.
            var gameObject = obj as GameObject;
            if (gameObject != null)
            {
                gameObject.SetActive(false);
                Engine.objects.Remove(gameObject);
            }
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public Collider2D collider2D => GetComponent<Collider2D>();
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.Find(found => found.tag == tag && found.activeInHierarchy);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy)
            {
                Engine.Enable(component);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(component => component is T);
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.children.Count; i++)
            {
                found = transform.children[i].gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public void SendMessage(string methodName)
        {
            foreach (var component in components.ToArray())
            {
                Engine.Call(component, methodName);
            }
        }

        /// <summary>
        /// Awake (the first time) and OnEnable when the object becomes active in the hierarchy, OnDisable when it stops being so.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                HierarchyChanged(value);
            }
        }

        private void HierarchyChanged(bool active)
        {
            foreach (var component in components.ToArray())
            {
                if (active)
                {
                    Engine.Enable(component);
                }
                else
                {
                    Engine.Disable(component);
                }
            }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.HierarchyChanged(active);
                }
            }
        }

        internal GameObject Clone(Transform parent)
        {
            // The copy keeps the original's name, unlike Unity, which adds "(Clone)".
            var copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = false };
            copy.transform.parent = parent;
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            foreach (var component in components)
            {
                if (component != transform)
                {
                    copy.components.Add(component.CopyFor(copy));
                }
            }
            foreach (var child in transform.children)
            {
                child.gameObject.Clone(copy.transform);
            }
            copy.SetActive(activeSelf);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Collider2D collider2D => gameObject.collider2D;
        internal bool awake, started;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();

        internal Component CopyFor(GameObject owner)
        {
            // A shallow copy: fields pointing at the original's objects or components still point
            // there, whereas Unity's Instantiate redirects references within the copied hierarchy
            // to the new copies.
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.awake = copy.started = false;
            return copy;
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain world position that the parent never changes, so children don't move with their
        /// parent as they do in Unity.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.Euler(0, 0, 0);
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// The engine sends its messages (Awake, OnEnable, Start, Update, OnDisable, OnTriggerEnter2D) to methods of those names,
    /// private ones and those of base classes too.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.Schedule(this, methodName, time, 0);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Schedule(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.Cancel(this, null);

        public void CancelInvoke(string methodName) => Engine.Cancel(this, methodName);

        /// <summary>
        /// Runs the named coroutine to its first yield at once.
        /// </summary>
        public void StartCoroutine(string methodName) => Engine.StartRoutine(this, (IEnumerator)Engine.Call(this, methodName));
    }
}
