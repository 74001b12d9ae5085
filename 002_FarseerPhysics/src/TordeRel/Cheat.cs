/*
 * Holds the cheat GUI switches: a serialized flag that allows the GUI in builds, and a runtime
 * toggle for its visibility.
 */
using TordeRel;
using TordeRel.CheatGui;
using System;
using UnityEngine;

namespace TordeRel
{
    public class Cheat : SingletonInitializationBehaviour<Cheat>
    {
        [SerializeField]
        private bool _allowGui = false;
        [NonSerialized]
        public bool showGui;
        [NonSerialized]
        bool showCloudGui = false;

        [CheatGuiDisplayable(true, true)]
        public bool allowGui
        {
            // Always true when running in the editor, whatever the serialized flag says.
            get { return _allowGui || Application.isEditor; }
        }

        [CheatGuiDisplayable(true, true)]
        public bool isGuiVisible
        {
            get { return allowGui && showGui; }
        }

        [CheatGuiDisplayable(true, true)]
        public bool isCloudGuiVisible
        {
            get { return allowGui && showCloudGui; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Each load starts with the GUI hidden; isGuiVisible additionally requires allowGui.
            showGui = false;
        }

	    [CheatGuiInvokable(true, true)]
	    void ToggleGuiVisibility()
	    {
		    showGui = !showGui;
	    }
    }
}
