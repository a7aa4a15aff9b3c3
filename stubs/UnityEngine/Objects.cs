// Stand-in for Unity: objects, components and the transform hierarchy of the scene.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Copies a GameObject with its children and components; references inside the copy
        /// point to the copy's own parts. The copy is in the scene.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            // The cast means only a GameObject can be copied here, whereas Unity also accepts a
            // component. The copy also keeps the original's name, where Unity adds "(Clone)".
            var copy = Copy((GameObject)(object)original, null, copies);
            foreach (var component in copies.Values.OfType<MonoBehaviour>())
            {
                for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out var mapped))
                        {
                            field.SetValue(component, mapped);
                        }
                    }
                }
            }
            return (T)(object)copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (var component in original.components.Where(c => c is not Transform))
            {
                // MemberwiseClone copies every field, private and unserialized ones too, and the
                // clone shares its arrays with the original. Unity copies only serialized fields
                // and gives the copy its own arrays. Instantiate remaps only fields that hold an
                // Object directly, not Objects inside arrays, which Unity also remaps.
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                clone.started = false;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        /// <summary>Removes the object and its children at the end of the step; t is not used, as no
        /// caller delays.</summary>
        public static void Destroy(Object gameObject, float t = 0f) => Engine.destroyed.Add((GameObject)gameObject);

        /// <summary>The components of type T on the objects in the scene.</summary>
        public static T[] FindObjectsOfType<T>() => Engine.scene.SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }

        /// <summary>A new object, in the scene.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Walks a path such as "/A/B/C" from a root object; null when any part is gone.</summary>
        public static GameObject Find(string name)
        {
            // A name without slashes still matches only root objects here; Unity's Find matches
            // such a name anywhere in the hierarchy.
            string[] parts = name.Trim('/').Split('/');
            var found = Engine.scene.FirstOrDefault(g => g.transform.parent == null && g.name == parts[0])?.transform;
            foreach (string part in parts.Skip(1))
            {
                found = found?.children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return found?.gameObject;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;

        private Transform parentTransform;

        /// <summary>Setting it keeps the world position and rotation, as in Unity.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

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

        public Vector3 right => rotation * new Vector3(1f, 0f, 0f);
        public Vector3 up => rotation * new Vector3(0f, 1f, 0f);

        /// <summary>Turns about the local axes.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }
}
