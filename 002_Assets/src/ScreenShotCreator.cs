using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Takes a picture of the screen for sharing, with the share card's texts (mode, title, score) on it.
/// </summary>
public class ScreenShotCreator : MonoBehaviour
{
    public Camera ShotCamera;
    public RawImage Image;
    public Text Mode;
    public Text Title;
    public Text TotalScore;

    private Texture2D _picture;

    /// <summary>
    /// Takes the picture at the end of the frame, when everything is drawn, and puts it on the Image
    /// (shown when showImage); then calls back. The engine stand-in draws nothing: the picture is blank.
    /// </summary>
    public IEnumerator TakePicture(bool showImage, Action onTaken = null)
    {
        yield return new WaitForEndOfFrame();

        // A texture is not freed by the garbage collector, so the previous picture is destroyed
        // before a new one is made.
        if (_picture != null)
        {
            Destroy(_picture);
        }
        // Sized to the screen at the moment of the shot, so shots taken at different sizes differ.
        _picture = new Texture2D(Screen.width, Screen.height);
        _picture.name = ShotCamera == null ? "Screen" : ShotCamera.name;
        // The Image gets the new picture even while hidden, so showing it later shows this shot.
        Image.texture = _picture;
        if (showImage)
        {
            Image.gameObject.SetActive(true);
        }

        if (onTaken != null)
        {
            onTaken();
        }
    }
}
