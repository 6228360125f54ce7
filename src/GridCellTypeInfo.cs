/*
 * Groups grid cell types into categories used for placement and classification: clear ground,
 * vegetation and trees, natural resources, hunting animals, town residences and vendors, military
 * buildings and towns. IsTown builds on IsNonBaseTown, which in turn includes IsMilitaryBuilding,
 * so the town checks nest inside each other. CanBuildInWater, CanBuildOnSand and CanBuildOnPickups
 * list the cell types allowed on water, sand and pickups.
 */
using System;
using System.Collections.Generic;

public static class GridCellTypeInfo
{
	/// <summary>
	/// Stump types are in this list but the forest types are not, so PineStumps counts as clear
	/// while PineForest does not, even though both count as vegetation.
	/// </summary>
	private static readonly List<GridCellType> ClearTypes = new List<GridCellType> { GridCellType.Grass, GridCellType.Barren, GridCellType.Riverbed, GridCellType.DecidStumps, GridCellType.PineStumps, GridCellType.Sand };

	public static bool CanBuildOnPickups(GridCellType cellType)
	{
		return cellType == GridCellType.TownWall;
	}

	public static bool IsTownResidence(GridCellType cellType)
	{
		return cellType == GridCellType.Slums || cellType == GridCellType.Houses || cellType == GridCellType.Mansions;
	}

	public static bool IsTownVendor(GridCellType cellType)
	{
		return cellType == GridCellType.Blacksmith || cellType == GridCellType.Market || cellType == GridCellType.Tavern;
	}

	public static bool CanBuildInWater(GridCellType cellType, SeasonType season)
	{
		// Harbour and Bridge are allowed in water in every season except winter, while Grass,
		// Raising, Lowering and Dam are allowed in any season.
		return (IsTree(cellType) && cellType == GridCellType.Clearing) || (cellType == GridCellType.Harbour && season != SeasonType.Winter) ||
			(cellType == GridCellType.Bridge && season != SeasonType.Winter) || cellType == GridCellType.Grass || cellType == GridCellType.Raising || cellType == GridCellType.Lowering || cellType == GridCellType.Dam;
	}

	public static bool CanBuildOnSand(GridCellType cellType)
	{
		return cellType == GridCellType.Raising || cellType == GridCellType.Lowering || cellType == GridCellType.Slums;
	}

	public static bool IsClearType(GridCellType type)
	{
		return ClearTypes.Contains(type);
	}

    public static bool IsNaturalResource(GridCellType cellType)
    {
        return cellType == GridCellType.NaturalFood || cellType == GridCellType.NaturalWood || cellType == GridCellType.NaturalStone || cellType == GridCellType.NaturalSilver;
    }

    public static bool IsHuntingAnimal(GridCellType cellType)
    {
        return cellType == GridCellType.HuntingBears || cellType == GridCellType.HuntingBoars || cellType == GridCellType.HuntingWolves;
    }

	public static bool IsTown(GridCellType type)
	{
		return IsNonBaseTown(type) || type == GridCellType.Base;
	}

	public static  bool IsNonBaseTown(GridCellType type)
	{
		// Residences, vendors and Harbour return true directly. Every other type falls through to
		// the military building test, so Church and Barracks also count as non-base towns.
		switch (type)
		{
			case GridCellType.Tavern:
			case GridCellType.Market:
			case GridCellType.Blacksmith:
			case GridCellType.Slums:
			case GridCellType.Houses:
			case GridCellType.Mansions:
			case GridCellType.Harbour:
				return true;

		}
		return IsMilitaryBuilding(type);
	}

	public static bool IsMilitaryBuilding(GridCellType type)
	{
		return type == GridCellType.Barracks || type == GridCellType.ArcheryRange || type == GridCellType.Stables || type == GridCellType.KnightsQuarters || type == GridCellType.Workshop || type == GridCellType.Church;
	}

	public static bool IsTree(GridCellType type)
	{
		return type == GridCellType.PineForest || type == GridCellType.DecidForest;
	}

	public static bool IsVegetation(GridCellType type)
	{
		switch (type)
		{
			case GridCellType.Grass:
			case GridCellType.PineForest:
			case GridCellType.DecidForest:
			case GridCellType.Crop:
			case GridCellType.DecidStumps:
			case GridCellType.PineStumps:
				return true;
		}

		return false;
	}
}
