using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupTextEntry : MonoBehaviour {
    public enum AppearOnSide { left, right }

    public Text Prompt;
    public InputField EntryField;
    public Action<string> TextHandler;

    /// <summary>
    /// Shows the popup at (x, y) from the source, mirrored for the right side, with the prompt and
    /// the field holding Text when KeepText, else empty.
    /// </summary>
    public void PopupAt(float x, float y, AppearOnSide Side, GameObject Source, string PromptText, string Text, bool KeepText)
    {
        if (Side == AppearOnSide.right)
            x = -x;
        transform.position = Source.transform.position + new Vector3(x, y, 0);

        Prompt.text = PromptText;
        EntryField.text = KeepText ? Text : string.Empty;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Called by the popup's OK button.
    /// </summary>
    public void Submit()
    {
        gameObject.SetActive(false);
        TextHandler(EntryField.text);
    }
}
