/*
 * Wraps the asynchronous CSFileSystem calls for the single profile file named by
 * serializedProfileFilename. Each method starts the operation and returns at once. Results arrive
 * later through the callbacks, which turn a file-system result into a plain call or a log message.
 */
using System;
using System.Collections;
using TordeRel;
using UnityEngine;

public class ProfileStorage : InitializationBehaviour
{
    private static Action<CSFileSystem.CSFileSystemActionResult> sceneLoadingComplete;

    /// <summary>
    /// Every call here uses this one name, so changing it moves where the profile is checked, read
    /// and written.
    /// </summary>
    public static string serializedProfileFilename = "Profile.dat";
    
    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), WaitForServiceSync<CSFileSystem.FileSystem>());
    }

    /// <summary>
    /// Exactly one callback runs, and only for Ok or Error. Any other result calls neither.
    /// </summary>
    public static void DoesProfileExist(System.Action OnExists, System.Action OnNotExists)
    {
        CSFileSystem.FileSystem.Exists(serializedProfileFilename, delegate (CSFileSystem.CSFileSystemActionResult result)
        {
            if (result == CSFileSystem.CSFileSystemActionResult.Ok)
            {
                if (OnExists != null)
                {
                    OnExists();
                }

                return;
            }

            // An Error from Exists is treated as the file not existing, which leads Profile to
            // create and write a new profile.
            if (result == CSFileSystem.CSFileSystemActionResult.Error)
            {
                if (OnNotExists != null)
                {
                    OnNotExists();
                }
            }
        });
    }

    /// <summary>
    /// readComplete gets the bytes on success. On Error an error is logged and readComplete gets
    /// null, so a caller waiting for the bytes is not left waiting.
    /// </summary>
    public static void Read(System.Action<byte[]> readComplete)
    {
        UnityEngine.Debug.Log("Reading Profile");
        CSFileSystem.FileSystem.ReadAllBytes(serializedProfileFilename, delegate (byte[] bytes, CSFileSystem.CSFileSystemActionResult result) {
            if (result == CSFileSystem.CSFileSystemActionResult.Ok)
            {
                if (readComplete != null)
                {
                    readComplete(bytes);
                }

                return;
            }

            // Results other than Ok and Error end here without calling readComplete.
            if (result != CSFileSystem.CSFileSystemActionResult.Error)
            {
                return;
            }
            
            UnityEngine.Debug.LogError("Reading Profile failed!");
            if (readComplete != null)
            {
                readComplete(null);
            }
        });
    }

    /// <summary>
    /// Writes are fire-and-forget: the caller gets no result, and any result other than Error is
    /// logged as success.
    /// </summary>
    public static void Write(byte[] bytes)
    {
        CSFileSystem.FileSystem.WriteAllBytes(serializedProfileFilename, bytes, delegate (CSFileSystem.CSFileSystemActionResult result) {
            if (result == CSFileSystem.CSFileSystemActionResult.Error)
            {
                UnityEngine.Debug.LogError("Error writing File!");
            }
            else
            {
                UnityEngine.Debug.Log("Writing file complete");
            }
        });
    }


}
