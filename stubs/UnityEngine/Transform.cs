// Stand-in for Unity's Transform and RectTransform: parent/children, local and world position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        [NonSerialized]
        internal Transform parentTransform;
        [NonSerialized]
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.Identity;
        internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Quaternion localRotation
        {
            get => localRot;
            set => localRot = value;
        }

        public Vector3 localScale
        {
            get => localScl;
            set => localScl = value;
        }

        internal Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);
        internal Transform Root => parentTransform == null ? this : parentTransform.Root;

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : Quaternion.Mul(parentTransform.rotation, localRot);
            set => localRot = parentTransform == null ? value : Quaternion.Mul(Quaternion.Inverse(parentTransform.rotation), value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * new Vector3(1f, 0f, 0f);
        public Vector3 up => rotation * Vector3.up;

        internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0f ? local.x / s.x : 0f, s.y != 0f ? local.y / s.y : 0f, s.z != 0f ? local.z / s.z : 0f);
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent)
        {
            if (newParent == parentTransform)
            {
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = worldPos;
            rotation = worldRot;
            Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
            localScl = new Vector3(ps.x != 0f ? worldScale.x / ps.x : 0f, ps.y != 0f ? worldScale.y / ps.y : 0f, ps.z != 0f ? worldScale.z / ps.z : 0f);
            bool now = gameObject.activeInHierarchy;
            if (!was && now)
            {
                Engine.Activated(gameObject);
            }
            else if (was && !now)
            {
                Engine.Deactivated(gameObject);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A root always gives 0 here, whereas Unity gives its place among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // A root object is left where it is here, while Unity reorders it among the scene's
            // roots.
            if (parentTransform != null)
            {
                List<Transform> list = parentTransform.children;
                list.Remove(this);
                list.Insert(Math.Clamp(index, 0, list.Count), this);
            }
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.Find(c => c.gameObject.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            if (d.sqrMagnitude > 1e-8f)
            {
                rotation = Quaternion.LookRotation(d);
            }
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRot = Quaternion.Mul(localRot, q);
            }
            else
            {
                rotation = Quaternion.Mul(q, rotation);
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = Quaternion.Mul(q, rotation);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>
        /// This is plain localPosition here whatever the anchors, pivot and sizes, whereas Unity
        /// measures it from the anchors' reference point, so the two differ there once the anchors
        /// or pivot are moved.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPos;
            set => localPos = new Vector3(value.x, value.y, localPos.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => localPos;
            set => localPos = value;
        }
    }
}
