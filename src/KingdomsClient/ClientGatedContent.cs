using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// The client's copy of the gated content sent by the realm server, with the texts that tell
    /// the player how a piece of content unlocks and what it brings.
    /// </summary>
    public class ClientGatedContent : GatedContent
    {
        public ClientGatedContent(ClientRealmState realmState)
            : base(realmState)
        {
        }

        public ClientGatedContent(TextReader reader, ClientRealmState realmState)
            : base(reader, realmState)
        {
        }

        /// <summary>
        /// The master handed out first among the honour level rewards; it stands for the Masters
        /// group when it unlocks. Count when no honour level grants a master.
        /// </summary>
        public GatedContentType FirstMasterUnlock
        {
            get
            {
                var rewards = m_realmState.BattleSystemSettings.HonorLevelRewards;
                int level = FirstMasterUnlockLevel;
                if (level < rewards.Length && rewards[level] != null && rewards[level].ContentRewards != null)
                {
                    foreach (GatedContentType content in rewards[level].ContentRewards)
                    {
                        if (GatedContentTypeInfo.IsMaster(content))
                            return content;
                    }
                }
                return GatedContentType.Count;
            }
        }

        /// <summary>
        /// The requirement text with its level filled in, e.g. the honour level that grants the
        /// content; empty when nothing grants it.
        /// </summary>
        public override string UnlockRequirementsText(GatedContentType contentType)
        {
            int value;
            LocalizedStringID requirement = UnlockRequirementsInfo(contentType, out value);
            return LanguageManager.GetLocalizedString(requirement).Replace("{0}", value.ToString());
        }

        /// <summary>
        /// The announcement of a newly unlocked content: a title by its kind, and the header,
        /// description and bullet points (the units or benefits it brings) named after it.
        /// </summary>
        public GatedContentUnlockDetails GetUnlockDetails(GatedContentType contentType)
        {
            LocalizedStringID title;
            if (contentType == GatedContentType.Masters)
                title = LocalizedStringID.Unlock_Title_MastersUnlocked;
            else if (GatedContentTypeInfo.IsMaster(contentType))
                title = LocalizedStringID.Unlock_Title_MasterUnlocked;
            else if (contentType == GatedContentType.Missions || contentType == GatedContentType.BattleQuests)
                title = LocalizedStringID.Unlock_Title_NewQuests;
            else if (IsBuilding(contentType))
                title = LocalizedStringID.Unlock_Title_NewBuilding;
            else
                title = LocalizedStringID.Unlock_Title_NewFeature;

            List<string> bullets = new List<string>();
            foreach (string suffix in new[] { "_Unit", "_Benefit" })
            {
                for (int i = 1; ; i++)
                {
                    string bullet = Localize("Unlock_Description_" + contentType + suffix + i);
                    if (bullet == null)
                        break;
                    bullets.Add(bullet);
                }
            }

            return new GatedContentUnlockDetails
            {
                Title = LanguageManager.GetLocalizedString(title),
                Header = Localize("Unlock_Header_" + contentType) ?? string.Empty,
                Description = Localize("Unlock_Description_" + contentType) ?? string.Empty,
                BulletPoints = bullets.ToArray()
            };
        }

        LanguageManager LanguageManager
        {
            get { return ((ClientRealmState)m_realmState).UIManager.LanguageManager; }
        }

        /// <summary>
        /// The text of the string named so, or null when there is no such string.
        /// </summary>
        string Localize(string stringIDName)
        {
            LocalizedStringID id;
            if (!Enum.TryParse(stringIDName, out id))
                return null;
            return LanguageManager.GetLocalizedString(id);
        }

        bool IsBuilding(GatedContentType contentType)
        {
            foreach (GridCellType cellType in Enum.GetValues(typeof(GridCellType)))
            {
                if (CellToContentType(cellType) == contentType)
                    return true;
            }
            return false;
        }
    }
}
