/*
 * Checks the game's data layer: the level table CSV read into level configurations, round trips of
 * the profile, level and bridge serializers with their checksum or hash, the profile stored on
 * disk through the file system service, and level packages built from the table. The helpers put
 * services on a GameObject, run engine frames until a service's State reaches Done, and set
 * private serialized fields by reflection. Each test inherits EngineTest, so it starts from a
 * reset engine with its own data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ProtoBuf;
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test builds its own services, so no test depends on another's state.
	/// </summary>
	public class DataTests : EngineTest
	{
		/// <summary>
		/// Covers a level with both car counts, a story row, a row whose Active column is 0 (the
		/// tests expect it to be left out), and a second package whose PreLevels are separated by
		/// "; " and whose difficulty columns are empty.
		/// </summary>
		const string LevelTable =
			"Package,Type,Name,Title,PreLevels,Wood,Steel,Cable,Budget,CarCount,StartSpeed,TimeBetweenSpawns,CarCountHard,Active\n" +
			"P1,LEVEL,L1,First,,1,0,1,500,2,3.5,1.5,4,1\n" +
			"P1,STORY,S1,Talk,L1,,,,,,,,,\n" +
			"P1,LEVEL,Off,Hidden,,1,1,1,100,1,1,1,,0\n" +
			"P2,LEVEL,L2,Second,S1; L1,0,1,0,900,,,,,\n";

		/// <summary>
		/// ReadLines calls the callback once per data row of the UTF-8 bytes, and
		/// AddLevelConfiguration appends that row's entry to the list.
		/// </summary>
		static List<LevelConfiguration> ReadLevelTable(string csv)
		{
			var list = new List<LevelConfiguration>();
			Configuration.ReadLines(Encoding.UTF8.GetBytes(csv), reader => Configuration.AddLevelConfiguration(list, reader));
			return list;
		}

		/// <summary>
		/// Runs at most 60 frames and stops as soon as done holds, so a service done after 3 frames
		/// costs 3 frames. The assert afterwards makes a service that never finishes fail the test
		/// instead of hanging it.
		/// </summary>
		static T RunUntil<T>(T service, Func<T, bool> done)
		{
			for (int i = 0; i < 60 && !done(service); i++)
				EngineHost.RunFrame();
			Assert.True(done(service));
			return service;
		}

		/// <summary>
		/// The Profile relies on the file system and storage components on the same object, so they
		/// are added before it.
		/// </summary>
		static Profile StartProfile()
		{
			var go = new GameObject("Services");
			go.AddComponent<CSFileSystem.FileSystem>();
			go.AddComponent<ProfileStorage>();
			return RunUntil(go.AddComponent<Profile>(), p => p.initialized && p.State == YieldState.Done);
		}

		/// <summary>
		/// Only private instance fields are found; a wrong name makes GetField return null and the
		/// SetValue call throws.
		/// </summary>
		static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		/// <summary>
		/// Builds the full chain of services the level packages read from, with the given level
		/// table and empty other tables.
		/// </summary>
		static LevelPackages StartLevelPackages(string levelTable)
		{
			var go = new GameObject("Services");
			// Inactive until every component and table field is in place, so no service wakes up
			// before the ones it reads exist.
			go.SetActive(false);
			var configuration = go.AddComponent<Configuration>();
			SetField(configuration, "levelConfigurationsFile", new TextAsset(levelTable));
			// A header-only table gives no rows.
			foreach (var file in new[] { "vehicleConfigurationsFile", "tutorialStepConfigurationsFile", "iAPPackageConfigurationsFile", "otherCostsConfigurationFile" })
				SetField(configuration, file, new TextAsset("Name\n"));
			go.AddComponent<CSFileSystem.FileSystem>();
			go.AddComponent<ProfileStorage>();
			go.AddComponent<Profile>();
			go.AddComponent<TargetProfile>();
			go.AddComponent<StatisticsProfile>();
			go.AddComponent<SelectedLevelPackageBinding>();
			var packages = go.AddComponent<LevelPackages>();
			go.SetActive(true);
			return RunUntil(packages, p => p.State == YieldState.Done);
		}

		[Fact]
		public void LevelTableRowsAreReadByHeaderName()
		{
			var rows = ReadLevelTable(LevelTable);

			Assert.Equal(new[] { "L1", "S1", "L2" }, rows.Select(r => r.name));
			var l1 = (LevelTargetConfigEntry)rows[0];
			Assert.True(l1.hasWood && !l1.hasSteel && l1.hasCable);
			Assert.Equal(500, l1.budget);
			// The table's L1 row has both CarCount and CarCountHard, and the test expects one
			// difficulty configuration for each.
			Assert.Equal(2, l1.difficultyConfigurations.Length);
			Assert.Equal(3.5f, l1.difficultyConfigurations[0].startSpeed);
			Assert.Equal(4, l1.difficultyConfigurations[1].carCount);
			Assert.IsType<StoryTargetConfigEntry>(rows[1]);
			Assert.Equal("P2", rows[2].levelPackage);
			// "S1; L1" is split at the semicolon and trimmed.
			Assert.Equal(new[] { "S1", "L1" }, rows[2].preLevels);
			// L2 leaves every difficulty column empty and still gets one configuration.
			Assert.Single(((LevelTargetConfigEntry)rows[2]).difficultyConfigurations);
		}

		[Fact]
		public void ABrokenRowStopsItsTableAndKeepsTheRowsBefore()
		{
			// The quote inside B's Type field breaks that row; A is kept, and B and C after it are
			// dropped.
			var rows = ReadLevelTable("Name,Type,Budget\nA,LEVEL,1\nB,LE\"VEL,2\nC,LEVEL,3\n");
			Assert.Equal("A", Assert.Single(rows).name);
		}

		[Fact]
		public void ProfileRoundTripsAndAChangedByteIsRejected()
		{
			// Fills one of each nested part (flag, premium value, level with a bridge savegame,
			// tip, option) so the round trip covers all of them.
			var profile = new SerializedProfile { appRated = true };
			profile.premiumUpgradePurchased.Set(1);
			var level = new SerializedLevel("L1") { done = SerializedLevel.Mode.HARD, score = 42 };
			level.serializedBridgeSavegames.Add(new SerializedBridgeSavegame("slot") { data = new BridgeSaveData { links = { new BridgeLinkSaveData(BridgeLinkType.Steel, new Vector2(1, 2), new Vector2(3, 4), BuildTrackMode.yes) } } });
			profile.serializedLevels.Add(level);
			profile.serializedTips.unlockedTips.Add("tip");
			profile.serializedOptions.musicVolume = 0.25f;

			byte[] bytes;
			Assert.Equal(ProfileSerializer.DeSerializationStatus.Success, ProfileSerializer.Serialize(profile, out bytes));
			SerializedProfile read;
			Assert.Equal(ProfileSerializer.DeSerializationStatus.Success, ProfileSerializer.Deserialize(bytes, out read));
			int premium;
			Assert.True(read.appRated && read.premiumUpgradePurchased.Get(out premium) && premium == 1);
			var readLevel = Assert.Single(read.serializedLevels);
			Assert.Equal(SerializedLevel.Mode.HARD, readLevel.done);
			Assert.Equal(42, readLevel.score);
			Assert.Equal(new Vector2(3, 4), readLevel.serializedBridgeSavegames[0].data.links[0].posTo);
			Assert.Equal("tip", read.serializedTips.unlockedTips[0]);
			Assert.Equal(0.25f, read.serializedOptions.musicVolume);

			var changed = (byte[])bytes.Clone();
			// Flipping one bit of the last byte keeps the length but must fail the checksum, and
			// the output is null.
			changed[changed.Length - 1] ^= 0x40;
			Assert.Equal(ProfileSerializer.DeSerializationStatus.ChecksumMismatch, ProfileSerializer.Deserialize(changed, out read));
			Assert.Null(read);
			// Dropping the last byte is reported as a corrupt file rather than a checksum
			// mismatch.
			Assert.Equal(ProfileSerializer.DeSerializationStatus.FileCorrupt, ProfileSerializer.Deserialize(bytes.Take(bytes.Length - 1).ToArray(), out read));
		}

		[Fact]
		public void LevelDataRoundTripsWithItsHash()
		{
			var child = new SerializedLevelPrefab { prefabName = "Parts/Door", position = new Vector3(0, 1, 0) };
			child.prefabComponentsWithSerializedSettings.Add(new SerializedLevelPrefabComponent { internalComponentPath = "/Door", serializedComponentSettings = { new SerializedLevelPrefabComponentSetting { internalFieldID = 7, fieldData = new byte[] { 9, 8 } } } });
			var data = new SerializedLevelData { levelThemeVariant = "desert" };
			data.levelObjects.Add(new SerializedLevelPrefab { prefabName = "Terrain/Cliff", position = new Vector3(1, 2, 3), rotation = new Vector3(0, 0, 90), scale = Vector3.one, childPrefabs = { child } });

			byte[] bytes;
			int hash;
			Assert.True(LevelDataSerializer.Serialize(data, out bytes, out hash));
			// The returned hash is the FastHash of exactly the written bytes.
			Assert.Equal(TordeRel.Math.FastHash.ComputeHash(bytes), hash);
			SerializedLevelData read;
			Assert.True(LevelDataSerializer.Deserialize(bytes, out read));
			Assert.Equal("desert", read.levelThemeVariant);
			var cliff = Assert.Single(read.levelObjects);
			Assert.Equal(new Vector3(1, 2, 3), cliff.position);
			Assert.Equal(new Vector3(0, 0, 90), cliff.rotation);
			var setting = cliff.childPrefabs[0].prefabComponentsWithSerializedSettings[0].serializedComponentSettings[0];
			Assert.Equal(7, setting.internalFieldID);
			Assert.Equal(new byte[] { 9, 8 }, setting.fieldData);
			// Null input is refused without throwing.
			Assert.False(LevelDataSerializer.Deserialize(null, out read));
		}

		[Fact]
		public void BridgeRoundTripsAndAVersion12SaveIsUpdated()
		{
			var bridge = new BridgeSaveData();
			bridge.links.Add(new BridgeLinkSaveData(BridgeLinkType.Wood, new Vector2(0, 0), new Vector2(2, 0), BuildTrackMode.auto));
			bridge.links.Add(new BridgeLinkSaveData(BridgeLinkType.Cable, new Vector2(2, 0), new Vector2(2, 3), BuildTrackMode.no));
			byte[] bytes;
			Assert.True(BridgeSerializer.SerializeBridge(out bytes, bridge));
			BridgeSaveData read;
			Assert.True(BridgeSerializer.DeserializeBridge(bytes, out read));
			Assert.Equal(bridge.links.Select(l => (l.linkType, l.posFrom, l.posTo, l.isTrack)), read.links.Select(l => (l.linkType, l.posFrom, l.posTo, l.isTrack)));

			// Writes a save as the older format laid it out: a Version_2 header, then a V1_2 body,
			// each with a Fixed32 length prefix. DeserializeBridge must turn it into current link
			// data.
			var old = new BridgeSaveData_V1_2();
			old.links.Add(new BridgeLinkSaveData_V1_2 { linkType = BridgeLinkType.Steel, posFrom = new Vector2(1, 1), posTo = new Vector2(4, 1), isTrack = BuildTrackMode.yes });
			var model = new BridgeConstructorSerializer();
			using (var stream = new MemoryStream())
			{
				model.SerializeWithLengthPrefix(stream, new BridgeSaveDataHeader { version = BridgeSaveDataHeader.Version.Version_2 }, typeof(BridgeSaveDataHeader), PrefixStyle.Fixed32, 0);
				model.SerializeWithLengthPrefix(stream, old, typeof(BridgeSaveData_V1_2), PrefixStyle.Fixed32, 0);
				bytes = stream.ToArray();
			}
			Assert.True(BridgeSerializer.DeserializeBridge(bytes, out read));
			var link = Assert.Single(read.links);
			Assert.Equal((BridgeLinkType.Steel, new Vector2(1, 1), new Vector2(4, 1), BuildTrackMode.yes), (link.linkType, link.posFrom, link.posTo, link.isTrack));
			// Empty input is refused.
			Assert.False(BridgeSerializer.DeserializeBridge(new byte[0], out read));
		}

		[Fact]
		public void ProfileIsStoredThroughTheFileSystemAndReadBackByANewProfile()
		{
			var profile = StartProfile();
			string file = System.IO.Path.Combine(dataPath, ProfileStorage.serializedProfileFilename);
			// The file exists right after start, so a new profile is written at once.
			Assert.True(File.Exists(file));
			profile.appRated = true;
			profile.premiumUpgradePurchased = true;
			// Pausing the application writes the changed profile.
			EngineHost.SendApplicationPause(true);

			// Reset also resets the data path, so it is set back to the same folder for the second
			// start to find the file.
			EngineHost.Reset();
			EngineHost.PersistentDataPath = dataPath;
			profile = StartProfile();
			Assert.True(profile.appRated && profile.premiumUpgradePurchased);
		}

		[Fact]
		public void ADamagedOrUnreadableProfileFileIsReplacedByANewProfile()
		{
			Directory.CreateDirectory(dataPath);
			string file = System.IO.Path.Combine(dataPath, ProfileStorage.serializedProfileFilename);
			// Bytes that are no profile: the start must go on with a new profile and write a valid
			// one over them.
			File.WriteAllBytes(file, Encoding.ASCII.GetBytes("not a profile"));
			var profile = StartProfile();
			Assert.False(profile.appRated);
			SerializedProfile stored;
			Assert.Equal(ProfileSerializer.DeSerializationStatus.Success, ProfileSerializer.Deserialize(File.ReadAllBytes(file), out stored));

			// A file that another program holds open can't be read; the start goes on with a new profile.
			EngineHost.Reset();
			EngineHost.PersistentDataPath = dataPath;
			// FileShare.None keeps the file locked for the whole start.
			using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			{
				Assert.NotNull(StartProfile().serializedProfile);
			}
		}

		[Fact]
		public void PackagesAndTargetsComeFromTheLevelTableAndUnlockInOrder()
		{
			var packages = StartLevelPackages(LevelTable);

			Assert.Equal(new[] { "P1", "P2" }, packages.levelPackages.Select(p => p.name));
			// Package ids start at 1 in table order.
			Assert.Equal(new[] { 1, 2 }, packages.levelPackages.Select(p => p.id));
			var p1 = packages.levelPackages[0];
			var p2 = packages.levelPackages[1];
			var l1 = (LevelTargetInfo)p1.targets[0];
			var s1 = (StoryTargetInfo)p1.targets[1];
			var l2 = (LevelTargetInfo)Assert.Single(p2.targets);
			Assert.Equal(500, l1.budget);
			Assert.Equal(new TargetInfo[] { l1, s1 }, l2.preTargets);
			// Consecutive numbers run across packages: P1 holds 1 and 2, so L2 in P2 is 3.
			Assert.Equal(new[] { 1, 2, 3 }, new TargetInfo[] { l1, s1, l2 }.Select(t => t.consecutiveNumber));
			Assert.Same(p1, packages.SelectedLevelPackage);
			Assert.True(l1.IsTargetUnlocked());
			Assert.False(s1.IsTargetUnlocked() || l2.IsTargetUnlocked() || p2.IsUnlocked());

			// Finishing L1 on HARD unlocks the story S1, but L2 still needs S1 too.
			l1.SetDone(SerializedLevel.Mode.HARD);
			Assert.True(s1.IsTargetUnlocked());
			Assert.False(l2.IsTargetUnlocked());
			// A later NORMAL finish leaves HARD recorded, as checked here and in the stored
			// profile below.
			l1.SetDone(SerializedLevel.Mode.NORMAL);
			Assert.True(l1.IsTargetDone(SerializedLevel.Mode.HARD));

			s1.SetDone(SerializedLevel.Mode.NORMAL);
			// With S1 and L1 done, L2 and with it P2 unlock.
			Assert.True(l2.IsTargetUnlocked() && p2.IsUnlocked());
			Assert.Same(l2, packages.lastUnlockedTarget);
			Assert.Equal(60f, packages.GetOverallProgressInPercent(), 3);
			Assert.Equal(SerializedLevel.Mode.HARD, Profile.instance.serializedProfile.serializedLevels.Single(l => l.name == "L1").done);
		}
	}
}
