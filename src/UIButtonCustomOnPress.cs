/*
 * Button that passes each press and release to the Setup callback before normal handling. Setup
 * must run before the first press.
 */
using System;
using UnityEngine;
using KingdomsClient;

public class UIButtonCustomOnPress : UIButton
{
    private System.Action<bool> m_onPress;

    public void Setup(Action<bool> onPress)
    {
        m_onPress = onPress;
    }

    protected override void OnPress(bool isPressed)
    {
        m_onPress(isPressed);
        base.OnPress(isPressed);
    }
}
