/*
 * Keeps one integer and an enemy-tower-inspected flag for a cell, and reads and writes them as two
 * words, the integer first. The integer is exposed as Direction, TowerIndex and RaiderInvaderID.
 * All three share the same storage, so setting one changes the others.
 */
using System.IO;
namespace KingdomsRealm
{
	public class CommonState
	{
		private bool m_towerInspected;
		/// <summary>
		/// HexDirection.None is the default direction kept when there is no saved data.
		/// </summary>
		private int m_direction = HexDirection.None;
		public bool EnemyTowerInspected
		{
			get
			{
				return this.m_towerInspected;
			}
			set
			{
				this.m_towerInspected = value;
			}
		}
		public int Direction
		{
			get
			{
				return this.m_direction;
			}
			set
			{
				this.m_direction = value;
			}
		}
		public int TowerIndex
		{
			get
			{
				return this.Direction;
			}
			set
			{
				this.Direction = value;
			}
		}
		public int RaiderInvaderID
		{
			get
			{
				return this.Direction;
			}
			set
			{
				this.Direction = value;
			}
		}
		public void Initialise(RealmState realmState, TextReader textReader, CommonSetup setup)
		{
			this.NewInitialise(textReader, setup);
		}
		public string Serialize(bool serverSave)
		{
			string result = this.NewSerialize();
			return result;
		}
		private void NewInitialise(TextReader textReader, CommonSetup setup)
		{
			// Without a reader, Direction keeps its current value rather than being reset, and the
			// flag becomes false.
			this.Direction = ((textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : this.Direction);
			this.EnemyTowerInspected = (textReader != null && bool.Parse(ParsingHelpers.ReadWord(textReader)));
		}
		private string NewSerialize()
		{
			return string.Concat(new object[]
			{
				this.Direction,
				" ",
				this.EnemyTowerInspected,
				" "
			});
		}
	}
}
