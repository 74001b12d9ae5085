/*
 * Checks the game's platform services after a full boot: achievement progress queued for the
 * gamers network, in-app store purchases and restore, ad requests, analytics at start, cloud files
 * and the unlock-code hook. Most tests boot with Play.Boot, click menu buttons through the helpers
 * here and check log lines, which menu objects are active, or private values read by reflection.
 * Several checks follow failure paths: not signed in, no ad available, and a purchase set to fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using TordeRel;
using TordeRel.GamersNetwork;
using TordeRel.InAppStore;
using TordeRel.Tracker;
using TordeRel.UnlockCode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class PlatformTests : EngineTest
	{
		// An analytics backend that keeps what the Tracker hands it.
		public class RecordingTracker : MonoBehaviour, ITrackerImplementation
		{
			/// <summary>
			/// The list is static, so events from both boots of one test gather in it. The test
			/// clears it first because every instance and every test shares it.
			/// </summary>
			public static readonly List<string> events = new List<string>();
			public void Initialize() { }
			public void Deinitialize() { }
			public void TrackError(string message, ErrorSeverity severity) { }
			public void TrackEvent(string eventName) { events.Add(eventName); }
			/// <summary>
			/// Parameters are appended as " key=value", so the event Piracy with state Unknown
			/// becomes "Piracy state=Unknown". The test splits at the first space to get the event
			/// name back.
			/// </summary>
			public void TrackEvent(string eventName, Dictionary<string, string> parameters) { events.Add(eventName + string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value))); }
			public void TrackPurchase(string currencyCode, int amountInCents, string itemType, string itemId, string cartType, Dictionary<string, string> additionalInfo) { }
			public void TrackPurchase_iOS(string currencyCode, int amountInCents, string itemType, string itemId, string cartType, string receipt, Dictionary<string, string> additionalInfo) { }
			public void TrackPurchase_GooglePlay(string currencyCode, int amountInCents, string itemType, string itemId, string cartType, string receipt, string signature, Dictionary<string, string> additionalInfo) { }
			public void TrackResourceReceived(string resourceType, float amount, string sourceItemID) { }
			public void TrackResourceSpent(string resourceType, float amount, string purchasedItemID) { }
			public void TrackProgress(ProgressionStatus status, string progressionContext1, string progressionContext2) { }
			public void TrackScore(int score, string progressionContext1, string progressionContext2) { }
		}

		// The buttons here must be shown and usable when clicked.
		static void Click(string name)
		{
			Play.ClickMenu(name, true);
		}

		static void Click(GameObject go)
		{
			// The button component is read from the object and clicked as one that must be usable.
			Play.Click(go.GetComponent<Button>(), true);
		}

		[Fact]
		public void StatisticsReachTheGamersNetworkAsAchievementsAndItsButtonsFailSignedOut()
		{
			Play.Boot();
			// With 30 convoys delivered, progress is stored as a percentage of each goal: the 20
			// goal is capped at 100, 30 of 40 gives 75 and 30 of 60 gives 50.
			StatisticsProfile.instance.convoysDelivered = 30;
			// The queue is private, so it is read by reflection. Keys are achievement ids and
			// values are percentages.
			var pending = (Dictionary<string, float>)typeof(GamersNetwork).GetField("_pendingAchievements", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GamersNetwork.Instance);
			Assert.Equal(100f, pending[AchievementsManager._20ConvoysDelivered]);
			Assert.Equal(75f, pending[AchievementsManager._40ConvoysDelivered]);
			Assert.Equal(50f, pending[AchievementsManager._60ConvoysDelivered]);

			// While signed out, each of the three buttons logs a failure, and the logged-in
			// section stays hidden.
			Click("AchievementsButton");
			Click("LeaderboardsButton");
			Click("GamersNetworkLogInButton");
			Assert.Contains("GamersNetwork ShowAchievements: NotAuthenticated", logs);
			Assert.Contains("GamersNetwork ShowLeaderboard: NotAuthenticated", logs);
			Assert.Contains("GamersNetwork Steam not signed in: NotAvailable", logs);
			Assert.False(GamersNetwork.Instance.isPlayerAuthenticated);
			Assert.False(Play.MenuObject("LoggedInContent").activeInHierarchy);
		}

		[Fact]
		public void BuyingAPackageShowsProgressThenTheErrorUntilConfirmedAndOnlyAPaidPurchaseReachesTheListeners()
		{
			Play.Boot();
			// The first package shows its cost and amount texts as read from the store's product
			// list.
			Assert.Equal("D 0.99", Play.MenuObject("CostText1").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal("100", Play.MenuObject("AmountText1").GetComponent<TextMeshProUGUI>().text);
			var purchased = new List<string>();
			Purchaser.instance.IAPPackagePurchased += (package, cents, id, receipt, signature) => purchased.Add(id);

			// The debug store starts set to fail purchases, so the progress window gives way to
			// the error window within seventy frames.
			Click("BuyIAPPackageButton1");
			Assert.True(Play.MenuObject("PurchaseInProgressWindowContent").activeInHierarchy);
			EngineHost.RunFrames(70);
			Assert.False(Play.MenuObject("PurchaseInProgressWindowContent").activeInHierarchy);
			Assert.True(Play.MenuObject("PurchaseErrorWindowContent").activeInHierarchy);
			Assert.Equal("Purchase failed!", Play.MenuObject("ErrorText").GetComponent<TextMeshProUGUI>().text);
			Click("ConfirmErrorButton");
			Assert.False(Play.MenuObject("PurchaseErrorWindowContent").activeInHierarchy);
			// A failed purchase reaches no listener.
			Assert.Empty(purchased);

			// Once the debug store no longer fails, the second package is bought and the listeners
			// receive only its product id.
			UnityEngine.Object.FindObjectOfType<CsvDebugInAppStoreImplementation>().alwaysFailOnPurchase = false;
			Click("BuyIAPPackageButton2");
			EngineHost.RunFrames(70);
			Assert.Equal(new[] { "unlimited_checkpoints" }, purchased);
			// After completion isPurchasing is cleared and both windows are closed.
			Assert.False(Purchaser.instance.isPurchasing);
			Assert.False(Play.MenuObject("PurchaseInProgressWindowContent").activeInHierarchy);
			Assert.False(Play.MenuObject("PurchaseErrorWindowContent").activeInHierarchy);
		}

		[Fact]
		public void RestoreIsHiddenWhereTheStoreRestoresByItselfAndRestoresNothingElsewhere()
		{
			Play.Boot();
			// In the booted game the restore section is hidden.
			Assert.False(Play.MenuObject("RestorePurchasesContent").activeInHierarchy);

			// After the reset, a bare store is built by hand with one non-consumable product and a
			// restore button placed under a visibility component.
			EngineHost.Reset();
			var restored = 0;
			// The success callback is static, so the test sets it back to null at the end so it
			// does not outlast this test.
			InAppStore.OnRestoreTransactions_Success = () => restored++;
			var go = new GameObject("FortumoStore");
			go.AddComponent<FortumoInAppStoreImplementation>();
			var store = go.AddComponent<InAppStore>();
			var product = new InAppStoreProduct { productID = "unlock_all", consumable = false };
			product.implementationID["Fortumo"] = "service secret";
			store.products = new[] { product };
			InAppStore.Initialize();
			var visibility = new GameObject("RestorePurchases");
			visibility.AddComponent<RequiresRestorePurchasesVisibility>();
			var button = new GameObject("RestorePurchasesButton");
			button.transform.SetParent(visibility.transform);
			button.AddComponent<Button>();
			button.AddComponent<RestorePurchasesButton>();
			// Three frames let the visibility component and the button start before the click.
			EngineHost.RunFrames(3);

			Click(button);
			InAppStore.Purchase("unlock_all");
			EngineHost.RunFrames(3);
			// The restore click reports success once, and neither the restore nor the purchase
			// marks the product as purchased.
			Assert.Equal(1, restored);
			Assert.False(product.purchased);
			InAppStore.OnRestoreTransactions_Success = null;
		}

		[Fact]
		public void AdRequestsReachTheAdNetworksWhichHaveNoAdAndTheBannerStaysHiddenForPremium()
		{
			// The extra two hundred frames give the ad networks time to answer the start and
			// banner requests.
			Play.Boot(thenFrames: 200);
			Click("OfferWallButton");
			string[] answers = { "Chartboost: no ad at GameStart", "Ogury: no banner", "Vungle: no banner", "Ogury: no offer wall", "Vungle: no offer wall" };
			// Exactly these five "no" answers appear, in this order. The offer-wall lines come
			// from the click.
			Assert.Equal(answers, logs.Where(l => l.Contains(": no ")));

			// With premium set, turning the banner off and on again makes no new banner request,
			// so the list of answers stays the same.
			global::Profile.instance.premiumUpgradePurchased = true;
			Play.MenuObject("AdBanner").SetActive(false);
			Play.MenuObject("AdBanner").SetActive(true);
			EngineHost.RunFrames(2);
			Assert.Equal(answers, logs.Where(l => l.Contains(": no ")));

			// Entering a level logs the level-start ad request. Driving and going back to build
			// asks at Custom1.
			Play.StartBuilding("Level01");
			Assert.Contains("Chartboost: no ad at LevelStart", logs);
			Assert.Contains("No FullscreenAd shown at LevelStart", logs);
			Click("DriveButton");
			Click("DriveBackToBuildButton");
			Assert.Contains("No FullscreenAd shown at Custom1", logs);
		}

		[Fact]
		public void TheGameStartAsksOnceForItsFullscreenAdWhichTheNetworksDoNotHave()
		{
			Play.Boot();
			// Each of these three GameStart lines appears once after boot.
			string[] asked = { "ShowFullScreenAdAtStart: GameStart", "Chartboost: no ad at GameStart", "No FullscreenAd shown at GameStart" };
			Assert.Equal(asked, logs.Where(l => l.Contains("GameStart")));

			// Deleting the progress loads the entry scene again; the game goes on without a second start ad.
			Click("OptionsButton");
			Click("DeleteSavegameButton");
			EngineHost.RunFrames(10);
			Play.WaitFor("MainMenu", 60, 300);
			Assert.Equal(asked, logs.Where(l => l.Contains("GameStart")));
			// After the entry scene is loaded again, only one start-ad object exists and no
			// GameStart line is added.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<ShowFullScreenAdAtStart>());
		}

		[Fact]
		public void EachStartTracksAppInfoAndThePiracyStateAndOnlyTheFirstTracksFirstLaunch()
		{
			RecordingTracker.events.Clear();
			// The recording backend is added to the tracker's object before Initialize runs,
			// during the boot and before it waits for the menu.
			Action addTracker = () => { SingletonMonoBehaviour<Tracker>.Instance.gameObject.AddComponent<RecordingTracker>(); Tracker.Initialize(); };
			Play.Boot(addTracker);
			// The exit button quits the game, and the first-start flag is stored as 1 in
			// PlayerPrefs.
			Click("ExitGameButton");
			EngineHost.RunUntilQuit(1);
			Assert.Equal(1, PlayerPrefs.GetInt("AppAlreadyStarted"));

			// The reset and the same data path act as a second launch of the program that keeps
			// the stored flag.
			EngineHost.Reset();
			EngineHost.PersistentDataPath = dataPath;
			Play.Boot(addTracker);
			var names = RecordingTracker.events.Select(e => e.Split(' ')[0]).ToArray();
			// The first start tracks AppInfo, FirstAppLaunch and Piracy. The second start tracks
			// only AppInfo and Piracy.
			Assert.Equal(new[] { "AppInfo", "FirstAppLaunch", "Piracy", "AppInfo", "Piracy" }, names);
			Assert.Contains("Piracy state=Unknown", RecordingTracker.events);
			Assert.True(SingletonMonoBehaviour<Tracker>.Instance.isInitialized);
		}

		[Fact]
		public void KeepCloudCopiesTheCloudsFilesAndReloadRestartsWithAChangedCloudProfile()
		{
			Play.Boot();
			string cloud = System.IO.Path.Combine(dataPath, "Cloud");
			File.WriteAllText(System.IO.Path.Combine(cloud, "Notes.txt"), "kept in the cloud");
			// Keeping the cloud copies a file from the Cloud folder into the user folder.
			Click("KeepCloudButton");
			Assert.Equal("kept in the cloud", File.ReadAllText(System.IO.Path.Combine(dataPath, "Notes.txt")));

			var profile = global::Profile.instance;
			// The cloud's profile file is replaced by a test savegame. The final assert shows that
			// Level02 is done in it.
			File.WriteAllBytes(System.IO.Path.Combine(cloud, ProfileStorage.serializedProfileFilename), Player.Services.Data("Savegames/TwoLevelsDone.bytes").bytes);
			Click("ReloadAfterExternalChangeButton");
			// Reload shows the wait screen and hides the cloud options. After 610 frames and the
			// menu wait, a new profile instance holds the savegame.
			Assert.True(Play.MenuObject("PleaseWait").activeSelf);
			Assert.False(Play.MenuObject("CloudOptions").activeSelf);
			EngineHost.RunFrames(610);
			Play.WaitFor("MainMenu", 60, 300);
			Assert.NotSame(profile, global::Profile.instance);
			Assert.True(Play.Level("Level02").IsTargetDone(SerializedLevel.Mode.NORMAL));
		}

		[Fact]
		public void TheUnlockCodeSystemIsConfiguredAndAReportedUnlockMarksTheFirstTargetsDone()
		{
			Play.Boot();
			// The unlock-code system is set to app id 1, version 1.0.
			Assert.Equal(1, ServiceCodeHandling.appID);
			Assert.Equal(1, ServiceCodeHandling.appVersionMajor);
			Assert.Equal(0, ServiceCodeHandling.appVersionMinor);

			// The handler is a private static delegate, so it is read by reflection and called
			// with (0, 2).
			var unlocked = (Action<int, int>)typeof(ServiceCodeHandling).GetField("AllLevelsUpToGivenLevelUnlocked", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			unlocked(0, 2);
			var targets = LevelPackages.instance.levelPackages.SelectMany(p => p.targets).ToArray();
			// Across all packages in order, the first two targets are done and the third is not.
			Assert.Equal(new[] { true, true, false }, targets.Take(3).Select(t => TargetProfile.instance.IsTargetDone(t, SerializedLevel.Mode.NORMAL)));
		}

		[Fact]
		public void TheLogSenderListsTheUserFiles()
		{
			Play.Boot();
			// The log sender's extra files include the profile file under the user path.
			Assert.Contains(CSFileSystem.FileSystem.GetUserPath() + ProfileStorage.serializedProfileFilename, UnitySendLog.UnitySendLog.Instance.additionalFilesToSend.Select(f => f.path));
		}
	}
}
