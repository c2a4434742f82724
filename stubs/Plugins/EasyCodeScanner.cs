// Stand-in for the EasyCodeScanner QR plug-in: the host's Read delivers a code to an open scanner.
using System;
using UnityEngine;

/// <summary>
/// Initialize does nothing here.
/// </summary>
public static class EasyCodeScanner
{
#pragma warning disable CS0067
    public static event Action<string> OnScannerMessage;
    public static event Action<string> OnScannerEvent;
    public static event Action<string> OnDecoderMessage;
#pragma warning restore CS0067

    private static bool open;

    public static void Initialize()
    {
    }

    /// <summary>
    /// No camera opens in this stub; showUI, symbols and forceLandscape are ignored.
    /// </summary>
    public static void launchScanner(bool showUI, string tips, int symbols, bool forceLandscape)
    {
        open = true;
        Debug.Log("Scanner open: " + tips);
    }

    public static bool Read(string code)
    {
        if (!open)
        {
            return false;
        }
        open = false;
        if (OnScannerMessage != null)
        {
            OnScannerMessage(code);
        }
        return true;
    }
}
