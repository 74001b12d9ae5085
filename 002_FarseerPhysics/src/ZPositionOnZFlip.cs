/*
 * Mirrors the local z offset with the transform's flip on each enable, in play mode and in edit
 * mode. When ZFlipValue is negative, z becomes the negated Awake value; otherwise it is the
 * original value. x and y are left unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ZPositionOnZFlip : MonoBehaviour
{
    private float initialZ;

    void Awake()
    {
        // Read once, so repeated enables switch between +initialZ and -initialZ instead of
        // negating a value that is already flipped.
        this.initialZ = this.transform.localPosition.z;
    }

    void OnEnable()
    {
        if (this.transform.ZFlipValue() < 0)
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -this.initialZ);
        else
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.initialZ);
    }
}
