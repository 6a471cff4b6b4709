/*
 * Borrows an image object from elsewhere in the UI, shows it inside this canvas with an optional
 * gold-amount label, and lets the user go back or share. UpdateBy reparents the image and stores
 * its original parent, local position and a callback. OnBack hides the canvas and returns the
 * image to that parent and position. OnShare hides the canvas and runs the callback, leaving the
 * image under ImageParent. UpdateBy must run before either button handler, since both use the
 * stored fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShareCanvasController : MonoBehaviour
{
    public Transform ImageParent;
    public NumberLabelController NumberController;

    private GameObject _imageObject;
    private Transform _originImageParent;
    private Action _shareCallback;

    private Vector3 _originPos;

    public void UpdateBy(GameObject imageObject, Vector3 originPos, int goldnumber, Transform originParent, Action callback)
    {
        gameObject.SetActive(true);
        _imageObject = imageObject;
        _imageObject.transform.SetParent(ImageParent);
        _imageObject.transform.localRotation = Quaternion.identity;
        _imageObject.transform.localScale = Vector3.one;
        _imageObject.transform.localPosition = Vector3.zero;

        _originImageParent = originParent;
        _shareCallback = callback;

        // A gold amount of zero hides the number label; any other amount is shown.
        if (goldnumber == 0)
        {
            NumberController.gameObject.SetActive(false);
        }
        else
        {
            NumberController.gameObject.SetActive(true);
            NumberController.UpdateBy(goldnumber, 1);
        }

        _originPos = originPos;

        // Anchors at the corners with offsets of (10,10) and (-10,-10) stretch the image to fill
        // ImageParent with a 10-unit margin on every side.
        var rectTransform = _imageObject.transform.GetComponent<RectTransform>();
        rectTransform.anchorMax = Vector2.one;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.offsetMin = Vector2.one * 10;
        rectTransform.offsetMax = -Vector2.one * 10;
    }

    public void OnBack()
    {
        gameObject.SetActive(false);
        _imageObject.transform.SetParent(_originImageParent);
        _imageObject.transform.localRotation = Quaternion.identity;
        _imageObject.transform.localScale = Vector3.one;
        // Rotation and scale are set to identity and one rather than to whatever values the image
        // had before it was borrowed.
        _imageObject.transform.localPosition = _originPos;
        
        var rectTransform = _imageObject.transform.GetComponent<RectTransform>();
        rectTransform.anchorMax = Vector2.one;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.offsetMin = Vector2.one * 6;
        // Back in its original parent, the image is stretched with a 6-unit inset instead of the
        // 10-unit inset used in this canvas.
        rectTransform.offsetMax = -Vector2.one * 6;

    }

    public void OnShare()
    {
        gameObject.SetActive(false);
        _shareCallback();
    }
}
