// Stand-in for UnityEngine.Animator: plays nothing, remembers the triggers it is given.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // The stand-in's own: every trigger set, in order (for tests).
        public List<string> Triggers = new List<string>();

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }
    }
}
