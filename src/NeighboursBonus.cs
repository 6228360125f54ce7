/*
 * Works out adjacency bonuses for a cell from which finished, unruined buildings stand next to it.
 * Calculate, PotentialBonuses and PresentContributorTypes share one dispatch: harbour, then town
 * vendor, then town residence, then non-workshop military buildings, where a church takes its own
 * branch; the first match wins. Each kind has a three-tier value table, and the private helpers
 * either climb those tiers along a fixed chain of neighbour types or count qualifying neighbours.
 * Passing a type other than the cell's own previews the cell as that type and skips the check on
 * ruined or under-construction cells. NeighbousBonusDetails bundles one Calculate and one
 * PotentialBonuses result.
 */
using System;
using System.Collections.Generic;

public class NeighbousBonusDetails
{
    /// <summary>
    /// With the default None the type differs from that of any cell whose own type is not None, so
    /// both calls skip the ruined or under-construction check and branch on the cell's own flags.
    /// </summary>
    public NeighbousBonusDetails( KingdomsRealm.GridCell cell, GridCellType changeType = GridCellType.None )
    {
        NeighboursBonus.Calculate( cell, changeType, out m_activeValue, out m_contributingNeighbours );
        m_bonusType = NeighboursBonus.PotentialBonuses( cell, changeType, out m_potentialValues );
    }

    #region Properties

    public NeighboursBonusType BonusType { get { return m_bonusType; } }
    public int ActiveValue { get { return m_activeValue; } }
    public int[] PotentialValues { get { return m_potentialValues; } }
    public HashSet<KingdomsRealm.GridCell> ContributingNeighbours { get { return m_contributingNeighbours; } }
    
    #endregion
    
    #region Privates
    
    private readonly NeighboursBonusType m_bonusType;
    private readonly int m_activeValue;
    private readonly int [] m_potentialValues;
    private readonly HashSet<KingdomsRealm.GridCell> m_contributingNeighbours;
    
    #endregion
}
    
public static class NeighboursBonus
{
    #region Bonus values
    
    /// <summary>
    /// Tier values per bonus kind; index 0 is the lowest tier and each table holds three entries.
    /// </summary>
    private static readonly int [] ChurchBonusValues = { 2, 5, 10 };
    
    private static readonly int [] MilitaryBuildingBonusValues = { 1, 2, 5 };
    
    private static readonly int [] TownResidenceBonusValues = { 10, 25, 50 };

    private static readonly int [] TownVendorBonusValues = { 1, 2, 3 };

    private static readonly int [] HarbourBonusValues = { 10, 20, 30 };

    #endregion
    
    /// <summary>
    /// Returns the neighbour types present for the cell's bonus kind, or null when no kind applies
    /// or the cell is ruined or under construction without a type change.
    /// </summary>
    public static HashSet<GridCellType> PresentContributorTypes( KingdomsRealm.GridCell cell, GridCellType cellType = GridCellType.None )
    {
        var typeChanged = cellType != cell.CellType;
        // && binds tighter than ||, so the state checks only matter when the type is not being
        // changed.
        if( typeChanged || !cell.IsRuined && !cell.IsBeingConstructed && !cell.IsRuined )
        {
            if( cellType == GridCellType.Harbour || cell.IsHarbour )
            {
                return PresentHarbourContributorTypes( cell );
            }

            if( GridCellTypeInfo.IsTownVendor( cellType ) || cell.IsTownVendor )
            {
                return PresentTownVendorContributorTypes( cell );
            }

            if( GridCellTypeInfo.IsTownResidence( cellType ) || cell.IsTownResidence )
            {
                return PresentTownResidenceContributorTypes( cell );
            }

            if( ( cellType != GridCellType.Workshop && GridCellTypeInfo.IsMilitaryBuilding( cellType ) ) || ( cell.IsMilitaryBuilding && !cell.IsWorkshop ) )
            {
                return cellType == GridCellType.Church || cell.IsChurch
                    ? PresentChurchContributorTypes( cell )
                    : PresentMilitaryBuildingContributorTypes( cell );
            }
        }

        return null;
    }
    
