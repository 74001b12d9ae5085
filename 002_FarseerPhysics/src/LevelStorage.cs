/*
 * Finds a level's ".ldat" file under the streaming assets folder and hands its bytes to a success
 * callback, or an exception to a failure callback. URL-style paths are fetched by a WWW coroutine,
 * so the callback runs in a later frame. Plain file paths are read synchronously, so the callback
 * runs before Read returns.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

/// <summary>
/// This Storage Class manages the reading from files.
/// </summary>
public class LevelStorage : SingletonInitializationBehaviour<LevelStorage>
{
    private static string GetSerializedLevelDirectoryPath()
    {
        return UnityEngine.Application.streamingAssetsPath + "/Project/LevelsSerialized/";
    }

    public void Read(string levelName, Action<byte[]> onSuccess, Action<Exception> onFailure = null)
    {
        // The level name is used as the file name as given. For example, "intro" becomes
        // ".../Project/LevelsSerialized/intro.ldat".
        string path = GetSerializedLevelDirectoryPath() + levelName + ".ldat";
        Debug.Log("Reading Level " + levelName + ".ldat from " + path);

        byte[] readedLevelBytes = new byte[] { };

        if (path.Contains("://"))
        {
            StartCoroutine(yieldLoadFile(path, onSuccess, onFailure));
        }
        else
        {

            try
            {
                // Exceptions thrown inside onSuccess are also caught below and sent to onFailure.
                readedLevelBytes = System.IO.File.ReadAllBytes(path);
                if (onSuccess != null)
                {
                    onSuccess(readedLevelBytes);
                }
            }
            catch (Exception e)
            {
                if (onFailure != null)
                {
                    onFailure(e);
                }
            }
        }
    }

    private IEnumerable yieldLoadFile(string path, Action<byte[]> onSuccess, Action<Exception> onFailure = null)
    {
        var load = new WWW(path);
        yield return load;

        // A non-empty error string marks the download as failed.
        if (!string.IsNullOrEmpty(load.error))
        {
            Debug.LogError(load.error);

            if (onFailure != null)
            {
                // The error text is wrapped in an Exception, so both loading paths give the
                // failure callback the same type.
                onFailure(new Exception(load.error));
            }
        }
        else
        {
            onSuccess(load.bytes);
        }
    }
}
