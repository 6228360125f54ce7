/*
 * Passes the input's enter event to NameSetupPanel, ignoring it until that panel registers itself.
 */
using UnityEngine;

public class NameSetupPanelBehaviour : MonoBehaviour
{
    public KingdomsClient.NameSetupPanel NameSetupPanel;

    public void OnEnterUIInput()
    {
        if (NameSetupPanel != null)
        {
            NameSetupPanel.OnNameEntered();
        }
    }
}