    /// <summary>
    /// Previews the cell as its own type, so the ruined or under-construction check applies.
    /// </summary>
    public static NeighboursBonusType PotentialBonuses( KingdomsRealm.GridCell cell, out int [] values )
    {
        return PotentialBonuses( cell, cell.CellType, out values );
    }

    /// <summary>
    /// Returns the bonus type together with the whole tier table rather than the active value;
    /// values is null when the result is None.
    /// </summary>
    public static NeighboursBonusType PotentialBonuses( KingdomsRealm.GridCell cell, GridCellType changeType, out int [] values )
    {
        var typeChanged = cell.CellType != changeType;
        if( typeChanged || !cell.IsRuined && !cell.IsBeingConstructed && !cell.IsRuined )
        {
            if( changeType == GridCellType.Harbour || cell.IsHarbour )
            {
                // values is the static table itself, so writes through it change it for every
                // later call.
                values = HarbourBonusValues;
                return NeighboursBonusType.FishingBonus;
            }
            
            if( GridCellTypeInfo.IsTownVendor( changeType ) || cell.IsTownVendor )
            {
                values = TownVendorBonusValues;
                return NeighboursBonusType.MilitaryWorkerBonus;
            }
            
            if( GridCellTypeInfo.IsTownResidence( changeType ) || cell.IsTownResidence )
            {
                values = TownResidenceBonusValues;
                return NeighboursBonusType.WorkerCreationBonus;
            }

            if( ( changeType != GridCellType.Workshop && GridCellTypeInfo.IsMilitaryBuilding( changeType ) ) || ( cell.IsMilitaryBuilding && !cell.IsWorkshop ) )
            {
                values = changeType == GridCellType.Church || cell.IsChurch
                    ? ChurchBonusValues
                    : MilitaryBuildingBonusValues;
                    
                // Church is tested first inside the military branch, so a church gets the cooldown
                // tiers instead of the attack tiers.
                return (changeType == GridCellType.Church || cell.IsChurch) ? NeighboursBonusType.OrderCooldownBonus : NeighboursBonusType.UnitAttackBonus;
            }
        }

        values = null;
        return NeighboursBonusType.None;
    }
    
    /// <summary>
    /// Unlike the four-argument overload, None is replaced by the cell's own type here, so the
    /// ruined or under-construction check is kept.
    /// </summary>
    public static NeighboursBonusType Calculate( KingdomsRealm.GridCell cell, GridCellType cellType = GridCellType.None )
    {
        if( cellType == GridCellType.None )
        {
            cellType = cell.CellType;
        }

        int value;
        HashSet<KingdomsRealm.GridCell> contributingNeighbours;
        return Calculate( cell, cellType, out value, out contributingNeighbours );
    }
    
    public static NeighboursBonusType Calculate( KingdomsRealm.GridCell cell, out int value )
    {
        HashSet<KingdomsRealm.GridCell> contributingNeighbours;
        return Calculate( cell, cell.CellType, out value, out contributingNeighbours );
    }
    
    /// <summary>
    /// value and the set are reset first, and each helper returns None only with 0 and an empty
    /// set.
    /// </summary>
    public static NeighboursBonusType Calculate( KingdomsRealm.GridCell cell, GridCellType cellType, out int value, out HashSet<KingdomsRealm.GridCell> contributingNeighbours )
    {
        value = 0;
        contributingNeighbours = new HashSet<KingdomsRealm.GridCell>();
        
        var typeChanged = cellType != cell.CellType;
        if( typeChanged || !cell.IsRuined && !cell.IsBeingConstructed && !cell.IsRuined )
        {
            // Each test also checks the cell's current flags, so a harbour cell previewed as
            // Market still takes the harbour branch.
            if( cellType == GridCellType.Harbour || cell.IsHarbour )
            {
                return CalculateHarbourBonus( cell, out value, out contributingNeighbours );
            }

            if( GridCellTypeInfo.IsTownVendor( cellType ) || cell.IsTownVendor )
            {
                return CalculateTownVendorBonus( cell, out value, out contributingNeighbours );
            }

            if( GridCellTypeInfo.IsTownResidence( cellType ) || cell.IsTownResidence )
            {
                return CalculateTownResidenceBonus( cell, out value, out contributingNeighbours );
            }

            if( ( cellType != GridCellType.Workshop && GridCellTypeInfo.IsMilitaryBuilding( cellType ) ) || ( cell.IsMilitaryBuilding && !cell.IsWorkshop ) )
            {
                return cellType == GridCellType.Church || cell.IsChurch
                    ? CalculateChurchBonus( cell, out value, out contributingNeighbours )
                    : CalculateMilitaryBuildingBonus( cell, out value, out contributingNeighbours );
            }
        }

        return NeighboursBonusType.None;
    }

