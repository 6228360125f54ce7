/*
 * Holds the cells adjacent to one grid cell twice: by direction in a fixed array, and in a set
 * that serves membership tests, counting, enumeration and searching.
 */
using System.Collections;
using System.Collections.Generic;

namespace KingdomsRealm
{
public class GridCellNeighbours : IEnumerable<GridCell>
{
    /// <summary>
    /// One slot per HexDirection value, read and written through the indexer.
    /// </summary>
    private readonly GridCell[] m_cellsArray =
        new GridCell[HexDirection.Count];
    
    private readonly HashSet<GridCell> m_cellsSet
        = new HashSet<GridCell>();
    
    #region Enumeration
    
    IEnumerator IEnumerable.GetEnumerator()
    {
        return m_cellsSet.GetEnumerator();
    }
    
    public IEnumerator<GridCell> GetEnumerator()
    {
        return m_cellsSet.GetEnumerator();
    }
    
    #endregion
    
    #region Properties
    
    public HashSet<GridCell> HashSet { get { return m_cellsSet; } }
    
    public GridCell this [ int index ]
    {
        get
        {
            return m_cellsArray[ index ];
        }
        set
        {
            // Writing a slot also adds the value to the set; overwriting a slot leaves the earlier
            // cell in the set, and a null value is stored like any other.
            m_cellsArray[ index ] = value;
            m_cellsSet.Add( value );
        }
    }
    
    public int Count { get { return m_cellsSet.Count; } }
    
    #endregion

    #region Interface
    
    public bool Contains( GridCell cell )
    {
        return cell != null && m_cellsSet.Contains( cell );
    }

    public GridCell FindConstructed( GridCellType cellType )
    {
        // Iterates in set order, not direction order, so with several matches any one of them may
        // come back.
        foreach( var neighbour in m_cellsSet )
        {
            if( neighbour != null &&
                neighbour.IsConstructable &&
                neighbour.CellType == cellType &&
                !neighbour.IsBeingConstructed &&
                !neighbour.IsRuined )
            {
                return neighbour;
            }
        }

        return null;
    }
    
    #endregion
}
}
