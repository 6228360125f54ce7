/*
 * Builds and owns a rectangular grid of hex cells indexed [x, y], whose concrete cell objects come
 * from a subclass factory. Construction creates every cell and adds it to its region, links
 * neighbours only once all cells exist, then refreshes locks. Beside the cells it keeps two
 * tables: perimeter types on the edge between two cells, keyed by an order-independent packing of
 * their coordinates, and manual lock overrides per cell.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
public abstract class HexGrid
{
    private const int NormalModeMaxCellLevel = 4;
    private const int EditModeMaxCellLevel = 5;
    
    public RealmState RealmState;
    
    public readonly RegionGrid RegionGrid;

    protected readonly GridCell[,] m_cells;
    
    /// <summary>
    /// Called from the base constructor through CreateCells, so an override runs before the
    /// subclass constructor body and cannot rely on state that body sets.
    /// </summary>
    protected abstract GridCell CreateGridCell( int x, int y, HexGrid grid );
    
    /// <summary>
    /// Keyed by the two-cell GetUniqueIndexOfCells value; a missing key means PerimeterType.None.
    /// </summary>
    protected readonly Dictionary<uint, PerimeterType> Perimeters
        = new Dictionary<uint, PerimeterType>();
    
    /// <summary>
    /// Cells without an entry read back as GridCellLockingType.None.
    /// </summary>
    protected readonly Dictionary<GridCell, GridCellLockingType> ManualCellLocks
        = new Dictionary<GridCell, GridCellLockingType>();
    
    #region Properties
    
    public GridCell[,] Cells { get { return m_cells; } }

    public int CellCountX { get; private set; }

    public int CellCountY { get; private set; }
    
    /// <summary>
    /// Always returns the normal-mode cap of 4.
    /// </summary>
    public static int MaxCellLevel
    {
        get
        {
            return NormalModeMaxCellLevel;
        }
    }
    
    #endregion
    
    /// <summary>
    /// Sizes and the region grid are stored before CreateCells because cell creation, region lookup
    /// and bounds checks read them.
    /// </summary>
    protected HexGrid( int cellCountX, int cellCountY, RegionGrid regionGrid )
    {
        RegionGrid = regionGrid;
        CellCountX = cellCountX;
        CellCountY = cellCountY;
        
        m_cells = new GridCell[cellCountX, cellCountY];

        CreateCells();
    }
    
    #region Cells interface
    
    /// <summary>
    /// Takes X from the high 16 bits and Y from the low 16 bits: 0x00030007 gives cell (3, 7), a
    /// layout unlike the perimeter keys. Out-of-range coordinates give null.
    /// </summary>
    public GridCell GetCell( uint key )
    {
        return GetCell( (int)(key >> 16), (int)key & 0xffff );
    }

    public GridCell GetCell( int cellIndexX, int cellIndexY )
    {
        return IsValidCell( cellIndexX, cellIndexY )
            ? m_cells[ cellIndexX, cellIndexY ] 
            : null;
    }

    /// <summary>
    /// Scans every slot and relies on CreateCells having filled each one.
    /// </summary>
    public int GetCellTypeCount( GridCellType cellType )
    {
        int count = 0;

        var cells = Cells;
        var cellCountX = cells.GetLength( 0 );
        var cellCountY = cells.GetLength( 1 );
        for( int x = 0; x < cellCountX; ++x )
        {
            for( int y = 0; y < cellCountY; ++y )
            {
                var cell = cells[ x, y ];
                if( cell.CellType == cellType )
                {
                    ++count;
                }
            }
        }

        return count;
    }
    
    #endregion
    
    #region ManualLock

    /// <summary>
    /// Adds or overwrites the override, then refreshes the cell's lock at once; setting None stores
    /// an explicit None entry.
    /// </summary>
    public void SetManualCellLock( GridCell cell, GridCellLockingType lockType )
    {
        if( !ManualCellLocks.ContainsKey( cell ) )
        {
            ManualCellLocks.Add( cell, lockType );
        }
        else
        {
            ManualCellLocks[ cell ] = lockType;
        }

        cell.UpdateLock();
    }

    public GridCellLockingType ManualLockType( GridCell cell )
    {
        return ManualCellLocks.ContainsKey( cell )
            ? ManualCellLocks[ cell ]
            : GridCellLockingType.None;
    }

    #endregion
    
    #region Perimeters
    
    /// <summary>
    /// Gives three cells a key independent of argument order: they are sorted by row-major index y
    /// × CellCountX + x, and their X and Y bytes are laid out in that order with two zero bytes on
    /// top. Coordinates are cut to one byte each, the cells must be distinct since a repeated index
    /// makes the dictionary initializer throw, and any null yields 0.
    /// </summary>
    public static ulong GetUniqueIndexOfCells( GridCell cell0, GridCell cell1, GridCell cell2 )
    {
        if( cell0 == null || cell1 == null || cell2 == null )
        {
            return 0;
        }

        var gridCellCountX = cell0.HexGrid.CellCountX;
        var v0 = cell0.Y * gridCellCountX + cell0.X;
        var v1 = cell1.Y * gridCellCountX + cell1.X;
        var v2 = cell2.Y * gridCellCountX + cell2.X;

        var sortedList = new List<int>() { v0, v1, v2 };
        sortedList.Sort();
        
        var map = new Dictionary<int, GridCell>()
        {
            { v0, cell0 },
            { v1, cell1 },
            { v2, cell2 },
        };

        var data = new byte[]
        {
            (byte)map[sortedList[0]].X,
            (byte)map[sortedList[0]].Y,
            (byte)map[sortedList[1]].X,
            (byte)map[sortedList[1]].Y,
            (byte)map[sortedList[2]].X,
            (byte)map[sortedList[2]].Y,
            (byte)0,
            (byte)0
        };

        // BitConverter follows machine byte order, so on little-endian hardware the first sorted
        // cell's X is the lowest byte.
        return BitConverter.ToUInt64( data, 0 );
    }
    
    /// <summary>
    /// Orders the two cells by row-major index and packs cell1.Y, cell1.X, cell0.Y, cell0.X from
    /// high byte to low. With CellCountX 10, cells (2, 1) and (5, 0) have indices 12 and 5, so they
    /// swap and the key is 0x01020005 whichever order they were passed; any null yields 0.
    /// </summary>
    public static uint GetUniqueIndexOfCells( GridCell cell0, GridCell cell1 )
    {
        if( cell0 == null || cell1 == null )
        {
            return 0;
        }

        var gridCellCountX = cell0.HexGrid.CellCountX;
        var v0 = cell0.Y * gridCellCountX + cell0.X;
        var v1 = cell1.Y * gridCellCountX + cell1.X;
        if( v0 > v1 )
        {
            var temp = cell0;
            cell0 = cell1;
            cell1 = temp;
        }

        return (uint)( ( cell1.Y << 24 ) | ( cell1.X << 16 ) | ( cell0.Y << 8 ) | cell0.X );
    }

    public PerimeterType GetPerimeter( GridCell cell0, GridCell cell1 )
    {
        if( cell0 == null || cell1 == null ) return PerimeterType.None;
        
        var uIndex = GetUniqueIndexOfCells( cell0, cell1 );
        return Perimeters.ContainsKey( uIndex ) ? Perimeters[ uIndex ] : PerimeterType.None;
    }

    /// <summary>
    /// None clears the edge; any other type replaces whatever was stored.
    /// </summary>
    public void SetPerimeter( GridCell cell0, GridCell cell1, PerimeterType type )
    {
        if( cell0 == null || cell1 == null ) return;
        
        var uIndex = GetUniqueIndexOfCells( cell0, cell1 );

        if( type != PerimeterType.None )
        {
            if( !Perimeters.ContainsKey( uIndex ) )
            {
                Perimeters.Add( uIndex, type );
            }
            else
            {
                Perimeters.Remove( uIndex );
                Perimeters.Add( uIndex, type );
            }
        }
        else
        {
            Perimeters.Remove( uIndex );
        }
    }

    /// <summary>
    /// A separate dictionary, so callers can change it without touching the grid's table.
    /// </summary>
    public Dictionary<uint, PerimeterType> PerimetersCopy()
    {
        var copy = new Dictionary<uint, PerimeterType>();

        foreach( var pair in Perimeters )
        {
            copy.Add( pair.Key, pair.Value );
        }
        
        return copy;
    }

    /// <summary>
    /// Reverses the two-cell key on little-endian machines: bytes 0 and 1 are the first cell's X
    /// and Y, bytes 2 and 3 the second's, so 0x01020005 gives (5, 0) and (2, 1).
    /// </summary>
    public void GetCellPairFromPerimeterIndex( uint index, out GridCell cell0, out GridCell cell1 )
    {
        var bytes = BitConverter.GetBytes( index );
        cell0 = GetCell( bytes[ 0 ], bytes[ 1 ] );
        cell1 = GetCell( bytes[ 2 ], bytes[ 3 ] );
    }

    #endregion
    
    public void UpdateCellLocks()
    {
        var cells = Cells;
        var cellCountX = cells.GetLength( 0 );
        var cellCountY = cells.GetLength( 1 );
        for( int x = 0; x < cellCountX; ++x )
        {
            for( int y = 0; y < cellCountY; ++y )
            {
                var cell = cells[ x, y ];
                cell.UpdateLock();
            }
        }
    }

    public List<GridCell> GetAllCellsOfType( GridCellType cellType )
    {
        var cellList = new List<GridCell>();

        var cells = Cells;
        var cellCountX = cells.GetLength( 0 );
        var cellCountY = cells.GetLength( 1 );
        for( int x = 0; x < cellCountX; ++x )
        {
            for( int y = 0; y < cellCountY; ++y )
            {
                var cell = cells[ x, y ];
                if( cell.CellType == cellType )
                {
                    cellList.Add( cell );
                }
            }
        }

        return cellList;
    }

    /// <summary>
    /// Reads words until one equals "}" or 10000 have been read, then takes them as groups of X, Y
    /// and an optional GridCellLockingType name defaulting to HardLocked. A word that parses as an
    /// int starts the next group, so "3 4 5 6 }" locks both cells as HardLocked.
    /// </summary>
    protected void DeserializeManualCellLocks( TextReader reader )
    {
        const int maxItemCount = 10000;
        var manualLocks = new List<string>();
        for( int i = 0; i < maxItemCount; ++i )
        {
            var word = ParsingHelpers.ReadWord( reader );
            if( word == "}" )
            {
                break;
            }

            manualLocks.Add( word );
        }

        var index = 0;
        while( index < manualLocks.Count )
        {
            var cellX = int.Parse( manualLocks[ index++ ] );
            var cellY = int.Parse( manualLocks[ index++ ] );
                
            var cell = GetCell( cellX, cellY );
            var lockType = GridCellLockingType.HardLocked;

            int iDummy;
            if( index < manualLocks.Count && !int.TryParse( manualLocks[ index ], out iDummy ) )
            {
                try
                {
                    lockType = (GridCellLockingType)Enum.Parse( typeof( GridCellLockingType ), manualLocks[ index++ ] );
                }
                catch( Exception )
                {
                    // A word that is no known lock name is left unconsumed and the default lock
                    // applies.
                    --index;
                }
            }

            SetManualCellLock( cell, lockType );
        }
    }

    #region Privates
    
    /// <summary>
    /// Two passes: neighbour linking looks up adjacent cells, so every cell must exist first; locks
    /// are refreshed last, once neighbours are known.
    /// </summary>
    private void CreateCells()
    {
        // create cells
        for( int y = 0; y < CellCountY; ++y )
        {
            for( int x = 0; x < CellCountX; ++x )
            {
                m_cells[ x, y ] = CreateGridCell( x, y, this );

                var region = RegionGrid.GetRegionFromCellCoordinates( x, y );
                region.AddGridCell( m_cells[ x, y ] );
            }
        }

        // set cell neighbours
        var cells = m_cells;
        var cellCountX = cells.GetLength( 0 );
        var cellCountY = cells.GetLength( 1 );
        for( var x = 0; x < cellCountX; ++x )
        {
            for( var y = 0; y < cellCountY; ++y )
            {
                var cell = cells[ x, y ];
                cell.SetNeighboursIncludingHardLocked();
                cell.SetNeighbours();
            }
        }

        UpdateCellLocks();
    }
    
    private bool IsValidCell( int cellIndexX, int cellIndexY )
    {
        return ( cellIndexX >= 0 && cellIndexY >= 0 && cellIndexX < CellCountX && cellIndexY < CellCountY );
    }
    
    #endregion
}
}
