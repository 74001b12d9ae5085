/*
 * Story-type target that adds no state of its own: the config entry is not used, the high score is
 * always 0, and the type is STORY.
 */
using TordeRel;
using UnityEngine;
using System.Xml.Serialization;
public class StoryTargetInfo : TargetInfo
{
    public StoryTargetInfo(PackageInfo packageInfo, int id, string name, string title, TargetInfo[] preLevels, StoryTargetConfigEntry configentry)
        : base(packageInfo, name, title, preLevels, id)
    {

    }

    public override int GetHighScore(SerializedLevel.Mode mode)
    {
        return 0;
    }

    public override TargetType GetTargetType()
    {
        return TargetType.STORY;
    }
}
