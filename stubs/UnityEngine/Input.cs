// Stand-in for UnityEngine.Input: mouse and keys driven by the stand-in's own calls, one change per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private enum Kind
        {
            Move,
            Press,
            Release,
            Key
        }

        private struct Change
        {
            public Kind Kind;
            public Vector3 Position;
            public int Button;
            public KeyCode Key;
        }

        private const int Buttons = 3;
        private static readonly Queue<Change> Pending = new Queue<Change>();
        private static readonly bool[] Held = new bool[Buttons];
        private static readonly bool[] Down = new bool[Buttons];
        private static readonly bool[] Up = new bool[Buttons];
        private static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < Buttons && Down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < Buttons && Up[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        // The stand-in's own calls: each takes effect in a later frame (see NextFrame).
        public static void MoveMouse(Vector3 position)
        {
            Pending.Enqueue(new Change { Kind = Kind.Move, Position = position });
        }

        public static void PressMouseButton(int button)
        {
            Pending.Enqueue(new Change { Kind = Kind.Press, Button = button });
        }

        public static void ReleaseMouseButton(int button)
        {
            Pending.Enqueue(new Change { Kind = Kind.Release, Button = button });
        }

        // The key is down for one frame.
        public static void PressKey(KeyCode key)
        {
            Pending.Enqueue(new Change { Kind = Kind.Key, Key = key });
        }

        // Called by the frame loop at the start of each frame: clears last frame's Down/Up flags,
        // then applies the queued changes in order up to and including the first button or key
        // change; what follows waits for the next frame. So move, press, release queued before two
        // frames give the move and the press in the first frame and the release in the second.
        internal static void NextFrame()
        {
            System.Array.Clear(Down, 0, Buttons);
            System.Array.Clear(Up, 0, Buttons);
            KeysDown.Clear();
            while (Pending.Count > 0)
            {
                Change change = Pending.Dequeue();
                if (change.Kind == Kind.Move)
                {
                    mousePosition = change.Position;
                    continue;
                }
                if (change.Kind == Kind.Key)
                {
                    KeysDown.Add(change.Key);
                }
                else if (change.Button >= 0 && change.Button < Buttons)
                {
                    bool press = change.Kind == Kind.Press;
                    if (Held[change.Button] != press)
                    {
                        Held[change.Button] = press;
                        if (press)
                        {
                            Down[change.Button] = true;
                        }
                        else
                        {
                            Up[change.Button] = true;
                        }
                    }
                }
                break;
            }
        }

        // Forgets every queued change and all state (called by Player.Reset, for tests).
        public static void Clear()
        {
            Pending.Clear();
            System.Array.Clear(Held, 0, Buttons);
            System.Array.Clear(Down, 0, Buttons);
            System.Array.Clear(Up, 0, Buttons);
            KeysDown.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
