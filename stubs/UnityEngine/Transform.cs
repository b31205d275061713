// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): the parent/children hierarchy, local and world position, rotation and scale, and UI rectangles.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> ChildList = new List<Transform>();
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        protected internal Transform() { }

        #region Hierarchy
        public Transform parent
        {
            get => parentTransform;
            // Unlike Unity, this gives no warning when the parent of a RectTransform is set
            // through this property.
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount => ChildList.Count;

        /// <summary>
        /// An index out of range throws the List's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException, "Transform child out of bounds".
        /// </summary>
        public Transform GetChild(int index) => ChildList[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            // Only a change of activeInHierarchy is passed on here; Unity also sends
            // OnTransformParentChanged to the moved object and OnTransformChildrenChanged to the
            // parents.
            SetParentWithoutMessages(parent, worldPositionStays);
            bool isActive = go.activeInHierarchy;
            if (wasActive != isActive)
                go.PropagateActivation(isActive);
        }

        internal void SetParentWithoutMessages(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform || ReferenceEquals(newParent, this))
                return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            GameObject oldRoot = root.gameObject;
            if (parentTransform != null)
                parentTransform.ChildList.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.ChildList.Add(this);
            else
            {
                // A detached object stays in the scene of its former root.
                gameObject.sceneHandle = oldRoot.sceneHandle;
                gameObject.keptOnLoad = oldRoot.keptOnLoad;
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent != null ? newParent.lossyScale : Vector3.one;
                localScaleValue = new Vector3(SafeDivide(worldScale.x, parentScale.x), SafeDivide(worldScale.y, parentScale.y), SafeDivide(worldScale.z, parentScale.z));
            }
        }

        /// <summary>Puts a RectTransform in this Transform's place on its GameObject, as Unity does when a RectTransform is added.</summary>
        internal void ReplaceWith(RectTransform replacement)
        {
            GameObject go = gameObject;
            replacement.Attach(go);
            replacement.parentTransform = parentTransform;
            if (parentTransform != null)
                parentTransform.ChildList[parentTransform.ChildList.IndexOf(this)] = replacement;
            replacement.ChildList.AddRange(ChildList);
            foreach (Transform child in ChildList)
                child.parentTransform = replacement;
            ChildList.Clear();
            replacement.localPositionValue = localPositionValue;
            replacement.localRotationValue = localRotationValue;
            replacement.localScaleValue = localScaleValue;
            go.ComponentList[go.ComponentList.IndexOf(this)] = replacement;
            go.transformComponent = replacement;
            replacement.awoken = awoken;
            isDestroyed = true;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
                if (t == parent) return true;
            return false;
        }

        /// <summary>
        /// A root object always gives 0 here; in Unity it gives its place among the root objects of
        /// its scene.
        /// </summary>
        public int GetSiblingIndex() => parentTransform != null ? parentTransform.ChildList.IndexOf(this) : 0;

        public void SetSiblingIndex(int index)
        {
            // Root objects are not reordered here, unlike Unity, which moves them within their
            // scene's root list.
            if (parentTransform == null) return;
            List<Transform> siblings = parentTransform.ChildList;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>
        /// This iterates a copy of the child list, so children moved during a loop are still
        /// visited; Unity's enumerator reads the live list by index and can skip them.
        /// </summary>
        public IEnumerator GetEnumerator() => ChildList.ToArray().GetEnumerator();
        #endregion Hierarchy

        #region Space
        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = value;
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotationValue.eulerAngles;
            set => localRotationValue = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                // Scales are multiplied component by component, ignoring rotation, unlike Unity,
                // whose lossyScale comes from the world matrix and so changes under rotated,
                // non-uniformly scaled parents.
                Vector3 scale = localScaleValue;
                for (Transform t = parentTransform; t != null; t = t.parentTransform)
                    scale = Vector3.Scale(scale, t.localScaleValue);
                return scale;
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, point);
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            Vector3 local = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
            return new Vector3(SafeDivide(local.x, localScaleValue.x), SafeDivide(local.y, localScaleValue.y), SafeDivide(local.z, localScaleValue.z));
        }

        private Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        private static float SafeDivide(float a, float b) => b == 0f ? 0f : a / b;
        #endregion Space
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public Vector2 pivot
        {
            get => pivotValue;
            set => pivotValue = value;
        }

        public Vector2 sizeDelta
        {
            get => sizeDeltaValue;
            set => sizeDeltaValue = value;
        }

        private Rect ParentRect => parent is RectTransform rt ? rt.rect : new Rect(0f, 0f, 0f, 0f);

        /// <summary>Point of the parent's rectangle, in the parent's space, from which anchoredPosition is measured.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                Rect parentRect = ParentRect;
                Vector2 anchor = new Vector2(Mathf.Lerp(anchorMinValue.x, anchorMaxValue.x, pivotValue.x), Mathf.Lerp(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
                return parentRect.position + Vector2.Scale(parentRect.size, anchor);
            }
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference;
            set
            {
                Vector2 p = AnchorReference + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 p = anchoredPosition; return new Vector3(p.x, p.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDeltaValue + Vector2.Scale(ParentRect.size, anchorMaxValue - anchorMinValue);
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDeltaValue, pivotValue);
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDeltaValue -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivotValue);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue);
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDeltaValue += offset;
                anchoredPosition += Vector2.Scale(offset, pivotValue);
            }
        }

        internal void CopyLayoutFrom(RectTransform source)
        {
            anchorMinValue = source.anchorMinValue;
            anchorMaxValue = source.anchorMaxValue;
            pivotValue = source.pivotValue;
            sizeDeltaValue = source.sizeDeltaValue;
        }
    }
}
