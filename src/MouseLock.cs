/*
 * Pauses MouseMovement's drag rotation while a drag is in progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MouseLock : MonoBehaviour {
    public MouseMovement MM;

    public void OnDrag()
    {
        MM.LockMovement = true;
    }

    public void EndDrag()
    {
        MM.LockMovement = false;
    }
}
