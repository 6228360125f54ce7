/*
 * Android shop that runs purchases through GooglePlayInterface and the game server.
 * StartTransaction asks the server for a payload, and OnPayloadReceived starts the Google Play
 * purchase with it. Update sends the stored purchase data and signature once the consume step has
 * saved them. OnServerCompletedTransaction then finalises and returns the shop to Idle. Readiness
 * and busy state are read from GooglePlayInterface's static flags.
 */
using System;
using System.Text;
using UnityEngine;
using KingdomsRealm;
using KingdomsClient;

namespace KingdomsClient
{
    public class AndroidClientShop : ClientShop
    {
        /// <summary>
        /// Set once the stored purchase has been sent, so Update sends it only once until
        /// FinalizeTransaction clears the flag.
        /// </summary>
        private bool m_waitingServer;
        /// <summary>
        /// Holds the item chosen in StartTransaction while the server's payload is awaited; None
        /// means nothing is waiting.
        /// </summary>
        private ShopItemType m_itemWaitingPayload = ShopItemType.None;

        //-----------------------------------------------------------------//
        public AndroidClientShop(ClientRealm clientRealm)
            : base(clientRealm)
        {
            State = ShopState.Unavailable;
            GooglePlayInterface.Initialise();
        }

        //-----------------------------------------------------------------//
        public override string ClientShopInfo
        {
            get { return string.Empty; }
        }

        //-----------------------------------------------------------------//
        public override bool Available
        {
            get { return GooglePlayInterface.NetworkAvailable(); }
        }

        //-----------------------------------------------------------------//
        public override bool Ready
        {
            get { return GooglePlayInterface.CanBuyProductsNow(); }
        }

        //-----------------------------------------------------------------//
        public override bool Busy
        {
            get { return GooglePlayInterface.HasPendingTransaction; }
        }

        //-----------------------------------------------------------------//
        public override bool ShowBusyIcon
        {
            get { return Busy; }
        }

        //-----------------------------------------------------------------//
        public override void Update(float deltaTime)
        {
            // Does nothing until billing is supported and no inventory query is running.
            if (GooglePlayInterface.BillingSupported && !GooglePlayInterface.HasInventoryRequest)
            {
                if (GooglePlayInterface.Products == null)
                {
                    GooglePlayInterface.RequestInventory();
                }
                else if (!m_waitingServer)
                {
                    // A stored consume, possibly left from an earlier session, is sent to the
                    // server for authorisation.
                    if (GooglePlayInterface.LastConsumedSKU != null)
                    {
                        ClientRealm realm = ((ClientRealm)Camera.main.GetComponent(typeof(ClientRealm)));

                        // Without a realm state nothing is sent, so the message is retried on
                        // later frames.
                        if (realm.ClientRealmState != null)
                        {
                            string[] strings = GooglePlayInterface.LastConsumedSKU.Split(';');
                            // Part 1 is the purchase data, sent Base64-encoded from UTF-8, and
                            // part 2 is the signature, sent as stored. The message has the form
                            // "ShopTransactionAuthorizationResult;payload;signature".
                            string serverPayload = Convert.ToBase64String(Encoding.UTF8.GetBytes(strings[1]));
                            string serverSignature = strings[2];

                            realm.SendClientMessage(RealmClientOrderType.ShopTransactionAuthorizationResult + ";" + serverPayload + ";" + serverSignature);
                            m_waitingServer = true;
                        }
                    }
                }
            }
        }

        //-----------------------------------------------------------------//
        public override void FinalizeTransaction()
        {
            GooglePlayInterface.FinishTransaction();
            // Clears the stored consume and lets Update send the next one.
            m_waitingServer = false;
        }

        //-----------------------------------------------------------------//
        public override void OnPayloadReceived(string payload)
        {
            if (m_itemWaitingPayload != ShopItemType.None)
            {
                // The item type's integer value indexes Products, which depends on the SKU order
                // set in QueryInventorySucceededEvent. The payload from the server goes with the
                // purchase.
                GooglePlayInterface.StartTransaction(GooglePlayInterface.Products[(int)m_itemWaitingPayload].ID, payload);
                m_itemWaitingPayload = ShopItemType.None;
            }
        }

        //-----------------------------------------------------------------//
        public override void OnServerCompletedTransaction(ClientRealmState realmState, ShopTransactionResult result)
        {
            // Finalises before the finished order is issued and the state returns to Idle; the
            // result argument is not read.
            FinalizeTransaction();
            realmState.IssueTransactionFinishedOrder();
            State = ShopState.Idle;
        }

        //-----------------------------------------------------------------//
        public override string GetItemCostString(ClientRealmState realmState, ShopItemType itemType)
        {
            int itemIndex = (int)itemType;

            // Products that are out of range or not yet loaded show "Unavailable".
            if (GooglePlayInterface.Products != null && GooglePlayInterface.Products.Count > itemIndex)
            {
                return GooglePlayInterface.Products[itemIndex].Cost;
            }

            return "Unavailable";
        }

        //-----------------------------------------------------------------//
        public override void StartTransaction(ShopItemType itemType, string itemName)
        {
            // A second request made while one awaits its payload is ignored.
            if (m_itemWaitingPayload == ShopItemType.None)
            {
                State = ShopState.Waiting;
                m_itemWaitingPayload = itemType;
                // The server's reply is expected to come back through OnPayloadReceived.
                m_clientRealm.SendClientMessage("StartShopTransaction");
            }
        }
    }
}
