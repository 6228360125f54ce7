/*
 * Records which master type sits on which grid cell; the reader constructor expects the type word,
 * then X, then Y, the same order Serialize writes, ending with a space. Removeable is not part of
 * the serialized text.
 */
using System;
using System.IO;

namespace KingdomsRealm
{
	
public class AssignedMasterDetails
{
	public AssignedMasterDetails( TextReader reader )
	{
		MasterType = (MasterType)Enum.Parse( typeof(MasterType), ParsingHelpers.ReadWord(reader) );
		CellX = int.Parse( ParsingHelpers.ReadWord(reader) );
		CellY = int.Parse( ParsingHelpers.ReadWord(reader) );
	}

	public AssignedMasterDetails( GridCell gridCell, MasterType masterType )
	{
		CellX = gridCell.X;
		CellY = gridCell.Y;
		MasterType = masterType;
	}

	public bool Removeable
	{
		get; set;
	}

	public const int CooldownTime = 4 * 60 * 60;

	public int CellX
	{
		get; private set;
	}

	public int CellY
	{
		get; private set;
	}

	public MasterType MasterType
	{
		get; private set;
	}
	
	public string Serialize( bool serverSave )
	{
		return MasterType + " " + CellX + " " + CellY + " ";
	}
}

}
