// Stand-in for UnityEngine.Camera: Camera.main and ScreenPointToRay (nothing is rendered).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Player.Objects(true))
                {
                    if (g.tag != "MainCamera")
                    {
                        continue;
                    }
                    foreach (Component c in g.components)
                    {
                        Camera cam = c as Camera;
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        // A ray from the camera's position through a pixel (origin bottom left; fieldOfView is vertical).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float width = Screen.width;
            float height = Screen.height;
            double tanHalf = Math.Tan(fieldOfView * Math.PI / 360.0);
            double nx = 2.0 * pos.x / width - 1.0;
            double ny = 2.0 * pos.y / height - 1.0;
            Vector3 local = new Vector3((float)(nx * tanHalf * width / height), (float)(ny * tanHalf), 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
