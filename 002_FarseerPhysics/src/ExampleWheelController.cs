/*
 * Spins a wheel rigidbody from arrow-key input and passes its spin rate to a shader on an optional
 * renderer.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    private static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    // Use this for initialization
    private void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raised so that repeated torque can spin the wheel well past the engine's default angular
        // speed cap.
        m_Rigidbody.maxAngularVelocity = 100;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // VelocityChange ignores mass, so each frame the key is held adds acceleration
            // straight to the angular velocity; the up arrow spins it negatively around local x.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1 * acceleration, 0, 0),  ForceMode.VelocityChange);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1 * acceleration, 0, 0), ForceMode.VelocityChange);
        }

        // Dividing by 100 maps the cap to ±1 before the ±0.25 clamp, so -30 rad/s around x gives
        // 0.3, which is clamped to 0.25.
        var speed = -m_Rigidbody.angularVelocity.x / 100;
        if ((bool)motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(speed, -0.25f, 0.25f));
        }
    }
}
