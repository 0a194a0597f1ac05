// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentT;
            set => SetParent(value, true);
        }

        public Transform root => parentT is null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT is null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT is null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT is null ? value : parentT.rotation.inverse * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentT is null ? inParent : parentT.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var v = localRotation.inverse * ((parentT is null ? point : parentT.InverseTransformPoint(point)) - localPosition);
            return new Vector3(Divide(v.x, localScale.x), Divide(v.y, localScale.y), Divide(v.z, localScale.z));
        }

        static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT))
            {
                return;
            }
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            bool was = go.live;
            var oldRoot = root.gameObject;
            parentT?.children.Remove(this);
            parentT = p;
            if (p is null)
            {
                go.ownScene = oldRoot.ownScene;
            }
            else
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p is null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
            }
            if (was != go.live)
            {
                Engine.Activate(go, !was);
            }
        }

        /// <summary>
        /// Every root reports 0 here, unlike Unity, which gives a root object its place among the
        /// scene's roots.
        /// </summary>
        public int GetSiblingIndex() => parentT?.children.IndexOf(this) ?? 0;

        public void SetSiblingIndex(int index)
        {
            // A root keeps its place in this stub, unlike Unity, which reorders root objects
            // within the scene.
            if (!(parentT is null))
            {
                parentT.children.Remove(this);
                parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // AddComponent<RectTransform> puts a RectTransform in the place of the plain Transform.
        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            parentT = old.parentT;
            if (!(parentT is null))
            {
                parentT.children[parentT.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            children.ForEach(c => c.parentT = this);
            old.destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Equal to localPosition here, which in Unity holds only when the anchor reference point
        /// lies at the parent's pivot; anchors are not modelled.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }

        /// <summary>
        /// Built from sizeDelta alone, which in Unity holds only when the anchors coincide;
        /// otherwise Unity adds the span the anchors cover in the parent's rect.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
