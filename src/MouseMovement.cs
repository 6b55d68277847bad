/*
 * Rotates the camera object outside VR mode, both by mouse dragging and by timed turns. RotateTo
 * starts a slerp that Update advances each frame, copying its Euler angles into Pitch and Yaw.
 * Mouse drags that are not over UI add scaled pixel deltas to the same angles, and LockMovement
 * suppresses dragging. Each frame the transform is rebuilt from Pitch and -Yaw.
 */
using UnityEngine;

public class MouseMovement : MonoBehaviour {
    public float Scaling = 10.0f;
    public float RotationSpeed = 1.0f;
    public float Threshold = 0.01f;
    public Quaternion QOffset = Quaternion.identity;
    public Vector2 InitialPos;
    public float Yaw;
    public float Pitch;
    public bool VRMode;
    public GameObject MainCam;
    public GameObject MainScene;

    Quaternion StartRot = Quaternion.identity;
    Quaternion TargetRot = Quaternion.identity;
    Quaternion CurrentRot = Quaternion.identity;
    /// <summary>
    /// Starts at 1 so that no slerp runs until RotateTo resets it to 0.
    /// </summary>
    float RotationTime = 1.0f;
    bool Holding = false;

    Vector2 Offset;
    public bool LockMovement = false;
    public bool Rotating = false;

    void Start()
    {        
    }

    public void ResetCamera()
    {
    }

    public void NudgeCamera(float Nudge)
    {
        Yaw += Nudge;
        // Reset so the next drag offset is measured from the mouse's current position.
        InitialPos = Input.mousePosition;
        transform.localRotation = Quaternion.Euler(Pitch, -Yaw, 0.0f);
    }

    public void RotateTo(Quaternion newRotation)
    {
        TargetRot = newRotation;
        StartRot = transform.localRotation;
        Rotating = true;
        RotationTime = 0;
    }

    void Update () {
        if (!VRMode)
        {
            if (RotationTime < 1.0f)
            {
                // With RotationSpeed 1 a turn finishes in about one second; with 2 it finishes in
                // about half a second.
                RotationTime += Time.deltaTime * RotationSpeed;
                if (RotationTime > 1)
                {
                    RotationTime = 1;
                }
                CurrentRot = Quaternion.Slerp(StartRot, TargetRot, RotationTime);
                Pitch = CurrentRot.eulerAngles.x;
                Yaw = -CurrentRot.eulerAngles.y;
                Rotating = true;
            }
            else
            {
                Rotating = false;
            }
            bool UIOverride = false;
            // Over UI, a release still ends a drag, but no new drag begins.
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                if (Input.GetMouseButtonUp(0))
                {
                    Holding = false;
                }
                UIOverride = true;
            }
            if (!UIOverride)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Holding = true;
                    InitialPos = Input.mousePosition;
                }
                
                if (Input.GetMouseButtonUp(0))
                {
                    Holding = false;
                }

                Offset = new Vector2(Input.mousePosition.x - InitialPos.x, Input.mousePosition.y - InitialPos.y);
                if (Holding && !LockMovement)
                {
                    // Moving the anchor each frame makes Offset a per-frame delta: a 3-pixel
                    // rightward move with Scaling 10 adds 30 degrees of Yaw.
                    InitialPos = Input.mousePosition;
                    Yaw += Offset.x * Scaling;
                    Pitch += Offset.y * Scaling;

                    transform.localRotation = Quaternion.Euler(Pitch, -Yaw, 0.0f);
                }
            }
            // Applied every frame so slerp results reach the transform even without dragging.
            transform.localRotation = Quaternion.Euler(Pitch, -Yaw, 0.0f);
        }
    }

    float GetYaw(Quaternion Q)
    {       
        return Q.eulerAngles.z;
    }

    float GetRoll(Quaternion Q)
    {
        GameObject NewObj = new GameObject();
        Transform NewObjTrans = NewObj.transform;
        NewObjTrans.localRotation = Q;
        // Removes the z angle on a temporary object before reading x; Destroy is deferred to frame
        // end, so the transform is still readable afterwards.
        NewObjTrans.Rotate(0, 0, NewObjTrans.localEulerAngles.z * -1);
        Destroy(NewObj);
        return NewObjTrans.localEulerAngles.x;
    }

    float GetPitch(Quaternion Q)
    {
        GameObject NewObj = new GameObject();
        Transform NewObjTrans = NewObj.transform;
        NewObjTrans.localRotation = Q;
        NewObjTrans.Rotate(0, 0, NewObjTrans.localEulerAngles.z * -1);
        NewObjTrans.Rotate(NewObjTrans.localEulerAngles.x * -1, 0, 0);
        Destroy(NewObj);
        return NewObjTrans.localEulerAngles.y;
    }
}
