// Stand-in for Unity's Transform and RectTransform (UnityEngine): a parent/child hierarchy with
// local position, rotation and scale composed into world space, sibling order, and a rect laid
// out from anchors, size and pivot.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform parentValue;
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => parentValue;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parentValue == null ? position : parentValue.InverseTransformPoint(position);
            Vector3 q = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Quaternion worldRotation = rotation;
            parentValue?.children.Remove(this);
            parentValue = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                // Only position and rotation are kept here. The local scale is left as it was,
                // whereas Unity also changes it so the world scale stays the same.
                position = world;
                rotation = worldRotation;
            }
            else
            {
                Relayout();
            }
        }

        internal virtual void Relayout()
        {
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parentValue)
                if (t == parent) return true;
            return false;
        }

        public int GetSiblingIndex() => parentValue == null ? 0 : parentValue.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Mathf.Clamp(index, 0, parentValue.children.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal IEnumerable<Transform> Children() => children.ToList();

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in children.ToList())
                foreach (Transform t in child.SelfAndDescendants())
                    yield return t;
        }

        internal Transform Root() => parentValue == null ? this : parentValue.Root();

        internal void Detach(Transform child) => children.Remove(child);

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
            if (other.gameObject == gameObject)
            {
                // Taking another's place (Transform to RectTransform): the same parent and children.
                parentValue = other.parentValue;
                if (parentValue != null) parentValue.children[parentValue.children.IndexOf(other)] = this;
                foreach (Transform child in other.children)
                {
                    child.parentValue = this;
                    children.Add(child);
                }
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchoredPositionValue;
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => anchorMinValue; set { anchorMinValue = value; Layout(); } }
        public Vector2 anchorMax { get => anchorMaxValue; set { anchorMaxValue = value; Layout(); } }
        /// <summary>
        /// anchoredPosition is stored apart from localPosition. Moving the transform directly
        /// leaves it unchanged, and the next Layout puts localPosition back, whereas in Unity the
        /// two always agree.
        /// </summary>
        public Vector2 anchoredPosition { get => anchoredPositionValue; set { anchoredPositionValue = value; Layout(); } }
        public Vector2 sizeDelta { get => sizeDeltaValue; set { sizeDeltaValue = value; Layout(); } }
        public Vector2 pivot { get => pivotValue; set { pivotValue = value; Layout(); } }

        /// <summary>The rect in its own space: the parent's rect between the anchors, plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDeltaValue;
                if (parent is RectTransform p)
                {
                    Rect pr = p.rect;
                    size += new Vector2(pr.width * (anchorMaxValue.x - anchorMinValue.x), pr.height * (anchorMaxValue.y - anchorMinValue.y));
                }
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            set
            {
                Vector2 max = anchoredPositionValue + new Vector2(sizeDeltaValue.x * (1f - pivotValue.x), sizeDeltaValue.y * (1f - pivotValue.y));
                sizeDeltaValue = max - value;
                anchoredPositionValue = value + new Vector2(sizeDeltaValue.x * pivotValue.x, sizeDeltaValue.y * pivotValue.y);
                Layout();
            }
        }

        public Vector2 offsetMax
        {
            set
            {
                Vector2 min = anchoredPositionValue - new Vector2(sizeDeltaValue.x * pivotValue.x, sizeDeltaValue.y * pivotValue.y);
                sizeDeltaValue = value - min;
                anchoredPositionValue = min + new Vector2(sizeDeltaValue.x * pivotValue.x, sizeDeltaValue.y * pivotValue.y);
                Layout();
            }
        }

        internal override void Relayout() => Layout();

        /// <summary>Places the local position where the anchors and anchoredPosition put the pivot.</summary>
        private void Layout()
        {
            // This runs only when one of this rect's own values is set, or on SetParent without
            // keeping world position; setting the position with world position kept skips it. When
            // a parent's size changes, children already laid out are not moved, unlike Unity.
            if (!(parent is RectTransform p))
            {
                localPosition = new Vector3(anchoredPositionValue.x, anchoredPositionValue.y, localPosition.z);
                return;
            }
            Rect pr = p.rect;
            Vector2 anchorMid = new Vector2(
                Mathf.Lerp(anchorMinValue.x, anchorMaxValue.x, pivotValue.x),
                Mathf.Lerp(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
            localPosition = new Vector3(pr.x + pr.width * anchorMid.x + anchoredPositionValue.x,
                pr.y + pr.height * anchorMid.y + anchoredPositionValue.y, localPosition.z);
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
            {
                anchorMinValue = r.anchorMinValue;
                anchorMaxValue = r.anchorMaxValue;
                anchoredPositionValue = r.anchoredPositionValue;
                sizeDeltaValue = r.sizeDeltaValue;
                pivotValue = r.pivotValue;
            }
        }
    }
}