    /// <summary>
    /// Lists market, houses and tavern independently, so a tavern shows up here even when the chain
    /// in CalculateHarbourBonus stops before it.
    /// </summary>
    private static HashSet<GridCellType> PresentHarbourContributorTypes( KingdomsRealm.GridCell cell )
    {
        var contributorsTypes = new HashSet<GridCellType>();
        
        var marketCell = cell.Neighbours.FindConstructed( GridCellType.Market );
        if( marketCell != null )
        {
            contributorsTypes.Add( GridCellType.Market );
        }

        var houseCell = cell.Neighbours.FindConstructed( GridCellType.Houses );
        if( houseCell != null )
        {
            contributorsTypes.Add( GridCellType.Houses );
        }

        var tavernCell = cell.Neighbours.FindConstructed( GridCellType.Tavern );
        if( tavernCell != null )
        {
            contributorsTypes.Add( GridCellType.Tavern );
        }

        return contributorsTypes;
    }

    /// <summary>
    /// Climbs the tiers in a fixed chain: market, then houses, then tavern, each counted only if
    /// those before it were found. Market and tavern without houses stay at tier 0, value 10.
    /// </summary>
    private static NeighboursBonusType CalculateHarbourBonus( KingdomsRealm.GridCell cell, out int value, out HashSet<KingdomsRealm.GridCell> contributingNeighbours )
    {
        var activeBonusIndex = -1;
        
        contributingNeighbours = new HashSet<KingdomsRealm.GridCell>();
        
        var marketCell = cell.Neighbours.FindConstructed( GridCellType.Market );
        if( marketCell != null )
        {
            ++activeBonusIndex;
            contributingNeighbours.Add( marketCell );
            
            var houseCell = cell.Neighbours.FindConstructed( GridCellType.Houses );
            if( houseCell != null )
            {
                ++activeBonusIndex;
                contributingNeighbours.Add( houseCell );

                var tavernCell = cell.Neighbours.FindConstructed( GridCellType.Tavern );
                if( tavernCell != null )
                {
                    ++activeBonusIndex;
                    contributingNeighbours.Add( tavernCell );
                }
            }
        }

        // activeBonusIndex is the number of links found minus one, so -1 means no market and value
        // 0.
        value = activeBonusIndex < 0 ? 0 : HarbourBonusValues[ activeBonusIndex ];
        
        return activeBonusIndex >= 0 ? NeighboursBonusType.FishingBonus : NeighboursBonusType.None;
    }
    
    /// <summary>
    /// Collects the distinct types of qualifying town-residence neighbours, not how many there are.
    /// </summary>
    private static HashSet<GridCellType> PresentChurchContributorTypes( KingdomsRealm.GridCell cell )
    {
        var contributorsTypes = new HashSet<GridCellType>();
        
        foreach( var neighbour in cell.Neighbours )
        {
            if( neighbour.IsTownResidence && !neighbour.IsBeingConstructed && !neighbour.IsRuined )
            {
                contributorsTypes.Add( neighbour.CellType );
            }
        }
        
        return contributorsTypes;
    }
    
