/*
 * Shows a number of rock children on a resource deposit in proportion to how much resource
 * remains, by toggling the children whose names end in "01" to "10".
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientDepositStructure : ClientStructure
    {
        private const int RockVisualLevelsCount = 10;

        public ClientDepositStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }

        public override void CreateDisplay()
        {
            base.CreateDisplay();

            // Only display certain amount of rocks
            if (Model != null)
            {
                // Example: 45 of 100 remaining gives 0.45 * 10 = 4.5, truncated to 4, so rocks 01
                // to 05 show (i from 0 to 4) and 06 to 10 are hidden; with nothing left, rock 01
                // still shows.
                float maxResource = (float)GridCell.ExtractableResourceValue / (float)GridCell.MaxExtractableResourceValue;
                int maxRock = (int)(maxResource * RockVisualLevelsCount);
                for (int i = 0; i < RockVisualLevelsCount; i++)
                {
                    string rockType = (i + 1).ToString("00");
                    for (int j = 0; j < Model.transform.childCount; j++)
                    {
                        Transform rockTransform = Model.transform.GetChild(j);
                        // Only the first child whose name ends with the suffix is toggled.
                        if (rockTransform.name.EndsWith(rockType))
                        {
                            rockTransform.gameObject.SetActive(i <= maxRock);
                            break;
                        }
                    }
                }
            }
        }
    }

}
