using System.Collections;

namespace TordeRel.CloudStorage
{
	// Service holding the cloud the game's files are kept in; no cloud backend is reachable here, so it is
	// the unavailable one.
	public class CloudStorageConfiguration : InitializationBehaviour
	{
		public class CloudContext
		{
			public ICloud cloud;
		}

		public CloudContext Context { get; private set; }

		protected override IEnumerable AwakeEx()
		{
			Context = new CloudContext() { cloud = new UnavailableCloud() };
			yield return WaitAll(base.AwakeEx(), Context.cloud.Initialize());
		}
	}
}
