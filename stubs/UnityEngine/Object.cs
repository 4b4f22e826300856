// A plain stand-in for the Unity engine, not the engine: only the members that src/ and the start call.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool _destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj._destroyed;

        /// <summary>
        /// Copies only the root's components, shallowly, and none of its children, unlike Unity's
        /// Instantiate, which clones the whole hierarchy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = new GameObject(original.name + "(Clone)") { tag = original.tag };
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (var component in original.Components)
                clone.Attach((Component)component.MemberwiseClone());
            return clone;
        }

        /// <summary>
        /// Destroys at once and calls no OnDestroy, unlike Unity, which calls OnDestroy and delays
        /// destruction to the end of the frame; here the object leaves the scene and tests false
        /// immediately.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            foreach (var child in obj.transform.Children.ToList())
                Destroy(child.gameObject);
            obj._destroyed = obj.transform._destroyed = true;
            obj.Components.ForEach(c => c._destroyed = true);
            Engine.Scene.Remove(obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new();
        internal bool _inScene = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.Scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
            if (_inScene)
                Engine.Call(component, "Awake");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class MonoBehaviour : Component
    {
        internal bool _started;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new();
        private Transform _parent;
        private Quaternion _localRotation = Quaternion.identity;
        public Vector3 localPosition;

        public Vector3 position
        {
            get => _parent ? _parent.rotation * localPosition + _parent.position : localPosition;
            set => localPosition = _parent ? _parent.rotation.Inverse * (value - _parent.position) : value;
        }

        public Quaternion rotation
        {
            get => _parent ? _parent.rotation * _localRotation : _localRotation;
            set => _localRotation = _parent ? _parent.rotation.Inverse * value : value;
        }

        public Vector3 localEulerAngles
        {
            set => _localRotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void SetParent(Transform parent)
        {
            var (worldPosition, worldRotation) = (position, rotation);
            _parent?.Children.Remove(this);
            _parent = parent;
            parent?.Children.Add(this);
            (position, rotation) = (worldPosition, worldRotation);
        }
    }
}
