// Part of the plain stand-in of the Unity engine: Transform (hierarchy, local and world space) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        internal virtual void CopyLocalFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
        }

        public Transform parent { get { return _parent; } }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent == (object)_parent) return;
            for (Transform t = parent; (object)t != null; t = t._parent)
                if ((object)t == this) return;
            GameObject go = _gameObject;
            if ((object)parent != null && parent._gameObject._inScene != go._inScene)
            {
                Debug.LogError("SetParent between a prefab template and the scene is not allowed: " + go.name);
                return;
            }
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;

            if ((object)_parent != null) _parent._children.Remove(this);
            else Engine.RemoveRoot(go);
            _parent = parent;
            if ((object)parent != null) parent._children.Add(this);
            else if (go._inScene) Engine.AddRoot(go);

            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = (object)parent != null ? parent.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }

            bool nowActive = go.activeInHierarchy;
            if (wasActive && !nowActive) Lifecycle.DeactivateTree(go);
            else if (!wasActive && nowActive) Lifecycle.ActivateTree(go);
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        /// <summary>A descendant by path ("a/b"), inactive ones included.</summary>
        public Transform Find(string name)
        {
            if (name == null) return null;
            if (name == "") return this;
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t._children)
                    if (child._gameObject.name == part && !child._destroyed) { next = child; break; }
                if ((object)next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            get { return (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)_parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return (object)_parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
            return (object)_parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = (object)_parent == null ? position : _parent.InverseTransformPoint(position);
            return Unscale(Quaternion.Inverse(_localRotation) * (p - _localPosition));
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            Vector3 v = (object)_parent == null ? vector : _parent.InverseTransformVector(vector);
            return Unscale(Quaternion.Inverse(_localRotation) * v);
        }

        Vector3 Unscale(Vector3 v)
        {
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        /// <summary>Rotates by Euler angles in local space.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            _localRotation = _localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        /// <summary>The path of names from the scene root, "a/b/c".</summary>
        internal string Path
        {
            get { return (object)_parent == null ? _gameObject.name : _parent.Path + "/" + _gameObject.name; }
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Here rect is only what SetRect or CopyLocalFrom stored, unlike Unity, which derives
        /// RectTransform.rect from anchors, size and pivot.
        /// </summary>
        [SerializeField] Rect m_Rect;

        internal RectTransform() { }

        internal override void CopyLocalFrom(Transform other)
        {
            base.CopyLocalFrom(other);
            if (other is RectTransform r) m_Rect = r.m_Rect;
        }

        /// <summary>The rectangle in local space, around the transform's position (x, y = lower left corner).</summary>
        public Rect rect { get { return m_Rect; } }

        internal void SetRect(Rect rect) { m_Rect = rect; }

        /// <summary>World positions of the rect's corners: bottom left, top left, top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A null or too short array throws in this stub, unlike Unity, which logs an error and
            // returns.
            Rect r = m_Rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
