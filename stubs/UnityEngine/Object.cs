// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform): hierarchy, activation, component lookup, cloning and the lifecycle
// messages that the frame loop in Engine.cs delivers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; } = "";
        internal bool destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        /// <summary>Removed at the end of the current frame.</summary>
        public static void Destroy(Object o) { if (o) Engine.DestroyLater(o); }
        public static void DestroyImmediate(Object o) { if (o) Engine.DestroyNow(o); }
        /// <summary>
        /// Only a GameObject is kept here, and a component argument does nothing; Unity keeps the
        /// component's whole GameObject hierarchy.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { if (o is GameObject go) Engine.kept.Add(go); }
        public static T FindObjectOfType<T>() where T : Object =>
            Engine.AllObjects.Where(g => g && g.activeInHierarchy).Select(g => g.GetComponent(typeof(T)) as T).FirstOrDefault(c => c != null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            // Anything but a GameObject or a component throws here, while Unity can clone any
            // Object, such as a ScriptableObject.
            var go = original as GameObject ?? (original as Component)?.gameObject
                     ?? throw new ArgumentException("Only GameObjects and components can be cloned");
            // The worldPositionStays argument is ignored: the clone is always placed by its copied
            // local values under the parent, whereas Unity with true keeps the original's world
            // position.
            var clone = GameObject.Clone(go, parent);
            if (original is GameObject) return (T)(Object)clone;
            return (T)(Object)clone.GetComponent(original.GetType());
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in its
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; internal set; }

        /// <summary>
        /// The parameterless form names the object "GameObject" here; Unity's default name is "New
        /// Game Object".
        /// </summary>
        public GameObject(string name = "GameObject", params Type[] components) : this(name, false, components) { }
        internal GameObject(string name, bool rect, Type[] components)
        {
            this.name = name;
            bool wantsRect = rect || components.Contains(typeof(RectTransform));
            transform = wantsRect ? new RectTransform() : new Transform();
            transform.Attach(this);
            this.components.Add(transform);
            Engine.Register(this);
            foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            var before = Engine.ActiveStates(this);
            activeSelfField = value;
            Engine.ApplyActivation(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if (t == typeof(RectTransform) && !(transform is RectTransform)) transform.BecomeRect(this);
                return transform;
            }
            var c = (Component)Activator.CreateInstance(t, true);
            c.Attach(this);
            components.Add(c);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        /// <summary>
        /// Inactive children and the inactive self are searched too; Unity's default skips
        /// components on inactive game objects unless includeInactive is passed.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(x => x != null);

        /// <summary>Calls the named method on every component that has it.</summary>
        public void SendMessage(string method, object arg = null)
        {
            foreach (var c in components.ToArray()) Engine.Call(c, method, arg);
        }

        /// <summary>Finds an active object by name anywhere in the scene.</summary>
        public static GameObject Find(string name) =>
            Engine.AllObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && !g.destroyed);

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var clone = CloneTree(original, map);
            // Point references that stay inside the cloned tree at the clones, as Unity does.
            foreach (var pair in map.ToArray())
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            clone.name = original.name + "(Clone)";
            var before = Engine.ActiveStates(clone, assumeInactive: true);
            clone.transform.SetParentQuiet(parent, false);
            Engine.ApplyActivation(before);
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, Type.EmptyTypes) { layer = src.layer, tag = src.tag, activeSelfField = src.activeSelfField };
            go.transform.CopyFrom(src.transform);
            map[src] = go; map[src.transform] = go.transform;
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var copy = c.CloneFor(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children.ToArray())
                CloneTree(child.gameObject, map).transform.SetParentQuiet(go.transform, false);
            return go;
        }

        static void Remap(Component c, Dictionary<object, object> map)
        {
            for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v != null && !(v is ValueType) && map.TryGetValue(v, out var to)) f.SetValue(c, to);
                }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        internal void Attach(GameObject go) => gameObject = go;
        internal bool awoken, started, enabledSent;

        internal Component CloneFor(GameObject go)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = go;
            c.awoken = c.started = c.enabledSent = false;
            c.destroyed = false;
            (c as MonoBehaviour)?.ResetRuntime();
            (c as IClonePart)?.AfterClone(go);
            return c;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
        public void SendMessage(string method, object arg = null) => gameObject.SendMessage(method, arg);
    }

    /// <summary>Components with reference-type parts that a clone must not share.</summary>
    internal interface IClonePart { void AfterClone(GameObject go); }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject.activeInHierarchy && awoken) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal void ResetRuntime() => coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.Method(GetType(), methodName) ?? throw new MissingMethodException(GetType().Name, methodName);
            var co = StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { null }));
            if (co != null) co.methodName = methodName;
            return co;
        }

        public void StopCoroutine(Coroutine co) { if (co != null) co.done = true; }
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.Where(c => c.methodName == methodName)) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; }

        /// <summary>Calls the named method after the given game-time delay.</summary>
        public void Invoke(string methodName, float delay) => Engine.Schedule(this, methodName, delay);
        public void CancelInvoke() => Engine.CancelInvokes(this);

        public static void print(object msg) => Debug.Log(msg);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public int GetSiblingIndex() => parentField == null ? 0 : parentField.children.IndexOf(this);
        /// <summary>
        /// A root transform keeps no sibling order here: this does nothing and GetSiblingIndex
        /// gives 0, while Unity orders and reports root objects within the scene.
        /// </summary>
        public void SetSiblingIndex(int i) { if (parentField == null) return; parentField.children.Remove(this); parentField.children.Insert(Math.Min(i, parentField.children.Count), this); }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        /// <summary>The child of that name, or the descendant at a path such as "a/b".</summary>
        public Transform Find(string n) =>
            n.Split('/').Aggregate(this, (t, part) => t?.children.FirstOrDefault(c => c.gameObject.name == part));

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => parentField == null ? _localScale : Vector3.Scale(parentField.lossyScale, _localScale);
        public Quaternion rotation
        {
            get => parentField == null ? _localRotation : parentField.rotation * _localRotation;
            set => _localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 position
        {
            get => parentField == null ? _localPosition : parentField.TransformPoint(_localPosition);
            set => _localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var q = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : q.x / s.x, s.y == 0 ? 0 : q.y / s.y, s.z == 0 ? 0 : q.z / s.z);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var before = Engine.ActiveStates(gameObject);
            SetParentQuiet(p, worldPositionStays);
            Engine.ApplyActivation(before);
        }

        internal void SetParentQuiet(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position; Quaternion wr = rotation;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = wp; rotation = wr; }
        }

        public void Rotate(Vector3 euler) => _localRotation = _localRotation * Quaternion.Euler(euler);
        /// <summary>
        /// The step is added to the local position through the local rotation, so a scaled parent
        /// scales the move; Unity's Translate moves the world position by the world-space
        /// direction, unscaled.
        /// </summary>
        public void Translate(Vector3 t) => _localPosition = _localPosition + _localRotation * t;
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        internal virtual void CopyFrom(Transform t) { _localPosition = t._localPosition; _localRotation = t._localRotation; _localScale = t._localScale; }

        internal void BecomeRect(GameObject go)
        {
            var r = new RectTransform();
            r.Attach(go);
            r.CopyFrom(this);
            r.parentField = parentField;
            if (parentField != null) parentField.children[parentField.children.IndexOf(this)] = r;
            r.children.AddRange(children);
            foreach (var c in children) c.parentField = r;
            go.components[go.components.IndexOf(this)] = r;
            go.transform = r;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// Here the anchored position is just the local x and y; in Unity it is measured from the
        /// anchor reference point, so it differs from localPosition when anchors or pivot are
        /// moved.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        internal override void CopyFrom(Transform t) { base.CopyFrom(t); if (t is RectTransform r) sizeDelta = r.sizeDelta; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
