/*
 * Connects a post-processing behaviour to the options manager. In play mode it subscribes to the
 * manager's change event and sets its profile from the selected preset using its mapping name,
 * enabling itself only when a profile exists.
 */
using TordeRel;
using UnityEngine;
using UnityEngine.PostProcessing;


public class PostFxManagerPostProcessingBehaviour : PostProcessingBehaviour
{
    public string mappingName;

    PostFXOptionsManager manager;

    void Awake()
    {
        // In edit mode nothing is subscribed, so OnDestroy's null check skips the removal.
        if (!Application.isPlaying)
        {
            return;
        }

        manager = Injection.Get<PostFXOptionsManager>(this);
        manager.Changed += Manager_changed;
        // The direct call applies the current preset before any change arrives.
        Manager_changed(manager);
    }

    void OnDestroy()
    {
        if (manager != null)
        {
            manager.Changed -= Manager_changed;
        }
    }

    void Manager_changed(IDependencyObject obj)
    {
        profile = manager.GetProfile(mappingName);
        // No profile for this mapping name in the selected preset, or no preset at all, turns the
        // behaviour off.
        if (profile == null)
        {
            enabled = false;
        }
        else
        {
            enabled = true;
        }
    }
}
