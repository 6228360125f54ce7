/*
 * Empty MonoBehaviour marker components, each adding one entry to Unity's Add Component menu under
 * either "Server/Building" or "Client/Building". They hold no fields or methods, so attaching one
 * only tags a GameObject; other code can find that tag by type. The menu location comes from the
 * attribute string and not from the class name, which is why every class here starts with "Server"
 * even though many are listed under "Client".
 */
using UnityEngine;

namespace KingdomsRealmServer
{
    /// <summary>
    /// Listed as Server/Building/Cattle, an entry separate from the Client "Cattle Farm" wrapper
    /// below.
    /// </summary>
    [AddComponentMenu( "Server/Building/Cattle" )]
    public class ServerCattleSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// Server/Building/Sheep is likewise separate from the Client "Sheep Farm" wrapper.
    /// </summary>
    [AddComponentMenu( "Server/Building/Sheep" )]
    public class ServerSheepSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// First of the wrappers placed under Client/Building despite the Server class prefix.
    /// </summary>
    [AddComponentMenu( "Client/Building/Archery Range" )]
    public class ServerArcheryRangeSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Bandit Camp" )]
    public class ServerBanditCampSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Barrack" )]
    public class ServerBarrackSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Base" )]
    public class ServerBaseSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Blacksmith" )]
    public class ServerBlacksmithSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// Appears under the Server menu group, unlike the neighbouring building entries.
    /// </summary>
    [AddComponentMenu( "Server/Building/Bridge" )]
    public class ServerBridgeSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// Its menu label "Cattle Farm" differs from the plain "Cattle" entry, so both show up side by
    /// side.
    /// </summary>
    [AddComponentMenu( "Client/Building/Cattle Farm" )]
    public class ServerCattleFarmSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// "Church Pledge" and "Church" are two distinct menu items and two distinct component types.
    /// </summary>
    [AddComponentMenu( "Client/Building/Church Pledge" )]
    public class ServerChurchPledgeSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Church" )]
    public class ServerChurchSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// Server-side entry; no data is stored on the component itself.
    /// </summary>
    [AddComponentMenu( "Server/Building/Crop" )]
    public class ServerCropSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Dam" )]
    public class ServerDamSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Deposit" )]
    public class ServerDepositSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Digsite" )]
    public class ServerDigsiteSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Enemy Tower" )]
    public class ServerEnemyTowerSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Farm" )]
    public class ServerFarmSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Fire" )]
    public class ServerFireSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// The manager and the single "Fish" entry below are separate types, so each can be attached
    /// independently.
    /// </summary>
    [AddComponentMenu( "Server/Building/Fish Manager" )]
    public class ServerFishManagerSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Server/Building/Fish" )]
    public class ServerFishSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// Server-side manager entry under the same Building group as the tree wrappers further down.
    /// </summary>
    [AddComponentMenu( "Server/Building/Forest Manager" )]
    public class ServerForestManagerSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// The menu label is just "City", while the class name adds "Global".
    /// </summary>
    [AddComponentMenu( "Client/Building/City" )]
    public class ServerGlobalCitySetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Grass" )]
    public class ServerGrassSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Harbour" )]
    public class ServerHarbourSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// "Healing Speedup" is a separate type from the plain "Speedup" entry further down.
    /// </summary>
    [AddComponentMenu( "Client/Building/Healing Speedup" )]
    public class ServerHealingSpeedupSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// One of four hunting entries (bears, boars, wolves and the plain "Hunting"), each its own
    /// marker type.
    /// </summary>
    [AddComponentMenu( "Client/Building/Hunting Bears" )]
    public class ServerHuntingBearsSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Hunting Boars" )]
    public class ServerHuntingBoarsSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Hunting" )]
    public class ServerHuntingSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Hunting Wolves" )]
    public class ServerHuntingWolvesSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Knights Quarter" )]
    public class ServerKnightsQuarterSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// "Market Exchange Rate" and "Market" are distinct components with distinct menu items.
    /// </summary>
    [AddComponentMenu( "Client/Building/Market Exchange Rate" )]
    public class ServerMarketExchangeRateSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Market" )]
    public class ServerMarketSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Missions" )]
    public class ServerMissionsSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// First of the four Server "Natural" entries; the Client "Natural Resources" entry sits
    /// between them in the file.
    /// </summary>
    [AddComponentMenu( "Server/Building/Natural Food" )]
    public class ServerNaturalFoodSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Natural Resources" )]
    public class ServerNaturalResourcesSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Server/Building/Natural Silver" )]
    public class ServerNaturalSilverSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Server/Building/Natural Stone" )]
    public class ServerNaturalStoneSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Server/Building/Natural Wood" )]
    public class ServerNaturalWoodSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// Tree entries are split by kind, Oak here and Pine below, both under Server/Building.
    /// </summary>
    [AddComponentMenu( "Server/Building/Oak Tree" )]
    public class ServerOakTreeSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Path" )]
    public class ServerPathSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Server/Building/Pine Tree" )]
    public class ServerPineTreeSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Quarry" )]
    public class ServerQuarrySetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// The slash in "Raise/Lower" makes Unity show a "Raise" submenu containing a "Lower" item, not
    /// a single "Raise/Lower" label.
    /// </summary>
    [AddComponentMenu( "Client/Building/Raise/Lower" )]
    public class ServerRaiseLowerSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Realm" )]
    public class ServerRealmSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Residence" )]
    public class ServerResidenceSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Server/Building/Sand" )]
    public class ServerSandSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Sheep Farm" )]
    public class ServerSheepFarmSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// Plain speedup entry, separate from "Healing Speedup".
    /// </summary>
    [AddComponentMenu( "Client/Building/Speedup" )]
    public class ServerSpeedupSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Stable" )]
    public class ServerStableSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Stumps" )]
    public class ServerStumpsSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Tavern" )]
    public class ServerTavernSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Tomb" )]
    public class ServerTombSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Town" )]
    public class ServerTownSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Unit Healing" )]
    public class ServerUnitHealingSetupWrapper : MonoBehaviour
    {
    }

    [AddComponentMenu( "Client/Building/Wood Cutter" )]
    public class ServerWoodCutterSetupWrapper : MonoBehaviour
    {
    }

    /// <summary>
    /// Last Client entry; adding a building means adding another empty class with its own menu
    /// path.
    /// </summary>
    [AddComponentMenu( "Client/Building/Workshop" )]
    public class ServerWorkshopSetupWrapper : MonoBehaviour
    {
    }
}
