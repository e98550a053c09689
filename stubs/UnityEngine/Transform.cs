// Stand-in for Unity's Transform: place, rotation and the hierarchy of objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localEulerAngles;
        internal List<Transform> Children = new List<Transform>();
        private Transform _parent;

        public Transform parent
        {
            get => _parent;
            set
            {
                (_parent?.Children ?? Host.Roots).Remove(this);
                _parent = value;
                (value?.Children ?? Host.Roots).Add(this);
            }
        }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException, where Unity throws
        /// its own out-of-bounds exception.
        /// </summary>
        public Transform GetChild(int index)
        {
            return Children[index];
        }

        internal override Component Clone(GameObject owner)
        {
            var clone = (Transform)base.Clone(owner);
            clone.Children = new List<Transform>();
            clone._parent = null;
            return clone;
        }
    }
}
