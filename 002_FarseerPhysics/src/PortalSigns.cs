using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class PortalSign : ScriptableObject
{
	public Sprite sprite;
}

public class PortalSigns : TordeRel.InitializationBehaviour
{
	[System.Serializable]
	public class LevelSigns
	{
		public string name;
		public LevelSign[] signs;
	}

	[System.Serializable]
	public class LevelSign
	{
		public PortalSign sign;
		public bool on;
	}

	public List<LevelSigns> levelSigns = new List<LevelSigns>();
	public List<PortalSign> signs = new List<PortalSign>();

	public LevelSign[] GetLevelSigns(string name) {
		LevelSigns ls = null;
		for (int i = 0; i < levelSigns.Count; i++) {
			LevelSigns lss = levelSigns [i];
			if (lss.name == name) {
				ls = lss;
				break;
			}
		}	
		return ls != null ? ls.signs : new LevelSign[0];
	}
}
