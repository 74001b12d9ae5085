/*
 * Runs every frame, including in edit mode, and flips any object tilted more than 90 degrees about
 * z back upright by turning it 180 degrees about y.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EnsureYWorldUp : MonoBehaviour
{
    void Update()
    {
        float x = this.transform.eulerAngles.x;
        float y = this.transform.eulerAngles.y;
        float z = this.transform.eulerAngles.z;

        // Maps z from 0..360 into -180..180; e.g. z 200 becomes -160, then y gains 180 and z
        // becomes (180+160+360)%360 = 340.
        if (z - 180f > 0)
        {
            z = -(180f - (z - 180f));
        }

        if (Mathf.Abs(z) > 90f)
        {
            y = (y + 180f)%360f;
            z = (180f - z + 360f)%360f;

            this.transform.rotation = Quaternion.Euler(x, y, z);
        }

    }

}
