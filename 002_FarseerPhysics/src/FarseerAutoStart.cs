/// <summary>
/// On Awake, waits one fixed-update step, optionally takes a PhysicsSnapshot from the same object,
/// then starts the FarseerWorld singleton's simulation.
/// </summary>
public class FarseerAutoStart : UnityEngine.MonoBehaviour {
    public bool snapShot;

    private void Awake() {
        StartCoroutine(StartFarseerWorld());
    }

    private System.Collections.IEnumerator StartFarseerWorld() {
        yield return new UnityEngine.WaitForFixedUpdate();
        if (snapShot) {
            GetComponent<PhysicsSnapshot>().TakeSnapshot();
        }
        SingletonMonoBehaviour<FarseerWorld>.Instance.StartSimulation();
    }
}
