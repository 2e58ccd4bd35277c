// Stand-in for Unity's Transform and RectTransform: the hierarchy and the world pose computed from
// the local one.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            Engine.Refresh(gameObject);
        }
        internal void Link(Transform p) { _parent = p; p.children.Add(this); }
        internal void Detach() { _parent?.children.Remove(this); _parent = null; }

        // Adding a RectTransform to an object swaps it in for the plain Transform, as in Unity.
        internal void ReplaceWith(Transform n)
        {
            n.localPosition = localPosition; n.localRotation = localRotation; n.localScale = localScale;
            n._parent = _parent;
            if (!(_parent is null)) _parent.children[_parent.children.IndexOf(this)] = n;
            foreach (var c in children) { c._parent = n; n.children.Add(c); }
            children.Clear(); _parent = null; destroyed = true;
        }

        Vector3 ParentScale => _parent is null ? Vector3.one : Vector3.Scale(_parent.ParentScale, _parent.localScale);

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 lossyScale => Vector3.Scale(ParentScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var q = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(q.x / s.x, q.y / s.y, q.z / s.z);
        }

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) is null) return null;
            return t;
        }

        // This transform and its descendants, depth first; below this one, objects set inactive are
        // left out (with their children) unless asked for.
        internal IEnumerable<Transform> Walk(bool includeInactive = true)
        {
            yield return this;
            foreach (var c in children.ToList())
                if (includeInactive || c.gameObject.activeSelf)
                    foreach (var d in c.Walk(includeInactive)) yield return d;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// rect is a plain settable field here that starts as a 100 by 100 rectangle at the origin,
        /// unlike Unity, where RectTransform.rect is read-only and computed from the anchors, pivot
        /// and size.
        /// </summary>
        public Rect rect = new Rect(0, 0, 100, 100);
    }
}
