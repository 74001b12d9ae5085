using System.Collections;
using System.IO;
using UnityEngine;

namespace TordeRel.CloudStorage
{
	// Service holding the cloud the game's files are kept in: the folder "Cloud" under the user's data path.
	public class CloudStorageConfiguration : InitializationBehaviour
	{
		public class CloudContext
		{
			public ICloud cloud;
		}

		public CloudContext Context { get; private set; }

		protected override IEnumerable AwakeEx()
		{
			Context = new CloudContext() { cloud = new FolderCloud(Path.Combine(Application.persistentDataPath, "Cloud")) };
			yield return WaitAll(base.AwakeEx(), Context.cloud.Initialize());
		}
	}
}
