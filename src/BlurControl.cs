using UnityEngine;

public class BlurControl : MonoBehaviour {
    public enum BlurState { None, BlurIn, Blurred, BlurOut }

    public BlurState State = BlurState.None;
    public Vector3 TransitionOffset = Vector3.zero;
    public float MaxWalk = 0;
    public float BlurInTime = 0.5f;
    public float BlurOutTime = 0.5f;

    private float Progress = 0;
    private Vector3 Centre;

    void Start()
    {
        Centre = transform.position;
    }

    /// <summary>
    /// While blurring in, the camera walks from the centre toward TransitionOffset, at most MaxWalk
    /// and never past that point. Once blurred it is back at the centre, where the next scene is
    /// seen from.
    /// </summary>
    void Update()
    {
        if (State == BlurState.BlurIn)
        {
            Progress += Time.deltaTime / BlurInTime;
            Vector3 Walk = TransitionOffset - Centre;
            float Distance = Mathf.Min(MaxWalk, Walk.magnitude);

            if (Progress >= 1)
            {
                Progress = 0;
                transform.position = Centre;
                State = BlurState.Blurred;
            }
            else
            {
                transform.position = Centre + Walk.normalized * Distance * Progress;
            }
        }
        else if (State == BlurState.BlurOut)
        {
            Progress += Time.deltaTime / BlurOutTime;
            if (Progress >= 1)
            {
                Progress = 0;
                State = BlurState.None;
            }
        }
    }
}
