/*
 * IsRunningFromEntryScene reports whether an instance of this singleton currently exists.
 */
using UnityEngine;

using TordeRel;

[AddComponentMenu("TordeRel/EntryScene")]
public class EntryScene : SingletonMonoBehaviour<EntryScene>
{

    public static bool IsRunningFromEntryScene()
    {
        return SingletonMonoBehaviour<EntryScene>.DoesInstanceExist();
    }

}
