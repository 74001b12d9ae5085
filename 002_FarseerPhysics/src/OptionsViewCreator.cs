/*
 * Builds the options screen once the OptionsManager service is ready, instantiating the platform's
 * option prefabs under parentTransform. It keeps each instance that carries an AOptionEntry. Each
 * kept entry's Changed event, and this object's own service changes, are passed on as a change of
 * this object. It reports pending work when any kept entry has something to apply.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;


public class OptionsViewCreator : InitializationBehaviour
{
    public Transform parentTransform;


    private OptionsManager optionsManager;
    /// <summary>
    /// Holds only instances that have an AOptionEntry component; these are the entries polled by
    /// SomethingToApply and unsubscribed on destroy.
    /// </summary>
    private List<AOptionEntry> createdOptions = new List<AOptionEntry>();

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        yield return InitializationBehaviour.WaitAll(
                GetService(ref optionsManager)
            );

        BuildOptionsView();
        
    }

    /// <summary>
    /// Stops at the first entry reporting a pending change; with no entries it returns false.
    /// </summary>
    public bool SomethingToApply()
    {
        for(int idx = 0; idx < createdOptions.Count; idx++)
        {
            if (createdOptions[idx].SomethingToApply())
            {
                return true;
            }
        }
        return false;
    }

    private void BuildOptionsView()
    {
        var optionPrefabs = optionsManager.GetOptionPrefabsForPlatform();
        for(int idx = 0; idx < optionPrefabs.Count; idx++)
        {
            var go = optionPrefabs[idx].Instantiate(parent: parentTransform);
            var option = go.GetComponent<AOptionEntry>();
            if (option != null)
            {
                createdOptions.Add(option);
                option.Changed += Option_Changed;
            }
            
        }
        SetChanged();
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        for(int idx = 0; idx < createdOptions.Count; idx++)
        {
            createdOptions[idx].Changed -= Option_Changed;
        }
    }

    private void Option_Changed(IDependencyObject obj)
    {
        SetChanged();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        SetChanged();
    }
}
