/*
 * Hides scene changes behind a CanvasGroup overlay. LoadScene fades it to opaque over a duration
 * and then loads the scene, and each sceneLoaded event makes it clear again at once. StartFadeIn
 * sets alpha to 0 directly instead of animating, so RegisterOnFadeInComplete simply runs the
 * callback right away. fadingOut backs the fading property, and SetChanged is raised around each
 * fade.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using TordeRel;
using CustomCoroutines = TordeRel.Coroutines.CustomCoroutines;

public class SceneFader: SingletonInitializationBehaviour<SceneFader>
{
    public float fadeOutDuration = 0.2f;

    private CanvasGroup cGroup;

    private CustomCoroutines.CoroutineEx fadeOutCoroutine;

    private bool fadingOut = false;

    public bool fading { get { return fadingOut; } }

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx());

        cGroup = GetComponent<CanvasGroup>();

        // This subscription is removed in OnDestroyEx, so a destroyed fader no longer receives
        // later loads.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;

        StartFadeIn();
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        StartFadeIn();
    }

    public void RegisterOnFadeInComplete(System.Action action)
    {
        action();
    }

    private void StartFadeIn()
    {
        cGroup.alpha = 0;
        cGroup.blocksRaycasts = false;

        SetChanged();
    }

    public void LoadScene(string sceneToLoad, bool async, float overrideDuration = -1)
    {
        float duration = fadeOutDuration;
        // A negative override, as with the default -1, keeps fadeOutDuration, while 0 or more
        // replaces it. Example: LoadScene("X", true) fades for 0.2 s, while LoadScene("X", true,
        // 0) loads at once.
        if (overrideDuration >= 0)
        {
            duration = overrideDuration;
        }
        if (duration > 0)
        {
            // A second LoadScene during a running fade-out is ignored, so the first requested
            // scene wins.
            if (fadeOutCoroutine == null)
            {
                fadeOutCoroutine = StartCoroutine(FadeOut(sceneToLoad, duration, async));
            }
        }
        else
        {
            SceneManagement.LoadScene(sceneToLoad, async);
        }
        SetChanged();
    }

    private IEnumerable FadeOut(string sceneToLoad, float duration, bool async)
    {
        fadingOut = true;
        // Blocks clicks on the UI beneath while the screen darkens.
        cGroup.blocksRaycasts = true;

        float curFadeDuration = 0;
        while (curFadeDuration < duration)
        {
            yield return null;
            curFadeDuration += Time.deltaTime;
            cGroup.alpha = curFadeDuration / duration;
        }
        // Pins alpha to exactly 1, because the last frame's step can overshoot.
        cGroup.alpha = 1;
        fadeOutCoroutine = null;

        fadingOut = false;

        SetChanged();

        // The load happens only after alpha reaches 1, so the switch stays hidden behind the
        // opaque overlay.
        SceneManagement.LoadScene(sceneToLoad, async);
    }
}
