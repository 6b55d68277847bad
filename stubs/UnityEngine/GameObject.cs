// Stand-in for UnityEngine.GameObject: a named, layered, tagged node holding components, active or not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Player.roots.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept here. Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here. Unity throws when setting a tag that is not defined.
        /// </summary>
        public string tag { get; set; }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active)
                {
                    return false;
                }
                Transform p = transform.parentTransform;
                return ReferenceEquals(p, null) || p.gameObject.activeInHierarchy;
            }
        }

        // Activating wakes components that have not had Awake yet; deactivating stops their coroutines.
        public void SetActive(bool value)
        {
            // A destroyed object ignores SetActive here. Unity throws a MissingReferenceException
            // instead.
            if (active == value || destroyed)
            {
                return;
            }
            active = value;
            if (value)
            {
                if (activeInHierarchy)
                {
                    Player.AwakeTree(this);
                }
            }
            else
            {
                Player.StopCoroutinesIn(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            if (typeof(T) == typeof(Transform))
            {
                return (T)(Component)transform;
            }
            T c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy)
            {
                Player.Awake(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        // Depth first, this object first (always searched), then children; inactive children only when asked.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, true, found);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, false, found);
            return found.ToArray();
        }

        private static bool Collect<T>(GameObject g, bool includeInactive, bool firstOnly, List<T> found)
        {
            foreach (Component c in g.components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in g.transform.children)
            {
                if ((includeInactive || child.gameObject.activeSelf) && Collect(child.gameObject, includeInactive, firstOnly, found))
                {
                    return true;
                }
            }
            return false;
        }

        // An active object by name, or by a path "a/b" (a leading "/" means a must be a root).
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = (rooted ? name.Substring(1) : name).Split('/');
            foreach (GameObject g in Player.Objects(true))
            {
                if (MatchesPath(g, parts, rooted))
                {
                    return g;
                }
            }
            return null;
        }

        private static bool MatchesPath(GameObject g, string[] parts, bool rooted)
        {
            Transform t = g.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (ReferenceEquals(t, null) || t.gameObject.name != parts[i])
                {
                    return false;
                }
                t = t.parentTransform;
            }
            return !rooted || ReferenceEquals(t, null);
        }

        // Copies this object, its components (field by field) and its children under parent (a root copy keeps the
        // world pose); fills map original -> copy.
        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(name);
            copy.layer = layer;
            copy.tag = tag;
            copy.active = active;
            map[this] = copy;
            map[transform] = copy.transform;
            if (ReferenceEquals(parent, null))
            {
                copy.transform.position = transform.position;
                copy.transform.rotation = transform.rotation;
            }
            else
            {
                copy.transform.localPosition = transform.localPosition;
                copy.transform.localRotation = transform.localRotation;
                copy.transform.Reparent(parent, false, false);
            }
            foreach (Component c in components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component cc = (Component)c.CloneShallow();
                cc.gameObject = copy;
                cc.awoken = false;
                cc.started = false;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneTree(copy.transform, map);
            }
            return copy;
        }

        // Calls OnDestroy on the awoken components of the whole hierarchy, then removes it from the world.
        internal void DestroyTree()
        {
            List<GameObject> tree = new List<GameObject>();
            Player.AddTree(this, false, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c.awoken)
                    {
                        Player.SendMessage(c, "OnDestroy");
                    }
                }
            }
            Transform p = transform.parentTransform;
            if (ReferenceEquals(p, null))
            {
                Player.roots.Remove(this);
            }
            else
            {
                p.children.Remove(transform);
            }
            transform.parentTransform = null;
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                }
            }
        }
    }
}
