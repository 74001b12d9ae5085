namespace TordeRel
{
	// Tells which store this build is made for.
	public class AppStoreLink : SingletonMonoBehaviour<AppStoreLink>
	{
		public enum Platform
		{
			AppStore,
			GooglePlayStore,
			Amazon
		}

		public Platform platform;
	}
}
