using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Battle panel along the top of the screen: the local player on the left ("LeftPlayer") and
	/// the opponent on the right ("RightPlayer"), each with "Name", "Portrait" (UITexture), "Rank",
	/// "Medal" and "Colour"; the local army's consumable ("Consumable") and the surrender button
	/// ("SurrenderButton"). In PvE the opponent shows its crest and the AI tier's rank sprite.
	/// </summary>
	public class PlayersInfoPanel : BattlePanel
	{
		private static readonly string[] MedalSpriteNames = { "RE_pvp_bronze", "RE_pvp_silver", "RE_pvp_gold" };

		private readonly Transform m_left;
		private readonly Transform m_right;
		private readonly UISprite m_consumable;
		private readonly GameObject m_surrenderButton;

		public PlayersInfoPanel(GameObject panelObject, UIButtonClick.Clicked surrenderButtonClicked) : base(panelObject)
		{
			m_left = TransformHelpers.FindIncludingInactive(GameObject.transform, "LeftPlayer");
			m_right = TransformHelpers.FindIncludingInactive(GameObject.transform, "RightPlayer");
			m_consumable = GetSprite("Consumable");
			m_surrenderButton = InitialiseButton("SurrenderButton", surrenderButtonClicked).gameObject;
		}

		public void ShowPvPPortraits(string localName, string opponentName, Texture localPortrait, Texture opponentPortrait,
		                             int localRank, int opponentRank, int localMedalIndex, int opponentMedalIndex,
		                             Color localColour, Color opponentColour)
		{
			SetPlayer(m_left, localName, localPortrait, localColour, localRank.ToString(), MedalSpriteNames[localMedalIndex]);
			SetPlayer(m_right, opponentName, opponentPortrait, opponentColour, opponentRank.ToString(), MedalSpriteNames[opponentMedalIndex]);
			Show();
		}

		/// <summary>
		/// The AI opponent has no rank number; its tier shows as the rank sprite.
		/// </summary>
		public void ShowPvEPortrait(string localName, string opponentName, Color localColour, Color opponentColour,
		                            Texture localPortrait, Texture opponentCrest, string opponentRankSpriteName)
		{
			SetPlayer(m_left, localName, localPortrait, localColour, null, null);
			SetPlayer(m_right, opponentName, opponentCrest, opponentColour, null, opponentRankSpriteName);
			Show();
		}

		public void ShowConsumable(ConsumableType consumable)
		{
			NGUITools.SetActive(m_consumable.gameObject, consumable != ConsumableType.None);
			m_consumable.spriteName = ConsumableTypeInfo.ConsumableBattleSmallIconName(consumable);
		}

		public void ShowSurrenderButton(bool show)
		{
			NGUITools.SetActive(m_surrenderButton, show);
		}

		/// <summary>
		/// A null rank or medal hides that part.
		/// </summary>
		private static void SetPlayer(Transform player, string name, Texture portrait, Color colour, string rank, string medalSpriteName)
		{
			TransformHelpers.FindIncludingInactive(player, "Name").GetComponent<UILabel>().text = name;
			TransformHelpers.FindIncludingInactive(player, "Portrait").GetComponent<UITexture>().mainTexture = portrait;
			TransformHelpers.FindIncludingInactive(player, "Colour").GetComponent<UISprite>().color = colour;

			UILabel rankLabel = TransformHelpers.FindIncludingInactive(player, "Rank").GetComponent<UILabel>();
			NGUITools.SetActive(rankLabel.gameObject, rank != null);
			rankLabel.text = rank;

			UISprite medal = TransformHelpers.FindIncludingInactive(player, "Medal").GetComponent<UISprite>();
			NGUITools.SetActive(medal.gameObject, medalSpriteName != null);
			medal.spriteName = medalSpriteName;
		}
	}
}
