// Stand-in for the Unity engine's objects: Object, GameObject, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object reads as null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && this == null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Host.Clone(original, null);
        }

        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
        {
            // worldPositionStays is ignored in this stub, unlike Unity, where it decides whether
            // the clone keeps its world position or its local one under the new parent.
            return Host.Clone(original, parent);
        }

        public static void Destroy(Object obj)
        {
            Host.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object FindObjectOfType(Type type)
        {
            return Host.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal event Action onDestroy;
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Host.objects.Add(this);
            // Every object gets a RectTransform here, unlike Unity, where a new GameObject gets a
            // plain Transform.
            Attach(new RectTransform());
            Host.roots.Add(transform);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            if (Host.loading > 0)
            {
                return;
            }
            if (value)
            {
                Host.Wake(this);
            }
            else
            {
                Host.Sleep(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null)
                {
                    AddComponent(required.type);
                }
            }
            var component = Attach((Component)Activator.CreateInstance(type));
            if (activeInHierarchy && Host.loading == 0)
            {
                Host.Wake(component);
            }
            return component;
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public static GameObject Find(string name)
        {
            // Only an exact name match is found here, unlike Unity, where Find also accepts a
            // slash-separated path through the hierarchy.
            return Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (var component in components.ToArray())
            {
                Host.Send(component, methodName, value);
            }
        }

        internal void RaiseDestroy()
        {
            onDestroy?.Invoke();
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

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool awoken;
        internal bool live;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutine.Step();
            if (!coroutine.done)
            {
                Host.coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }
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

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private int yieldFrame;
        private float resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Alive
        {
            get { return !done && owner && owner.gameObject.activeInHierarchy; }
        }

        internal bool Ready()
        {
            if (waitingFor is AsyncOperation operation)
            {
                operation.Wait();
                return operation.isDone;
            }
            if (waitingFor is Coroutine other)
            {
                return other.done;
            }
            return Host.frame > yieldFrame && Time.time >= resumeTime - 1e-4f;
        }

        internal void Step()
        {
            while (stack.Count > 0)
            {
                var routine = stack.Peek();
                if (!routine.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                if (routine.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = routine.Current;
                yieldFrame = Host.frame;
                resumeTime = waitingFor is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                return;
            }
            done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;
        [SerializeField] private Vector3 m_LocalEulerAngles;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            // World position is only the sum of the ancestors' local positions in this stub,
            // unlike Unity, where parent rotation and scale also change it. For example, a parent
            // scaled to 2 at (10,0,0) with a child at local (1,0,0) gives (11,0,0) here, but
            // (12,0,0) in Unity.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalEulerAngles; }
            set { m_LocalEulerAngles = value; }
        }

        public Transform parent
        {
            get { return parentTransform; }
        }

        internal int Depth
        {
            get { return parent == null ? 0 : parent.Depth + 1; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            Siblings.Remove(this);
            parentTransform = newParent;
            Siblings.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            if (Host.loading == 0)
            {
                Host.Wake(gameObject);
            }
        }

        private List<Transform> Siblings
        {
            get { return parentTransform == null ? Host.roots : parentTransform.children; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetSiblingIndex(int index)
        {
            Siblings.Remove(this);
            Siblings.Insert(Math.Min(index, Siblings.Count), this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        internal void Detach()
        {
            Siblings.Remove(this);
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);

        // The pivot is always the centre.
        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }
    }
}
