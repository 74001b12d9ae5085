/*
 * After base initialization and the file system service are ready, registers each listed name,
 * prefixed with the user path, as an additional file for UnitySendLog to send.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;
using CSFileSystem;
using UnitySendLog;

public class SendLogToolFilenameSetter : InitializationBehaviour
{
    public List<string> filesInPersistentDir = new List<string>();
    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            WaitForServiceSync<CSFileSystem.FileSystem>()
            );

        UnitySendLog.UnitySendLog sl = UnitySendLog.UnitySendLog.Instance;

        for (int i = 0; i < filesInPersistentDir.Count; i++)
        {
            // Plain string concatenation: the name is appended to the user path as written, with
            // no separator inserted.
            sl.additionalFilesToSend.Add(new UnitySendLog.UnitySendLog.SendLogFile(FileSystem.GetUserPath() + filesInPersistentDir[i]));
        }

    }
}
