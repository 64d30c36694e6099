// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): the object hierarchy, sibling
// order and positions kept as plain values (no rotation or scale applied).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;

        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public int childCount
        {
            get { return Children.Count; }
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.position + _localPosition; }
            set { _localPosition = _parent == null ? value : value - _parent.position; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            SetParentQuiet(p);
            if (worldPositionStays)
            {
                position = world;
            }
            Lifecycle.Refresh(gameObject);
        }

        internal void SetParentQuiet(Transform p)
        {
            if (_parent != null)
            {
                _parent.Children.Remove(this);
            }
            _parent = p;
            if (p != null)
            {
                p.Children.Add(this);
            }
        }

        /// <summary>
        /// A bad index throws the list's ArgumentOutOfRangeException, unlike Unity, which throws a
        /// UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public void SetAsLastSibling()
        {
            if (_parent != null)
            {
                _parent.Children.Remove(this);
                _parent.Children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(Children).GetEnumerator();
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in Children.ToArray())
            {
                foreach (var t in child.SelfAndDescendants())
                {
                    yield return t;
                }
            }
        }
    }

    /// <summary>Every GameObject here carries a RectTransform as its transform.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }
    }
}
