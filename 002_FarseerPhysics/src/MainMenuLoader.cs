/*
 * Waits for the base startup, the prefab services provider and the file system to be ready, then
 * for an optional delay, then loads build scene 1 in the background.
 */
using System.Collections;
using TordeRel;
using TordeRel.CheatGui;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuLoader : InitializationBehaviour
{
    private PrefabsServicesProvider provider;
    public float fixedDelay;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService<PrefabsServicesProvider>(out this.provider));
        yield return WaitForServiceSync(this.provider);

        yield return WaitForServiceSync<CSFileSystem.FileSystem>();

        // Wait for a fixed time
        if (fixedDelay != 0f) 
        {
            // This is a real-time wait, so a Time.timeScale of zero does not stall it.
            yield return new WaitForSecondsRealtime(fixedDelay);
        }

        SceneManager.LoadSceneAsync(1); 
    }
}
