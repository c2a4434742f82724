// Stand-in for the ScreenshotManager plug-in: saves the (blank) screen as a PNG in the device's DCIM album.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
    private const string NumberKey = "ScreenShotNumber";

    public static event Action ScreenshotFinishedSaving;

    public static int ScreenShotNumber
    {
        get { return PlayerPrefs.HasKey(NumberKey) ? PlayerPrefs.GetInt(NumberKey) : 0; }
        set { PlayerPrefs.SetInt(NumberKey, value); }
    }

    public static IEnumerator Save(string fileName, string albumName = "MyScreenshots", bool callback = false)
    {
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D shot = new Texture2D(width, height, TextureFormat.RGB24, false);
        shot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        byte[] png = shot.EncodeToPNG();

        int number = ScreenShotNumber + 1;
        ScreenShotNumber = number;
        // In this stub the PNG goes to a DCIM folder four directories above persistentDataPath,
        // not into the device's photo gallery.
        string device = Path.GetFullPath(Application.persistentDataPath + "/../../../..");
        string folder = Path.Combine(device, "DCIM", albumName);
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, fileName + "_" + number + ".png");
        File.WriteAllBytes(path, png);
        Debug.Log("Screenshot " + path);

        if (callback && ScreenshotFinishedSaving != null)
        {
            ScreenshotFinishedSaving();
        }
    }
}
