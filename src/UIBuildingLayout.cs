/*
 * Builds a preview of a building for a panel. It picks the structure model for the cell type, tier
 * and current season, using the cathedral progression when flagged, then instantiates it with
 * smoke removed and flag and wind materials adjusted. It returns the name of the unlock sound to
 * play. Harbours create no object and return only a sound name.
 */
using KingdomsClient;
using UnityEngine;
using System;

public class UIBuildingLayout
{
    private readonly GamePanel m_parentPanel;

    public UIBuildingLayout(GamePanel parentPanel)
    {
        m_parentPanel = parentPanel;
    }

    /// <summary>
    /// building stays null for harbours or when instantiation yields null. From tier 1 up the
    /// harbour sound gets a tier suffix, so tier 2 gives "_tier_3" and tier 0 has none. The winter
    /// suffix applies only to non-harbour sounds.
    /// </summary>
    public string CreateBuildingScene(GridCellType cellType, int tier, bool isCathedral, out GameObject building)
    {
        GameObject buildingPrefab = ClientRealm.StructureSettings.GetStructureModel(
            isCathedral ? KingdomsRealm.SharedStructure.CathedralProgressionIndex : 0,
            cellType, tier, ClientRealmState.Season, 0, false);

        string seasonAppendix = string.Empty;
        if ( ClientRealmState.Season == SeasonType.Winter )
        {
            seasonAppendix = "_winter";
        }

        string soundName     = string.Empty;
        building = null;
        if ( cellType == GridCellType.Harbour )
        {
            soundName = "RE_building_unlock_harbour";
            if ( tier > 0 )
            {
                soundName += "_tier_" + ( tier + 1 );
            }
        }
        else
        {
            switch ( TerrainRendering.GetCellTerrainType( cellType ) )
            {
                case TerrainType.DirtLight:
                case TerrainType.DirtDark:
                case TerrainType.Rock:
                    soundName = "RE_building_unlock_dirt" + seasonAppendix; break;
                case TerrainType.Cobbles: 
                    soundName = "RE_building_unlock_cobble" + seasonAppendix; break;
                default: 
                    soundName = "RE_building_unlock_grass" + seasonAppendix; break;
            }

            building = GameObject.Instantiate( buildingPrefab ) as GameObject;

            if ( building != null )
            {
                RemoveSmoke( building.transform );

                // Flatten the flags.
                MeshRenderer[] renderers = building.transform.GetComponentsInChildren<MeshRenderer>();
                foreach ( MeshRenderer renderer in renderers )
                {
                    // renderer.material returns a per-renderer copy, so these changes leave the
                    // prefab's shared material untouched.
                    if ( renderer.material.name.Contains( "flags" ) )
                    {
                        renderer.material.SetFloat( "_EffectScale", 0.02f );
                    }

                    if ( renderer.material.shader.name.Contains( "RealmWind" ) )
                    {
                        renderer.material.SetColor( "_Color", Color.white );
                    }
                }
            }
        }

        return soundName;
    }

    /// <summary>
    /// Destroys each child whose name contains "smoke" without searching inside it; other children
    /// are searched recursively. Destroy is deferred to the end of the frame, so childCount and the
    /// indices stay valid during the loop.
    /// </summary>
    private void RemoveSmoke(Transform t)
    {
        for ( int iChild = 0; iChild < t.childCount; ++iChild )
        {
            if ( t.GetChild( iChild ).name.Contains( "smoke" ) )
            {
                UnityEngine.Object.Destroy( t.GetChild( iChild ).gameObject );
            }
            else
            {
                RemoveSmoke( t.GetChild( iChild ) );
            }
        }
    }

    private ClientRealmState ClientRealmState
    {
        get { return m_parentPanel.ClientRealmState; }
    }

    private Transform Transform
    {
        get { return m_parentPanel.Transform; }
    }
}
