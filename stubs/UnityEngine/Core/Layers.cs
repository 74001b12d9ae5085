// Stand-in for the Unity engine's LayerMask and Physics2D settings (UnityEngine): the project's layer table, 2D gravity and the layer collision matrix.
namespace UnityEngine
{
	/// <summary>
	/// LayerMask looks names up in the EngineHost layer table, and Physics2D here only stores
	/// gravity and a symmetric ignore-collision bit matrix, both put back to defaults by Reset.
	/// </summary>
	public struct LayerMask
	{
		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++)
				if (EngineHost.LayerNames[i] == layerName) return i;
			return -1;
		}

		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? EngineHost.LayerNames[layer] ?? "" : ""; }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}

	public class Physics2D
	{
		static readonly int[] s_IgnoreMatrix = new int[32];

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		internal static void Reset()
		{
			gravity = new Vector2(0f, -9.81f);
			for (int i = 0; i < 32; i++) s_IgnoreMatrix[i] = 0;
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (s_IgnoreMatrix[layer1] & (1 << layer2)) != 0; }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { s_IgnoreMatrix[layer1] |= 1 << layer2; s_IgnoreMatrix[layer2] |= 1 << layer1; }
			else { s_IgnoreMatrix[layer1] &= ~(1 << layer2); s_IgnoreMatrix[layer2] &= ~(1 << layer1); }
		}
	}
}
