// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: parts of a GameObject, the enabled flag, coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return ReferenceEquals(gameObject, null) ? null : gameObject.transform; }
        }

        public override string name
        {
            get { return ReferenceEquals(gameObject, null) ? base.name : gameObject.name; }
            set
            {
                if (ReferenceEquals(gameObject, null))
                {
                    base.name = value;
                }
                else
                {
                    gameObject.name = value;
                }
            }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag here. Changing it calls neither OnEnable nor OnDisable, unlike Unity, which
        /// calls them.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine up to its first yield at once; the frame loop resumes it after the Updates.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (destroyed || ReferenceEquals(gameObject, null) || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Player.coroutines.Add(c);
            Player.Step(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Player.coroutines)
            {
                if (ReferenceEquals(c.owner, this))
                {
                    c.done = true;
                }
            }
        }
    }
}
