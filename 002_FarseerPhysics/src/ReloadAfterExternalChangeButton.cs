/*
 * On click, hides the option panel and shows the wait panel. After ten real-time seconds it
 * reinitializes the cloud file system in ReloadAfterExternalChange mode, using the handler
 * resolved in AwakeEx.
 */
using System.Collections;
using CSFileSystem;
using UnityEngine;

public class ReloadAfterExternalChangeButton : CSButton {
    public GameObject optionPanel;
    public GameObject pleaseWaitPanel;

    iCloudFileSystemHandler iCloudFileSystemHandler;

    protected override IEnumerable AwakeEx() {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out iCloudFileSystemHandler)
        );
    }

    protected override void OnClicked() {
        iCloudFileSystemHandler.StartCoroutine(AsynReinitialize());
    }

    private IEnumerable AsynReinitialize(){
        optionPanel.SetActive(false);
        pleaseWaitPanel.SetActive(true);

        // Realtime waiting ignores Time.timeScale, so the countdown runs even while the game is
        // paused.
        yield return new WaitForSecondsRealtime(10f);
        iCloudFileSystemHandler.Reinitialize(TordeRel.CloudStorage.CloudSynchronizer.Mode.ReloadAfterExternalChange);
    }
}
