// Stand-in for the Unity engine (Transform, RectTransform, MonoBehaviour): not Unity, only what the
// project's scripts call. Transform keeps local position/rotation/scale and derives world values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }

        public Transform root { get { return parentValue == null ? this : parentValue.root; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        /// <summary>Setting it turns the transform about z so that its x axis points that way (2D use).</summary>
        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            // Unity's setter rotates from the x axis onto the given vector with
            // Quaternion.FromToRotation, so a vector with a z part also tilts the transform; this
            // stub keeps only x and y and always turns about z.
            set { rotation = Quaternion.Euler(0, 0, Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            var pos = position;
            var rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive) Host.HierarchyActivationChanged(gameObject, isActive);
        }

        internal void SetParentSilently(Transform p)
        {
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = p;
            if (p != null) p.children.Add(this);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in current.children)
                    if (!c.destroyed && c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetSiblingIndex(int index)
        {
            // A transform without a parent is left where it is here; in Unity, SetSiblingIndex
            // also reorders root objects within their scene.
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Math.Min(Math.Max(index, 0), parentValue.children.Count), this);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    /// <summary>Every GameObject of the stand-in carries a RectTransform, so UI code finds one anywhere.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Here the anchored position is simply localPosition's x and y. Unity measures it from the
        /// anchor reference point, so the two differ when the anchors do not sit at the parent's
        /// pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public enum Axis { Horizontal, Vertical }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size);
        }

        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = (IEnumerator)Host.Call(this, methodName, value == null ? new object[0] : new[] { value });
            return Host.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { Host.StopCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutine(this, routine); }

        public void StopCoroutine(string methodName) { Host.StopCoroutine(this, methodName); }

        public void StopAllCoroutines() { Host.StopAllCoroutines(this); }

        public void Invoke(string methodName, float time) { Host.Invoke(this, methodName, time, -1); }
    }
}
