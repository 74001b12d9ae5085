using UnityEngine;
using System;

public class OnRenderImageAction : MonoBehaviour
{
    Camera camera;
    /// <summary>
    /// Shared by all instances and sized by the first camera's pixels; it is not recreated when
    /// resolution changes.
    /// </summary>
    public static RenderTexture targetTexture;

    public event Action<RenderTexture, RenderTexture> onRenderImage;
    
    void Awake()
    {
        camera = GetComponent<Camera>(); 

        if (targetTexture == null)
            targetTexture = new RenderTexture(camera.pixelWidth, camera.pixelHeight, 16, RenderTextureFormat.Default);
    }

    public void RegisterOnRenderImage(Action<RenderTexture, RenderTexture> onRender)
    {
        onRenderImage += onRender;
    }

    public void UnregisterOnRenderImage(Action<RenderTexture, RenderTexture> onRender)
    {
        onRenderImage -= onRender;
    }

    public void OnPreRender()
    {
        if (onRenderImage == null) return;

        // Only redirects rendering while handlers exist and the camera has no target of its own.
        if (camera.targetTexture == null)
            camera.targetTexture = targetTexture;
    }

    public void OnPostRender()
    {
        if (onRenderImage == null) return;

        RenderTexture targetTex = camera.targetTexture;
        // The shared texture is cleared before the blit so the result is drawn to the screen; the same
        // texture is passed as source and destination.
        if (targetTex == targetTexture)
            camera.targetTexture = null;
        onRenderImage(targetTex, targetTex);
        Graphics.Blit(targetTex, null);
    }
}
