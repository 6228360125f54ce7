using System;

namespace KingdomsClient
{
    /// <summary>
    /// The realm server's word on a finished purchase (the line after ShopTransactionCompleted):
    /// succeeded,item,amount,message — the message last, so it may hold commas.
    /// </summary>
    public class ShopTransactionResult
    {
        public bool Succeeded;
        public ShopItemType ItemType;
        /// <summary>
        /// The gold the purchase brought.
        /// </summary>
        public int Amount;
        /// <summary>
        /// Why a purchase failed; shown with the failure warning.
        /// </summary>
        public string Message;

        public static ShopTransactionResult Deserialize(string s)
        {
            string[] words = s.Trim().Split(new[] { ',' }, 4);
            return new ShopTransactionResult
            {
                Succeeded = bool.Parse(words[0]),
                ItemType = (ShopItemType)Enum.Parse(typeof(ShopItemType), words[1]),
                Amount = int.Parse(words[2]),
                Message = words.Length > 3 ? words[3] : string.Empty
            };
        }
    }
}
