// Stand-in for UnityEngine.Transform (engine not available here): hierarchy, local and world pose,
// matrices, parent setter that keeps the world pose, Find/FindChild by path, enumeration of children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition, _localScale = new Vector3(1f, 1f, 1f);
        Quaternion _localRotation = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value.normalized; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return parentT == null ? local : parentT.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return parentT == null ? _localPosition : parentT.localToWorldMatrix.MultiplyPoint3x4(_localPosition); }
            set { _localPosition = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? _localRotation : parentT.rotation * _localRotation; }
            set { _localRotation = parentT == null ? value.normalized : Quaternion.Inverse(parentT.rotation) * value.normalized; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }

        /// <summary>
        /// The scales are multiplied component by component and rotation is ignored. Under a
        /// rotated parent with non-uniform scale the result can therefore differ from Unity's
        /// lossyScale.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return parentT == null ? _localScale : Vector3.Scale(parentT.lossyScale, _localScale); }
        }

        public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }
        public Vector3 up { get { return rotation * new Vector3(0f, 1f, 0f); } }

        // Rotates about the local axes (Space.Self), z then x then y as Unity's Euler.
        public void Rotate(float xAngle, float yAngle, float zAngle) { _localRotation = _localRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }

        // ---- hierarchy
        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentT) return;
            for (var p = parent; p != null; p = p.parentT) if (p == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = go.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this);
            parentT = parent;
            if (parent != null) parent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = parent == null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy) EngineHost.ActivationChanged(go, !wasActive);
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        // Path of child names separated by '/'; inactive children are found too.
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.Find(c => c.go.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
