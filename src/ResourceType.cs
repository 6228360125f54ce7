using System;

/// <summary>
/// The type is marked serializable, so its values are written out as numbers; changing a number
/// changes what saved data means.
/// </summary>
[Serializable]
public enum ResourceType
{
	Gold = 0,
	Silver = 1,
	Food = 2,
	Stone = 3,
	Wood = 4,
	Worker = 5,
	SkilledWorker = 6,
	Soldier = 7,
	Church = 8,
	Honour = 9,
	CraftingMaterial = 10,
	SilverBracelets = 11,
	CraftedItem = 12,
	FailedCraftedItem = 13,
	/// <summary>
	/// Count, None and Any all equal 14, so the three compare equal. Only 0 to 13 are real
	/// resources.
	/// </summary>
	Count = 14,
	None = 14,
	Any = 14,
	/// <summary>
	/// Treasure is 0x8000 (32768), far outside the 0 to 13 range, so any array sized by Count
	/// cannot hold it.
	/// </summary>
	Treasure = 0x00008000,
	/// <summary>
	/// Flag bits a pickup package may carry on top of its resource; masked off to get the
	/// resource.
	/// </summary>
	SlaveFlag = 0x00010000,
	IsGiftBit = 0x00020000,
}
