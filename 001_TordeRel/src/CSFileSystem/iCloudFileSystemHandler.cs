using System.Collections;
using TordeRel;
using TordeRel.CloudStorage;

namespace CSFileSystem
{
	// Keeps the user's files in step with the cloud of the cloud storage configuration; without one, the
	// cloud is the unavailable one and nothing is synchronized.
	public class iCloudFileSystemHandler : InitializationBehaviour
	{
		private CloudStorageConfiguration configuration;

		protected override IEnumerable AwakeEx()
		{
			yield return WaitAll(base.AwakeEx(), TryGetService(out configuration));
		}

		public void Reinitialize(CloudSynchronizer.Mode mode)
		{
			ICloud cloud = configuration != null ? configuration.Context.cloud : new UnavailableCloud();
			StartCoroutine(new CloudSynchronizer(cloud).Synchronize(mode));
		}
	}
}
