// Stand-in for the NativeShare plugin (the phone's share sheet), sharing with the image given as a texture (the
// screenshot). A stand-in: it does not reach the real service.
using System.Collections;
using UnityEngine;

public partial class NativeShare
{
    public IEnumerator ShareScreenshotWithImage(string title, string content, Texture2D image)
    {
        return Share(title, content, image == null ? "no image" : "texture " + image.name);
    }
}
