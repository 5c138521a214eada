// Stand-in for the Unity engine's transforms: the scene hierarchy with placement and sibling order.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position in the hierarchy: parent, ordered children and placement.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public Vector3 position
        {
            // World position here is only the parent's position plus localPosition; Unity also
            // applies the parent's rotation and scale.
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        public int childCount => _children.Count;
        internal IReadOnlyList<Transform> Children => _children;

        public Transform GetChild(int p_index) => _children[p_index];

        public int GetSiblingIndex() => _parent is null ? 0 : _parent._children.IndexOf(this);

        public void SetSiblingIndex(int p_index)
        {
            if (_parent is null)
            {
                return;
            }

            _parent._children.Remove(this);
            _parent._children.Insert(Mathf.Clamp(p_index, 0, _parent._children.Count), this);
        }

        public void SetParent(Transform p_parent, bool p_worldPositionStays = true)
        {
            Vector3 world = position;
            _parent?._children.Remove(this);
            _parent = p_parent;
            _parent?._children.Add(this);
            // Only the world position is kept across reparenting; Unity also keeps the world
            // rotation and scale.
            if (p_worldPositionStays)
            {
                position = world;
            }

            if (p_parent is not null && p_parent.gameObject._live && !gameObject._live)
            {
                EngineLoop.Awaken(gameObject);
            }
        }

        public void SetPositionAndRotation(Vector3 p_position, Quaternion p_rotation)
        {
            position = p_position;
            rotation = p_rotation;
        }

        internal void CopyPlacement(Transform p_other)
        {
            localPosition = p_other.localPosition;
            localScale = p_other.localScale;
            rotation = p_other.rotation;
        }

        public IEnumerator GetEnumerator() => new List<Transform>(_children).GetEnumerator();
    }

    /// <summary>
    /// Transform of a UI element.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }
}
