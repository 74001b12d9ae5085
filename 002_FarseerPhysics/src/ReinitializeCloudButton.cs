/*
 * On click, logs the configured cloud sync mode and asks the first iCloudFileSystemHandler found
 * in the scene to reinitialize with it.
 */
using CSFileSystem;
using UnityEngine;

public class ReinitializeCloudButton : CSButton {
    [SerializeField]
    private TordeRel.CloudStorage.CloudSynchronizer.Mode mode;

    protected override void OnClicked() {
        Debug.Log("CloudStorage: User selected " + mode);
        iCloudFileSystemHandler iCloudFileSystemHandler = FindObjectOfType<iCloudFileSystemHandler>();
        iCloudFileSystemHandler.Reinitialize(mode);
    }
}
