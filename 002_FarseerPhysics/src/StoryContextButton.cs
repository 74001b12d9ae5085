/*
 * A LayerButton that records how the story flow was entered. Depending on that context, it opens a
 * pending story, loads the quick loading scene, or falls back to the normal layer button
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using TordeRel;

public class StoryContextButton: LayerButton
{
    public StoryManager.StoryEnterContext contextToSet;

    private StoryManager storyManager;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(out storyManager));
    }

    protected override void OnClicked()
    {
        // The context is stored for every value, including ones with no case below, which then do
        // nothing further on click.
        storyManager.SetContext(contextToSet);
        switch (contextToSet)
        {
            // Continue always selects the last unlocked target and never calls base.OnClicked.
            case StoryManager.StoryEnterContext.VIACONTINUEBUTTON:
                TargetInfo lastUnlockedTarget = LevelPackages.instance.lastUnlockedTarget;
                TargetManager.instance.SetSelectedTarget(lastUnlockedTarget);
                bool foundStory = storyManager.ShowStoryIfAny();
                // If no story was shown and the target is not itself a story, the level is started
                // through QuickLoadingScene behind the scene fade.
                if (!foundStory && TargetManager.instance.SelectedTarget.GetTargetType() != TargetInfo.TargetType.STORY)
                {
                    SceneFader.instance.LoadScene("QuickLoadingScene", true);
                }
                break;
            case StoryManager.StoryEnterContext.VIALEVELSELECTBUTTON:
                TargetInfo lastTarget = LevelPackages.instance.lastUnlockedTarget;
                // Only an unfinished story target in normal mode diverts level select. If its
                // story cannot be shown, or the target is anything else, the usual layer switch
                // happens.
                if (lastTarget.GetTargetType() == TargetInfo.TargetType.STORY && !lastTarget.IsTargetDone(SerializedLevel.Mode.NORMAL))
                {
                    TargetManager.instance.SetSelectedTarget(lastTarget);
                    bool found = storyManager.ShowStoryIfAny();
                    if (!found)
                    {
                        base.OnClicked();
                    }
                }
                else
                {
                    base.OnClicked();
                }
                break;
        }
    }
}
