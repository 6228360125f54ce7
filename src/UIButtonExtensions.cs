using KingdomsClient;
using UnityEngine;

/// <summary>
/// Reaching the labels of a button's node.
/// </summary>
public static class UIButtonExtensions
{
    /// <summary>
    /// The label child of that name, e.g. "Label" for the button's caption.
    /// </summary>
    public static UILabel GetLabel(this UIButton button, string labelName = "Label")
    {
        return button.transform.FindIncludingInactive(labelName).GetComponent<UILabel>();
    }

    /// <summary>
    /// Sets the caption ("Label") to the string in the player's language.
    /// </summary>
    public static void SetName(this UIButton button, LocalizedStringID nameID)
    {
        button.GetLabel().text = Client.Instance.LanguageManager.GetLocalizedString(nameID);
    }
}
