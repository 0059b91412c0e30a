using UnityEngine;
using System.Collections;
using System.IO;
using System;

/// <summary>
/// Intended for testing the platform.  Captures the screen and saves it in PNG format while recording = true.
/// </summary>
public class ScreenCapture : MonoBehaviour
{
    private String outputDir;
    private int fileCount;

    /// <summary>
    /// Seconds between screenshots captured while recording.
    /// </summary>
    public float intervalBetweenShots = 1.5f;
    public bool recording = true;

    void Awake()
    {
        SetUpDirectory();
        // The interval loop waits before its first capture, so the first shot comes one interval
        // after Awake.
        StartCoroutine("SaveScreenCapturesAtTimeIntervals");
        StartCoroutine("SaveScreenCapturesOnInput");
    }

    private void SetUpDirectory()
    {
        outputDir = "ScreenCaptures/" + DateTime.Now.ToString("yy-MM-dd HHmmss") + "/";
        // FileInfo on a placeholder file name yields the folder; Directory.Create also makes
        // missing parent folders and does nothing if the folder already exists.
        new FileInfo(outputDir + "test.txt").Directory.Create();
    }

    private IEnumerator SaveScreenCapturesOnInput()
    {
        while (true)
        {
            // Requires a "Screenshot" button in the input settings, because Unity throws for an
            // undefined button name.
            if (Input.GetButtonDown("Screenshot"))
            {
                StartCoroutine("CaptureScreenshot");
            }
            yield return null;
        }
    }

    private IEnumerator SaveScreenCapturesAtTimeIntervals()
    {
        while (true)
        {
            if (recording)
            {
                // The wait comes before each shot. While recording is false the loop only polls
                // once a frame.
                yield return new WaitForSeconds(intervalBetweenShots);
                StartCoroutine("CaptureScreenshot");
            }
            else
            {
                yield return null;
            }
        }
    }

    private IEnumerator CaptureScreenshot()
    {
        // ReadPixels must run after rendering has finished, or it copies an incomplete frame.
        yield return new WaitForEndOfFrame();

        //Create a texture the size of the screen, RGB24
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        //Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        //Encode the texture as PNG
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);

        //Save the screenshot to disk
        using (var f = new FileStream(outputDir + fileCount++ + ".png", FileMode.Create))
        {
            using (var b = new BinaryWriter(f))
            {
                b.Write(bytes);
            }
        }
    }
}
