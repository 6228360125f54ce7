/*
 * Holds a player's chosen name and its state, whether crest and portrait have been applied, and
 * which crest and portrait attribute indices were bought with gold. The reader constructor and
 * Serialize use the same space-separated order: the two applied flags, name, name state, then six
 * crest lists and a 2 by 8 grid of portrait lists, each as a count followed by that many indices.
 * Unlock checks ask RealmState for the cost and any content gate, and fall back to the bought
 * lists only when no gate applies.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
	
public class AvatarSettings
{
	public string Name = "NoName";
	public NameState NameState;
	
	public AvatarSettings( RealmState realmState, TextReader reader = null )
	{
		m_goldUnlockedCrestAttributes = new List<int>[6];
		m_goldUnlockedPortraitAttributes = new List<int>[2, 8];

		// Without a reader every list stays null; the Buy methods create lists on demand, and the
		// counts and checks treat null as empty.
		if( reader != null )
		{
			m_hasAppliedCrest = bool.Parse(ParsingHelpers.ReadWord(reader));
			m_hasAppliedPortrait = bool.Parse(ParsingHelpers.ReadWord(reader));
			Name = ParsingHelpers.ReadWord(reader);
			NameState = (NameState)Enum.Parse(typeof(NameState), ParsingHelpers.ReadWord(reader));

			for(int i = 0; i < 6; i++)
			{
				m_goldUnlockedCrestAttributes[i] = new List<int>();
				// A count of 0 still creates an empty list, so data read from a reader leaves no
				// null entries.
				int count = int.Parse(ParsingHelpers.ReadWord(reader));
				for(int j = 0; j < count; j++)
				{
					m_goldUnlockedCrestAttributes[i].Add(int.Parse(ParsingHelpers.ReadWord(reader)));	
				}
			}
			
			for(int i = 0; i < 2; i++)
			{
				for(int j = 0; j < 8; j++)
				{
					m_goldUnlockedPortraitAttributes[i,j] = new List<int>();
					int count = int.Parse(ParsingHelpers.ReadWord(reader));
					for(int k = 0; k < count; k++)
					{
						m_goldUnlockedPortraitAttributes[i,j].Add(int.Parse(ParsingHelpers.ReadWord(reader)));	
					}
				}
			}			
		}
	}

	public int UnlockedCrestAttributeCount
	{
		get
		{
			int count = 0;
			foreach(List<int> list in m_goldUnlockedCrestAttributes)
			{
				if(list != null)
				{
					count += list.Count;
				}
			}
			return count;
		}
	}
	
	public int UnlockedPortraitAttributeCount
	{
		get
		{
			int count = 0;
			
			// Sums across all 2 by 8 gender and attribute slots, e.g. three indices in one slot
			// and two in another give 5.
			for(int i = 0, x = m_goldUnlockedPortraitAttributes.GetLength(0);i < x;i++)
			{
				for(int j = 0, y = m_goldUnlockedPortraitAttributes.GetLength(1);j < y;j++)
				{
					List<int> indexes = m_goldUnlockedPortraitAttributes[i,j];
					if(indexes != null)
						count += indexes.Count;
				}
			}
			return count;
		}
	}
	
	public bool InitialCrestSelection
	{
		get
		{
			return !m_hasAppliedCrest;
		}
		set
		{
			m_hasAppliedCrest = !value;
		}
	}
	
	public bool InitialPortraitSelection
	{
		get
		{
			return !m_hasAppliedPortrait;
		}
		set
		{
			m_hasAppliedPortrait = !value;
		}
	}
	
	public bool HasUserCreated
	{
		get
		{
			return NameState != NameState.Unknown;
		}
	}
	
	public bool IsPortraitAttributeUnlocked( RealmState realmState, GenderType gender, PortraitAttributeType attribute, int index, out int goldCost, out GatedContentType requiredContent )
	{
		goldCost = realmState.GetPortraitAttributeUnlockCost(gender, attribute, index, out requiredContent);
		
		// GatedContentType.Count means no gate; when a gate applies, its state alone decides, even
		// if a gold cost was also returned.
		if(requiredContent != GatedContentType.Count)
		{	// if we need a content gate to unlock then return if gate is unlocked
			return realmState.GatedContent.IsUnlocked(requiredContent);
		}
		else
		{
			// Zero cost with no gate means the attribute is free and unlocked.
			if(goldCost == 0)
				return true;
			
			// The gender and attribute enum values index the grid directly, so they must be below
			// 2 and 8.
			List<int> goldUnlockedIndexes = m_goldUnlockedPortraitAttributes[(int)gender,(int)attribute];
			if(goldUnlockedIndexes == null)
				return false;

			return goldUnlockedIndexes.Contains(index);
		}
	}
	
	public void BuyPortraitAttribute(GenderType gender, PortraitAttributeType attribute, int index)
	{
		if(m_goldUnlockedPortraitAttributes[(int)gender,(int)attribute] == null)
		{
			m_goldUnlockedPortraitAttributes[(int)gender,(int)attribute] = new List<int>();
		}
		
		// Buying an index already owned leaves the list unchanged, so repeated purchases add no
		// duplicate.
		if(!m_goldUnlockedPortraitAttributes[(int)gender,(int)attribute].Contains(index))
		{
			m_goldUnlockedPortraitAttributes[(int)gender,(int)attribute].Add(index);
		}
	}
	
	public bool IsCrestAttributeUnlocked(RealmState realmState, CrestAttributeType attribute, int index, out int goldCost, out GatedContentType requiredContent)
	{
		goldCost = realmState.GetCrestAttributeUnlockCost(attribute, index, out requiredContent);

		if(requiredContent != GatedContentType.Count)
		{	// if we need a content gate to unlock then return if gate is unlocked
			return realmState.GatedContent.IsUnlocked(requiredContent);
		}
		else
		{
			if(goldCost == 0)
				return true;
			
			// The crest attribute value indexes the six-entry array, so it must be below 6.
			List<int> goldUnlockedIndexes = m_goldUnlockedCrestAttributes[(int)attribute];
			if(goldUnlockedIndexes == null)
				return false;
			
			return goldUnlockedIndexes.Contains(index);
		}
	}
	
	public void BuyCrestAttribute(CrestAttributeType attribute, int index)
	{
		if(m_goldUnlockedCrestAttributes[(int)attribute] == null)
		{
			m_goldUnlockedCrestAttributes[(int)attribute] = new List<int>();
		}
		
		if(!m_goldUnlockedCrestAttributes[(int)attribute].Contains(index))
		{
			m_goldUnlockedCrestAttributes[(int)attribute].Add(index);
		}		
	}
	
	public void Serialize(TextWriter writer, bool serverSave)
	{
		writer.Write(m_hasAppliedCrest + " " + m_hasAppliedPortrait + " ");
		writer.Write(Name + " " + NameState + " ");
		for(int i = 0; i < 6; i++)
		{
			// Null lists are written as count 0, which the reader turns back into empty lists.
			int count = m_goldUnlockedCrestAttributes[i] != null ? m_goldUnlockedCrestAttributes[i].Count : 0;
			writer.Write(count + " ");
			for(int j = 0; j < count; j++)
			{
				writer.Write(m_goldUnlockedCrestAttributes[i][j] + " ");
			}
		}
		
		for(int i = 0; i < 2; i++)
		{
			for(int j = 0; j < 8; j++)
			{
				int count = m_goldUnlockedPortraitAttributes[i,j] != null ? m_goldUnlockedPortraitAttributes[i,j].Count : 0;
				writer.Write(count + " ");
				for(int k = 0; k < count; k++)
				{
					writer.Write(m_goldUnlockedPortraitAttributes[i,j][k] + " ");
				}
			}
		}
	}
	
	bool m_hasAppliedPortrait;
	bool m_hasAppliedCrest;
	readonly List<int>[] m_goldUnlockedCrestAttributes;
	readonly List<int>[,] m_goldUnlockedPortraitAttributes;
}

}
