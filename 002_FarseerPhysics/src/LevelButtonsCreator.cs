/*
 * Builds the level-select UI from LevelPackages on each Sync. At the end of the frame, ReadLevels
 * flattens every package's targets into (package, target) pairs and picks a default selection.
 * CreateNewLevelButtonObjects then instantiates a package panel and a header once per package,
 * plus one node per LEVEL target not yet built. Both dictionaries remember what exists, so later
 * Syncs only add objects for targets that appeared since.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using CustomCoroutines = TordeRel.Coroutines.CustomCoroutines;
    
public class LevelButtonsCreator : LoadingManagerSyncIniBehaviour
{
	/// <summary>
	/// Each package panel is created under levelPackageParent, and its header goes under
	/// levelPackageHeaderParent.
	/// </summary>
	public GameObject levelPackagePrefab;
	public Transform levelPackageParent;
	public GameObject levelPackageHeaderPrefab;
	public Transform levelPackageHeaderParent;
	private LevelPackages levelPackages;
	private TargetManager targetManager;

	[Serializable]
	public class LevelNodePrefab
	{
		public TargetInfo.TargetType targetType;
		public GameObject prefab;
	}

	/// <summary>
	/// Maps each target type to its node prefab; the first entry with a matching type wins.
	/// </summary>
	[SerializeField]
	private List<LevelNodePrefab> targetNodePrefabs = new List<LevelNodePrefab>();

	/// <summary>
	/// Appended to by every ReadLevels call, so this only grows; createdLevels filters it before
	/// creation.
	/// </summary>
	private List<KeyValuePair<PackageInfo, TargetInfo>> targets = new List<KeyValuePair<PackageInfo, TargetInfo>> ();
	private Dictionary<PackageInfo, GameObject> createdPackages = new Dictionary<PackageInfo, GameObject>();
	private Dictionary<TargetInfo, GameObject> createdLevels = new Dictionary<TargetInfo, GameObject>();

	/// <summary>
	/// Returns the node's anchoredPosition with z = 0. For a target that has no node yet, it
	/// returns Vector3.zero.
	/// </summary>
	public Vector3 getCanvasPositionOfTargetNode (TargetInfo info)
	{
		if (createdLevels.Keys.Contains (info)) {
			return createdLevels [info].GetComponent<RectTransform> ().anchoredPosition;
		}
		return Vector3.zero;
	}

	protected override IEnumerable AwakeEx ()
	{
		yield return InitializationBehaviour.WaitAll (
		             base.AwakeEx (),
		             GetService (out levelPackages),
		             GetService (out targetManager)
		);
	}

	public void ReadLevels()
	{
		TargetInfo lastPlayedLevel = null;
		TargetInfo currentSelected = null;

		// Walks packages in list order, then their targets in order, so later entries overwrite
		// the running picks below.
		for( int i = 0; i < levelPackages.levelPackages.Count; i++ )
		{
			PackageInfo package = levelPackages.levelPackages[i];
			for( int j = 0; j < package.targets.Count; j++ )
			{
				using( Initializer.Lock() ) {
					TargetInfo info = package.targets[ j ];
					lastPlayedLevel = info;
					// Ends as the last target done in NORMAL mode, in package then target order.
					// If A and B are done and C is not, it is B; if none are done, it stays null.
					currentSelected = info.IsTargetDone( SerializedLevel.Mode.NORMAL ) ? info : currentSelected;
					targets.Add(
						new KeyValuePair<PackageInfo, TargetInfo>(
							package, 
							info
				 	 	)
				 	);
				}
			}
		}

		// A default is only chosen when nothing is selected yet, so a player's choice survives
		// later Syncs; the 0.0f is passed through as given.
		if (targetManager.SelectedTarget == null)
			targetManager.SetSelectedTarget (currentSelected, 0.0f);
	}

	IEnumerable CreateNewLevelButtonObjects()
	{
		// Only LEVEL targets without a node are built, so the LEVEL case in the switch below is
		// the one taken.
		List<KeyValuePair<PackageInfo, TargetInfo>> levelsToCreate = targets.Where(x=>(!createdLevels.ContainsKey(x.Value)) && x.Value.GetTargetType() == TargetInfo.TargetType.LEVEL).ToList();
		using (Initializer.Lock()) {
				for( int i=0; i < levelsToCreate.Count; i++ )
				{
					PackageInfo package = levelsToCreate[i].Key;
					TargetInfo info = levelsToCreate[i].Value;

					// The first target seen for a package creates that package's panel and header,
					// and both are bound to the package before use.
					if( !createdPackages.ContainsKey(package))
					{
						GameObject packageObject = GameObjectHelper.Instantiate(levelPackagePrefab, levelPackageParent, name: package.name);
						packageObject.GetComponent<LevelPackageRootBinding>().SetImmediate(package);

						GameObject packageHeaderObject = GameObjectHelper.Instantiate(levelPackageHeaderPrefab, levelPackageHeaderParent, name: package.name);
						packageHeaderObject.GetComponent<LevelPackageRootBinding>().SetImmediate(package);

						IsLevelPackageSelectedVisibility vis = packageObject.GetComponent<IsLevelPackageSelectedVisibility>();
						// Registers this creator among the services the package visibility waits
						// for before vanishing, with resetAndStart set to false.
						vis.servicesToWaitForBeforeVanishing.Add(new Visibility.SyncIniResetSruct{
							behaviour = this,
							resetAndStart = false
							}
						);

						createdPackages.Add(package, packageObject);
					}

					// Expects this child path inside the package prefab; if the path is missing,
					// Find returns null and GetComponent throws.
					RectTransform content = createdPackages[package].transform.Find("LevelList/Viewport/Content").GetComponent<RectTransform>();
					ToggleGroup group = createdPackages[package].GetComponentInChildren<ToggleGroup>();

					TargetInfo.TargetType type = info.GetTargetType();
					LevelNodePrefab match = targetNodePrefabs.FirstOrDefault(p=>p.targetType == type);
					// A type with no prefab is logged and skipped without entering createdLevels,
					// so a later Sync will try it again.
					if(match==null)
					{
						Debug.LogError("No prefab found for level node type " + type);
						continue;
					}
					GameObject levelNodeObj = GameObjectHelper.Instantiate(match.prefab, content, name: info.name);
					switch(type)
					{
						case TargetInfo.TargetType.LEVEL:
							levelNodeObj.GetComponent<LevelRootBinding>().SetImmediate(info as LevelTargetInfo);
							Toggle toggle = levelNodeObj.GetComponentInChildren<Toggle>(true);
							toggle.group = group;
							// Joining the package's ToggleGroup means only one level toggle in a
							// package can be on at a time.
							group.RegisterToggle(toggle);
						break;
					}
					levelNodeObj.GetComponent<TargetRootBinding>().SetImmediate(info);
					// Recording the node here keeps later Syncs from instantiating it a second
					// time.
					createdLevels.Add(info, levelNodeObj);
				}
		}
		yield break;
	}

	protected override IEnumerable Sync (CustomCoroutines.SyncMode mode)
	{
		// Reading waits until the end of the current frame, and creation only follows once the
		// targets list has been refreshed.
		yield return new WaitForEndOfFrame ();
		ReadLevels();
		yield return CreateNewLevelButtonObjects ();
	}
}
