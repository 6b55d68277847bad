/*
 * Interface through which a caller hands one GameObject to SetOverlay.
 */
using UnityEngine;

public interface IAR2D
{
    void SetOverlay(GameObject GO);
}
