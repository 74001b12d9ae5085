/*
 * Adds a synchronization phase after initialization. StartSyncronization waits until the behaviour
 * is initialized, then runs the subclass's Sync as a coroutine, either on this behaviour or on one
 * passed in. Progress is recorded in SyncState, which moves from Unknown to Sync, then to Done or
 * Error depending on how the Sync coroutine ended. InterruptAndResetSyncronization stops both
 * coroutines and returns to Unknown.
 */
using TordeRel.Coroutines.CustomCoroutines;
using System;
using System.Collections;
using UnityEngine;

namespace TordeRel
{

    /// <summary>
    /// Allows to start a specific sync process. If the Behaviour is not initialized yet, it waits for the this initilized.
    /// </summary>
    public abstract class SyncInitializationBehaviour : InitializationBehaviour, ISync
    {
        private CoroutineEx internalWaitForSyncCoroutine;
        private CoroutineEx syncCoroutine;

        public struct SyncContainter
        {
            public SyncMode mode;
            public InitializationBehaviour behaviour;
            public SyncContainter(SyncMode mode, InitializationBehaviour behaviour)
            {
                this.mode = mode;
                this.behaviour = behaviour;
            }
        };

        #region Behavoiur

        private SyncState state;
        /// <summary>
        /// Pending request, remembered while the behaviour is not yet initialized.
        /// </summary>
        private SyncContainter? syncOnInitialized;

        public SyncState SyncState
        {
            get
            {
                return state;
            }

            private set
            {
                // SetChanged and StateChanged fire only on a real change, so assigning the same
                // state twice raises nothing.
                if (value == state)
                    return;
                state = value;
                SetChanged();
                var h = StateChanged;
                if (h != null)
                    h.Invoke(state);
            }
        }

        public event Action<SyncState> StateChanged;

        protected SyncInitializationBehaviour()
        { }

        #endregion

        #region Init&Exit

        void StartOnInitialized(IYield behaviour)
        {
            if (syncOnInitialized != null)
                StartSyncronization(syncOnInitialized.Value);
        }

        public void StartSyncronization(SyncMode mode = SyncMode.Auto, InitializationBehaviour behaviour = null)
        {
            StartSyncronization(new SyncContainter(mode, behaviour));
        }

        public void StartSyncronization(SyncContainter container)
        {
            // Cleared first, so of several calls made before initialization only the latest
            // request runs, and the extra initialization callbacks find nothing left to start.
            syncOnInitialized = null;
            if (!this.IsInitialized())
            {
                syncOnInitialized = container;
                this.WhenInitialized(StartOnInitialized);
                return;
            }

            // Only a running sync blocks a new start; after Done or Error, a new call syncs again.
            if (state == SyncState.Sync)
            {
                Debug.Log("Already syncing!");
                return;
            }
            SyncState = SyncState.Sync;
            if (container.behaviour == null)
                StartCoroutine(_Synchronize(container.mode), out internalWaitForSyncCoroutine);
            else
                container.behaviour.StartCoroutine(_Synchronize(container.mode), out internalWaitForSyncCoroutine);
        }


        IEnumerable _Synchronize(SyncMode mode = SyncMode.Auto)
        {
            // Sync runs as a nested coroutine. This loop polls its state once per frame, then maps
            // an error end to Error and any other end to Done.
            StartCoroutine(Sync(mode), out syncCoroutine);
            while (syncCoroutine.State == YieldState.Yielding)
                yield return null;
            if (syncCoroutine.State == YieldState.Error)
                SyncState = SyncState.Error;
            else
                SyncState = SyncState.Done;
            syncCoroutine = null;
            internalWaitForSyncCoroutine = null;
        }

        public void InterruptAndResetSyncronization()
        {
            if(internalWaitForSyncCoroutine != null) //value is used as defacto status for wether the coroutine is running or not!
            {
                if(syncCoroutine != null) //Most likely this coroutine is not running at all anyway as main event is stopped
                {
                    syncCoroutine.Stop();
                    syncCoroutine = null;
                }
                internalWaitForSyncCoroutine.Stop();
                internalWaitForSyncCoroutine = null;
            }

            // The reset happens even when nothing was running.
            SyncState = SyncState.Unknown; //as this wasn't called yet at all
        }

        #endregion

        protected abstract IEnumerable Sync(SyncMode mode);
    }
}
