/*
 * Decides when to open the story screen for a selected story target that is not yet done, and
 * where to go once it ends. The entry context set through SetContext steers both. After a MainMenu
 * scene load, only VIANEXTLEVEL opens the story automatically. EndStory uses the context to either
 * select the next target and load the quick loading scene, or return to level selection. The class
 * also owns the single StoryDialog bound to the dialog root, which ShowStoryDialog reinitialises
 * through that binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoryManager : SingletonInitializationBehaviour<StoryManager>
{
	public enum StoryEnterContext
	{
		VIANEXTLEVEL,
		VIACONTINUEBUTTON,
		VIALEVELSELECTBUTTON
	}

	private StoryEnterContext context;
	private TargetManager targetManager;
	private LevelPackages levelPackages;
	private LayerManager layerManager;

	private StoryDialogRootBinding dialogRootBinding;
	private StoryDialog storyDialogObject;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(
			base.AwakeEx(),
			GetService<TargetManager>(out targetManager),
			GetService<LevelPackages>(out levelPackages),
			GetService<LayerManager>(out layerManager),
			GetService<StoryDialogRootBinding>(out dialogRootBinding)
		);

		storyDialogObject = new StoryDialog();
		// Forwarding each dialog change to the binding lets the bound UI refresh when the dialog's
		// fields or active flag change.
		storyDialogObject.Changed += StoryDialogObject_Changed;
		dialogRootBinding.SetImmediate(storyDialogObject);

		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();

		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
		storyDialogObject.Changed -= StoryDialogObject_Changed;
	}

	private void StoryDialogObject_Changed(IDependencyObject obj)
	{
		dialogRootBinding.SetChanged();
	}

	private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
	{
		if (arg0.name.Equals("MainMenu"))
		{
			// The layer manager is fetched again after each MainMenu load, so later Set calls use
			// the service available in the newly loaded scene.
			GetService(out layerManager);
			if (context == StoryEnterContext.VIANEXTLEVEL && IsUndoneStorySelected())
			{
				ShowStoryIfAny(true);
			}
		}
	}

	private bool IsUndoneStorySelected()
	{
		return targetManager.SelectedTarget != null
			&& targetManager.SelectedTarget.GetTargetType() == TargetInfo.TargetType.STORY
			&& !targetManager.SelectedTarget.IsTargetDone(SerializedLevel.Mode.NORMAL);
	}

	public void SetContext(StoryEnterContext context)
	{
		this.context = context;
	}

	public bool ShowStoryIfAny(bool waitForMainMenuLoad = false)
	{
		if (!IsUndoneStorySelected())
		{
			return false;
		}

		if (waitForMainMenuLoad)
		{
			// The coroutine defers opening the story layer until the LoadingScreen check in
			// WaitForMainMenuAndStartStory passes.
			StartCoroutine(WaitForMainMenuAndStartStory());
		}
		else
		{
			layerManager.Set("Screens", "Story", true);
		}

		return true;
	}

	/// <summary>
	/// Polls every frame until the LoadingScreen layer is cleared, then opens the story layer.
	/// </summary>
	private IEnumerable WaitForMainMenuAndStartStory()
	{
		while (!layerManager.IsSet("LoadingScreen"))
		{
			yield return null;
		}
		layerManager.Set("Screens", "Story", true);
	}

	public void EndStory()
	{
		if (targetManager.SelectedTarget.GetTargetType() != TargetInfo.TargetType.STORY)
		{
			return;
		}
		// Marking the story done here makes IsUndoneStorySelected return false for it afterwards,
		// so it is not shown again.
		targetManager.SelectedTarget.SetDone(SerializedLevel.Mode.NORMAL);
		switch(context)
		{
		case StoryEnterContext.VIANEXTLEVEL:
		case StoryEnterContext.VIACONTINUEBUTTON:
			TargetInfo target = levelPackages.GetNextTarget(TargetManager.instance.SelectedTarget);
			// When GetNextTarget returns null, the code switches to the Start screen instead of
			// loading a level.
			if (target == null)
			{
				layerManager.Set("Screens", "Start", false);
			}
			else
			{
				TargetManager.instance.SetSelectedTarget(target, 0);
				SceneFader.instance.LoadScene("QuickLoadingScene", true);
			}
			break;
		case StoryEnterContext.VIALEVELSELECTBUTTON:
			layerManager.Set("Screens", "Start", false, false);
			layerManager.Set("Screens", "LevelSelection", true);
			break;
		}
	}

	public void ShowStoryDialog(string lokaString, string[] answers, StoryDialog.StoryDialofFormatType formatType, Action<int> onAnswered)
	{
		dialogRootBinding.Data.Init(lokaString, answers, formatType, onAnswered);
	}
}
