/*
 * Saves what the camera on this object renders as a PNG file. The static call stores the target
 * path and points the camera at a temporary render texture of the requested size. The next
 * OnPostRender reads those pixels back, writes the file and returns the texture to the pool. The
 * static call always goes to whichever ScreenshotHandler woke last.
 */
using System.IO;
using UnityEngine;

public class ScreenshotHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so TakeScreenshotStatic needs an instance that has already woken in the scene.
    /// </summary>
    private static ScreenshotHandler instance;
    private Camera myCamera;
    private bool takeScreenshotOnNextFrame;
    private string path;

    private void Awake()
    {
        instance = this;
        myCamera = gameObject.GetComponent<Camera>();
    }

    private void OnPostRender()
    {
        if (takeScreenshotOnNextFrame)
        {
            takeScreenshotOnNextFrame = false;
            RenderTexture renderTexture = myCamera.targetTexture;

            Texture2D renderResult = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
            Rect rect = new Rect(0, 0, renderTexture.width, renderTexture.height);
            // ReadPixels copies from the active render target; because this runs inside
            // OnPostRender, that is the camera's temporary texture.
            renderResult.ReadPixels(rect, 0, 0);

            byte[] byteArray = renderResult.EncodeToPNG();
            File.WriteAllBytes(path, byteArray);
            Destroy(renderResult);

            // Hands the texture from GetTemporary back to the pool and clears the camera's target,
            // so the camera renders to the screen again.
            RenderTexture.ReleaseTemporary(renderTexture);
            myCamera.targetTexture = null;
        }
    }

    private void TakeScreenshot(int width, int height, string path = null)
    {
        // Without a path, the file goes to Resources/CameraScreenshot.png under
        // Application.dataPath.
        if (path == null) this.path = Application.dataPath + "/Resources/CameraScreenshot.png";
        else this.path = path;
        myCamera.targetTexture = RenderTexture.GetTemporary(width, height, 16);
        takeScreenshotOnNextFrame = true;
    }

    public static void TakeScreenshotStatic(int width, int height, string path = null)
    {
        instance.TakeScreenshot(width, height, path);
    }
}
