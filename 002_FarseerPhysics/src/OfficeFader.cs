/*
 * Drives a full-screen CanvasGroup overlay that fades to opaque, holds, then fades back to clear,
 * without loading any scene. The Fade overloads start FadeOutFadeIn, which launches the FadeOut
 * coroutine, waits, then launches FadeIn. Each of those stops the other when its handle is set, so
 * the most recently started direction takes over. The three flags feed the fading property, and
 * SetChanged is called at each start and end so listeners can re-read it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using TordeRel;
using CustomCoroutines = TordeRel.Coroutines.CustomCoroutines;

public class OfficeFader: SingletonInitializationBehaviour<OfficeFader>
{
    private CanvasGroup cGroup;

    private CustomCoroutines.CoroutineEx fadeInCoroutine;

    private CustomCoroutines.CoroutineEx fadeOutCoroutine;

    private bool fadingIn = false;

    private bool fadingOut = false;

    private bool manualFade = false;

    /// <summary>
    /// manualFade stays true through the whole wait in FadeOutFadeIn, so fading reads true in the
    /// gap after the fade-out ends and before the fade-in begins.
    /// </summary>
    public bool fading { get { return fadingIn || fadingOut || manualFade; } }

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx());

        cGroup = GetComponent<CanvasGroup>();
        // The overlay swallows input from startup until the first fade-in finishes.
        cGroup.blocksRaycasts = true;
    }

    private IEnumerable FadeIn(float duration)
    {
        fadingIn = true;

        if (fadeOutCoroutine != null)
        {
            fadeOutCoroutine.Stop();
            fadingOut = false;
        }

        float curFadeDuration = 0;
        // Alpha falls linearly from 1 toward 0. Example: duration 0.2 at 0.05 s per frame gives
        // 0.75, 0.5, 0.25, 0. With duration 0 the loop is skipped and alpha goes straight to 0.
        while (curFadeDuration < duration)
        {
            yield return null;
            curFadeDuration += Time.deltaTime;
            cGroup.alpha = 1 - curFadeDuration / duration;
        }
        // Pins the end value, because the last frame's step can overshoot past 0.
        cGroup.alpha = 0;
        fadeInCoroutine = null;

        cGroup.blocksRaycasts = false;
        fadingIn = false;

        SetChanged();
    }

    private IEnumerable FadeOut(string sceneToLoad, float duration)
    {
        fadingOut = true;

        if (fadeInCoroutine != null)
        {
            fadeInCoroutine.Stop();
        }

        float curFadeDuration = 0;
        while (curFadeDuration < duration)
        {
            yield return null;
            curFadeDuration += Time.deltaTime;
            cGroup.alpha = curFadeDuration / duration;
        }
        cGroup.alpha = 1;
        fadeOutCoroutine = null;

        fadingOut = false;

        SetChanged();
    }

    public void FadeOutInstantly()
    {
        cGroup.alpha = 1;
    }

    public void Fade(float waitDuration)
    {
        // Fade(1) makes the overlay opaque by 0.2 s and starts the fade-in at 1 s, because the
        // wait is counted from the start of the fade-out.
        StartCoroutine(FadeOutFadeIn(waitDuration, 0.2f, 0.2f));
    }

    public void Fade(float waitDuration, float fadeInDuration)
    {
        // A fade-out duration of 0 skips the loop in FadeOut, so the overlay turns opaque in one
        // step.
        StartCoroutine(FadeOutFadeIn(waitDuration, fadeInDuration, 0.0f));
    }

    public void Fade(float waitDuration, float fadeInDuration, float fadeOutDuration)
    {
        StartCoroutine(FadeOutFadeIn(waitDuration, fadeInDuration, fadeOutDuration));
    }

    private IEnumerable FadeOutFadeIn(float waitDuration, float fadeInDuration, float fadeOutDuration)
    {
        manualFade = true;

        fadeOutCoroutine = StartCoroutine(FadeOut(string.Empty, fadeOutDuration));
        SetChanged();

        // The wait runs alongside the fade-out, not after it. If waitDuration is shorter than
        // fadeOutDuration, FadeIn stops the fade-out partway.
        yield return new WaitForSeconds(waitDuration);
        
        fadeInCoroutine = StartCoroutine(FadeIn(fadeInDuration));
        SetChanged();

        manualFade = false;
    }
}
