/*
 * Wraps a ClientMobile as a selection item, reading its cell and position from the mobile on each
 * request so the selection follows it as it moves. The name is localised at the moment it is asked
 * for: sheep get the sheep name and every other mobile type the cattle name.
 */
using UnityEngine;

using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// Selection of a grazing animal; it follows the animal as it moves.
    /// </summary>
    public class MobileSelection : SelectionItem
    {
        #region Data

        private readonly ClientMobile m_mobile;

        #endregion // Data

        #region Initialisation

        public MobileSelection(ClientMobile mobile, ClientRealmState realmState)
            : base(realmState)
        {
            m_mobile = mobile;
        }

        #endregion // Initialisation

        #region Properties

        public ClientMobile Mobile { get { return m_mobile; } }

        public override ClientGridCell Cell { get { return m_mobile.ClientGridCell; } }

        public override Vector3 Position { get { return m_mobile.Position; } }

        public override string Name
        {
            get
            {
                LocalizedStringID nameId = m_mobile.Type == MobileType.Sheep ? LocalizedStringID.Sheep_Name : LocalizedStringID.Cattle_Name;
                return m_realmState.UIManager.LanguageManager.GetLocalizedString(nameId);
            }
        }

        #endregion // Properties
    }
}
