/// <summary>
/// Holds per-vertex colours and a flat array of local positions.
/// </summary>
public class BridgeLinkVertexData {
	public UnityEngine.Color[] color;
	public float[] localPos;
}
