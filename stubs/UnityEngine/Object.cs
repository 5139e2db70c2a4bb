// Stand-in for Unity's engine (UnityEngine): its objects, components and behaviours, written from what
// MegaClash's scripts and its player call. Nothing is drawn: an object is its name, place and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object equals null.
        static bool Dead(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return Dead(a) && Dead(b) || (object)a == (object)b;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return this == o as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Clones the original's whole object and returns the clone's counterpart of the original.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            // Copies only this one object, not those parented under it, and the clone keeps the
            // original's parent, unlike Unity, which clones the whole hierarchy and puts it at the
            // root.
            GameObject clone = source.Clone();
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Awake(clone);
            return original is GameObject ? clone as T : clone.components[source.components.IndexOf(original as Component)] as T;
        }

        /// <summary>
        /// Takes effect at once, unlike Unity, which waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject go)
            {
                foreach (GameObject x in Engine.objects.ToList())
                {
                    if (x.Under(go))
                    {
                        x.Kill();
                    }
                }
            }
            o.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object o)
        {
            (o as GameObject ?? (o as Component).gameObject).kept = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool Kept
        {
            get { return kept || transform.parent != null && transform.parent.gameObject.Kept; }
        }

        internal bool Under(GameObject go)
        {
            return (object)this == go || transform.parent != null && transform.parent.gameObject.Under(go);
        }

        internal void Kill()
        {
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            Engine.objects.Remove(this);
        }

        public void SetActive(bool value)
        {
            // Only sets the flag; no OnEnable or OnDisable is sent, unlike Unity.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // A Transform added replaces the object's own (a RectTransform for a UI object).
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            if (c is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            if (!Engine.building && transform != null)
            {
                // Awake runs here even on an inactive object, unlike Unity, which waits until the
                // object is first active.
                Engine.Awake(this);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        // A component's field that pointed to its own object's component points to the clone's.
        internal GameObject Clone()
        {
            GameObject clone = new GameObject(name + "(Clone)");
            clone.tag = tag;
            clone.components = components.Select(c => c.Copy(clone)).ToList();
            clone.transform = (Transform)clone.components[components.IndexOf(transform)];
            foreach (Component c in clone.components)
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Component v && (object)v.gameObject == this)
                        {
                            f.SetValue(c, clone.components[components.IndexOf(v)]);
                        }
                    }
                }
            }
            return clone;
        }

        public static GameObject Find(string name)
        {
            // Matches the exact name only, unlike Unity, which also accepts a path.
            return Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy(GameObject go)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = go;
            if (c is Behaviour b)
            {
                b.awoken = b.started = false;
            }
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            // Starts even on an inactive object and returns nothing, unlike Unity, which refuses
            // there and returns a Coroutine.
            Engine.Run(this, routine);
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain field: moving a parent does not move its children, unlike Unity's world
        /// position.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;

        public Vector3 lossyScale
        {
            get
            {
                Vector3 p = parent == null ? new Vector3(1, 1, 1) : parent.lossyScale;
                return new Vector3(localScale.x * p.x, localScale.y * p.y, localScale.z * p.z);
            }
        }

        public Vector3 forward
        {
            get
            {
                float pitch = rotation.eulerAngles.x * Mathf.Deg2Rad, yaw = rotation.eulerAngles.y * Mathf.Deg2Rad;
                return new Vector3(MathF.Sin(yaw) * MathF.Cos(pitch), -MathF.Sin(pitch), MathF.Cos(yaw) * MathF.Cos(pitch));
            }
        }

        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            rotation = Quaternion.Euler(-MathF.Atan2(d.y, Mathf.Sqrt(d.x * d.x + d.z * d.z)) / Mathf.Deg2Rad, MathF.Atan2(d.x, d.z) / Mathf.Deg2Rad, 0);
        }
    }

    public class RectTransform : Transform
    {
    }
}
