using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// The realm-wide systems' tuning, as the realm server sends it with the realm.
    /// </summary>
    public static class ClientSystemManagersSetup
    {
        private static readonly Dictionary<SystemManagerType, SystemManagerSetup> Setups = new Dictionary<SystemManagerType, SystemManagerSetup>();

        public static SystemManagerSetup GetSystemManagerSetup(SystemManagerType managerType)
        {
            SystemManagerSetup setup;
            return Setups.TryGetValue(managerType, out setup) ? setup : null;
        }

        /// <summary>
        /// A count, then for each system its name and its setup. Earlier setups are dropped.
        /// </summary>
        public static void DeserializeSystemManagerSetups(StringReader reader)
        {
            Setups.Clear();

            int setupsCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < setupsCount; i++)
            {
                var managerType = (SystemManagerType)Enum.Parse(typeof(SystemManagerType), ParsingHelpers.ReadWord(reader));
                Setups.Add(managerType, new SystemManagerSetup(reader));
            }
        }
    }
}