    /// <summary>
    /// Counts town-residence neighbours that are not under construction or ruined, rounds down to
    /// an even number, and pays one tier per pair. Five residences give 4 contributors and
    /// bonusIndex 4 / 2 - 1 = 1, value 5; one residence gives nothing.
    /// </summary>
    private static NeighboursBonusType CalculateChurchBonus( KingdomsRealm.GridCell cell, out int value, out HashSet<KingdomsRealm.GridCell> contributingNeighbours )
    {
        var activeBonusIndex = 0;
        contributingNeighbours = new HashSet<KingdomsRealm.GridCell>();
        
        // mask holds a plain count of qualifying neighbours.
        long mask = 0;
        foreach( var neighbour in cell.Neighbours )
        {
            if( neighbour.IsTownResidence && !neighbour.IsBeingConstructed && !neighbour.IsRuined )
            {
                ++mask;
            }
        }

        // 10 -> 01010 -> 01010 & 11110 -> 01010 -> 10
        mask = mask & ~(long)1;

        if( mask > 0 )
        {
            foreach( var neighbour in cell.Neighbours )
            {
                if( neighbour.IsTownResidence && !neighbour.IsBeingConstructed && !neighbour.IsRuined )
                {
                    contributingNeighbours.Add( neighbour );
                    
                    ++activeBonusIndex;
                    // Stops once the even count has been added, so with an odd count one residence
                    // is left out of the contributors.
                    if( --mask <= 0 ) break;
                }
            }
        }

        var bonusIndex = ( activeBonusIndex / 2 ) - 1;
        // Six residences give bonusIndex 2, value 10; Math.Min holds any larger count at that last
        // tier.
        value = bonusIndex < 0 ? 0 : ChurchBonusValues[ Math.Min( ChurchBonusValues.Length - 1, bonusIndex ) ];
        
        return bonusIndex >= 0 ? NeighboursBonusType.OrderCooldownBonus : NeighboursBonusType.None;
    }
    
    /// <summary>
    /// Lists base, church and tavern neighbours independently of the tier chain.
    /// </summary>
    private static HashSet<GridCellType> PresentMilitaryBuildingContributorTypes( KingdomsRealm.GridCell cell )
    {
        var contributorsTypes = new HashSet<GridCellType>();
        
        var baseCell = cell.Neighbours.FindConstructed( GridCellType.Base );
        if( baseCell != null )
        {
            contributorsTypes.Add( GridCellType.Base );
        }

        var churchCell = cell.Neighbours.FindConstructed( GridCellType.Church );
        if( churchCell != null )
        {
            contributorsTypes.Add( GridCellType.Church );
        }

        var tavernCell = cell.Neighbours.FindConstructed( GridCellType.Tavern );
        if( tavernCell != null )
        {
            contributorsTypes.Add( GridCellType.Tavern );
        }

        return contributorsTypes;
    }
    
    /// <summary>
    /// Same chain pattern as the harbour, with base, church, tavern and values 1, 2, 5; a workshop
    /// gets None here as well as in the dispatch.
    /// </summary>
    private static NeighboursBonusType CalculateMilitaryBuildingBonus( KingdomsRealm.GridCell cell, out int value, out HashSet<KingdomsRealm.GridCell> contributingNeighbours )
    {
        value = 0;
        contributingNeighbours = new HashSet<KingdomsRealm.GridCell>();
        
        if( cell.IsWorkshop )
        {
            return NeighboursBonusType.None;
        }
        
        var activeBonusIndex = -1;
        
        var baseCell = cell.Neighbours.FindConstructed( GridCellType.Base );
        if( baseCell != null )
        {
            contributingNeighbours.Add( baseCell );
            
            ++activeBonusIndex;
            var churchCell = cell.Neighbours.FindConstructed( GridCellType.Church );
            if( churchCell != null )
            {
                contributingNeighbours.Add( churchCell );
                
                ++activeBonusIndex;
                var tavernCell = cell.Neighbours.FindConstructed( GridCellType.Tavern );
                if( tavernCell != null )
                {
                    contributingNeighbours.Add( tavernCell );
                    
                    ++activeBonusIndex;
                }
            }
        }
            
        value = activeBonusIndex < 0 ? 0 : MilitaryBuildingBonusValues[ activeBonusIndex ];

        return activeBonusIndex >= 0 ? NeighboursBonusType.UnitAttackBonus : NeighboursBonusType.None;
    }

