// Stand-in for Unity's UnityEngine.Transform and RectTransform: the hierarchy (parent, children, sibling order,
// path finds) and position/rotation/scale as plain maths; RectTransform's anchors, pivot and size like Unity's.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        public bool hasChanged { get; set; }

        // ---- Hierarchy ---------------------------------------------------------------------

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }
        public Transform root
        {
            get { var t = this; while ((object)t.m_Parent != null) t = t.m_Parent; return t; }
        }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == m_Parent) return;
            for (var t = p; (object)t != null; t = t.m_Parent)
                if (t == this) { Debug.LogError("Can't set a transform's parent to itself or one of its children."); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = m_GameObject.activeInHierarchy;
            if ((object)m_Parent != null) m_Parent.m_Children.RemoveRef(this);
            else World.RemoveRoot(m_GameObject);
            m_Parent = p;
            if ((object)p != null)
                p.m_Children.Add(this);
            else if (!m_GameObject.m_IsAsset) World.AddRoot(m_GameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = (object)p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            World.OnHierarchyActiveChanged(m_GameObject, wasActive);
        }

        public int GetSiblingIndex() => (object)m_Parent != null ? m_Parent.m_Children.IndexOfRef(this) : World.RootIndex(m_GameObject);
        public void SetSiblingIndex(int index)
        {
            var list = (object)m_Parent != null ? m_Parent.m_Children : null;
            if (list == null) { World.SetRootIndex(m_GameObject, index); return; }
            list.RemoveRef(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Finds a child by name or by a path "a/b" below this transform (inactive ones too).</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform found = null;
                foreach (var c in t.m_Children)
                    if (c.name == part) { found = c; break; }
                if ((object)found == null) return null;
                t = found;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        public bool IsChildOf(Transform p)
        {
            for (var t = this; (object)t != null; t = t.m_Parent) if (t == p) return true;
            return false;
        }

        public void DetachChildren()
        {
            foreach (var c in m_Children.ToArray()) c.SetParent(null, true);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i];
        }

        // ---- Position, rotation, scale -----------------------------------------------------

        internal virtual Vector3 GetLocalPosition() => m_LocalPosition;
        internal virtual void SetLocalPosition(Vector3 v) { m_LocalPosition = v; }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); hasChanged = true; }
        }
        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value.normalized; hasChanged = true; }
        }
        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; hasChanged = true; }
        }
        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return (object)m_Parent != null ? m_Parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = (object)m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
        }
        public Quaternion rotation
        {
            get { return (object)m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
            set { localRotation = (object)m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
        }
        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }
        public Vector3 lossyScale => (object)m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale;

        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
                return (object)m_Parent != null ? m_Parent.localToWorldMatrix * local : local;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + localPosition;
            return (object)m_Parent != null ? m_Parent.TransformPoint(v) : v;
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if ((object)m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_LocalRotation) * (p - localPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => TransformPoint(v) - TransformPoint(Vector3.zero);
        public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
        public void Translate(Vector3 translation, Transform relativeTo)
        {
            position += (object)relativeTo != null ? relativeTo.TransformDirection(translation) : translation;
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 1E-10f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        internal static float Div(float a, float b) => b == 0f ? 0f : a / b;

        /// <summary>AddComponent&lt;RectTransform&gt;: Unity swaps the Transform for a RectTransform in place.</summary>
        internal RectTransform ReplaceWithRectTransform()
        {
            var go = m_GameObject;
            var rt = (RectTransform)Create(typeof(RectTransform), go);
            rt.m_Parent = m_Parent;
            if ((object)m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOfRef(this)] = rt;
            rt.m_Children.AddRange(m_Children);
            foreach (var c in m_Children) c.m_Parent = rt;
            m_Children.Clear();
            rt.m_LocalRotation = m_LocalRotation;
            rt.m_LocalScale = m_LocalScale;
            rt.SetLocalPosition(m_LocalPosition);
            go.m_Components[go.m_Components.IndexOfRef(this)] = rt;
            go.m_Transform = rt;
            m_Destroyed = true;
            return rt;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition = Vector2.zero;
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        float m_Z;

        RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_Z); }
            set { m_AnchoredPosition = value; m_Z = value.z; }
        }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                var offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                var offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        /// <summary>The size of the parent's rect (zero without a RectTransform parent).</summary>
        Rect ParentRect => m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        public Rect rect
        {
            get
            {
                var ps = ParentRect.size;
                var size = Vector2.Scale(ps, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Where the anchors put the pivot in the parent's space, before anchoredPosition.</summary>
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(
                    pr.xMin + pr.width * Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                    pr.yMin + pr.height * Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            var p = AnchorReference + m_AnchoredPosition;
            return new Vector3(p.x, p.y, m_Z);
        }
        internal override void SetLocalPosition(Vector3 v)
        {
            m_AnchoredPosition = (Vector2)v - AnchorReference;
            m_Z = v.z;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var sd = m_SizeDelta;
            sd[i] = size - ParentRect.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            var a = m_AnchorMin; a[axis] = anchor; m_AnchorMin = a;
            a = m_AnchorMax; a[axis] = anchor; m_AnchorMax = a;
            var sd = m_SizeDelta; sd[axis] = size; m_SizeDelta = sd;
            var ap = m_AnchoredPosition;
            ap[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            m_AnchoredPosition = ap;
        }

        /// <summary>
        /// Empty in this stub, whereas Unity recomputes the rect transforms here. Nothing is left
        /// to compute because rect and localPosition are worked out from the anchors, pivot and
        /// size each time they are read.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }
}
