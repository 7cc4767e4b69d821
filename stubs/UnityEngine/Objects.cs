// A stand-in for the engine, which is not rebuilt: objects, components and the assets that they
// hold. Rendering is not rebuilt: cameras, textures and texts keep what they are given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        /// <summary>Copies the object, its children and their components; references inside the copy
        /// to the original's own objects and components point at the copy's.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Each component of the copy starts as a memberwise clone, private and unserialized
            // fields included, and any field that refers to one of the original's objects is then
            // pointed at the copy. Unity copies only serialized fields. A list or array held in a
            // field is shared with the original here rather than copied.
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = source.CopyTree(map, null);
            foreach (Object o in map.Values)
            {
                if (o is Component c && !(c is Transform)) Remap(c, map);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Join(copy);
            return (T)map[original];
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldsOf = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> Fields(Type type)
        {
            if (!fieldsOf.TryGetValue(type, out List<FieldInfo> fields))
            {
                fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                {
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                }
                fieldsOf[type] = fields;
            }
            return fields;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mine)) f.SetValue(c, mine);
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        bool active = true;
        /// <summary>
        /// Any string can be set as the tag here; Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, true) { }

        GameObject(string name, bool join)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (join) Engine.Join(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return inScene && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// Only Awake is sent here, when an object first becomes active. Unity also sends OnEnable
        /// and OnDisable, which this stub never calls, and toggling Behaviour.enabled, a plain
        /// field here, sends nothing either.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Engine.Wake(this);
        }

        /// <summary>Adding a RectTransform makes this a UI object: it takes the Transform's place.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            if (c is Transform t)
            {
                components[0] = t;
                transform = t;
            }
            else components.Add(c);
            if (inScene && c is MonoBehaviour && activeInHierarchy) Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        /// <summary>
        /// Components on inactive children are found too here, while Unity by default skips
        /// inactive objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            // A message that no behaviour defines is skipped silently here; Unity's SendMessage by
            // default logs an error when there is no receiver.
            Engine.Send(this, methodName, null);
        }

        internal GameObject CopyTree(Dictionary<Object, Object> map, Transform parent)
        {
            GameObject copy = new GameObject(name, false) { tag = tag, layer = layer, active = active };
            map[this] = copy;
            copy.components.Clear();
            foreach (Component c in components)
            {
                Component cc = (Component)c.ShallowCopy();
                cc.gameObject = copy;
                cc.Copied();
                map[c] = cc;
                copy.components.Add(cc);
            }
            copy.transform = (Transform)map[transform];
            copy.transform.children = new List<Transform>();
            copy.transform.parentTransform = parent;
            if (parent != null) parent.children.Add(copy.transform);
            foreach (Transform child in transform.children) child.gameObject.CopyTree(map, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

        /// <summary>Called on a component's copy, made by Instantiate.</summary>
        internal virtual void Copied() { }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform == null ? q : parentTransform.TransformPoint(q);
        }

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = Quaternion.Inverse(localRotation) * ((parentTransform == null ? p : parentTransform.InverseTransformPoint(p)) - localPosition);
            return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        internal Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

        public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value); } }

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
            }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the iterator at once up to its first yield; the engine goes on with it.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Returns nothing here, unlike Unity, which returns a Coroutine that can be yielded or
            // passed to StopCoroutine.
            Engine.StartCoroutine(this, routine);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool ownMaterial;

        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }

        internal override void Copied() { ownMaterial = false; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        bool ownMesh;

        /// <summary>The filter's own copy of its shared mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (!ownMesh) { sharedMesh = new Mesh(sharedMesh); ownMesh = true; }
                return sharedMesh;
            }
        }

        internal override void Copied() { ownMesh = false; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public Bounds bounds;

        public Mesh() { }

        internal Mesh(Mesh m)
        {
            name = m.name;
            vertices = (Vector3[])m.vertices.Clone();
            colors = (Color[])m.colors.Clone();
            bounds = m.bounds;
        }
    }

    /// <summary>Named properties, kept as set and read back.</summary>
    public class Material : Object
    {
        readonly SortedDictionary<string, object> properties = new SortedDictionary<string, object>();

        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name;
            properties = new SortedDictionary<string, object>(source.properties);
        }

        public IEnumerable<KeyValuePair<string, object>> Properties { get { return properties; } }

        public void SetInt(string property, int value) { properties[property] = value; }
        public void SetFloat(string property, float value) { properties[property] = value; }
        public void SetColor(string property, Color value) { properties[property] = value; }
        public void SetVector(string property, Vector4 value) { properties[property] = value; }
        public void SetTexture(string property, Texture value) { properties[property] = value; }
        public float GetFloat(string property) { return properties.TryGetValue(property, out object v) ? Convert.ToSingle(v) : 0f; }
    }

    public static class Shader
    {
        public static void WarmupAllShaders() { }
    }

    public enum TextureFormat { RGB24 }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public void Compress(bool highQuality) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Color backgroundColor;
        public RenderTexture targetTexture;
        public void Render() { }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}
