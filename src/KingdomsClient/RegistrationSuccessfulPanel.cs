/*
 * Declares a panel whose only behavior is passing its panel type to the GamePanel base.
 */
using UnityEngine;


namespace KingdomsClient
{
    public class RegistrationSuccessfulPanel : GamePanel
    {
        public RegistrationSuccessfulPanel( GamePanelManager panelManager )
            : base( panelManager, GamePanelType.RegistrationSuccessfulPanel )
        {

        }
    }
}
