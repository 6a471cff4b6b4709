// Stand-in for the NativeShare plugin (the phone's share sheet). A stand-in: it does not reach the real service;
// a share is recorded and logged at the end of the frame (when the real one takes its screenshot), and completes.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class NativeShare
{
    private static NativeShare _instance;

    /// <summary>The shares made, in order (stand-in only).</summary>
    public readonly List<string> Shares = new List<string>();

    public static NativeShare Instance
    {
        get { return _instance ?? (_instance = new NativeShare()); }
    }

    /// <summary>Shares the title and text with the image file at imagePath (none when empty).</summary>
    public IEnumerator ShareScreenshotWithImage(string title, string content, string imagePath)
    {
        return Share(title, content, string.IsNullOrEmpty(imagePath) ? "no image" : imagePath);
    }

    private IEnumerator Share(string title, string content, string image)
    {
        yield return new WaitForEndOfFrame();
        var share = title + " | " + content + " | " + image;
        Shares.Add(share);
        Debug.Log("[NativeShare stand-in] " + share);
    }
}
