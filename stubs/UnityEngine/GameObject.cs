// Stand-in for Unity's GameObject: components, tag, active state and the searches by tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> Components = new List<Component>();
        internal bool Kept;
        private bool _active = true;

        // A RectTransform among the types takes the place of the Transform, as in Unity.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.Roots.Add(transform);

            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                Add((Component)Activator.CreateInstance(type));
            }
        }

        public Transform transform => (Transform)Components[0];

        public bool activeSelf => _active;

        public bool activeInHierarchy => _active && (transform.parent == null ? Host.Roots.Contains(transform) : transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable on the behaviours affected.
        /// </summary>
        public void SetActive(bool value)
        {
            _active = value;
        }

        /// <summary>
        /// Adds the component without calling Awake, which Unity runs at once on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Host.Active(transform).SelectMany(o => o.Components.OfType<T>()).ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Host.ActiveObjects().FirstOrDefault(o => o.tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.ActiveObjects().Where(o => o.tag == tag).ToArray();
        }

        internal GameObject Copy(Transform parent, Dictionary<object, object> map)
        {
            var copy = (GameObject)MemberwiseClone();
            map[this] = copy;
            copy.Components = Components.Select(c => map[c] = c.Clone(copy)).Cast<Component>().ToList();
            copy.transform.parent = parent;

            foreach (Transform child in transform.Children)
            {
                child.gameObject.Copy(copy.transform, map);
            }

            return copy;
        }

        private Component Add(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
            return component;
        }
    }
}
