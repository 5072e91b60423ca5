// Stand-in for the Unity engine (UnityEngine.Object): not Unity, only what the project's scripts call.
// Unity's null semantics: a destroyed object compares == null and converts to false.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public HideFlags hideFlags;

        public int GetInstanceID() { return id; }

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            copy.destroyed = false;
            return copy;
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of a child's hierarchy is marked persistent in this stub, while Unity
            // applies DontDestroyOnLoad only to root objects and leaves a child untouched.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, null, null, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Host.Clone(original, parent, null, null); }

        /// <summary>
        /// worldPositionStays is ignored, so this matches the two-argument overload, while in Unity
        /// true keeps the clone's world placement and false keeps its local one.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Host.Clone(original, parent, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Host.Clone(original, null, position, rotation); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Host.Clone(original, parent, position, rotation); }

        public static Object Instantiate(Object original) { return Host.Clone(original, null, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Clone(original, null, position, rotation); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Host.Objects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (var c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

    [Flags]
    public enum HideFlags { None = 0, DontUnloadUnusedAsset = 32 }

    /// <summary>Stand-in of Unity's asset data objects: one shared instance per Resources path.</summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            JsonUtility.FillDefaults(so);
            so.name = type.Name;
            Host.Send(so, "Awake");
            Host.Send(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
