// The Unity stand-in: Transform and RectTransform, written for the game's scripts. World poses follow the
// parents (scale is kept, not applied); a RectTransform's place follows its anchors in its parent's size,
// and a canvas scales with the screen.
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public virtual Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = Quaternion.Normalize(value); }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            // World position ignores every parent's localScale, unlike Unity, where a parent's
            // scale stretches its children's offsets; only a root canvas's scaleFactor counts
            // here.
            get => m_Parent == null ? localPosition : m_Parent.position + m_Parent.rotation * (localPosition * m_Parent.ChildScale);
            set => localPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position) / m_Parent.ChildScale;
        }

        /// <summary>How far a unit of a child's local position goes in the world: 1, but on a scaled canvas.</summary>
        internal virtual float ChildScale => 1;

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, this) || ReferenceEquals(p, m_Parent)) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.children.Remove(this);
            else Host.Roots.Remove(gameObject);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            else Host.Roots.Add(gameObject);
            if (worldPositionStays) { position = pos; rotation = rot; }
            bool active = gameObject.activeInHierarchy;
            if (active && !wasActive) Host.Wake(gameObject);
            else if (!active && wasActive) Host.Deactivated(gameObject);
        }

        List<Transform> Siblings => m_Parent != null ? m_Parent.children : null;

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings;
            if (list == null)
            {
                Host.Roots.Remove(gameObject);
                Host.Roots.Insert(Mathf.Clamp(index, 0, Host.Roots.Count), gameObject);
                return;
            }
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        /// <summary>
        /// Only direct children are matched, by exact name, unlike Unity's Find, which also follows
        /// paths of names split by '/'.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (Transform c in children)
                if (c.name == n) return c;
            return null;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parent)
                if (t == parent) return true;
            return false;
        }

        /// <summary>
        /// Both point conversions leave out this transform's localScale, unlike Unity's, which
        /// apply it.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * p;
        public Vector3 InverseTransformPoint(Vector3 p) => Quaternion.Inverse(rotation) * (p - position);

        internal virtual void CopyPoseTo(Transform t)
        {
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalRotation = m_LocalRotation;
            t.m_LocalScale = m_LocalScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition;

        bool IsScreen => m_Parent == null && gameObject.GetComponent<Canvas>() != null;

        internal override float ChildScale => root.gameObject.GetComponent<Canvas>()?.scaleFactor ?? 1;

        /// <summary>The rectangle's size: a canvas at the root fills the screen, in its scaled units.</summary>
        public Vector2 size
        {
            get
            {
                if (IsScreen) return new Vector2(Screen.width, Screen.height) / ChildScale;
                if (m_Parent is RectTransform p) return Vector2.Scale(anchorMax - anchorMin, p.size) + sizeDelta;
                return sizeDelta;
            }
        }

        Vector2 AnchorReference
        {
            get
            {
                if (!(m_Parent is RectTransform p)) return Vector2.zero;
                Vector2 a = (anchorMin + anchorMax) * 0.5f - new Vector2(0.5f, 0.5f);
                return Vector2.Scale(a, p.size);
            }
        }

        /// <summary>
        /// RectTransform has no pivot here, so positions work as in Unity with the default centre
        /// pivot.
        /// </summary>
        public override Vector3 localPosition
        {
            get
            {
                if (IsScreen) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
                Vector2 p = AnchorReference + anchoredPosition;
                return new Vector3(p.x, p.y, m_LocalPosition.z);
            }
            set
            {
                anchoredPosition = (Vector2)value - AnchorReference;
                m_LocalPosition.z = value.z;
            }
        }

        internal override void CopyPoseTo(Transform t)
        {
            base.CopyPoseTo(t);
            var r = (RectTransform)t;
            r.anchorMin = anchorMin;
            r.anchorMax = anchorMax;
            r.sizeDelta = sizeDelta;
            r.anchoredPosition = anchoredPosition;
        }
    }
}
