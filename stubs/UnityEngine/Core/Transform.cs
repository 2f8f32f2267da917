// Stand-in for the Unity engine (UnityEngine): Transform, the parent/child tree with position,
// rotation and scale. Every GameObject's transform is a RectTransform here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return m_Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // The loop runs over a copy of the child list taken at the call. Children added,
            // removed or reordered during a foreach are not reflected in it, unlike Unity's
            // enumerator, which reads the live children by index.
            return m_Children.ToArray().GetEnumerator();
        }

        public int GetSiblingIndex()
        {
            return (object)m_Parent == null ? SiblingIndexAmongRoots() : m_Parent.m_Children.IndexOf(this);
        }

        private int SiblingIndexAmongRoots()
        {
            int index = 0;
            foreach (GameObject go in SceneRegistry.GameObjects())
            {
                if (go.transform == this)
                {
                    return index;
                }
                if ((object)go.transform.m_Parent == null)
                {
                    index++;
                }
            }
            return 0;
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place and the call does nothing, whereas Unity reorders
            // root objects within their scene.
            if ((object)m_Parent == null)
            {
                return;
            }
            List<Transform> siblings = m_Parent.m_Children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Moves this transform under parent (last sibling); worldPositionStays keeps its world pose.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent != null && parent.m_Destroyed)
            {
                parent = null;
            }
            for (Transform t = parent; (object)t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot set the parent of '" + name + "' to itself or one of its children.");
                    return;
                }
            }
            if (ReferenceEquals(parent, m_Parent))
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject != null && gameObject.activeInHierarchy;

            if ((object)m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = parent;
            if ((object)parent != null)
            {
                parent.m_Children.Add(this);
            }

            if (worldPositionStays)
            {
                Quaternion parentRotation = (object)parent != null ? parent.rotation : Quaternion.identity;
                Vector3 parentScale = (object)parent != null ? parent.lossyScale : Vector3.one;
                m_LocalRotation = Quaternion.Inverse(parentRotation) * worldRotation;
                m_LocalScale = new Vector3(SafeDivide(worldScale.x, parentScale.x), SafeDivide(worldScale.y, parentScale.y), SafeDivide(worldScale.z, parentScale.z));
                position = worldPosition;
            }
            OnParentChanged();
            if (gameObject != null)
            {
                Lifecycle.ApplyActivationChange(gameObject, wasActive);
            }
        }

        private static float SafeDivide(float a, float b)
        {
            return b != 0f ? a / b : 0f;
        }

        internal virtual void OnParentChanged()
        {
        }

        // Local position storage; RectTransform keeps it as an anchored position instead.
        internal virtual Vector3 LocalPositionCore
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localPosition
        {
            get { return LocalPositionCore; }
            set { LocalPositionCore = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return (object)m_Parent != null ? m_Parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = (object)m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
            set { m_LocalRotation = (object)m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>The world scale, ignoring the skew that rotated parents would add.</summary>
        internal Vector3 lossyScale
        {
            get { return (object)m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
        }

        internal Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
                return (object)m_Parent != null ? Matrix4x4.Multiply(m_Parent.localToWorldMatrix, local) : local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            return localToWorldMatrix.MultiplyPoint3x4(position);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            return worldToLocalMatrix.MultiplyPoint3x4(position);
        }
    }
}
