/*
 * Lets other scripts change a set of inspector-assigned UI images and TextMeshPro texts by their
 * object name, without holding references to them. Each image setter walks the whole images array
 * and changes every entry whose name matches, so duplicate names are all changed. GetText and
 * SetText stop at the first matching text. OnGroup and OffGroup show or hide everything through
 * the alpha of a CanvasGroup on the same object, if one is present.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GenericUIDisplay : MonoBehaviour
{
    public Image[] images = new Image[0];
    public TMP_Text[] text = new TMP_Text[0];
    private Color newColor;
    /// <summary>
    /// Static, so one slot is shared by every instance, and GetText and SetText overwrite it on
    /// each call.
    /// </summary>
    private static TMP_Text getText;
    private static Image getImg;

    public void OnGroup()
    {
        // Alpha only changes visibility; interactivity and the active state stay as they are.
        if(GetComponent<CanvasGroup>()) { GetComponent<CanvasGroup>().alpha = 1; }
    }

    public void OffGroup()
    {
        if (GetComponent<CanvasGroup>()) { GetComponent<CanvasGroup>().alpha = 0; }
    }

    public void SetImg(Sprite newIcon, string targetName)
    {
        foreach (Image getImg in images)
        {
            if (getImg.name == targetName)
            {
                getImg.sprite = newIcon;
            }
        }
    }

    public void SetColor(Color newColor, string targetName)
    {
        foreach (Image getImg in images)
        {
            if (getImg.name == targetName)
            {
                getImg.color = newColor;
            }
        }
    }

    public void SetMat(string targetName, string matName, float value)
    {
        foreach (Image getImg in images)
        {
            if (getImg.name == targetName)
            {
                // The float is set on the material object itself, so every graphic sharing that
                // material sees the change.
                getImg.material.SetFloat(matName, value);
            }
        }
    }

    public void SetFill(string targetName, float fill)
    {
        foreach (Image getImg in images)
        {
            if (getImg.name == targetName)
            {
                // Unity clamps fillAmount to 0–1, and it only shows when the image type is Filled.
                getImg.fillAmount = fill;
            }
        }
    }

    public string GetText(string targetName)
    {
        // Returns an empty string when no text entry has that name.
        getText = text.FirstOrDefault(obj => obj.name == targetName);
        return getText != null ? getText.text : "";
    }

    public void SetText(string newText, string targetName)
    {
        getText = text.FirstOrDefault(obj => obj.name == targetName);

        if(getText != null)
        {
            getText.text = newText;
            // Rebuilds the text mesh now, so size or layout reads later in the same frame see the
            // new text.
            getText.ForceMeshUpdate();
        }
    }

    public void SetObj(bool active, string targetName)
    {
        foreach (Image getImg in images)
        {
            if (getImg.name == targetName)
            {
                // Images and texts with the name are both toggled, so one call can hide an icon
                // and its label together.
                getImg.gameObject.SetActive(active);
            }
        }

        foreach (TMP_Text getText in text)
        {
            if (getText.name == targetName)
            {
                getText.gameObject.SetActive(active);
            }
        }
    }
}
