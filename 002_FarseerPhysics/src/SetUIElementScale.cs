/*
 * Scales a RectTransform uniformly in x and y, leaving z at 1, by the factor the screen-scale
 * service reports for the chosen mode.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class SetUIElementScale : InitializationBehaviour
{
    public bool updateEachFrame = false;
    private DetectScreenBasedUIScale screenDPI;
    public DetectScreenBasedUIScale.Mode mode = DetectScreenBasedUIScale.Mode.VisualElements;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out screenDPI));
        // The scale is first applied once the service is available; later calls rely on screenDPI
        // being set here.
        UpdateScale();
    }

    private void Update()
    {
        if (updateEachFrame)
        {
            UpdateScale();
        }
    }

    public void UpdateScale()
    {
        var scale = screenDPI.GetScale(mode);
        //set the scale
        GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1);
    }
}
