// Stand-in for the Unity engine (not Unity's code): objects, components, transforms and the
// Inspector attributes, with only the members that src calls. See Engine.cs for the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects count as null once they are destroyed, and Destroy only queues them for the engine
    /// to remove at the end of the frame. Each GameObject keeps its Transform first in its
    /// component list. SetActive and SetParent record activeInHierarchy across the subtree before
    /// and after the change, and pass only the objects whose state flipped to Engine.Activate or
    /// Engine.Deactivate. Transforms form a parent and child tree, and world position, rotation and
    /// scale are built up through each parent to the root.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        internal bool destroyPending;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Only the name is returned here; Unity's ToString adds the type in brackets, as in Player
        /// (UnityEngine.GameObject).
        /// </summary>
        public override string ToString() { return name; }

        // The object goes at the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) { obj.destroyPending = true; Engine.pendingDestroy.Add(obj); }
        }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Engine.DestroyNow(obj); }
        /// <summary>
        /// For a child object this stub marks its root as kept; Unity keeps only root objects and
        /// logs a warning when it is given a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }
        public static T Instantiate<T>(T original) where T : Object { return Engine.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Engine.Instantiate(original, parent); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keptOnLoad;
        internal bool isAsset;
        internal int order;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.Register(this);
            Type t = components.FirstOrDefault(c => typeof(Transform).IsAssignableFrom(c)) ?? typeof(Transform);
            AddComponent(t);
            foreach (Type c in components)
                if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && !isAsset && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            List<GameObject> tree = transform.Subtree().Select(t => t.gameObject).ToList();
            List<bool> before = tree.Select(g => g.activeInHierarchy).ToList();
            activeSelfValue = value;
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].activeInHierarchy;
                if (now && !before[i]) Engine.Activate(tree[i]);
                else if (!now && before[i]) Engine.Deactivate(tree[i]);
            }
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is Transform t)
            {
                Transform old = transform;
                transform = t;
                if (old != null)
                {
                    components.Remove(old);
                    t.CopyFrom(old);
                }
                components.Insert(0, t);
            }
            else components.Add(c);
            Engine.AddComponent(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.Subtree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        }

        /// <summary>
        /// Only the whole name is compared, so a name containing '/' is not read as a path through
        /// the hierarchy, as it is in Unity.
        /// </summary>
        public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool awoken;
        internal bool started;
        internal int order;
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.owner == this && c.root == routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(c => c == routine); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void CopyFrom(Transform old)
        {
            localPosition = old.localPosition; localRotation = old.localRotation; localScale = old.localScale;
            if (old.parentValue != null)
            {
                int i = old.parentValue.children.IndexOf(old);
                old.parentValue.children[i] = this;
                parentValue = old.parentValue;
            }
            foreach (Transform c in old.children) { c.parentValue = this; children.Add(c); }
        }

        internal IEnumerable<Transform> Subtree()
        {
            yield return this;
            foreach (Transform c in children.ToList())
                foreach (Transform t in c.Subtree()) yield return t;
        }

        public Transform parent { get { return parentValue; } set { SetParent(value); } }
        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            foreach (Transform t in Subtree())
            {
                if (isActive && !wasActive && t.gameObject.activeInHierarchy) Engine.Activate(t.gameObject);
                else if (!isActive && wasActive && t.gameObject.activeSelf) Engine.Deactivate(t.gameObject);
            }
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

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
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return parentValue == null ? q : parentValue.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            q = Quaternion.Inverse(localRotation) * (q - localPosition);
            return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
        }
        public void SetPositionAndRotation(Vector3 pos, Quaternion rot) { position = pos; rotation = rot; }
        public void Translate(Vector3 translation) { position += rotation * translation; }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
    }

    public class RectTransform : Transform { }

    /// <summary>
    /// The header and tooltip text is dropped here; Unity's attributes keep it in their header and
    /// tooltip fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