    /// <summary>
    /// Lists blacksmith, market and tavern neighbours independently of the tier chain.
    /// </summary>
    private static HashSet<GridCellType> PresentTownResidenceContributorTypes( KingdomsRealm.GridCell cell )
    {
        var contributorsTypes = new HashSet<GridCellType>();
        
        var smithCell = cell.Neighbours.FindConstructed( GridCellType.Blacksmith );
        if( smithCell != null )
        {
            contributorsTypes.Add( GridCellType.Blacksmith );
        }

        var marketCell = cell.Neighbours.FindConstructed( GridCellType.Market );
        if( marketCell != null )
        {
            contributorsTypes.Add( GridCellType.Market );
        }

        var tavernCell = cell.Neighbours.FindConstructed( GridCellType.Tavern );
        if( tavernCell != null )
        {
            contributorsTypes.Add( GridCellType.Tavern );
        }

        return contributorsTypes;
    }
    
    /// <summary>
    /// Chain of blacksmith, then market, then tavern: a blacksmith and tavern without a market give
    /// tier 0, value 10.
    /// </summary>
    private static NeighboursBonusType CalculateTownResidenceBonus( KingdomsRealm.GridCell cell, out int value, out HashSet<KingdomsRealm.GridCell> contributingNeighbours )
    {
        var activeBonusIndex = -1;
        
        contributingNeighbours = new HashSet<KingdomsRealm.GridCell>();
        
        var smithCell = cell.Neighbours.FindConstructed( GridCellType.Blacksmith );
        if( smithCell != null )
        {
            contributingNeighbours.Add( smithCell );
            
            ++activeBonusIndex;
            var marketCell = cell.Neighbours.FindConstructed( GridCellType.Market );
            if( marketCell != null )
            {
                contributingNeighbours.Add( marketCell );
                
                ++activeBonusIndex;
                var tavernCell = cell.Neighbours.FindConstructed( GridCellType.Tavern );
                if( tavernCell != null )
                {
                    contributingNeighbours.Add( tavernCell );
                    
                    ++activeBonusIndex;
                }
            }
        }
            
        value = activeBonusIndex < 0 ? 0 : TownResidenceBonusValues[ activeBonusIndex ];
        
        return activeBonusIndex >= 0 ? NeighboursBonusType.WorkerCreationBonus : NeighboursBonusType.None;
    }
    
    /// <summary>
    /// Collects the distinct types of qualifying military-building neighbours.
    /// </summary>
    private static HashSet<GridCellType> PresentTownVendorContributorTypes( KingdomsRealm.GridCell cell )
    {
        var contributorsTypes = new HashSet<GridCellType>();
        
        foreach( var neighbour in cell.Neighbours )
        {
            if( neighbour.IsMilitaryBuilding && !neighbour.IsBeingConstructed && !neighbour.IsRuined )
            {
                contributorsTypes.Add( neighbour.CellType );
            }
        }
        
        return contributorsTypes;
    }
    /// <summary>
    /// Counts military-building neighbours that are not under construction or ruined: one gives 1,
    /// two give 2, three or more give 3, and at most three are recorded.
    /// </summary>
    private static NeighboursBonusType CalculateTownVendorBonus( KingdomsRealm.GridCell cell, out int value, out HashSet<KingdomsRealm.GridCell> contributingNeighbours )
    {
        var bonusIndex = -1;
        
        contributingNeighbours = new HashSet<KingdomsRealm.GridCell>();
        
        foreach( var neighbour in cell.Neighbours )
        {
            if( neighbour.IsMilitaryBuilding && !neighbour.IsBeingConstructed && !neighbour.IsRuined )
            {
                contributingNeighbours.Add( neighbour );
                
                // Breaks once bonusIndex reaches 2, the last index, so the lookup below stays
                // inside the table.
                if( ++bonusIndex >= TownVendorBonusValues.Length - 1 )
                {
                    break;
                }
            }
        }
        
        value = bonusIndex < 0 ? 0 : TownVendorBonusValues[ bonusIndex ];

        return bonusIndex >= 0 ? NeighboursBonusType.MilitaryWorkerBonus : NeighboursBonusType.None;
    }
}
