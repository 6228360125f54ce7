/*
 * Structure display that only records, at construction, whether its cell is being raised or
 * lowered.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class ClientRaiseLowerStructure : ClientStructure
    {
        public ClientRaiseLowerStructure(ClientRealmState realmState, ClientGridCell cell, bool raising) : base(realmState, cell)
        {
            this.Raising = raising;
        }

        public bool Raising { get; private set; }
    }
}
