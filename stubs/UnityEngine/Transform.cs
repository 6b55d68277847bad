// Stand-in for UnityEngine.Transform: position and rotation in a parent/child hierarchy (no scale); enumerating gives the children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 m_LocalPosition;
        private Quaternion m_LocalRotation = Quaternion.identity;

        internal Transform()
        {
        }

        // Setting the parent keeps the world position and rotation.
        public Transform parent
        {
            get { return parentTransform; }
            set { Reparent(value, true, true); }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value.Normalized(); }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get
            {
                if (ReferenceEquals(parentTransform, null))
                {
                    return m_LocalPosition;
                }
                return parentTransform.position + parentTransform.rotation * m_LocalPosition;
            }
            set
            {
                if (ReferenceEquals(parentTransform, null))
                {
                    m_LocalPosition = value;
                }
                else
                {
                    m_LocalPosition = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                }
            }
        }

        public Quaternion rotation
        {
            get
            {
                if (ReferenceEquals(parentTransform, null))
                {
                    return m_LocalRotation;
                }
                return parentTransform.rotation * m_LocalRotation;
            }
            set
            {
                if (ReferenceEquals(parentTransform, null))
                {
                    localRotation = value;
                }
                else
                {
                    localRotation = Quaternion.Inverse(parentTransform.rotation) * value;
                }
            }
        }

        /// <summary>
        /// Get only here; Unity's Transform.forward can also be set.
        /// </summary>
        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                // Unity throws a UnityException with this message; here it is an
                // ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            }
            return children[index];
        }

        // A child by name, or a descendant by a "a/b" path; inactive ones too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.gameObject.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (ReferenceEquals(next, null))
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        // Rotates in self space: localRotation = localRotation * Euler(x, y, z).
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers.x, eulers.y, eulers.z);
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir == Vector3.zero)
            {
                return;
            }
            rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal void Reparent(Transform newParent, bool keepWorld, bool wake)
        {
            if (ReferenceEquals(newParent, parentTransform))
            {
                return;
            }
            for (Transform t = newParent; !ReferenceEquals(t, null); t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Can't make '" + name + "' a child of its own descendant.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (ReferenceEquals(parentTransform, null))
            {
                Player.roots.Remove(gameObject);
            }
            else
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (ReferenceEquals(newParent, null))
            {
                Player.roots.Add(gameObject);
            }
            else
            {
                newParent.children.Add(this);
            }
            if (keepWorld)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            if (wake)
            {
                if (gameObject.activeInHierarchy)
                {
                    Player.AwakeTree(gameObject);
                }
                else
                {
                    Player.StopCoroutinesIn(gameObject);
                }
            }
        }
    }
}
