/*
 * Defines small behaviours on the initialization framework and checks the order of its jobs.
 * SlowService waits a set number of frames after its base AwakeEx, then starts a two-frame sync
 * that can be made to throw. WaitingClient waits for that sync and records when its extended
 * enable runs, PlainBehaviour records that its AwakeEx ran, and FlagVisibility shows its content
 * only while a string binding reads "on". The tests build these on fresh objects and step frames
 * to see when each reaches Done, Error or enabled.
 */
using System;
using System.Collections;
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SlowService : SyncInitializationBehaviour
	{
		public int frames = 3;
		public bool fail;

		protected override IEnumerable AwakeEx()
		{
			yield return base.AwakeEx();
			for (int i = 0; i < frames; i++)
				yield return null;
			// Sync starts only after the set number of empty frames; with frames at 0 it starts at
			// once.
			StartSyncronization();
		}

		protected override IEnumerable Sync(SyncMode mode)
		{
			yield return null;
			yield return null;
			if (fail)
				throw new Exception("sync fails on purpose");
		}
	}

	public class WaitingClient : InitializationBehaviour
	{
		public SlowService service;
		public bool enabledEx;

		protected override IEnumerable AwakeEx()
		{
			// GetService assigns its out field before returning, so service is set as soon as
			// AwakeEx is called, while the sync wait keeps the client yielding.
			return WaitAll(base.AwakeEx(), GetService(out service), WaitForServiceSync<SlowService>());
		}

		protected override void OnEnableEx() { enabledEx = true; }
	}

	public class PlainBehaviour : InitializationBehaviour
	{
		public bool ran;

		protected override IEnumerable AwakeEx()
		{
			ran = true;
			return base.AwakeEx();
		}
	}

	public class FlagBinding : RootBinding<string> { }

	public class FlagVisibility : Visibility
	{
		IBinding<string> flag;

		protected override IEnumerable AwakeEx() { return WaitAll(base.AwakeEx(), GetService(out flag)); }

		protected override void OnServiceChanged()
		{
			base.OnServiceChanged();
			// Unbound gives null, which leaves visibility undecided; once bound, only the exact
			// text "on" shows the content.
			SetVisible(flag.IsBound ? flag.Data == "on" : (bool?)null);
		}
	}

	public class FrameworkJobsTests : EngineTest
	{
		[Fact]
		public void AwakeExRunsToDoneAndEnablesOnlyAfterItsServiceIsSynced()
		{
			var root = new GameObject("root");
			var service = root.AddComponent<SlowService>();
			var child = new GameObject("child");
			child.transform.SetParent(root.transform);
			var client = child.AddComponent<WaitingClient>();

			Assert.Same(service, client.service);
			// Three frames in, the service has not finished syncing, so the client is still
			// yielding and stays disabled.
			Assert.Equal(YieldState.Yielding, client.State);
			EngineHost.RunFrames(3);
			Assert.False(client.enabled);
			Assert.NotEqual(SyncState.Done, service.SyncState);

			EngineHost.RunFrames(10);
			Assert.Equal(SyncState.Done, service.SyncState);
			Assert.Equal(YieldState.Done, client.State);
			Assert.True(client.enabled && client.enabledEx);
		}

		[Fact]
		public void PrefabsServicesProviderInstantiatesItsPrefabsAndSyncs()
		{
			var prefab = EngineHost.CreatePrefab("Services");
			var inner = new GameObject("inner");
			inner.transform.SetParent(prefab.transform);
			inner.AddComponent<SlowService>();
			var host = new GameObject("host");
			// The host stays inactive until providerItems is set, because Unity defers Awake for a
			// component on an inactive object until the object activates.
			host.SetActive(false);
			var provider = host.AddComponent<PrefabsServicesProvider>();
			// WAIT makes the provider's own sync wait for the services in the prefab.
			provider.providerItems = new[] { new PrefabsServicesProviderItem(prefab) { waitForSync = PrefabsServicesProviderItem.WaitForSyncState.WAIT } };
			host.SetActive(true);

			EngineHost.RunFrames(20);
			var instance = GameObject.Find(GameObjectHelper.GetInstanceName(prefab));
			Assert.NotNull(instance);
			Assert.Same(host.transform, instance.transform.parent);
			Assert.Equal(SyncState.Done, instance.GetComponentInChildren<SlowService>().SyncState);
			Assert.Equal(SyncState.Done, provider.SyncState);
			Assert.False(Initializer.IsInitializing);
		}

		[Theory]
		[InlineData(false, SyncState.Done)]
		[InlineData(true, SyncState.Error)]
		public void SyncInitializationBehaviourEndsInDoneOrError(bool fail, SyncState expected)
		{
			var service = new GameObject("svc").AddComponent<SlowService>();
			service.fail = fail;
			// With no wait frames the sync starts at once, so ten frames reach its end whether it
			// succeeds or throws.
			service.frames = 0;
			EngineHost.RunFrames(10);
			Assert.Equal(expected, service.SyncState);
		}

		[Fact]
		public void InitializerLockQueuesAndUnlockDrains()
		{
			PlainBehaviour plain;
			GameObject queued = new GameObject("queued");
			queued.SetActive(false);
			// While the lock is held, new behaviours stay yielding and queued objects stay
			// inactive; disposing the lock runs both.
			using (Initializer.Lock())
			{
				plain = new GameObject("plain").AddComponent<PlainBehaviour>();
				Initializer.ActivateOnUnlock(queued);
				Assert.True(Initializer.IsInitializing);
				Assert.False(plain.ran || plain.enabled || queued.activeSelf);
				Assert.Equal(YieldState.Yielding, plain.State);
			}
			Assert.False(Initializer.IsInitializing);
			Assert.True(plain.ran && plain.enabled && queued.activeSelf);
			Assert.Equal(YieldState.Done, plain.State);
		}

		[Fact]
		public void VisibilityFollowsItsBinding()
		{
			var root = new GameObject("root");
			var binding = root.AddComponent<FlagBinding>();
			var vis = new GameObject("vis");
			vis.transform.SetParent(root.transform);
			var content = new GameObject("content");
			content.transform.SetParent(vis.transform);
			var visibility = vis.AddComponent<FlagVisibility>();
			EngineHost.RunFrames(2);
			Assert.Equal(YieldState.Done, visibility.State);
			Assert.Null(visibility.IsVisible);

			// SetImmediate updates the visibility within the same call, with no frame needed, and
			// the child content follows it.
			binding.SetImmediate("on");
			Assert.True(visibility.IsVisible == true && content.activeSelf);
			binding.SetImmediate("off");
			Assert.True(visibility.IsVisible == false && !content.activeSelf);
		}
	}
}
