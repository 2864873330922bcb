using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ReplaceTextAfterLocalisation : MonoBehaviour
{
    public enum TextPosition
    {
        AfterText,
        BeforeText
    }

    private Text text;

    /// <summary>
    /// The text we want to replace
    /// </summary>
    public string ReplaceText = string.Empty;

    /// <summary>
    /// The text we want to replace the text with
    /// </summary>
    public string ReplaceWith = string.Empty;

    #region MonoBehaviour Functions
    private void OnEnable()
    {
        GetText();
    }
    #endregion

    #region Class Functions
    private void GetText()
    {
        this.text = this.GetComponent<Text>();
    }

    public void OnTextLocalised()
    {
        // Started by name; each localisation pass starts another run.
        StartCoroutine("AddText");
    }

    private IEnumerator AddText()
    {
        // Waits until the end of the frame so the localised text is already written before the
        // replacement.
        yield return new WaitForEndOfFrame();

        // Access text
        if(!this.text)
        {
            this.GetText();
        }

        // Access text
        string LocalisedText = this.text.text;

        // Replace text
        LocalisedText = LocalisedText.Replace(ReplaceText, ReplaceWith);
        // Set text
        this.text.text = LocalisedText;
    }
    #endregion
}
