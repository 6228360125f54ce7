/// <summary>
/// Holds the English interface text as one static array of strings, with no methods or lookup logic
/// of its own. The entries run from building, terrain and unit names through action labels, errors
/// and status lines, tooltips, quest and battle text, to account and purchase messages. Many
/// entries contain composite format items such as {0} and {1}, which stay as literal braces unless
/// the text is formatted, for example with string.Format. Some entries also hold angle-bracket
/// tokens and square-bracket markup as plain characters. No keys are stored, so the only link
/// between calling code and a string is its position in the array.
/// </summary>
public class LocalizedStringsEnglish
{
	/// <summary>
	/// The field is public, static and not readonly, so one shared array is seen everywhere, and
	/// any code can replace it or overwrite single elements. Order is the contract: adding,
	/// removing or reordering an entry shifts the index of everything after it. For example,
	/// deleting one of the three consecutive "Burnt" entries moves every later string down by one.
	/// Texts repeat, such as "Upgrade", "Demolish" and "Burnt", so a search by value with
	/// Array.IndexOf returns only the first match. Blank source lines between groups add no
	/// elements. Escapes such as \" and \n, and any trailing spaces, are part of the stored text.
	/// </summary>
	public static string[] Strings = new string[] {
"None",
"Church",
"Market",
"Blacksmith",
"Slums",
"Tavern",
"Houses",
"Mansions",
"Store House",
"Farm",
"Woodcutter",
"Quarry",
"Landfill",
"Sheep Farm",
"Cattle Farm",
"Harbour",
"Barracks",
"Archery Range",
"Stable",
"Knights' Manor",
"Workshop",
"Dam",
"Dam Wreckage",
"TOWN",
"COUNTRY",
"MILITARY",
"LANDSCAPE",
"Castle",
"Wall",
"Road",
"Bridge",
"Grass",
"Water",
"Deep Water",
"Water Source",
"Dirt",
"Wheat Field",
"Pine Trees",
"Oak Trees",
"Tree Stumps",
"Rocks",
"Ruins",
"Tomb",
"Gold Deposit",
"Raise Terrain",
"Lower Terrain",
"Burnt",
"Burnt",
"Burnt",
"Very High",
"High",
"Medium",
"Low",
"Very Low",
"Sand",
"Sea",

"Sheep",
"Sheared",
"Cattle",
"Milked",
"Fish",
"Terrain",
"Watchtower",
"Incomplete Watchtower",
"Ice",
"Thick Ice",
"Fishing Hut",
"Merchants",
"Deer",
"Boulders",
"Dead Wood",
"Water Source",
"Burst Dam",
"Wolves",
"Boars",
"Bears",
"Fertile Grass",
"Fertile Dirt",
"Wetlands",
"Digsite",
"Silver Deposit",
"Coal Deposit",
"Stone Deposit",
"Demolish",
"Complete",
"Cancel",
"Cancel All",
"Accept",
"Harvest",
"Mine",
"Collect Taxes",
"Fell",
"Mine",
"Clear",
"Upgrade",
"Wall",
"Destroy Wall",
"Sober Up",
"Build",
"Plant Tree",
"Plant",
"Explore",
"Destroy Tomb",
"Extinguish",
"Shear",
"Butcher",
"Milk",
"Skin",
"Catch",
"Add Peasant",
"Add Craftsman",
"Drinking",
"Gambling",
"Brothel",
"Exchange",
"Connect",
"Buy Cattle",
"Buy Sheep",
"Battle",
"Tribute",
"Fish",
"Trawl",
"Harvest All",
"Fell All",
"Excavate",
"Rush Milk",
"Rush Shear",
"Collect",
"Collect All",
"Hunt",
"Hunt All",
"Gather",
"Gather All",
"Track",
"Fill Dam",
"Pledge",
"Cancel Pledge",
"Sell Cattle",
"Dig",
"Prospect",
"Heal",
"Heal All",
"Disband",
"Upgrade",
"Upgrade",
"Buy",
"Locate",
"Change Mission",
"Battle",
"Disband",
"Surrender",
"Missions",
"Apply",
"Random",
"Update",
"Discard Changes",
"Demolish",
"{0} Silver",
"{0} Food",
"{0} Stone",
"{0} Wood",
"Free",
"Unable to build in water",
"Unable to carry out action due to flooding",
"Confirm",
"The landfill must be built first",
"The landfill has already been built",
"Must be {0} hexes away from a Quarry",
"Must be {0} hexes away from the landfill",
"Must be built next to an active town building",
"Must be built on low or very low terrain",
"Must be built on low, medium or high terrain",
"Must be built on high or very high terrain",
"The surrounding terrain is too low",
"The surrounding terrain is too high",
"The terrain cannot go any higher",
"The terrain cannot go any lower",
"There are no trees or crops to slash-and-burn here",
"Your rank {0} Castle can't support any more town buildings",
"Too far from the Castle",
"No more walls can be built here",
"No more walls can be built in this town",
"No walls to destroy",
"'Harvest' limit has been reached",
"'Mine' limit has been reached",
"'Fell' limit has been reached",
"Can't collect any more taxes",
"The {0} hex selection limit has been reached",
"The Dam can not be built here as the Water is too deep",
"Must be built on medium terrain ",
"Must be built next to a Road, Bridge or town building on medium terrain",
"Too close to a crossroad",
"Unable to loop the road",
"No Road or town building to connect to",
"Must be built in water",
"Must be built next to a Road, Bridge or town building on medium terrain",
"Must be built on low terrain",
"Must be built in water",
"Can't be built in the sea",
"Must be built on the same level or lower than an adjacent town building",
"Can't be built next to a waterfall",
"Can't be built on very low terrain",
"The Harbour can not be built here as the Water is too deep",
"Must be {0} hexes away from another Castle",
"Build a road to the Watchtower to conquer a new region",
"No more Markets can be constructed",
"No more Churches can be constructed",
"No more Castles can be constructed",
"No more Farms can be constructed",
"No more Woodcutters can be constructed",
"No more Quarries can be constructed",
"No more Sheep Farms can be constructed",
"No more Cattle Farms can be constructed",
"You cannot support anymore Castles. Conquer the next region to build more",
"You cannot support anymore Farms. Conquer the next region to build more",
"You cannot support anymore Woodcutters. Conquer the next region to build more",
"You cannot support anymore Quarries. Conquer the next region to build more",
"You cannot support anymore Sheep Farms. Conquer the next region to build more",
"You cannot support anymore Cattle Farms. Conquer the next region to build more",
"No more Knights' Quarters can be constructed",
"Not enough space for more Sheep",
"Not enough space for more Cattle",
"The surrounding area is not suitable for Sheep",
"The surrounding area is not suitable for Cattle",
"Must be connected to {0} Rank {1} Castle towns",
"Your town must contain at least {0} walls",
"The Castle in this town must be Rank {0}",
"The Landfill is full! Deposit Landfill in order to excavate.",
"No rubble to deposit",
"Collection limit has been reached",
"Must be built next to a Road that's connected to a town",
"The Cattle Farm must be connected to a town by road to buy Cattle",
"The Cattle Farm must be connected to a town by road to skin Cattle",
"The Cattle Farm must be connected to a town by road to sell Cattle",
"The Cattle Farm must be connected to a town by road",
"An additional active Market is required to buy more Cattle",
"Cattle limit has been reached",
"You can't build next to our enemies",
"Only 1 Tavern can be built in each town",
"You must first recruit a unit for this military building",
"You must first choose an artefact for this Church",
"There are no taxes ready for collection",
"This reserve is full! Any additional resources will be lost.",
"This reserve is full! You can't trade for more. ",
"Can't dig, the earth is frozen",
"The quarry can't operate, it is frozen",
"Next season in {0} hours and {1} minutes",
"There are no taxable buildings",
"The wheat is not ready to harvest",
"Decaying Wheat cannot be harvested",
"There is no wheat within range",
"No cattle within range to milk",
"No cattle within range to skin",
"Full grown herd required",
"The cattle are not ready for milking",
"The cattle are not ready to be skinned",
"Can't milk any more cattle",
"Can't skin any more cattle",
"No cattle within range to sell",
"The cattle are not ready to sell",
"Can't sell any more cattle",
"No sheep within range to shear",
"No sheep within range to butcher",
"The sheep are not ready for shearing",
"The sheep are not ready to be butchered",
"Can't shear any more sheep",
"Can't butcher any more sheep",
"A Harbour must be built to catch fish",
"Must have a Harbour with a clear route to catch fish",
"Must have a Harbour with a clear route to trawl fish",
"Additional fishing boats required to catch fish",
"Additional fishing boats required to trawl fish",
"The trees are not ready to fell",
"There are no trees within range",
"No space to plant trees",
"No Rocks within range to mine",
"This Quarry cannot hold any more soil",
"The Landfill Site is flooded",
"The Watchtower is flooded",
"Not available yet",
"Insufficient resources",
"Insufficient resources {0}",
"Resources required: {0}",
"Unable to deposit Landfill in water",
"Unable to raise water source",
"Unable to lower terrain with water on it",
"Town building is disconnected from the Castle",
"Town building is disconnected from the Castle",
"Can't build walls when building is flooded",
"No Workers in the nearby town",
"Too far from water, must be within {0} hexes",
"The Workers in the nearby town are already extinguishing a fire",
"Nothing to clear",
"Unable to clear water",
"Can't add any more Peasants",
"Can't add any more Craftsmen",
"Insufficient Workers",
"Insufficient Craftsmen",
"Requires full workforce",
"Unable to go to battle with a wounded unit",
"Unable to go to battle with a detached unit",
"Collect pickup before completing action",
"Can't set resource amount any lower",
"No order selected",
"Select a unit to remove",
"Select an order to remove",
"Unable to remove available orders",
"No Church to locate",
"Spring time left",
"Summer time left",
"Autumn time left",
"Winter time left",
"Upgrading this building will cancel its current action. Are you sure you wish to upgrade?",
"Unable to explore the Tomb while it's flooded",
"{0} Gold - Gained from the Merchant Guild, King's Path, Battle Quests, Taverns, Gold Deposits, Wolves, Cattle Farms and Tombs",
"{0} Gold - Gained from the Merchant Guild, Queen's Path, Battle Quests, Taverns, Gold Deposits, Wolves, Cattle Farms and Tombs",
"{0} Silver - Gained from Blacksmiths, Taverns, Merchants and Silver Deposits",
"{0} Food - Gained from Farms, Sheep Farms, Deer and Fish",
"{0} Stone  - Gained from Stone Deposits and Boulders",
"{0} Wood - Gained from Oak Trees, Pine Trees and Deadwood",
"Crafting Material - Gained by skinning Cattle, shearing Sheep, hunting Bears and mining Coal Deposits",
"Garrisoned Soldier - Fills 1 Craftsman position",
"Craftsman - Time until retirement: {0}",
"Peasant - Time until retirement: {0}",
"Worker lost - Upgrade your Castle to increase the Worker limit",
"Worker lost - Worker limit has been reached",
"Worker lost - Settlement is disconnected",
"Unable to mine or lower the terrain, the ground is frozen.",
"Unable to store more soil, Landfill limit has been reached",
"Unable to raise terrain with water on it",
"All harvestable wheat is already being harvested",
"All fellable trees are already being felled",
"The surrounding terrain is already being excavated",
"The surrounding terrain cannot be excavated",

"Unable to build on Sand",
"Military Advisor -  Your units gain {0}% extra XP from battles. Time left:",
"Economic Advisor - Increases the Market exchange rate by {0}%. Time left:",
"Political Advisor - Lowers tribute cost for Invaders, Raiders and Watchtowers by {0}%. Time Left:",
"Advisor time left:",
"Unable to locate a Master that is not assigned to a building",
"Already fulfilling demands",
"Demands have been fulfilled",
"Master is already assigned",
"Your prey has been already been tracked down",
"You are already tracking your prey",
"You need larger forests to be able to hunt",
"You have tried tracking your prey at all the trees within range",
"Unable to build a dam on Ice",
"Unable to raise terrain covered by Ice",
"Unable to lower terrain covered by Ice",
"This military building is already at Rank 3",
"This building is disrupted, as it's being looted",
"This building is disrupted, as it's under siege",
"No Master to assign to this building",
"You're only able to Track beasts during winter",
"You must recruit a unit before you can upgrade it",
"You must choose an artefact before you can assign it",
"You have completed all of the Battle Quests",
"You have no changes to discard",
"Rubble lost - Landfill limit reached",
"Unable to build on ice",
"Crafting can only be carried out at one Blacksmith at a time",
"You cannot recruit this unit as it is currently being crafted",
"You must wait {0} to plant another tree",
"You are already pledging at another Church",
"No action to complete",
"Sorry, this player is in a different region to you and so can't be added to your friend list.",
"You must first select a friend from the Friends List",
"{0} has blocked you from sending them friend requests",
"{0} has declined your friend request",
"{0} already has the maximum number of friends",
"{0} not found",
"You cannot be friends with yourself",
"{0} is already in your Friends List",
"You must wait {0} to add a friend",
"You must wait {0} to remove a friend",
"Please enter a lord name",
"You cannot have more friends",
"This code has already been redeemed",
"Code redemption limit has been reached",
"This code has expired",
"That's not a valid redemption code",
"{0} is offline",
"{0} is in a battle",
"{0} has not unlocked Duels",
"{0} did not respond to your request",
"{0} declined your request",
"{0} is not ready to Duel",
"{0} must first respond to your friend request",
"You must first respond to the friend request from {0}",
"An error occured with your Friendly Duel request. Please re-send the request.",
"You must reach lord level {0} to demolish a Castle",
"You must first collect the pickups",
"Unable to perform this action while flooded",
"You have no active Markets",
"Unable to start crafting while flooded",
"Please wait while current action is completed",
"You must have an active Blacksmith to begin Crafting",
"Already being crafted",
"No harvesting actions to cancel",
"No felling actions to cancel",
"Unable to connect to flooded buildings",
"Pledging has concluded at this Church (pledges were made during a previous Archive Entry).",
"Must be connected to a Rank {0} Castle",
"Market exchanges left: {0}",
"Prospecting can only be carried out at one Quarry at a time",
"Unable to Prospect until this Quarry's Digsite has been used or cleared",
"Enemy reinforcements will appear in this lane",
"The surrounding terrain is not suitable for prospecting",
"Must be 5 hexes away from another Quarry",
"You cannot build next to Invader controlled territory",
"You cannot build next to Raider controlled territory",

"Building",
"Being taxed",
"Harvesting",
"Harvesting",
"Mining",
"Excavating",
"Felling",
"Felling",
"Growing",
"Raising",
"Lowering",
"Selling produce",
"Selling Beer",
"Smithing",
"Clearing",
"Demolishing",
"Skinning",
"Milking",
"Producing Milk",
"Selling at Market",
"Buying Cattle",
"Shearing",
"Butchering",
"Growing Wool",
"Buying Sheep",
"Freezing",
"Grazing / Breeding",
"Sobering Up",
"Flooded",
"Burning",
"Can't deposit any more soil!",
"Tracking",
"Hunting",
"Filling Dam",
"Workers",
"Growing",
"Decaying",
"Extinguishing",
"Prospecting",
"Digging",

"Ready to Harvest",
"Ready for tax collection",
"Ready to Fell",
"Ready for shearing",
"Ready for milking",
"Migrating",
"Drunken Workforce",
"Terrain: {0}",
"Provides: {0} Workers & {1} Merchants",
"Employs: {0} Workers & {1} Merchants",
"Employs: Any {0} Workers or Merchants",
"Available: {0} Workers & {1} Merchants",
"Turning to ruin",
"Turning to grass",
"Town Workforce",
"Residents",
"Workers",
"{0}d {1}h",
"{0}h {1}m",
"{0}m {1}s",
"{0}s",
"{0}m",
"{0}h",
"{0}d",
"Disconnected",
"Workers required",
"Sowing seeds",
"Breeding Cattle",
"Breeding Sheep",
"Housing Workers",
"h",
"{0}% Chance to get 3 Silver",
"+{0}% Gold exchange",
"+{0}% Chance to get Gold",
"{0} of {1} Town Buildings",
"Bandit Camp",
"Preparing to attack",
"{0}% from {1} Markets",
"{0}% from {1} Markets",
"{0}% from All Craftsmen Bonus",
"+{0}% from Economic Advisor",
"Exchange",
"Warning",
"Demolishing your Castle will cause the town buildings connected to it to slowly turn to ruin.",
"Are you sure you want to demolish it?",
"Ready",
"Fishing",
"Trawling",
"Turning to dirt",
"Frozen",
"Frozen Ground",
"Dried-up",
"Rubble limit reached",
"Excavating Terrain",
"{0}/{1} Workers",
"At Worker Limit",
"Raise Terrain",
"Lower Terrain",
"Collecting",
"Collecting All",
"Gathering",
"Gathering All",
"Hunting",
"Hunting All",
"Terrain Height",
"Available Workers",
"Collections",
"Unit",
"Order",
"Gold",
"Silver",
"Food",
"Stone",
"Wood",
"Crafting Material",
"Herd Size",
"Honour",
"Raiding",
"Under siege",
"Looting",
"Being looted",
"Idle",
"Serving Patrons",
"Upgrading",
"Planting Trees",
"Pledging",
"Rank",
"All Craftsmen Bonus",
"Travellers Bonus",
"Water Effect",
"Distance from Water: {0}",
"Growth time: {0}",
"Decay Time: {0}",
"Artefact",
"Order",
"Town Buildings",
"Season Effect",
"Unit",
"Info",
"Terrain Height",
"Tracking",
"Neighbour Bonus",
"Wetlands",
"Fertile",

"The Castle is the heart of your town. It keeps a record of the number of Workers you have.",
"{0}/{1} town buildings",
"{0}/{1} Walls",
"{0} Rank {1} town connections",
"Churches house holy relics that influence our troops in battle.",
"The Market allows us to trade resources. The more Markets we have and the more Craftsmen that fill them, the better the exchange rate. Worker lifetime is reduced with each exchange.",
"+{0}% to Market exchange rate",
"+{0}% exchange rate (Economic Advisor)",
"Assigning a Craftsman to a Market increases the Gold exchange rate by {0}%.",
"The Blacksmith forges weapons and armour to sell for <SilverSmall>.",
"Smithing: {0}<SilverSmall>",
"Smithing: {0}<SilverSmall>",
"{0}% less smithing time",
"{0}% less crafting time",
"The Slums may be a bit ramshackle but they have the advantage of being constructable on sand. The Slums only house Peasants.",
"Craftsman chance: {0}%",
"Patrons will pay with <SilverSmall>. Connecting Taverns increases the chance of gaining <GoldSmall>.",
"Serving Patrons: {0}<SilverSmall>",
"Gambling ({0}): {1}%<SilverSmall> chance, {2}%<GoldSmall> chance",
"Brothel ({0}): {1}%<SilverSmall> chance, {2}%<GoldSmall>  chance",
"{0}% less serving time",
"Travellers Bonus: Connected to {0}/5 Taverns, {1}% chance of 1<GoldSmall>",
"Houses provide adequate residences for both Peasants and Craftsmen.",
"Craftsman chance: {0}%",
"Mansions bring an element of class to our town and mainly attract Craftsmen.",
"Craftsman chance: {0}%",
"Wheat Fields are sown around the Farm (at the same height) if the terrain is fertile. Fully grown Wheat Fields can be harvested for <FoodSmall>.",
"Harvest Limit: {0}/{1}",
"Harvest ({0}): {1}<FoodSmall>",
"Harvest All limit: {0}/{1}",
"Harvest All ({0}): {1}<FoodSmall>",
"The Woodcutter can fell trees for <WoodSmall> and plant them around the hut if the terrain is fertile. Tombs can be discovered by felling trees.",
"Fell Limit: {0}/{1}",
"Fell Oak Tree ({0}): {1}<WoodSmall>",
"Fell Pine Tree ({0}): {1}<WoodSmall>",
"Fell All Limit: {0}/{1}",
"Fell All ({0}): {1}<WoodSmall>",
"The Quarry is able to prospect for Stone, Coal, Silver and Gold Deposits and then mine them.",
"Prospect ({0})",
"Mine ({0}): {1}<StoneSmall>, {2}<CraftingMaterialSmall>, {3}<SilverSmall>, {4}<GoldSmall>",
"Mine ({0}): {1}<StoneSmall>",
"Excavate Limit: {0}/{1}",
"Excavate ({0}): 1<RubbleSmall>",
"Rubble for Landfill: {0} / {1}",
"The Landfill is the dumping ground for rubble excavated by the Quarry.",
"Sheep can either be sheared for <CraftingMaterialSmall> or butchered for <FoodSmall>.",
"Shear/Butcher Limit: {0}/{1}",
"Shear ({0}): {1}<CraftingMaterialSmall>",
"Butcher ({0}): {1}<FoodSmall>",
"Cattle can be skinned for <CraftingMaterialSmall> or they can be sold for <HonourSmall> (with a chance of gaining <GoldSmall>).",
"Sell/Skin Limit: {0}/{1}",
"Sell Cattle ({0}): {1} <HonourSmall> ({2}% chance of 1<GoldSmall>)",
"Skin ({0}): {1}<CraftingMaterialSmall>",
"Herd size: {0}/{1}",
"The Harbour allows our people to catch fish in deep water, which provides us with <FoodSmall>.",
"Fish Limit: {0}/{1}",
"Fish {0}: {1}<FoodSmall>",
"Recruitable units:",
"Swordsmen",
"Spearmen",
"Macemen",
"Axemen",
"Can upgrade recruited unit to rank {0}",
"Recruitable units:",
"Longbow Archers",
"Javelin Throwers",
"Composite Bow Archers",
"Crossbowmen",
"Can upgrade recruited unit to rank {0}",
"Recruitable units:",
"Light Cavalry",
"Medium Cavalry",
"Knights Cavalry",
"Can upgrade recruited unit to rank {0}",
"Recruitable units:",
"Longsword Knights",
"Greatsword Knights",
"Greataxe Knights",
"Can upgrade recruited unit to rank {0}",
"Recruitable units:",
"Ballista",
"Mangonel",
"Trebuchet",
"Military neighbour bonus (fills 1 Craftsman position)",

"Use Dams to prevent the flow of water and dry up flooded areas. Dams can be filled in to form terrain.",
"Walls protect out town buildings from flood water.",
"Our towns can be connected by building a Road between them. Also, our territory can be expanded by building a Road from a town to a Watchtower.",
"Bridges allow us to extend our roads over expanses of water.",
"Grass can be grazed by Sheep and Cattle ",
"Water speeds up the growth of nearby crops and trees. It can also flood your land if not managed carefully.",
"Fish are drawn to deep water, build a Harbour to catch them or wait until Winter to go ice fishing.",
"Dirt will turn to Grass over time.",
"Wheat Fields can be harvested by the Farm for Food. The closer the Field is to water, the faster the Wheat will grow.",
"Pine trees grow quicker than Oak Trees but provide less <WoodSmall> when felled by the Woodcutter.",
"Oak Trees take longer to grow than Pine Trees but they provide more <WoodSmall> when felled by the Woodcutter.",
"Tree Stumps are left behind after trees are felled.",
"Rocks can be mined by the Quarry for <StoneSmall>. Rocks are destroyed once all the <StoneSmall> has been mined from them.",
"The remnants of a building.",
"The Tomb may contain treasure, but it may hold a curse... do you dare explore it? ",
"Explore ({0}): {1} to {2}<GoldSmall>",
"The Gold Deposit can be mined for <GoldSmall>.",
"Found along the shoreline of our land. Trees and crops won't grow and only the Slums can be built on it.",
"Sheep can be sheared for <CraftingMaterialSmall> or butchered for <FoodSmall>. They favour high terrain and will migrate in search of grass to graze, slowly perishing if none can be found. Be careful not to shear them in winter lest they freeze to death!",
"Cattle can be skinned for <CraftingMaterialSmall> or sold for <HonourSmall> (with a chance of gaining <GoldSmall>). They favour low terrain and will migrate in search of grass to graze, slowly perishing if none can be found.",
"Fish thrive in deep water and can be caught by the Harbour fishing boats for <FoodSmall>. ",
"Fish ({0}): {1}<FoodSmall>",
"Trawl ({0}): {1}<FoodSmall> (Fish killed)",
"Watchtowers mark the edge of a neighbouring territory. Build a road to the Watchtower to expand our borders.",
"The foundations of a Watchtower, marking the border of a neighbouring region.",
"Ice forms in the Winter, halting the flow of water. Ice is thin enough to be cleared.",
"Deep water freezes and forms thick ice. Thick ice cannot be cleared.",
"The Fishing Hut allows us to catch fish during Winter when fishing boats are unable to leave the Harbour, due to the icy conditions.",
"Spring:",
"Summer:",
"Autumn:",
"Winter:",
"{0}% faster growth time",
"{0}% slower growth time",
"{0}% faster production time",
"{0}% slower production time",
"{0}% faster build time",
"{0}% slower build time",
"{0}% more Food from Butchering",
"{0}% less Food from Butchering",
"{0}% more Silver from Skinning",
"{0}% less Silver from Skinning",
"The Bandit Camp is home to all sorts of villainous scum and there's no bargaining with them. The only way to move them on is with a show of force.",
"Excavating the terrain produces rubble and has a chance to unearth Rocks and sometimes a Gold Deposit.",
"The terrain is being raised.",
"The terrain is being lowered.",
"Merchants can often be found near roads, selling their wares. A small amount of <SilverSmall> can be collected from them.",
"Collect ({0}): {1} <SilverSmall>",
"Collect All ({0}): {1} Silver (Merchants leave)",
"Deer can often be found near trees and forests. They can be hunted for a small amount of <FoodSmall>.",
"Hunt ({0}): {1} <FoodSmall>",
"Collect All ({0}): {1} Food (Deer killed)",
"Boulders can usually be found near water or grassland. They can be broken up for a small amount of <StoneSmall>.",
"Gather ({0}): {1} <StoneSmall>",
"Collect All ({0}): {1} Stone (Boulders Removed)",
"Dead Wood can often be found near trees and forests. They can chopped up for small amounts of <WoodSmall>.",
"Gather ({0}): {1} <WoodSmall>",
"Collect All ({0}): {1} Wood (Dead Wood Removed)",
"Water Sources are natural springs that supply your realm with water. Dams cannot be built on them.",
"The Dam bursts when the water level behind rises too high or if water flows into it from above.",
"Boars are the most prevalent prey in the forest. They can be hunted down for <HonourSmall>. ",
"Hunt ({0}): {1} <HonourSmall>",
"Wolves are cunning and ferocious beasts. Their precious pelts can be traded for <GoldSmall>.",
"Hunt ({0}): {1}<GoldSmall>",
"Bear pelts are highly sought after as they can be used for crafting.",
"Hunt ({0}): {1}<CraftingMaterialSmall>",
"Raiders want to loot your Castles and they will burn down any buildings in their way. If they succeed, they will steal {0}% of your resources.",
"When Invaders appear, they start to loot the land around their camp, rendering it unusable.",
"If it's not prevented, Looting will steal {0}% of your resources. Looting can be prevented by defeating or paying tribute to Invaders (or Raiders in the case of the Castle).",
"If it's not prevented, a building under siege will be destroyed. The siege can be halted by defeating or paying tribute to the attacking Raiders.",
"Track beasts hiding in the trees. The higher the number, the further it is away (\"X\" means it's out of range).",
"Filled worker slots:",
"Housing time reduction:",
"Unit attack increase:",
"Unit ranged attack increase",
"Order cooldown reduction:",
"Fishing amount increased by:",

" {1} Military buildings = {0}<Soldier>",
"<Blacksmith> = {0}%",
"<Blacksmith>+<Market> = {0}%",
"<Blacksmith>+<Market>+<Tavern> = {0}%",
"<Base> = <Attack>+{0}",
"<Base>+<Church> = <Attack> +{0}",
"<Base>+<Church>+<Tavern> = <Attack>+{0}",
"<Base> = <Ranged>+{0}",
"<Base>+<Church> = +{0}<Ranged>",
"<Base>+<Church>+<Tavern> = <Ranged>+{0}",

" {1} Residences = {0}%",
"<Market> = {0}<FoodSmall>",
"<Market>+<Houses> = {0}<FoodSmall>",
"<Market>+<Houses>+<Tavern> = {0}<FoodSmall>",
"Terrain that's been flooded becomes Wetlands, which allows Wheat Fields to grow and trees to propagate. Wetlands turn to Dirt in Winter.",
"Grass which is within a 2 hex range of Water is considered fertile, which allows trees to propagate and Wheat Fields to grow.",
"Dirt which is within a 2 hex range of Water is considered fertile, which allows trees to propagate and Wheat Fields to grow.",
"The Digsite digs down into the terrain in search of Stone, Coal, Silver and Gold Deposits.",
"The Stone Deposit can be mined for <StoneSmall>.",
"The Coal Deposit can be mined for <CraftingMaterialSmall>.",
"The Silver Deposit can be mined for <SilverSmall>.",
"Terrain that's been flooded allows Wheat Fields to grow and trees to propagate. Wetlands turn to Dirt in Winter.",
"Terrain within 2 hexes of Water allows Wheat Fields to grow and trees to propagate.",

"Resource Exchange",
"Choose a resource to exchange",
"Select amount",
"Choose desired resource",
"You receive",
"Gold Exchange",
"Select Gold Amount",

"Choose items to craft",
"Crafting",
"Weapons Crafted",
"Ranged Weapons Crafted",
"Armour Crafted",
"Shields Crafted",
"Medal Crafted",
"Unit Crafted",
"Silver Bracelets Crafted",
"Crafting Failed",
"Sell Items?",
"Destroy Items?",

"Equipment",
"Medals",
"Unit",
"Battle Support",

"Weapons",
"Ranged Weapons",
"Armour",
"Shields",
"Silver Bracelets",
"Craft weapons that can be equipped to a unit, increasing their attack strength.",
"Craft ranged weapons than can be equipped to a unit, increasing their ranged attack strength.",
"Craft armour that can be assigned to a unit, increasing their defence.",
"Craft shields that can be assigned to a unit, increasing their defence.",
"Craft Silver Bracelets that can be traded for support in battle (Veteran Tactician, Fire Arrows, Field Blacksmith or Mercenaries).",
"Items to be Crafted",
"Crafting Material",
"Crafting Stage {0} / {1}",
"Weapon Quality",
"Ranged Weapon Quality",
"Armour Quality",
"Shield Quality",
"Medal Quantity",
"Unit XP",
"Silver Bracelet Quantity",
"Scrap Metal",
"Normal",
"Good",
"Perfect",

"Select a unit to equip",
"Unit XP",
"Number of uses",
"Quantity",
"Congratulations! The Javelin Throwers have been added to your Army Setup.",
"Congratulations! The Macemen have been added to your Army Setup.",
"Congratulations! The Axemen have been added to your Army Setup.",
"Congratulations! The Great Sword Knights have been added to your Army Setup.",
"Congratulations! The Great Axe Knights have been added to your Army Setup.",
"Congratulations! The Knights Cavalry have been added to your Army Setup.",
"Congratulations! The Composite Bow Archers have been added to your Army Setup.",
"Congratulations! The Crossbowmen have been added to your Army Setup.",
"Congratulations! The Mangonel has been added to your Army Setup.",
"Congratulations! The Trebuchet has been added to your Army Setup.",
"Congratulations! With these bracelets, the Veteran Tactician, Fire Arrows, Field Blacksmith or Mercenaries can be utilised in battle without spending Gold.",
"Unfortunately, your Workers only managed to craft some scrap metal.",
"Are you sure you want to sell these items?",
"You Receive",
"Are you sure you want to destroy the items you are currently crafting? Resources spent so far will not be returned.",
"Craft",
"Master Craft",
"Destroy",
"Sell",
"Sell {0}",
"Congratulations! You can now utilise Battle Support by using these bracelets.",
"Silver Bracelets crafted",
"Silver Bracelets",
"Equip",
"You currently have no units to apply these crafted items to.",
"Select a unit in order to equip the crafted items.",
"You can't destroy crafted items",
"Unable to Craft as crafting is complete",
"Unable to Master Craft as crafting is complete",
"Replace Worker",
"Craftsman",
"Peasant",
"Retires in:",
"Do you want to replace this Worker?",
"Replace Craftsman",
"Replace Peasant",
"Insufficient Craftsmen",
"Insufficient Peasants",
"No Craftsmen to replace",
"No Peasants to replace",
"The Craftsmen have not worked long enough to be replaceable",
"The Peasants have not worked long enough to be replaceable",
"Train Peasants",
"Available Peasants",
"Select number of Peasants to train",
"You receive",
"Train",
"Can't set Peasant number any lower",
"Insufficient Peasants",
"Grasswell", "Wedgeford", "Brookshire", "Leythorpe", "Avamore",
"Building Unlocked",
"Unit Unlocked",
"Battleground Unlocked",
"New Quests",
"New Feature",
"New Region",
"Watchtower Active",
"Gold Reward",
"Unit Slot Unlocked",
"Portrait Item Unlocked",
"Coat of Arms item unlocked",
"This feature has been added to your portrait options, you can use it to change your appearance.",
"Lord level Gained",
"Master Unlocked",
"Masters Unlocked",
"Medal Gained",
"Dueling Rank Increased",
"Code Redeemed",
"New Feature",
"Castle",
"Barracks",
"Quarry and Landfill Site",
"Church",
"Slums",
"Mansions",
"Tavern",
"Archery Range",
"Market",
"Stable",
"Harbour",
"Workshop",
"Sheep Farm",
"Knights' Manor",
"Cattle Farm",
"Crafting",
"Macemen",
"Axemen",
"Crossbowmen",
"Trebuchet",
"Great Sword Knights",
"Mangonel",
"Great Axe Knights",
"Composite Bow Archers",
"Knights Cavalry",
"Battle Quests",
"Daily Quests",
"Army Setup ",
"Order Setup",
"Missions",
"Challenging Missions",
"Brutal Missions",
"Duel",
"Region 2",
"Region 3",
"Region 4",
"Region 5",
"Region 6",
"Gold",
"Unit Slot",
"Skull Cap / Hood",
"Acorn",
"Keys",
"Arrows",
"Swan",
"Crow",
"Maces",
"Stag",
"Axes",
"Crossed Swords",
"Scarlet",
"Black",
"Orange",
"Priest, Overseer and Foreman",
"Minstrel",
"Surveyor",
"Old Sea Captain",
"Recruiting Sergeant",
"Town Planner",
"Carpenter",
"Ferryman",
"Master Brewer",
"Pict Warchief",
"Gambler",
"Knight Instructor",
"Irrigation Master",
"Preacher",
"Tool Maker",
"Bishop",
"Dueling Rank {0}",
"Coat of Arms",
"Masters",
"Silver Medal",
"Gold Medal",
"Redemption Rewards",
"Tracking",
"Your coat of arms represents your family and appears on flags and banners in the realm and on shields during battle.",
"The Quarry and the Landfill Site work as a pair. The Quarry mines the terrain for Stone and deposits leftover soil at the Landfill Site.",
"Churches house holy artefacts that will enable you to give special Orders to your troops. ",
"The Slums mainly house Peasants, with the odd Craftsman choosing to stay there. They may be a bit ramshackle but they have the advantage of being constructable on sand.",
"Mansions bring an element of class to our town and mainly attract Craftsmen.",
"Most customers who frequent the Tavern pay with Silver but some wealthy patrons pay with Gold. The more Taverns that are connected, the greater the chance of receiving Gold as payment (Travellers Bonus).",
"The Market allows us to trade resources. The more Markets we have, the better the exchange rate. ",
"The Harbour allows our people to catch fish in deep water.",
"Sheep can either be sheared, for Crafting Material, or butchered for Food.",
"Cattle can be skinned for Crafting Material or they can be sold for Honour (with a chance of gaining Gold).",
"The Barracks will allow us to recruit:",
"Swordsmen",
"Spearmen",
"Macemen",
"Axemen",
"The Archery Range will allow us to recruit:",
"Longbow Archers",
"Javelin Throwers",
"Composite Bow Archers",
"Crossbowmen",
"The Stable will allow us to recruit:",
"Light Cavalry",
"Medium Cavalry",
"Knights Cavalry",
"The Knights' Manor will allow us to recruit:",
"Longsword Knights",
"Greatsword Knights",
"Greataxe Knights",
"The Workshop will allow us to recruit:",
"Ballista",
"Mangonel",
"Trebuchet",
"The Castle acts as a seed for creating new towns by supporting the construction of residences, producers and military buildings. From it, you can recruit advisors to aid you and even train Peasants into Craftsmen. It also keeps a record of the number of Workers you have.",
"Macemen come into their own when up against units wearing soft armour, such as leather and chain mail.",
"Axemen are able to cut through thick armour, making them ideal when up against heavily armoured troops.",
"The Crossbowmen are a versatile unit, able to attack from range as well as hold their own in melee combat. They can only fire straight ahead or either side of them.",
"A basic but effective weapon, the Trebuchet hurls a large boulder that crushes any soldiers unfortunate enough to be where it lands.",
"Knights wielding mighty great swords. They lack shields but they're stronger than any other unit when it comes to cutting through footmen.",
"The Mangonel hurls a fire pot which ignites a large area. Highly effective against lightly armoured units.",
"The Greataxe Knights are the perfect unit to deal with heavily armoured foes, like other knights. ",
"The Composite Bow Archers have a shorter range than the Longbow Archers but they make up for it by firing faster.",
"With their thick armour and long swords, these mounted knights are your best choice when attacking other riders.",
"Battle worthy adversaries that will push your troops to their limits and earn Gold by completing questlines.",
"Earn Gold by completing a new quest each day.",
"Put your army to the test by accepting Missions. The harder the Mission, the more experience your troops will gain and the more resources and Honour you'll earn. ",
"Challenging Missions are now available.",
"Brutal Missions are now available.",
"The Army Setup menu allows you to manage your army by adjusting its composition, upgrading units and healing wounded troops.",
"The Order Setup menu allows you to view your Orders and choose which ones you'd like to use in battle.",
"Go head to head against rival lords to earn resources and experience for your troops.",
"The bridge, which once led to Grasswells border, was ordered to be demolished by Lord Tarkwin, as he hoped to slow the advancement of potential invaders. This proved effective but it also angered the local merchants as one of their main trade routes was lost.",
"Create your Portrait",
"Choose your name ",
"An additional unit slot in your army",
"You could not find a more idyllic location for both farming and fishing than Wedgeford. The lakes deep water is perfect for schools of fish to thrive and the pristine water allows for bountiful harvests.",
"Create your Coat of Arms",
"An additional unit slot in your army",
"The mountainous region of Brookshire gained it's name from all of the brooks and rivers that meander their way through it. Due to the relative lack of flat plains for crops, the regions main tradable exports are Wood and Stone.",
"An additional unit slot in your army",
"The Leythorpe falls were formed after a dam, which was holding back flood water from Avamore, was sabotaged. Many lives were lost and the region never fully recovered.",
"An additional unit slot in your army",
"By reclaiming Avamore, the kingdom has been restored. Avamores dense forests provide ample amounts of Wood and the river forms a natural barrier against Raiders.",
"The Grasswell Watchtower is now active.",
"The Wedgeford Watchtower is now active.",
"The Brookshire Watchtower is now active.",
"The Leythorpe Watchtower is now active.",
"The Avamore Watchtower is now active.",
"You receive {0} Gold.",
"A new unit slot has been unlocked for your Army Setup. You can now assign an additional unit.",
"New Headwear for your Portrait has been unlocked.",
"A new customisation for your Portrait has been unlocked.",
"A new crest for your Coat of Arms has been unlocked.",
"A new colour for your Coat of Arms has been unlocked.",
"Masters provide a range of beneficial effects that will aid you greatly. The only catch is that before they will work for you, you must first fulfil their demands.",
"Unit equipment, medals, unit banners and battle support can now be crafted using a Blacksmith.",
"Track beasts hiding in the trees. The higher the number displayed after tracking, the further away the beast is (\"X\" means it's out of range).",
"Complete \"Bargain Hunt\" to access the Watchtower",
"Complete \"Code of Chivalry\" to access the Watchtower",
"Complete \"Gatherer\" to access the Watchtower",
"Complete \"Collector\" to access the Watchtower",
"Complete \"Hoarder\" to access the Watchtower",
"Reach Lord level {0} to unlock",
"Not available yet",
"Not available yet",
"You have conquered a new region",
"Congratulations! You've increased your Dueling Rank.",
"Congratulations! You've gained a medal.",
"This Church must be Rank 3 to start a Pledge",
"Reach Lord level {0} to unlock a Master for this building",
"Congratulations! Your code has unlocked the following rewards:",
"{0} Crest",
"Spring",
"Summer",
"Autumn",
"Winter",

"Season Effect",
"Wheat Fields grow {0}",
"Trees and Grass grow {0}",
"The Quarry prospects and mines {0}",
"Construction is {0}",
"The Tavern produces <SilverSmall> {0}",
"Butchering Sheep provides {0} <FoodSmall>",
"Water evaporates faster, beware of droughts!",
"The Blacksmith produces <SilverSmall> {0}",

"Crops grow {0}",
"Trees grow {0}",
"The Quarry prospects and mines {0}",
"Grass grows {0}",
"The Tavern produces <SilverSmall> {0}",
"Butchering Sheep provides {0} <FoodSmall>",
"It's the rainy season, watch out for floods!",
"The Tavern produces <SilverSmall> {0}",
"The Quarry prospects and mines {0}",
"Butchering Sheep provides {0} <FoodSmall>",
"Wheat Fields grow {0}",
"Construction is {0}",
"Trees grow {0}",
"Grass grows {0}",
"The water has frozen but the thin ice can be cleared",
"Fish can be caught without a Harbour",
"The Blacksmith and Tavern produce <SilverSmall> {0}",

"Construction is {0}",
"Butchering Sheep provides {0} <FoodSmall>",
"Wheat Fields {0}",
"Trees and Grass freeze and {0}",
"The Quarry prospects and mines {0}",
"much slower",
"slower",
"faster",
"much faster",
"much less",
"less",
"more",
"much more",
"decay",
"stop growing",
"Fortune Teller",
"The seasons, like your fortune, are able to change. All you need to do is choose a card then cross my palm with Gold.",
"Merlinus",
"Spring",
"Summer",
"Autumn",
"Winter",
"Choose a card",
"You must first choose a card",
"Upgrade",
"Requirements",
"Militia can be upgraded to Rank {0}",
"Town buildings can be upgraded to Rank {0}",
"{0} more town buildings can be constructed",
"{0} more Walls can be constructed",
"{0} more Workers can be recruited",

"Connected to {0} Rank {0} towns",
"Town contains {0} Walls",
"Produces {0} more <SilverSmall>",
"Town contains a Rank {0} Castle",
"Produces {0} more <SilverSmall>",
"x{0} Travellers Bonus",
"Town contains a Rank {0} Castle",
"Fishing provides {0} more <FoodSmall>",
"Fish {0} schools of Fish at a time",
"Town contains a Rank {0} Castle",
"Harvest {0} Wheat Fields at a time",
"Harvesting provides {0} more <FoodSmall>",
"Increases tracking range by {0} hex",
"Fell {0} Trees at a time",
"Felling provides {0} more <WoodSmall>",
"Increases tracking range by {0} hex",
"Mine {0} Deposits at a time",
"Mining provides {0} more <StoneSmall> / <SilverSmall>",
"Mining provides {0} more <CraftingMaterialSmall> / <GoldSmall>",
"Shear / butcher {0} herds of Sheep at a time",
"Shearing provides {0} more <CraftingMaterialSmall>",
"Butchering provides {0} more <FoodSmall>",
"Increases tracking range by {0} hex",
"Sell / skin {0} herds of Cattle at a time",
"Selling Cattle provides {0} more Honour",
"Skining provides {0} more <CraftingMaterialSmall>",
"Increases tracking range by {0} hex",
"{0} can be upgraded to Rank {1}",
"Town contains a Rank {0} Castle",
"{0} can be upgraded to Rank {1}",
"Town contains a Rank {0} Castle",
"{0} can be upgraded to Rank {1}",
"Town contains a Rank {0} Castle",
"{0} can be upgraded to Rank {1}",
"Town contains a Rank {0} Castle",
"{0} is upgraded to Rank {1}",
"Town contains a Rank {0} Castle",

"Daily Tribute",
"Gold Tribute",
"Honour Tribute",
"Craftsmen Tribute",
"Silver Tribute",
"Your people have rallied together to offer you a tribute of Gold.",
"Your people have held a celebration in your honour.",
"A group of Craftsmen have offered their services to you as tribute.",
"Your people have rallied together to offer you a tribute of Silver.",

"Choose a unit to recruit",
"This unit must be purchased before you can recruit them.",
"Only 1 of these units can be recruited.",
"Army Setup ",
"Unit",
"Attributes",
"XP",
"Status",
"Rank",
"Ready",
"Wounded",
"Detached",
"Unsupported",
"Rank {0} Barracks required",
"Rank {0} Archery Range required",
"Rank {0} Stable required",
"Rank {0} Knight's Manor required",
"Rank {0} Workshop required",
"Assigned",
"Militia",
"Soldiers",
"Artillery",

"Your army contains unsupported units. Upgrade their military buildings.",
"Your army must contain at least {0} non Artillery units",
"Your army cannot consist of just Artillery",
"Militia units cannot be customised",
"Artillery cannot be upgraded",
"Militia units can't be disbanded",
"Your units don't need to be healed",
"This unit doesn't need to be healed",
"No unit selected",
"Disband",
"Are you sure you wish to disband this unit? All XP and purchased equipment will be lost.",
"Are you sure you wish to disband this unit?",
"Remove Unit",
"This unit is detached from a military building",
"Unable to remove unassigned units",
"Upgrade Unit",
"Details",
"Deeds",
"Upgrades",
"Equipment",
"Status",
"Rank",
"Soldiers",
"Attributes",
"Skill",
"Equipped",
"Equippable",
"Purchasable",

"Or",
"Must be rank {0} to upgrade",
"This unit has reached the maximum rank",
"Insufficient XP",
"Can only upgrade 1 skill at a time",
"Must have {0} more upgrades to increase rank",
"You have already picked a skill for this unit ",

"Reinforced",
"Superior",
"Perfect",
"Equipped",
"Equip",

"Dagger",
"Long Sword",
"Spear",
"Mace",
"Axe",
"Great Sword",
"Great Axe",
"Short Sword",
"Long Bow",
"Composite Bow",
"Crossbow",
"Javelin",

"Small Shield",
"Medium Shield",
"Large Shield",

"Cloth",
"Soft Leather",
"Hard Leather",
"Chain Mail",
"Semi Plate",

"St. Andrew Medal",
"{0}% chance to increase Silver reward by 20",
"St. George Medal",
"+{0}% XP from battle victory for this unit",
"St. David Medal",
"{0}% chance to resist fear",
"St. Eustace Medal",
"{0}% chance to avoid being wounded",

"Attack",
"Increase the Attack attribute by 1",
"Defence",
"Increase the Defence attribute by 1",
"Charge",
"Increase the Charge attribute by 1",
"Ranged Attack",
"Increase the Ranged Attack attribute by 1",
"Rank",
"Increase the unit's Rank by 1. Adds {0} soldiers to the unit.",
"Increase the unit's Rank by 1.",

"Levies, on their own are relatively weak, due to their cloth armour and low strength. But they can be effective when supporting stronger troops.",
"Hunters are good for augmenting your army when lacking specialised ranged units but should not be relied upon to take down well armoured foes.",
"Swordsmen are an all-round unit that we can use to great effect against Spearmen and lightly armoured foes.",
"Axemen are able to cut through thick armour, making them ideal when up against heavily armoured troops.",
"Macemen come into their own when up against units wearing soft armour, such as leather and chain mail.",
"Spearmen are highly effective against mounted units but they will have a hard time against other footmen.",
"With their large shields and longswords, these knights are able to stand their ground better than most.",
"Knights wielding mighty great swords. They lack shields but they're stronger than any other unit when it comes to cutting through footmen.",
"The Greataxe Knights are the perfect unit to deal with heavily armoured foes, such as other knights. ",
"Although lightly armoured, Light Cavalry are more than capable of trampling unguarded Archers and melee units.",
"Medium Cavalry are a well-rounded mounted unit that are very good when pitted against footmen. Just be wary of Spearmen.",
"With their thick armour and longswords, these mounted knights are truly a force to be reckoned with.",
"Longbow archers have the longest range and are able to pierce heavy armour, but they fire less often than Composite Bow Archers.",
"The Composite Bow Archers have a shorter range than the Longbow Archers but they make up for it by firing faster.",
"The Crossbowmen are a versatile unit, able to attack from range as well as hold their own in melee combat. Unlike Archers, they can only fire straight ahead or to the sides. They can also fire through friendly units that are directly in front of them (and not engaged in melee combat).",
"Although their range is limited, the Javelin Throwers are the perfect unit for thinning out heavily armoured troops. Still, their javelins are easily blocked by shields.",
"Ballistas fire a volley of heavy bolts capable of impaling targets, no matter what armour they are wearing. It also has the advantage of avoiding friendly fire.",
"The Mangonel hurls a fire pot which ignites a large area. Highly effective against lightly armoured units.",
"A basic but effective weapon, the Trebuchet hurls a large boulder that crushes any soldiers unfortunate enough to be where it lands.",

"Precision",
"{0}% chance for arrows to ignore shields",
"Flurry",
"{0}% chance to quickly fire a second time",
"Grip",
"{0}% range increase",
"Fast Aiming",
"-{0} seconds to take aim",
"Sprint",
"{0}% faster to reach charge top speed",
"Endurance",
"Charge top speed lasts {0}% longer ",
"Sustain",
"{0}% chance to survive a melee or ranged attack",
"Frenzy",
"{0}% attack bonus after performing a kill ",
"Aimed Strike",
"{0}% chance to ignore enemy armour",
"Stun",
"{0}% chance to stun an enemy unit",
"Frightening",
"{0}% chance to strike fear into an enemy unit",
"Unshakable",
"{0}% chance to resist fear ",
"Dodge",
"{0}% chance to avoid a killing blow",

"The Barracks supporting this unit must be rank {0}",
"The Archery Range supporting this unit must be rank {0}",
"The Stables supporting this unit must be rank {0}",
"The Knight's Manor supporting this unit must be rank {0}",
"Must have a rank {0} Castle",

"Rally",
"Rider Brotherhood",
"Feather Brotherhood",

"Precision",
"Flurry",
"Wild Shot",

"Enrage",
"Critical Strike",
"Battle Cry",

"Invictus",
"Spear Wall",
"Saviours",

"Returns up to {0} soldiers to this unit.",
"Returns 1 rider to this unit and 1 rider to all your other cavalry units.",
"Returns 1 rider to this unit and 1 rider to all your other cavalry units. It also refreshes the 'Move' action.",
"Returns 2 riders to this unit and 1 rider to all your other cavalry units. It also refreshes the 'Move' action.",
"Returns 2 archers to this unit and 2 archers to all your other archer units",
"Returns 2 archers to this unit and 2 archers to all your other archer units. It also refreshes the 'Fire' action.",
"Returns 3 archers to this unit and 2 archers to all your other archer units. It also refreshes the 'Fire' action.",

"Ignores the target unit's shields and avoids friendly fire for {0} seconds.",
"Fires 1 quick volley of arrows at the current target.",
"Fires 2 quick volleys of arrows at the current target.",
"Fires 2 quick volleys of arrows at the current target and refreshes the 'Fire' action.",
"Remove range restriction for {0} seconds.",
"Increase the unit's attack by {0} for {1} seconds.",
"Ignores the armour of the target for {0} seconds.",
"{0}% chance to strike fear in a melee opponent.",
"Protects from all melee and ranged attacks for {0} seconds.",
"Protects from all charge and melee attacks for {0} seconds.",
"Swap positions with a friendly unit in front of you (in melee combat) and gain a +{0} defence bonus for {1} seconds.",

"Reset Skill",
"Reset Skill?",
"Are you sure you wish to reset this unit's skill. XP used to upgrade it will be lost.",
"Portrait",
"Gender",
"Hair",
"Hair Colour",
"Face",
"Head Wear",
"Facial Hair",
"Clothes",
"Background",
"You have selected customisation items which must first be purchased",
"No changes to apply",
"Male",
"Youthful",
"Stern",
"World-weary",
"Weathered",
"Noble",
"Sly",
"Pensive",
"Heavily Scarred",
"Burnt",
"Well Fed",
"Scarred",
"Serious",
"Mild",
"Jovial",
"Aged",
"Innocent",
"Shaved",
"Messy",
"Balding",
"Side Parting",
"Receding",
"Bald",
"Neat",
"Flowing",
"Curly",
"Shaved Sides",
"Short",
"Combed Back",
"Casual",
"Blonde",
"Straw",
"Brown",
"Dark Brown",
"Black",
"Dark Grey",
"Grey",
"Red",
"Skull Cap",
"Ornate Helm",
"Ornate Helm/Chain Mail",
"Crown",
"Crown/Chain Mail",
"Chain Mail",
"Nasal Helm",
"Nasal Helm/Chain Mail",
"Moustache/Goatee",
"Stubble",
"Trimmed Beard",
"Unkempt Beard",
"Short Beard",
"Goatee",
"Side Burns",
"Moustache",
"Red Robe",
"Blue Tunic",
"Red Tunic",
"Tan Tunic",
"Leather Jerkin",
"Chain Mail Vest",
"Hooded Robe",
"Blue and Red Tunic",
"Green robe/Leather Jerkin",
"Armour/Fur Cloak",
"Orange Robe/Fur Cloak",
"Red Vest/Fur Cloak",
"Leather Tunic/Fur Cloak",
"Blue Robe/Chain Mail",
"Green Tunic",
"White Tunic",
"Yellow Tunic",
"Brown Robe",
"Armour",
"Dark Green Tunic",
"Purple Robe",
"Female",
"Innocent",
"Jovial",
"Noble",
"Sly",
"Calm",
"Well Fed",
"Pensive",
"Knowing",
"Cunning",
"Serene",
"Tense",
"Scarred",
"Burnt",
"Short",
"Bun",
"Braids",
"Ponytail",
"Curls",
"Up Braids",
"Blonde",
"Straw",
"Brown",
"Dark Brown",
"Black",
"Dark Grey",
"Grey",
"Red",
"Hood",
"Hennin",
"Turret Hat",
"Crespine",
"Crown",
"Iron Helmet",
"Ornate Helm",
"Nasal Helm",
"Blue Gown",
"Blue Tunic/Fur Cloak",
"Brown Tunic/Fur Cloak",
"White Robe",
"Armoured Jerkin",
"Orange Gown",
"Green Tunic/Fur Cloak",
"Armour",
"Red Robe",
"Leather Jerkin",
"Red Gown/Fur Cloak",
"Chain Mail",
"Green robe/Leather Jerkin",
"Armour/Fur Cloak",
"White Tunic",
"Green Hooded Vest",
"Brown Robe",
"Dark Red Robe",
"Red Drape",
"Green Drape",
"Blue Drape",
"Red Tapestry",
"Green Tapestry",
"Blue Tapestry",
"Crypt",
"Dark Crypt",
"Forest",
"Forest at Night",
"Fireplace",
"Tower",
"Tower at Night",
"None",

"Win 100 battles",
"Conquer all regions",
"Complete all Realm Quests",
"Win a Campaign",
"Achieve Duelling Rank 1",
"Rank in the top 30% for a Challenge Map",
"Complete all Quests",
"Win a Challenge Map",

"Coat of Arms",
"Background",
"Primary Colour",
"Secondary Colour",
"Crest",
"Crest Colour",
"Crest Position",
"Preview",
"You have selected customisation items which must first be purchased",
"Plain",
"Quarterly",
"Per Saltire",
"Sinister",
"Per Bend",
"Per Bend Indented",
"Per Fess",
"Per Fess Engrailed",
"Per Pale",
"Chief",
"Chevron Reversed",
"Per Chevron",
"Chevron",
"Ente en Pointe",
"Pale",
"Two Pallets Gules",
"Fess",
"Two Bars Gules",
"Bend",
"Bendlets Gules",
"Bend Sinister",
"Bendlets Gules Sinister",
"Barry of 4",
"Barry of 6",
"Barry of 8",
"Saltire",
"Cross",
"Gyronny of 8",
"Gyronny of 12",
"Pall",
"Pall Reversed",
"White",
"Ash Grey",
"Charcoal Grey",
"Black",
"Yellow",
"Yellow Ochre",
"Orange",
"Scarlet",
"Deep Red",
"Maroon",
"Purple",
"Lilac",
"Sky Blue",
"Deep Blue",
"Navy Blue",
"Deep Green",
"Olive Green",
"Leaf Green",
"None",
"Acorn",
"Anvil",
"Arrows",
"Axes",
"Badger",
"Bear",
"Bear Head",
"Beaver",
"Boar",
"Boar Head",
"Castle",
"Clover",
"Compass",
"Crane",
"Crescent",
"Cross",
"Crossed Swords",
"Crow",
"Crown",
"Dragon",
"Eagle",
"Fish",
"Horse",
"Key",
"Keys",
"Lion",
"Lion Head",
"Maces",
"Rose",
"Snake",
"Stag",
"Star",
"Sun",
"Swan",
"Thistle",
"Wolf",
"Wolf Head",
"Wolfhound",
"Position 1",
"Position 2",
"Position 3",
"Position 4",
"Position 5",
"Position 6",
"Position 7",
"Position 8",
"Position 9",
"Position 10",
"Position 11",
"Position 12",
"Position 13",
"Position 14",
"Position 15",
"Position 16",
"Position 17",
"Position 18",
"Position 19",
"Position 20",
"Position 21",
"Position 22",
"Position 23",
"Position 24",
"Position 25",
"Position 26",
"Position 27",
"Position 28",
"Position 29",
"Position 30",
"Position 31",
"Position 32",
"Position 33",
"Position 34",

"Choose Your Name",
"Now that the painter has added the finishing touches to your portrait, how would you like to be known?",
"Please enter your name",
"This name is not available",
"This name is too short",
"Enter your name",

"Battlegrounds",
"Missions",
"Duel",
"Challenge",
"Campaign",
"Missions",
"Mission Selection",
"No more missions are available",
"Please wait {0} to change the mission again",
"Quests cannot be changed",
"Easy",
"Normal",
"Challenging",
"Brutal",
"Insane",
"Difficulty",
"Rewards",
"Opposing Army",
"No XP",
"Low XP",
"Medium XP",
"High XP",

"Duel",
"Search",
"Abort",
"Duel rival lords for riches and glory",
"Looking for opponent...",
"Failed to find opponent",
"Opponent found",
"Starting battle in:",
"Victory",
"Defeat",
"Reward",
"Surrendered",
"Wounded Units",

"Duel Result",
"Silver medal acquired",
"Gold Medal acquired",
"Silver medal lost",
"Gold medal lost",
"Rank up ({0})",
"Rank down ({0})",
"Held Rank ({0})",
"You defeated {0}",
"{0} defeated you",
"You surrendered to {0}",
"{0} surrendered to you",
"No units are wounded in Friendly Duels",

"Kingdom Archive",
"Next entry in",
"{0} Days",
"{0} Hours",
"Saint Protector",
"Champion",
"Made {0} Pledges",
"Won {0} Duels at Rank {1}",
"Details",
"Saint Protector",
"Champion",
"Best performance this entry",
"Best all-time performance",
"Pledges made this entry",
"Most pledges made ",
"Pos.",
"Lord Name",
"Pledges",
"Rank",
"Won",
"Prize",
"Prizes are awarded at the end of each Archive Entry.",
"Samson",
"Dorathia",
"Donestan",
"Collette",
"Dumphey",
"Winnifred",
"Austyn",
"Loretta",
"Waldorf",
"Mable",
"Rowley",
"Gabriella",
"Ethelbert",
"Sabine",
"Percevale",
"Gwen",
"Hamlin",
"Kateline",
"Humphrey",
"Peggy",
"Champion Prize",
"{0} Place",
"1st",
"2nd",
"3rd",
"4th",
"5th",
"6th",
"7th",
"8th",
"9th",
"10th",
"For becoming the {0} greatest Champion you have been rewarded with Gold.",
"Saint Protector Prize",
"For becoming the {0} greatest Saint Protector you have been rewarded with Gold.",
"Kingdom Archive Entry",
"This Archive Entry has come to an end and a new Entry begins. Lord {0} and {1} have earned the titles of 'Saint Protector' and 'Champion' of the realm.",
"This Archive Entry has come to an end and a new Entry begins. Lord {0} has earned the title of 'Saint Protector' and 'Champion' of the realm.",
"Cathedral Commissioned",
"Cathedral",
"The Pope has recognised your dedication to the Christian faith and has commissioned a Cathedral to be built in your honour.",

"Friends",
"Friends List",
"Lord level",
"Duel Rank",
"Friend",
"Online",
"Offline",
"Pending",
"In battle",
"Friend Request",
"No friends",

"Remove Friend",
"Remove",
"Add Friend",
"Friendly Duel",
"Visit Realm",
"Add Friend",
"Enter the name of the lord that you would like to add as a friend:",
"Enter Lord Name",
"Friend Request",
"You have received a request to become friends with:",
"Lord level",
"Duel Rank",
"Block",
"Decline",
"Accept",
"Remove Friend",
"Are you sure you wish to remove {0} from your friends list?",
"Block Lord",
"Are you sure you wish to block {0} from sending you further requests?",
"Requests Blocked",
"Request Declined",
"Duel Request",
"{0} has challenged you to a Friendly Duel. Do you accept?",
"Now waiting for {0} to respond to your request",
"Accept",
"Decline",
"Not Ready",
"Time Left",

"Redeem Code",
"Redemption codes can be used to unlock resources and customisation items. Look out for redemption codes on:",
"Please enter your redemption code",
"Enter code",
"Facebook",
"Forum",

"Levies", "Hunters", "Saxon Mercenaries", "Swordsmen", "Macemen", "Axemen", "Spearmen", "Longsword Knights", "Greatsword Knights", "Greataxe Knights", "Light Cavalry",

"Medium Cavalry", "Knights Cavalry", "Longbow Archers", "Composite Bow Archers", "Crossbowmen", "Javelin Throwers", "Ballistas", "Mangonel", "Trebuchet",

"Marauders", "Poachers", "Deserters", "Plunderers", "Viking Axemen", "Viking Swordsmen", "Viking Archers", "Viking Hunters", "Viking Lords",

"Pict Hunters", "Pict Lords", "Pict Warriors", "Bandit Invaders", "Small Pict Army", "Small Invader Army", "Small Viking Army", "Pict Invaders",

 "Bandit Swarm", "Viking Invaders", "Rebel Invaders", "Invader Army", "Mercenary Invaders", "Pict Invader Swarm", "Invader Horde", "Viking Invader Horde", "Pict Invader Horde", "Large Invader Army",

"Large Viking Army", "Dark Cult Invaders", "Small Bandit Raid", "Small Viking Raid", "Small Raider Army", "Small Pict Raid", "Viking Raiders", "Bandit Raiders", "Raider Army", "Rebel Raid",

 "Pict Raiders", "Bandit Raider Swarm", "Viking Raider Swarm", "Brotherhood Raiders", "Large Raider Army", "Mercenary Raiders", "Viking Raider Horde", "Large Pict Raid", "Dark Cult Raiders",

"Raiders", "Invaders",

"Invaders Attack!", "Raiders Attack!", "Land Looted", "Castle Looted", "Time Left",

"Invader Loot", "Raider Loot",

"Raiders want to loot your Castle and will destroy any buildings in their way. If they succeed, they will steal {0}% of your resources (not Gold). To repel them, you must defeat them in battle or pay tribute.",

"Invaders are looting the land and If they are not stopped, they will steal {0}% of your resources (not Gold). To repel them, you must defeat them in battle or pay tribute.",

"Invaders have appeared in our realm and have begun looting the land. If they are not stopped, they will steal {0}% of your resources (not Gold). To repel them, you must defeat them in battle or pay tribute.",

"Raiders have appeared in our realm. They want to loot your Castle and they will destroy any buildings in their way. If they succeed, they will steal {0}% of your resources (not Gold). To repel them, you must defeat them in battle or pay tribute.",

"Unfortunately, Invaders have succeeded in looting your land. They took:",

"Unfortunately, Raiders have succeeded in looting your Castle. They took:",

"Artefacts",

"Choose an Artefact",

"Lance of Longinus", "Crown of Thorns", "Fragment of the True Cross", "Iron Crown of Lombardy", "Holy Robe", "Holy Chalice", "Holy Nail", "Veil of Veronica", "Phial of the Holy Blood",

"The Lance of Longinus pierced the side of Jesus on the cross. Its influence will allow our troops to use:",

"The crown placed on Jesus' head by Roman soldiers to mock Christ and his sovereignty. Its influence will allow our troops to use:",

"A fragment of the true cross used to crucify Jesus. Its influence will allow our troops to use:",

"A circlet of gold fitted around an iron band, beaten out of a nail of the True Cross. Its influence will allow our troops to use:",

"The robe worn by Jesus before his crucifixion. Its influence will allow our troops to use:",

"The chalice used by Jesus at the Last Supper. Its influence will allow our troops to use:",

"A nail used to crucify Jesus upon the cross. Its influence will allow our troops to use:",

"A cloth used to wipe the sweat from Jesus' brow as he carried the cross. Its influence will allow our troops to use:",

"A phial of Holy Blood collected by Joseph of Arimathea. Its influence will allow our troops to use:",

"Take Aim", "Swarm", "War Cry", "Overwhelm", "Shield Wall", "Reinforce", "Slay Them All", "Scout", "Last Stand",

 "Improves the ranged attack of a unit and prevents friendly fire.",

"Disrupt an enemy unit with a swarm of hornets.",

"Strikes fear in an attacking enemy unit.",

"Instantly refreshes Orders and unit actions.",

"Shield bearing unit is invulnerable to melee and ranged attacks.",

"Add men to a depleted unit over time.",

"Increases the melee strength of a unit.",

"Increase ranged and Artillery damage against a marked enemy unit.",

"The remnants of a unit become invulnerable to melee attacks.",

"Pledge Resources",
"Pledges Made",
"Order Bonus",
"Pledge Cost",
"Pledge Time Remaining",
"Show your commitment to the Christian faith by pledging your resources. As your pledges rise, so shall the grandeur of your Church and the effectiveness of your Orders.",
"All Order cooldowns reduced by {0}%",
"Order Setup",

"Available Orders",
"Selected Orders",
"Rank",
"Locate Church",
"Order Details",
"Remove Order",

"Enhances the melee strength of a unit by boosting their attack and defence.",

"Protects the last few soldiers in a unit by making them invulnerable to melee attacks for a short time.",

"Strikes fear in an attacking enemy unit, which has a chance to make soldiers flee from the battlefield.",

"Returns soldiers to a depleted unit over time.",

"Distracts a unit with hornets, so they are unable to move or attack.",

"Shield bearing units become invulnerable to melee and ranged attacks for a short time.",

"Improves the ranged attack of a unit and prevents friendly fire.",

"Mark an enemy unit that will take increased damage from Artillery and ranged attacks.",

"Instantly refreshes the cooldown of Orders and unit actions.",

"+{0} to attack and defence", "+{0} to attack and defence", "+{0} to attack and defence",

"{0} soldiers are invulnerable to melee attacks", "{0} soldiers are invulnerable to melee attacks", "{0} soldiers are invulnerable to melee attacks",

"{0}% chance for soldiers to flee", "{0}% chance for soldiers to flee", "{0}% chance for soldiers to flee",

"Add {0} soldiers to a depleted unit over time", "Add {0} soldiers to a depleted unit over time", "Add {0} soldiers to a depleted unit over time",

"Hornets distract a unit for {0} seconds", "Hornets distract a unit for {0} seconds", "Hornets distract a unit for {0} seconds",

"Shield bearing unit is invulnerable for {0} seconds", "Shield bearing unit is invulnerable for {0} seconds",  "Shield bearing unit is invulnerable for {0} seconds",

"+{0} to ranged attack", "+{0} to ranged attack", "+{0} to ranged attack",

"+{0} to ranged attacks on marked unit", "+{0} to ranged attacks on marked unit", "+{0} to ranged attacks on marked unit",

"Overwhelm cooldown is {0} seconds", "Overwhelm cooldown is {0} seconds", "Overwhelm cooldown is {0} seconds",

"Construct a Church to acquire this Order",

"Game Menu",
"Register",
"Log Out",
"Exit Game",
"Options",
"Tech Support",
"Forums",
"Rate the Game",
"Options",
"Screen Resolution",
"Music",
"Quality",
"Language",
"Sound Effects",
"Screen Resolution",
"English",
"French",
"Italian",
"German",
"Spanish",
"Very Low",
"Low",
"Medium",
"High",
"Very High",
"Full Screen",
"V-Sync",
"Credits",
"EULA",
"Legal",
"Do you wish to keep these changes?",
"Terms of Service",
"Privacy Policy",
"NDA",
"Demolish",
"Are you sure you wish to demolish this building?",
"- Demolishing a Castle will cause all town buildings connected to it to slowly turn to ruin.",
"WARNING!",
"Refund",
"{0}% of building cost",
"{0}% of building cost (Advisor)",
"Lord Tarkwin", "Lady Evelyn", "Lord Corbon", "Lord Danvers", "Lord Mallory",

"Pay Tribute",
"Or",
"Use Renown",
"Pay Tribute",
"Use Renown",
"Win a Mission of Challenging difficulty or higher",
"Obtain Dueling rank {0} or better",
"Complete 'The Rabunhood Rebellion' Battle Quest",
"Fulfil {0} Master demands",
"Merchant Guild",
"Starter Pack",
"Stack of Gold", "Pouch of Gold", "Bag of Gold", "Coffer of Gold", "Chest of Gold",
"Advisor for 7 days",
"Your transaction is being processed.",
"The Merchant Guild is currently unavailable.",
"The transaction has failed, please try again.",
"Gold Purchased",
"Starter Pack Purchased",
"Gold Purchased",
"Starter Pack",
"Congratulations! The Gold has been added to your reserve.",
"Congratulations! You've acquired the following items:",
"This game is in Closed Beta. Your game progress, including the in-game balance of Gold, will be reset at the end of the Closed Beta phase. We will refund any transactions made during Closed Beta back to the Steam Wallet, within a reasonable period of time, following the end of Closed Beta.",
"Redeem Code",
"Friend Bonus",
"Gold Bonus",
"Your friend {0} has purchased {1} Gold, so you receive {2} bonus Gold.",
"Rate the Game",
"Thank you for playing Total War Battles: KINGDOM. Please take a moment to rate the game.",
"Rate",

"Daily Quest",
"You have 24 hours to complete this new quest:",

"Reward",
"Time Left",

"Thirst for Battle",
"Duellist",
"A Test of Strength",
"Tough Times",
"Pushed to the Limit",
"Slayer",

"Knight Mare",
"Close Combat",
"Out of Order",
"Disarmed",

"Win 3 battles (Challenging +)",

"Win 2 Duels",

"Complete a Mission (Normal +)",

"Complete a Mission (Challenging +)",

"Complete a Mission (Brutal +)",

"Slay 20 units (Challenging +)",

"Win 1 battle - No Cavalry (Challenging +)",

"Win 1 battle - No ranged units (Challenging +)",

"Win 1 battle - No Orders (Challenging +)",

"Win 1 battle - No Knights (Challenging +)",

"Master of Coin",
"Food for Thought",
"Branching Out",
"Can You Dig It?",
"Recruitment Drive",
"Water Under the Bridge",
"Keep em' Out",
"Raw Hide",
"Moovin' On Up",
"Ewe Can Do It",
"Shear Delight",
"Simply Divine",
"Forestry",
"Gone Fishin'",
"Raise It Up",
"Low Lands",
"Rubble Trouble",
"Try Your Luck",
"A Warm Bed",
"Make a Deposit",
"Training Day",
"Getting Strong Now",
"Gaining an Edge",

"Collect 200 Silver",
"Collect 200 Food",
"Collect 200 Wood",
"Collect 200 Stone",

"Recruit 5 Workers",

"Build a 3 segment Bridge",

"Build 10 Walls",
"Skin 3 herds of Cattle",
"Milk 3 herds of Cattle",
"Butcher 3 herds of Sheep",
"Shear 3 herds of Sheep",
"Upgrade a Church to Rank 2",
"Plant 10 Trees",
"Trawl a school of Fish",
"Raise the terrain 10 times",
"Lower the terrain 10 times",
"Fill the Landfill",
"Set a Tavern's focus to 'Gambling'",
"Set a Tavern's focus to 'Brothel'",
"Use the Landfill 10 times",
"Upgrade a unit to Rank 2",
"Upgrade a unit to Rank 3",
"Buy 1 Battle Support",

"Masters",
"Assign Master",
"Demand Fulfilled",
"Title",
"Effect",
"Status",
"Demand",
"Applicable Buildings",
"Demands Fulfilled",
"Unfulfilled Demands",
"Assigned",
"Unassigned",
"Fulfilling demands",
"Demands not fulfilled",
"Assignable in:",
"Fulfil Demand",
"Locate",
"Assign Master",
"Unassign Master",

"Recruiting Sergeant",
"Surveyor",
"Surveyor",
"Overseer",
"Priest",
"Irrigation Master",
"Pict Warchief",
"Hunter",
"Shepherd",
"Old Sea Captain",
"Carpenter",
"Ferryman",
"Master Brewer",
"Gambler",
"Knight Instructor",
"Bishop",

"Sergeant Strong",
"Matthew Van Derlane",
"Matthew Van Derlane",
"Petyr of Castillon",
"Gabriel Ketting",
"Stefan of Germania",
"Bajoc of the North",
"Alberto of Iberia",
"Brian O'Shay",
"Captain Jack of Grover",
"Reginald the Carpenter",
"Brom son of Rogeric",
"Nicholas of Farlay",
"Henry Castillon",
"Sir Sandor Nagg",
"Dominic the holy",

"'Reinforce' brings back an additional footman",
"Not used anymore",
"Increase the chance to find Coal, Silver and Gold Deposits by {0}% when prospecting",
"Increase the rank of a military building by {0}",
"The Order cooldown is reduced by {0}% in the Church the Priest is assigned to",
"Wheat Fields around a Farm can grow on unfertile terrain",
"Able to recruit Pict Mercenaries for support in battle",
"Food gained from hunting Deer increased by {0}%",
"Increase the range of a Sheep/Cattle Farm by {0}",
"{0}% chance to gain Silver from catching Fish",
"{0}% chance to gain Silver instead of Wood when Felling",
"Other harbours connected by water to this one connect the 2 cities",
"Workers around the Tavern where the Master is assigned live {0}% longer",
"Increases the chance for this Tavern to generate Gold instead of Silver",
"The unit the Knight Instructor is assigned to gains +{0}% XP from battles",
"The Order cooldown is reduced by {0}% in the Church the Bishop is assigned to",

"Win {0} Duels in a row (rank 18 or above)",
"Have {0} active Markets",
"Have {0} Silver Deposits",
"Have {0} town buildings with a Neighbour Bonus",
"Have {0} Rank 2 Churches",
"Have {0} Wetlands",
"Defeat {0} Pict units in battles of Challenging difficulty or higher",
"Track down {0} beasts",
"Have {0} Sheep or Cattle",
"Have {0} Deep Water",
"Have {0} fully grown Trees",
"Have {0} town buildings next to Water",
"Have {0} fully grown Wheat Fields",
"Have a town connected to {0} others",
"Win {0} Duels in a row (rank 15 or above)",
"Win {0} brutal Missions with at least 6 rank 3 units assigned",

"After suffering a grievous wound in battle, Sergeant Strong was left unable to fight but found he excelled at training new recruits.",
"No one can read the landscape quite like Matthew, he has an uncanny ability to find the richest sources of stone.",
"No one can read the landscape quite like Matthew, he has an uncanny ability to find the richest sources of stone.",
"Petyr has a natural affinity for leadership, bringing out the best in those around him. Wherever he goes greatness follows.",
"Gabriel, dissatisfied with simply aiding those that enter his church, can often be seen blessing troops before battle and praying for the fallen afterwards.",
"Hailing from Germania, Stefan brings his knowledge of dowsing and irrigation, which has helped return acres of arid ground to fertile farmland.",
"Bajoc, fearsome warchief of a pictish clan, was captured during a raid on a northern settlement. To avoid being put to the sword, he offered his services as a mercenary. ",
"There is no beast alive that Alberto can't track and his skills with a bow are well renowned. He was caught hunting game on our land and has pledged his service, to avoid incarceration.",
"Brian O'Shay is the reigning champion of the annual harvest festival. His livestock are the envy of every Cattle and Sheep farmer in the land.",
"Captain Jack has spent in his whole life at sea, making him unequalled when it comes to navigating the water ways and catching fish.",
"Reginald was an adept woodcutter until he realised he could earn more from carving chess boards than felling trees. His sets now proudly adorn the finest homes in England.",
"Brom, son of the great Rogeric Fitzroy, captain of the king's navy, followed in his father's footsteps by marshalling the vessels that sail between our towns.",
"For the finest ale, there is no brewer in the land that comes close to matching Nicholas of Farlay. Under its influence, even the shiest patron has been known to burst into song.",
"Henry Castillon has the uncanny ability of always coming out on top. Be it dice, chess or backgammon, Henry rarely loses, making him the bane of gambling dens everywhere.",
"Sir Sandor once led your father's army. His fighting days are behind him, but his extensive knowledge of combat and warfare make him an invaluable instructor.",
"Those that attend Dominic's sermons come away feeling well rested and rejuvenated. His devotion to the Christian faith inspires others to do great deeds.",

"Honour", "Lord level Up", "Congratulations! You have raised your Lord level.",

"Quest Objective",
"King's Path Quest",
"Queen's Path Quest",

"Defeat the bandits",

"Win a Normal difficulty Mission",

"Harvest a Wheat Field",

"Have 3 active Blacksmiths",

"Recruit a ranged unit",

"Fell a Tree",

"Have 3 Churches",

"Have 3 Slums",

"Gain 60 Stone by mining",

"Gain a Worker",

"Recruit a Cavalry unit",

"Buy Battle Support",

"Win 3 Normal difficulty Missions",

"Conquer Grasswell",

"Have 6 units in your army",

"Choose a skill for a unit",

"Have 2 Castles",

"Have 2 connected towns",

"Upgrade Farm to Rank 2",

"Complete a Battle Quest",

"Upgrade Woodcutter to Rank 2",

"Gain 200 Food from Deer",

"Have 3 Mansions",

"Win a Challenging Mission",

"Upgrade Quarry to Rank 2",

"Have 2 active Taverns",

"Unearth a Stone Deposit",

"Have 30 Walls",

"Fill-in a Dam",

"Train Peasants into a Craftsman",

"Gain 200 Wood from Deadwood",

"Recruit an Artillery unit",

"Slay 25 units",

"Win 5 Normal Missions in a row",

"Discover a Tomb",

"Unearth a Coal Deposit",

"Track down a beast",

"Recruit a Knight unit",

"Harvest 15 Wheat Fields",

"Gain 250 Silver from battles",

"Enter a Duel",

"Unearth a Silver Deposit",

"Gain 200 Stone from Boulders",

"Have a Harbour",

"Gain 100 Food by fishing",

"Win 5 Challenging Missions",

"Conquer Wedgeford",

"Fell 15 Trees",

"Defeat an Invader",

"Make a Market exchange",

"Win a Challenging battle without using Orders",

"Defeat a Raider",

"Have a Cattle Farm",

"Have 3 full herds of Cattle",

"Skin 3 herds of Cattle",

"Have a Sheep Farm",

"Have 3 full herds of Sheep",

"Shear 3 herds of Sheep",

"Craft an Item",

"Have 30 Walls",

"Gain 200 Silver from Merchants",

"Have 9 units in your army",

"Have 5 active Markets",

"Slay 75 units",

"Win 3 Duels",

"Prospect 5 times",

"Win 3 Challenging battles in a row",

"Have a 3 segment Bridge",

"Unearth a Gold Deposit",

"Gain 25 Workers",

"Fulfil a Master demand",

"Win 3 Brutal Missions",

"Upgrade a Woodcutter to Rank 3",

"Have 25 buildings with a Neighbour Bonus",

"Upgrade Farm to Rank 3",

"Track down 5 packs of beasts",

"Harvest 25 Wheat Fields",

"Butcher 6 herds of Sheep",

"Conquer Brookshire",

"Upgrade Castle to Rank 2",

"Slay 125 units",

"Fell 25 Trees",

"Win 5 Duels",

"Sell 6 herds of Cattle",

"Have 60 Walls",

"Upgrade Quarry to Rank 3",

"Have 30 Wheat Fields on fertile terrain",

"Upgrade unit to Rank 2",

"Win a Challenging battle without Knights",

"Gain 500 Food from Deer",

"Gain 500 Silver from battles",

"Have 10 Rank 2 town buildings",

"Win a Challenging battle with 3 Artillery units",

"Gain 500 Wood from Deadwood",

"Gain 500 Food by fishing",

"Collect 10 Crafting Material",

"Prospect 15 times",

"Have 10 active Markets",

"Harvest 50 Wheat Fields",

"Win 5 Challenging battles in a row",

"Conquer Leythorpe",

"Upgrade unit skill to Rank 2",

"Shear 15 herds of Sheep",

"Gain 500 Stone from Boulders",

"Track down a beast within 5 tracks",

"Win a Challenging battle without ranged units",

"Fell 50 Trees",

"Pay tribute to a Raider or Invader",

"Gain 500 Silver from Merchants",

"Build 150 Walls",

"Win 3 Invader / Raider battles",

"Have 50 Trees on fertile terrain",

"Win 10 Duels",

"Sell 9 herds of Cattle",

"Win a Challenging battle without Cavalry",

"Fulfil 5 Master demands",

"Slay 200 units",

"Win 6 Brutal Missions",

"Collect 25 Crafting Material",

"Upgrade Castle to Rank 3",

"Gain 750 Stone by mining",

"Trade 2000 resources in 1 Market exchange",

"Harvest 100 Wheat Fields",

"Upgrade unit to Rank 3",

"Train 15 Craftsmen from Peasants",

"Upgrade unit skill to Rank 3",

"Conquer Avamore",

"Track down 10 packs of beasts",

"Win 50 Duels",

"Sell 15 herds of Cattle",

"Fell 100 Trees",

"Have 25 Rank 3 town buildings",

"Have 75 Wheat Fields on fertile terrain",

"Win 20 Challenging battles in a row",

"Have 250 Walls",

"Unearth 10 Gold Deposits",

"Slay 500 units",

"Win 25 Invader / Raider battles",

"Have 125 town buildings",

"Win 75 battles",

"Defeat the Bandits that have set up camp in our land.",

"Win a Mission of Normal difficulty or higher. Missions can be accessed from the 'Battlegrounds' menu.",

"Harvest a fully grown Wheat Field using a Farm.",

"Have 3 Blacksmiths that are fully manned by Workers.",

"Recruit a ranged unit from an Archery Range.",

"Fell a fully grown tree using a Woodcutter",

"Have 3 fully constructed Churches that are connected to a Castle.",

"Have 3 fully constructed Slums that are connected to a Castle.",

"Use the Quarry to mine 60 Stone from Stone Deposits.",

"Gain a Worker (Peasant or Craftsman) from your residences.",

"Recruit a Cavalry unit from a Stable.",

"Purchase either the Veteran Tactician, Field Blacksmith, Flaming Arrows or Mercenaries at the start of a battle.",

"Win 3 Missions of Normal difficulty or higher. Missions can be accessed from the 'Battlegrounds' menu.",

"Build a road from your town to the Grasswell Watchtower to access it. Then pay tribute or use renown to take the region.",

"Assign a unit to each of the 6 positions in your army.",

"Choose a skill for one of your units.",

"Have 2 fully constructed Castles.",

"Have 2 towns connected by road.",

"Have a Farm that's been upgraded to Rank 2",

"Complete a Battle Quest (including all sub-quests). Battle Quests can be accessed from the Battlegrounds menu.",

"Have a Woodcutter that's been upgraded to Rank 2",

"Deer can usually be found near trees. Gain 200 Food by hunting them.",

"Have 3 fully constructed Mansions that are connected to a Castle.",

"Win a Mission of Challenging difficulty or higher.",

"Have a Quarry that's been upgraded to Rank 2",

"Have 2 Taverns that are fully manned by Workers and are connected to a Castle.",

"Use a Quarry to Prospect then dig down into the terrain using the Digsite to unearth a Stone Deposit.",

"Have 30 Walls in your towns.",

"Fill in a Dam. ",

"Train Peasants into a Craftsman by using the 'Train' option at a Castle",

"Deadwood can usually be found near Trees. Gain 200 Wood by gathering it.",

"Recruit an artillery unit from a Workshop",

"Slay 25 units by taking part in battles (includes Missions, Duels and Battle Quests)",

"Win 5 Missions of Normal difficulty or higher, in a row.",

"Fell trees using a Woodcutter for a chance to discover a Tomb.",

"Use a Quarry to Prospect then dig down into the terrain using the Digsite to unearth a Coal Deposit.",

"Use the 'Track' option on any Woodcutter, Farm, Sheep Farm or Cattle Farm to start tracking a Beast.",

"Recruit a Knight from a Knights' Manor.",

"Harvest 15 fully grown Wheat Fields using a Farm.",

"Gain 250 Silver from battle rewards.",

"Take part in a Duel. Duels can be accessed from the 'Battlegrounds' menu.",

"Use a Quarry to Prospect then dig down into the terrain using the Digsite to unearth a Silver Deposit.",

"Boulders can usually be found near Water. Gain 200 Stone by gathering them.",

"Have a fully constructed Harbour that is connected to a Castle.",

"Fish appear in deep water. Gain 100 Food by fishing them using a Harbour.",

"Win 5 Missions of Challenging difficulty or higher.",

"Build a road from your town to the Wedgeford Watchtower to access it. Then pay tribute or use renown to take the region.",

"Fell 15 fully grown trees using a Woodcutter",

"Invaders appear in your realm and attempt to loot your lands. Defeat an Invader in battle.",

"Use a Market to exchange resources. The more Markets you have, the better the exchange rate.",

"Win a battle of Challenging  difficulty or higher without using Orders.",

"Raiders will try to loot your Castle and they will destroy any buildings in their way. Battle a Raider and defeat them.",

"Have a fully constructed Cattle Farm.",

"Purchase 3 herds at a Cattle Farm and wait for them to mature.",

"Skin 3 full herds of Cattle using a Cattle Farm",

"Have a fully constructed Sheep Farm",

"Purchase 3 herds at a Sheep Farm and wait for them to mature.",

"Shear 3 full herds of Sheep using a Sheep Farm.",

"Craft any item. Crafting can be accessed by selecting a fully manned Blacksmith and then selecting 'Craft'.",

"Have 30 Walls in your towns.",

"Merchants can usually be found next to roads. Collect 200 Silver from them.",

"Assign a unit to each of the 9 positions in your army.",

"Have 5 Markets that are fully manned by Workers.",

"Slay 75 units by taking part in battles (includes Missions, Duels and Battle Quests).",

"Achieve victory in 3 Duels.",

"Prospect 5 times using your Quarries",

"Win 3 battles of Challenging difficulty or higher in a row.",

"Have a fully constructed Bridge that is 3 segments (or more) long.",

"Use a Quarry to Prospect then dig down into the terrain using the Digsite to unearth a Gold Deposit.",

"Recruit 25 Workers (Peasants or Craftsmen) from your residences.",

"Fulfil the demand of one of the Masters. Masters can be accessed by selecting the 'Masters' tab in the 'Setup' menu.",

"Win 3 Missions of Brutal difficulty or higher.",

"Have a Woodcutter that's been upgraded to Rank 3.",

"Have 25 Buildings with a Neighbour Bonus, in any of your towns.",

"Have a Farm that's been upgraded to Rank 3.",

"Use the 'Track' option on any Woodcutter, Farm, Sheep Farm or Cattle Farm to track down 5 packs of beasts.",

"Harvest 25 fully grown Wheat Fields using a Farm.",

"Butcher 6 full herds of Sheep using a Sheep Farm.",

"Build a road from your town to a Brookshire Watchtower to access it. Then pay tribute or use renown to take the region.",

"Have a Castle that's been upgraded to Rank 2.",

"Slay 125 units by taking part in battles (includes Missions, Duels and Battle Quests).",

"Fell 25 fully grown Trees using a Woodcutter.",

"Achieve victory in 5 Duels.",

"Sell 6 full herds of Cattle using a Cattle Farm.",

"Have 60 Walls in your towns.",

"Have a Quarry that's been upgraded to Rank 3.",

"Have 30 Wheat Fields on fertile terrain. Terrain is considered fertile when 2 hexes from water or on Wetlands.",

"Upgrade a unit to Rank 2 by gaining sufficient XP and by first upgrading its military building to Rank 2.",

"Win a battle of Challenging difficulty or higher without having Knights in your army.",

"Deer can usually be found near trees. Gain 500 Food by hunting them.",

"Gain 500 Silver from battle rewards.",

"Have 10 fully constructed town buildings that are upgraded to Rank 2 and are connected to a Castle.",

"Win a battle of Challenging difficulty or higher that includes 3 Artillery units in your army.",

"Deadwood can usually be found near trees. Gain 500 Wood by gathering it.",

"Fish appear in deep water. Gather 500 Food by fishing them using a Harbour.",

"Collect 10 Crafting material from Cattle, Sheep, Bears or Coal Deposits.",

"Use your Quarries to prospect 15 times.",

"Have 10 Markets fully manned by Workers.",

"Harvest 50 fully grown Wheat Fields using a Farm.",

"Win 5 battles of Challenging difficulty or higher in a row.",

"Build a road from your town to a Leythorpe Watchtower to access it. Then pay tribute or use renown to take the region.",

"Have a unit with a skill that has been upgraded to Rank 2.",

"Shear 15 full herds of Sheep using a Sheep Farm.",

"Boulders can usually be found near Water. Gain 500 Stone by gathering them.",

"Use the 'Track' option on any Woodcutter, Farm, Sheep Farm or Cattle Farm to find a beast in a maximum of 5 tracks.",

"Win a battle of Challenging difficulty or higher without having ranged units in your army.",

"Fell 50 fully grown trees using a Woodcutter.",

"Raiders and Invaders can be coaxed into leaving your realm by paying them a tribute.",

"Merchants can usually be found next to roads. Collect 500 Silver from them.",

"Have 150 Walls in your towns.",

"Defeat Raiders or Invaders in battle 3 times.",

"Have 50 Trees on fertile terrain. Terrain is considered fertile when 2 hexes from water or on Wetlands.",

"Achieve victory in 10 Duels.",

"Sell 9 full herds of Cattle using a Cattle Farm.",

"Win a battle of Challenging difficulty or higher without having Cavalry units in your army.",

"Fulfil the demand of 5 of the Masters.",

"Slay 200 units by taking part in battles (includes Missions, Duels and Battle Quests).",

"Win 6 Missions of Brutal difficulty or higher.",

"Collect 25 Crafting material from Cattle, Sheep, Bears or Coal Deposits.",

"Have a Castle that's been upgraded to Rank 3.",

"Gain 750 Stone by mining Stone Deposits using your Quarries.",

"Use the Market to Exchange 2000 of one resource into another.",

"Harvest 100 fully grown Wheat Fields using a Farm.",

"Upgrade a unit to Rank 3 by gaining sufficient XP and by first upgrading its military building to Rank 3.",

"Train Peasants into 15 Craftsmen by using the 'Train' option at a Castle",

"Have a unit with a skill that has been upgraded to Rank 3.",

"Build a road from your town to a Avamore Watchtower to access it. Then pay tribute or use renown to take the region.",

"Use the 'Track' option on any Woodcutter, Farm, Sheep Farm or Cattle Farm to track down 10 packs of beasts.",

"Achieve victory in 50 Duels.",

"Sell 15 full herds of Cattle using a Cattle Farm.",

"Fell 100 fully grown Trees using a Woodcutter.",

"Have 25 fully constructed town buildings that are upgraded to Rank 3 and are connected to a Castle.",

"Have 75 Wheat Fields on fertile terrain. Terrain is considered fertile when 2 hexes from water or on Wetlands.",

"Win 20 battles of Challenging difficulty or higher in a row.",

"Have 250 Walls in your towns.",

"Use a Quarry to Prospect then dig down into the terrain using the Digsite to unearth 10 Gold Deposits.",

"Slay 500 units by taking part in battles (includes Missions, Duels and Battle Quests).",

"Defeat Raiders or Invaders in battle 25 times.",

"Have 125 fully constructed town buildings that are connected to a Castle.",

"Be victorious in battles of Normal difficulty or above 75 times.",


"The King's Path",
"The Queen's Path",
"Objective",
"Control 2 Regions",
"Attain Lord level 5",

"Control 3 Regions",
"Attain Lord level 20",
"Complete 3 Battle Quests",
"Control 4 Regions",
"Complete 6 Battle Quests",
"Attain Lord level 40",
"Control all the Regions",
"Complete all the Battle Quests",
"Attain Lord level 60",
"Fulfil all the Master demands",
"Attain Duelling Rank 1",

"Gain Control of Grasswell by building a road to the Watchtower on its border then choosing to pay tribute or use renown.",

"Attain Lord level 5 by completing quests, constructing buildings, fighting battles, collecting resources, selling Cattle and hunting Boars.",

"Gain Control of Wedgeford by building a road to the Watchtower on its border then choosing to pay tribute or use renown.",

"Attain Lord level 20 by completing quests, constructing buildings, fighting battles, collecting resources , selling Cattle and hunting Boars.",

"Complete 3 Battle Quests (all objectives within a Battle Quest must be completed)",

"Gain Control of Brookshire by building a road to the Watchtower on its border then choosing to pay tribute or use renown.",

"Complete 6 Battle Quests (all objectives within a Battle Quest must be completed)",

"Attain Lord level 40 by completing quests, constructing buildings, fighting battles, collecting resources, selling Cattle and hunting Boars.",

"Gain Control of Leythorpe and Avamore by building a road to the Watchtowers on their respective borders then choosing to pay tribute or use renown.",

"Complete all the Battle Quests (all objectives within a Battle Quest must be completed)",

"Attain Lord level 60 by completing quests, constructing buildings, fighting battles, collecting resources, selling Cattle and hunting Boars.",

"Fulfil all the Master demands. Masters can be accessed from the 'Setup' menu.",

"Achieve Rank 1 in Duelling. 'Duel' can be accessed from the 'Battlegrounds' menu.",

"There is not one single path to becoming King, so you must decide which one to follow. Choose wisely and start down the path which plays to your strengths.",

"The King's path is a long one that few will tread. Your father excelled in combat, so choose the path of strength. Your brother on the other hand, dreamed of following the path of Honour.",

"You're one step closer to your goal, but just know that the more steps you take, the more people will align themselves against you.",

"You are making tremendous progress. I'll admit... when you first arrived on our shores I did not know if you had what it takes. But now I see in you your father's courage.",

"Your path to becoming King is almost complete. Although, this final stretch will also be the toughest but in the end you will have been forged into a true ruler.",

"There is not one single path to becoming Queen, so you must decide which one to follow. Choose wisely and start down the path which plays to your strengths.",

"The Queen's path is a long one that few will tread. Your father excelled in combat, so choose the path of strength. Your brother on the other hand, dreamed of following the path of Honour.",

"You're one step closer to your goal, but just know that the more steps you take, the more people will align themselves against you.",

"You are making tremendous progress. I'll admit... when you first arrived on our shores I did not know if you had what it takes. But now I see in you your father's courage.",

"Your path to becoming Queen is almost complete. Although, this final stretch will also be the toughest but in the end you will have been forged into a true ruler.",


"Battle Quest",
"Reward",
"Abandon Quest",
"Quest Complete",
"Congratulations! By completing this quest you have increased your honour.",
"Congratulations! By completing this quest you have been awarded some Gold.",
"Congratulations! By completing this Battle Quest you have been awarded some Gold.",


"The year is 915. England is ravaged by war.",

"Local rulers fight for power and the heathen Danes pillage our shores. The Picts of the North grow bolder each day, harassing our armies and raiding our settlements.",

"England needs a ruler to unite her people under one banner and to banish these dark times.",

"Welcome home, it has been a long time since I looked upon your face. I almost didn't recognise you. ",

"With the untimely deaths of your father and brother, you now control the realm and there are urgent matters to attend to.",

"The Dam holding back the lake water broke last Autumn and the ensuing flood washed away what remained of the town.",

"It must be rebuilt before reconstruction of the town can begin. ",

"The Dam will hold the water back for now but should the water level rise too high, the Dam will break. As a precaution, we should raise the terrain behind it. ",

"Now that our town is protected from further flooding, it's time to start rebuilding the residences our people lost. ",

"Residences will provide us with Workers, who can be assigned to various jobs within our town. Once assigned, they will work until they retire. ",
"It's going to take time for a Worker to settle here. Offering some Gold will speed things along. ",

"Collected Workers are added to our town's Workforce, a record of which is held at the Castle. ",

"The Castle's info panel shows how many unassigned Workers there are in our town. ",

"You can view detailed information by maximising the info panel.",

"Here we can see additional information about the Castle, such as how many Walls have been constructed, how many other towns it's connected to and how many Workers are available to assign. ",

"The Blacksmith requires a full Workforce before it can start earning Silver. Having 5 Craftsmen will provide a bonus that increases the speed at which the Silver is produced. Let's assign a Craftsman now. ",

"Great, the Blacksmith is now fully manned and has begun smithing again.",

"With the town starting to recover, let's take a look at some of the other elements that make up your realm. ",

"The Woodcutter can fell trees to gain Wood. The amount of Wood gained depends on the type of tree. ",

"Let's start by felling an Oak Tree. They grow slower than Pine Trees but they provide more Wood.",

"Now, let's fell a Pine Tree.",

"Rather than collecting the Wood one at a time, let's use mass collection to get them all at once.",

"Mass collection can be used on any collector such as the Woodcutter or Farm and can even be used on the Castle.",

"The Farm grows Wheat which can be harvested for Food. Unfortunately, the river which flowed past the Farm has dried up, causing our crops to decay. ",

"We can restore the river by lowering the terrain next to the lake. ",

"Excellent, the Wheat Fields have stopped decaying and can be harvested by the Farm.",

"The Quarry can prospect for Stone, Silver, Coal and Gold Deposits and then mine them for resources.",

"Our prospectors have found a location where they believe a deposit is buried and have set up a Digsite to unearth it.",

"The further the Digsite delves, the greater the chance of finding a rare deposit. ",

"We've unearthed a Stone Deposit but who knows what we'll find next time...",

"Curses! Bandits have set up camp in our Kingdom. We must show them that our lands are not for the taking. ",

"I've taken the liberty of adding the objective to defeat the bandits to your quest tracker. ",

"We should start recruiting soldiers if we are to have any chance of defeating them. ",

"We must assign the Swordsmen to a unit slot in our army. ",

"We now have the beginnings of an army, but before we fight the Bandits we should build a Church, which will house a holy artefact that will positively influence our troops in battle. ",

"Now that an artefact has been chosen, the Order it allows you to use in battle must be assigned. ",

"We are now ready to face the Bandits. To reach them, we must repair the road to the river, but these Ruins are blocking our way. ",

"Building a Bridge will allow us to cross the river, while still allowing the water to flow freely. ",

"We can now fight these bandits and drive them from our land. ",

"Well fought, the Bandits have broken camp and fled. In their haste, they left behind a stockpile of pillaged resources, which I've reclaimed for you. ",

"You've increased your Lord Level and now have access to Missions. With the amount of conflict in the land, there are always Missions to accept.",

"Before you tackle a Mission, let's use the experience (XP) gained from the last battle to upgrade your unit's attributes and skills. Upgrading your units is vital if you hope to win battles against tougher opponents. ",

"I have taught you as best I can and I shall stay a while to act as your Advisor, providing benefits such as increased experience gains for your troops. ",

"I've taken the liberty of adding some objectives to your quest tracker. I recommend that you accept a mission while your troops are still in high spirits, after their victory against the bandits. ",

"You are now ready to choose the path that may one day lead to you becoming King.",

"You are now ready to choose the path that may one day lead to you becoming Queen.",

"A decisive victory. The bandits have broken camp and fled. If he were here to see this, your father would be proud.",

"A valiant effort, my lord. Although they proved worthy adversaries, the bandits have retreated for now.",

"With everything you've learnt, you are almost ready to take your place as the kingdom's rightful ruler. All that's left is for you to complete the information for the records. ",

"Congratulations! Your name has been added to the tomes and your achievements will be recorded from this point on.",

"Select the water.",
"Select 'Dam'.",

"Select the Terrain.",
"Select the Landscape tab.",
"Select 'Raise Terrain'.",
"Select 'Lower Terrain'.",

"Select 'Quarry'.",
"Select the Quarry.",
"Select 'Mine'.",
"Select the Mine icon.",
"Collect the Rubble.",
"Select 'Landfill'.",
"Select 'Confirm'.",
"Select 'Complete'.",

"Select the Town tab.",
"Select 'Houses'.",
"Select 'Build'.",
"Collect the Worker.",
"Select the Castle.",
"Select 'Blacksmith'.",
"Add a Craftsman to the Blacksmith.",
"Add a Peasant to the Blacksmith.",

"Select 'Woodcutter'.",
"Select 'Fell'.",
"Select the Country tab.",
"Select the fell icon.",
"Select the Trees.",
"Collect the Wood.",

"Select 'Road'.",
"Select the direction icon.",
"Select 'Connect'.",
"Select 'Bridge'.",
"Select the Bandit Camp.",
"Select 'Battle'.",

"Select either of the direction icons.",
"Close the Watchtower panel.",

"Select the Merchant.",
"Select 'Collect'.",
"Select 'Collect All'.",
"Collect the Silver.",

"Select the Farm.",
"Select 'Harvest'.",
"Select the Harvest Icon.",
"Select the Wheat.",
"Collect the Food.",

"Select the Deer.",
"Select 'Hunt'.",
"Select 'Hunt All'.",

"Select the Dead Wood.",
"Select 'Gather'.",
"Select 'Gather All'.",

"Select the Rock.",
"Collect the Stone.",

"Select the Military tab.",
"Select 'Barracks'.",
"Collect the Soldier.",
"Select the Swordsmen.",

"Select the Setup icon.",
"Select the Swordsmen.",
"Select the unit slot.",
"Select 'Apply'.",

"Select 'Church'.",
"Collect the Artefact.",
"Select  the Lance of Longinus.",
"Select 'Confirm'.",

"Select the Order Setup tab.",
"Close the Order Setup panel.",
"Select 'Take Aim'.",
"Select the Order slot.",

"Select the Army Setup tab.",
"Select 'Upgrade'.",
"Select the 'Attack' attribute.",
"Return to your Army Setup.",
"Close the Army Setup panel.",
"Select 'Clear'.",
"Confirm your selection.",

"Select the Masters tab.",
"Select the Priest.",
"Select 'Fulfil Demand'.",
"Close the Masters panel.",

"Select the Boulders.",
"Collect the Wood.",

"Select 'Excavate'.",
"Select the Excavate icon.",

"Select and HOLD the Woodcutter.",
"Select 'Prospect'.",
"Select 'Dig'.",
"Select the Digsite.",
"Select the Ruins.",

"Select 'Maximise'.",
"Select 'Minimise'.",

"Select the Blacksmith.",
"Select the Oak Trees.",
"Select the Pine Trees.",

"Select the Woodcutter.",
"Select the 'Mass Collect' icon.",


"So, you're here to retake the land I annexed after the death of your father? If you think I'll just hand it over, you're sorely mistaken. Return here with an army at your back or with enough resources to pay tribute.",

"You show great promise but we will not discuss matters of the realm until you've tackled more quests.",

"It was only a matter of time before you came to my door. We can discuss your wish to expand your lands once you've shown you have what it takes to rule a kingdom. ",

"I'm impressed, your rule has grown substantially, yet still you want more. In turn, I must ask more of you and that is to return once you have demonstrated your skill as a ruler.",

"I've followed your progress, but I have yet to be impressed. Prove yourself worthy and we shall speak again.",

"So, you're here to retake the land I annexed after the death of your father? If you think I'll just hand it over, you're sorely mistaken. If you want the land back, you'll have to pay tribute or prove the strength of your army in battle.",

"After some harsh winters and lean summers our supplies are running low. If you will ease my people's suffering, I will relinquish this land to you. Or you can prove your right to rule by becoming a renowned Duelist.",

"I'm not an unreasonable man, so I'll make you this offer: Give me enough resources with which to construct an outpost elsewhere and this region shall be yours. Or you can earn my respect by quelling Rabunhood's rebellion.",

"Like the others who came before me, I am willing to stand aside for the right price. With enough resources, I can finally build the trade ships I need. Or impress me by fulfilling Master demands.",

"Although I respect your determination, I'm afraid the expansion of your land stops here. I assure you that I cannot be bought for mere pennies, unlike other, lesser lords and it will take a great Duelist to earn my respect.",

"Registration",
"Registration Submited",
"Terms of Service",
"Unable to sign in",
"Unable to register",

"Please take a moment to register, or sign in with your existing Total War Account. Using a Total War Account allows you to access your Kingdom across multiple supported devices. You will also be rewarded with {0} <Gold>.",

"Register a new Total War Account",
"Sign in with your Total War Account",

"Password Rules",
"Or",

"Enter your email address",
"Confirm your email address",
"Create a Password",
"Re-enter your Password",
"Enter your Password",
"Skip",
"Register",
"Sign In",
"Your account will be governed by:",
"[0066FF][u]These Policies[/u][-]",
"Play",

"Thank you! You will soon get an email containing a link to complete your registration. ",
"Congratulations! This Kingdom is now linked to your Total War Account.",

"Association Successful",
"This email address has already been registered to a Total War Account.",
"You can sign in using your existing Total War Account.",

"The Total War Account you are trying to sign in with has gameplay progress associated with it. You can log into it from the title screen.",
"To continue your current progress, please register a new Total War Account or continue playing as an unregistered player.",
"Please check that your Total War Account credentials are correct.",
"This Total War Account already has a Kingdom associated with it. If you want to register this new Kingdom you must register a new Total War Account.",

"Your password must contain at least 8 characters. To make it more secure, we recommend to include capital letters and numbers as well.",

"You must type your email address",

"I want to receive info about Total War and related products.",

"The Bandits were caught off guard, so we have the upper hand, making this the perfect opportunity for you to learn how to command.",

"I hired these soldiers to fight for us, but after this battle you'll have to recruit your own army.",

"At the start of battle, you should check the composition of the enemy army and the position of their units. Then make adjustments to your own army accordingly. ",

"These Plunderers will decimate our Swordsmen, unless we act! ",

"Let's swap the position of our Swordsmen with the Levies to their right, who are strong against Cavalry.",

"Select our Swordsmen.",
"Select 'Move'.",
"Select our Levies.",

"Swapping units is a key strategy that allows you to move vulnerable units out of harm's way while utilising the strengths of others.",

"Ranged units, such as these Hunters, can be deadly when used effectively. ",

"Let's target their Marauders, who are lightly armoured and vulnerable to arrows.",

"Select our Hunters. ",
"Select 'Fire'.",
"Select their Marauders.",

"We can increase our Hunter's accuracy by using an Order. ",
"Select 'Take Aim'.",
"Select our Hunters. ",

"Knowing which Orders to give and when to use them is crucial, as they can turn the tide of a battle. ",

"It's time to march on the enemy.",

"By ordering our units to charge at the right time, you can increase the damage they'll do on impact.",

"Select our Levies, to start their charge.",
"Now, select our other Levies.",
"Finally, select our Swordsmen.",

"A well-executed charge, the Bandits don't know what hit them.",

"It's time to put what you've learnt into practice. Show me that you've got what it takes to defend this land. ",

"Our Swordsmen are eager to fight but there are no enemies ahead of them.",

"Let's taunt their Poachers, to provoke them into fighting our Swordsmen.",

"Select our Swordsmen.",
"Select 'Taunt'.",
"Select their Poachers.",

"Taunting is an effective way for our melee units to engage adversaries on the back lines. If you manage to clear a line, it will often lead to victory.",

"Veteran Tactician",

"I'll pass, thanks",

"Saxon Mercenaries",
"Pict Mercenaries",
"Viking Mercenaries",

"Flaming Arrows",
"Field Blacksmith",
"Battle Support",

"Much faster refresh on all your Orders & Artilleries ",
"Hire a unit of Mercenaries to aid your troops.",
"Flaming arrows deal extra damage.",
"Melee units deal extra damage.",

"Purchase additional support for your troops (lasts for a single battle).",
"Time Left",

"Shield Wall must be applied to a unit equipped with a shield",
"Take aim must be applied to a ranged unit",
"Can't apply Trample to a unit that's no longer able to charge",
"Can't apply 'Take aim' to a ranged unit in melee combat",
"This unit doesn't require reinforcements",
"Can't apply Orders to enemy units",
"Haste order is not ready to be given",
"This skill cannot be used at the moment",
"TODO Delete",
"TODO Delete",
"These units can no longer swap position",
"Unable to swap position with an Artillery unit",
"Only adjacent units can be swapped",
"No targets in front of the Crossbowmen",
"This unit requires line of sight to its target",
"Can't fire while engaged in melee combat",
"Units can't move backwards",
"Not ready to swap position",
"Unable to swap position",
"No units to apply this Order to",
"This unit is not currently firing at a target",
"Must be in the centre of the battlefield to taunt",
"Unable to taunt while in combat",
"No adjacent enemy units to taunt",
"The enemy is too far away to taunt",
"Unit is being swarmed",

"{0} fell while riding and is unable to make it to the battlefield in time.",
"{0} has failed to make an appearance after a night of heavy drinking.",
"{0} is incapacitated after eating some bad venison.",
"{0} got lost on the way to the battlefield.",
"A trusted Captain will command their troops.",

"Your army is still fighting a Duel",
"Your opponent surrendered, granting you victory",
"Target is out of range",

"Unable to taunt while swapping position",

"Passwords are not the same",
"Password is too short ({0} characters minimum)",
"The second email address is different from the first one (please note that the email address is case sensitive)",
"Email address is too long",
"Invalid email address format",
"Invalid email address or password",
"This is an invalid trial account",
"Invalid saved key",
"You Already Have a Kingdom",

"Your men are tired, your orders will now take longer to refresh",
"Your men are exhausted, your orders will now refresh very slowly",

"Victory",
"Defeat",

"FAILED",
"WEAK",
"OKAY",
"GOOD",
"GREAT",
"PERFECT",

"Experience",
"Easy victory",
"Enemy units defeated",
"No unit lost",
"Quick victory",
"Human opponent",
"Advisor (+{0}% XP)",
"First Blood ({0}XP)",
"Second Blood ({0}XP)",
"Opponent fled",
"Total",

"Victory (Easy)",
"Victory (Normal)",
"Victory (Challenging)",
"Victory (Brutal)",
"Victory (Insane)",

"You gain no experience from 'Easy' battles.",
"You gain no experience from fielding a Militia only army.",
"By surrendering, you gained no Honour and your units gained no experience.",

"Chief",
"Captain",
"Commander",

"Surrender?",

"Are you sure you wish to surrender? You will not gain any rewards from this battle, but you might limit your casualties.",

"Loading",
"Loading",
"Welcome to your Kingdom",
"Updating",
"Continue",

"Advisor",
"Military Advisor",
"Economic Advisor",
"Political Advisor",

"Your units gain {0}% extra XP from battles, for 8 days.",
"Increase the Market exchange rate for Silver, Food, Stone and Wood by {0}%, for 8 days.\n Mass collection: Click and hold a Castle or collector to collect all of its pick-ups",
"Lowers the tribute cost for Invaders, Raiders and Watchtowers by {0}% for 8 days.",
"Your units gain {0}% extra XP from battles.",
"Refund increased by {0}% when demolishing buildings.",
"Watchtower, Invader and Raider tributes cost {0}% less.",

"Duration",
"Benefits",
"Time remaining",
"{0} Day" ,
"{0} Days",
"Exit Game",
"Are you sure you wish to exit the game?",

"Bandits",
"Deserter Attacks",
"Deserters and marauders are pillaging settlements and attacking peasants, seemingly at random. Aiding the peasants will most certainly win us favour with the people and a cart full of grain.",

"Viking Longships",
"Viking longships have landed on the East coast and set up camp upon the beach. We should deal with them quickly before they have a chance to venture in land.",

"Lost Ballistas",
"Ballistas left abandoned after a battle have been taken by local marauders. This region doesn't need another group of bandits, especially one equipped with siege weapons.",

"Fallen Knights",
"A troop of knights have dishonoured themselves by banding together with deserters and villains to ransom local villages. These fallen knights still bear the colours of their former Lord! A Lord who will generously thank anyone who  tears his crest from their flags.",

"Fools",
"Mercenaries with delusions of grandeur have stolen a Mangonel and created a crest for themselves. Now these fools are trying to establish themselves as rulers of some god forsaken wood. If groups of men with swords starts calling themselves Lords the Vikings will be the least of our problems.",

"The Tactician",
"An elusive knight calling himself 'The Tactician' has the beginnings of an army. Don't underestimate him, the man is a true leader and can create havoc with just a few men. Put a stop to his plans and try to capture him, local Lords will be grateful.",

"A Very Small Siege",
"A lightly fortified village is besieged by a small army. The siege has the potential to last a long time but surprisingly, this army is equipped with very efficient trebuchets. Destroy these trebuchets, break the siege and the local merchants will surely be thankful to their saviour.",

"Pillaging Bandits",
"A group of bandits have been pillaging livestock and threatening travellers. They are not a major threat but dealing with them could increase our reputation with the local guilds.",

"Rogue Knights",
" A group of knights have forsaken their duty and begun preying on the weak and helpless. Their past loyalty does not excuse them from their current transgressions. Seizing their bounty will be our reward for bringing peace.",

"Thieving Poachers",
"A group of poachers have been stealing livestock from local farmers, who will go poor and hungry if we do not intervene.",

"Villager Revolt",
"Whether by subterfuge, delusions of grandeur or simply hunger, a village has revolted. If we manage to subdue them, the local lords will be grateful, as it saves them drawing swords against their own people.",

"Dishonourable Soldiers",
"A group of our soldiers, bitter after being disbanded from their unit, have begun stealing from peasants and farmers. If they are not dealt with soon, the people may turn against our troops.",

"Picts Approach",
"The troublesome Picts have come sniffing around where they are not welcome. We need to drive them back, lest they gain a foothold.",

"Bandit Blockade",
"A group of bandits have set up camp on the road to a major trade town. The merchants there have requested our aid in clearing the way and they've said the reward will be more than worth our while.",

"Viking Raiders",
"A group of Viking raiders have moved in-land from the coast, leaving destruction in their wake. With no one managing to stop them thus far, the task is now ours. Word is that the last monastery they sacked will give us blessings and a large reward for performing such a pious act.",

"Vikings Advance",
"The Vikings are relentless. Each time they're pushed back they return in greater numbers. Regardless, they must be stopped or the lands will surely be overrun.",

"Ransacking Deserters",
"Having forsaken their military duties, deserters have begun ransacking local villages. With only hoes and pitchforks to defend themselves, the villagers have proved easy prey. But what they lack in defences they make up for in resources. Resources I'm sure they'd be willing to share with us, once these deserters are dealt with.",

"Thieves in the Fields",
"Thieves are raiding local farms, sowing chaos and panic wherever they go. The farmers have got together and placed a bounty on the thieves heads, a bounty we'll be happy to collect.",

"Organised Crime",
"Pickpockets and cutthroats are common but normally act alone. It's said that a group of these law breakers have banded together and are causing havoc. If we act now, we can cut them down before their numbers swell too large.",

"Raids From the North",
"Lords awaiting reinforcements on the northern border regions cry out for aid, as Pict raiding parties continue to venture South. The lords are offering a generous reward to anyone who can stand against the raiders, until new recruits arrive to bolster their troops.",

"Scouting Party",
"There have been several sightings of a shady group, thought to be a scouting party. They've been spotted in various locations around a local town and the councilmen there grow nervous. They've offered a reward to anyone who can track the group down. Not an easy task, as they never appear in the same place twice.",

"Viking Hunting Party",
"Vikings have been seen hunting in the king's wood, taking Deer and Boar which they have no right to. We must track them down like the beasts they pursue.",

"Terrorising Mercenaries",
"A group of Mercenaries have been terrorising a nearby town, demanding payment from the townsfolk for their 'protection'. If we can clear the town of these Mercenaries, that protection money would go to us instead.",

"Hired Mercenaries",
"Mercenaries acting on behalf of an unknown lord have stormed a town ruled by one of our allies. They broke into the council chambers and took the councilmen hostage, demanding payment for their lives. Freeing the hostages and bringing  these hired thugs to justice will earn us good standing with our ally.",

"Peasant Riots",
"A lord has come to the Castle seeking aid. His people have taken up arms against him since he raised their taxes. A show of force should cause the Peasants to back down and if we succeed, a large percentage of the next tax collection has been promised to us.",

"Peasant Panic",
"A message has arrived with word of a plague sweeping through a town like wildfire. While some suffer, others see it as an opportunity to steal coin and livestock. Guarding the town while the sick recover will surely yield grateful rewards once the people are well again.",

"Remnant Raiders",
"The remnants of several defeated armies have come together to form their own band of raiders. They seek the riches promised to them by fallen lords and they are willing to take them by any means necessary.",

"Disbanded Soldiers",
"Soldiers, bitter and resentful at being disbanded from their units, roam the land picking fights with those that cross their path. Several of our men have fought alongside these dishonourable curs in the past and are eager to settle some old disputes.",

"Picts Descend",
"The commander in charge of defending the northern regions has requested aid. Picts have penetrated their defences, descending on the land, burning and stealing as they see fit. If we are able to deal with the picts while the commander reinforces the weak point, a generous reward awaits.",

"Northmen Attack",
"The Picts have once again overstepped their boundaries, sending raiding parties to attack remote northern villages. Being isolated, these villages often have plenty of resources stockpiled. Some of which I'm sure they'd be willing to part with should we come to their aid.",

"Pict Ambush",
"Picts have been ambushing travellers along the northern pass. If we disguise our troops as travelling merchants, we could turn the tables on them when they try to attack.",

"Criminal Marksmen",
"Expert marksmen have been picking off townsfolk who venture into the forest. No doubt they're protecting a thieves den or bandit hideout. Whatever it is, they must be stopped.",

"Thieving Bandits",
"After raiding an armoury in a nearby town, a group of bandits have armed themselves with expertly forged weaponry. The knights, who the weapons were intended for, will surely reward us once we return the weapons, having prised them from the bandits' dead hands.",

"Horse Thieves",
"Thieves have been stealing horses in the dead of night. The last horse to be stolen belonged to a wealthy knight who will pay us handsomely to see its safe return.",

"Lone Wolves",
"The woodcutters have downed tools, as a group of bandits, known only as the 'Lone Wolves', have been preying on the woodsmen. If we clear these men posing as beasts from the forest, the woodsmen have promised us a fine reward.",

"Village Outlaws",
"A group of outlaws are holding a town hostage until their demands for silver are met. If we pay them what they want, theirs no guarantee they'll relent and if they do, they'll just do the same thing at the next town over. These outlaws must be dealt with now.",

"Viking Scouts",
"A Viking scouting party has been seen moving inland from the coast, no doubt securing the way for a larger force. Should the scouting party never manage to report back, the awaiting force may think twice about venturing forth.",

"Cattle Raiders",
"A cattle farmer has requested our aid in dealing with some poachers, who have set their sights on his herd. The farmer tried to fend them off the last time they came and was left wounded for his trouble. He doesn't want to take any chances the next time they strike, and that's where we come in.",

"Breaking the Siege",
"Word has reached us of a besieged castle in a nearby town. The lord of the castle states that their provisions have all but run out and soon they'll have no choice but to eat cats and vermin! Silver, on the other hand, they have in good supply and would be more than willing to part with some should we break the siege.",

"Bandit Raiders",
"A group of Marauders and Deserters have banded together and pooled their resources to buy Mercenaries and Ballistas, making them a force to be reckoned with. They used to raid villages but now they have their sights set on small towns. They must be stopped before their raids escalate further.",

"Viking Raiding Party",
"You almost have to admire their persistence... almost. Once again, the Vikings are trying to gain a foothold and are raiding coastal towns and villages. We should match their perserverance and push them back into the sea once more.",

"Pict Raiding Party",
"With the North growing more resilient to the Pict raids on their territory, the Picts have this time ventured forth with a much stronger army. Caught off-guard, the North has requested our help in defending their lands.",

"Bandit Horde",
"Several small groups of bandits, dissatisfied with raiding farms and hamlets, have formed an army to attack large outlying settlements. Their greed has made them a larger target, where before they could attack then slip away unnoticed. I'm sure the settlements will pay generously for removing this new threat from their lands.",

"Town Revolt",
"Soldiers in a nearby town are revolting against their lord for failing to pay that which is owed to them. These soldiers have a right to be angry but this revolt will not be tolerated. If we remove the wolves howling at the lord's door, I'm sure he'll be more generous with his coin.",

"Invaders",
"Our ally has been invaded by their neighbour. It's a small force but the men are disciplined and well trained, defeating all opposition thus far. Honour demands we come to their aid.",

"Small Invading Army",
"A small army has been moving through several outlying territories, sweeping aside all who stand in their way and claiming the land as their own. The next territory in their sights is not taking any chances and has offered to pay a generous sum for our army to defend them.",

"Invading Troops",
"An army led by a young commander, yet to taste defeat, has challenged the lords of the realm to pit their armies against his own. Those who choose to decline the invitation shall be deemed weak and undeserving of their lands.",

"Rogue Invaders",
"A rogue knight, has splintered off from his unit with troops loyal to him, and is marching on his lord's ally. If we don't intervene, war could break out.",

"Deadly Alliance",
"I never thought I'd see the day when Vikings and picts fought side by side but it would appear that day has come. A pict lord has formed a truce in order to reap greater rewards by raiding larger settlements. This alliance does not bode well and must be ended, lest it become the norm.",

"Sibling Rivalry",
"What started as a quarrel between two brothers for a woman's hand has turned into all out war. The victor of the woman's affection is holed up in his castle, while the spurned brother has begun assembling artillery for a siege. Many innocents will be harmed if we don't step in.",

"Rampaging Bastard",
"A lord from a nearby town has come to us asking for assistance in dealing with a rogue knight, who is rampaging through his lands causing havoc. Apparently, the knight is the bastard he disowned as a child who's returned seeking vengeance.",

"Bolstered Force",
"An already strong army of Vikings have bolstered their ranks with mercenaries, making them a deadly force indeed. They are marching towards our allies territory, so we have no choice but to face them. Let's see how deadly they really are!",

"Pagan Lord",
"A low-born Pagan and his followers have managed to take control of a castle through subterfuge and deceit. The man now calls himself a lord, yet has no right to claim lordship, nor to rule. The man must be stopped before his follower's numbers grow too great.",

"Attack on the King",
"A veteran knight, recently released from his duty, has declared the king un-fit to rule. He's gathered together a large number of cavalry under his banner and now makes for the capital. The traitor must be stopped!",

"Invading Pict Army",
"Not content just to raid and scavenge, the Picts have descended on the land like mist upon the moors. With the northern forces caught unaware, it's up to us to push the Picts back across the border.",

"Butchering Army",
"An army has been butchering their way across the land, leaving maimed and wounded casualties in their wake. They have no remorse so we shall show them none when we meet them on the battlefield.",

"Dark Cult Fanatics",
"What started with the disappearance of a few livestock has escalated to missing people. Strange symbols have been scrawled on several churches and there are whispers of sacrifices in the forest. All signs point to a dark cult. We should root them out and bring them to justice before any more people disappear.",

"Bandit Hideout",
"The townspeople speak of a group of brigands who live in the forests, stealing from the rich and giving to the poor. Although their actions appear noble, theft is theft and should be dealt with accordingly.",

"Invading Army",
"While scouting a valley to the East, our men stumbled upon an enemy encampment. The scouts report that the number of men there grows daily but their intentions are not yet clear. I suggest a preliminary attack before they have time to amass more troops.",

"Men at Arms",
"A humble woodcutter has come to the castle and has spoken of armed men marching through a forest to the North. Past the forest is a town that is largely undefended, no doubt their intended target. We should intervene before they reach it.",

"Invading Forces",
"Smoke rises on the horizon. An invading force has descended on the land and they are destroying everything in their path. Our Castle is filled with farmers who've lost their crops, peasants who've lost their homes and families who've lost loved ones. They all seek the same thing, vengeance!",

"Coastal Siege",
"A town on the South coast is besieged by enemy vessels blocking all supplies from coming in and fishing vessels from going out. Unprepared for such an attack, the town will not last long if we don't send troops to break the siege.",

"Pagan King",
"The pagan fraud who named himself a lord has gone a step further and proclaimed himself king. I fear if he's not dealt with soon he'll believe himself god!",

"The Wolf Pack",
"Previously known as the 'Lone Wolves', the newly titled 'Wolf Pack' are on the prowl, attacking any villagers who venture out at night. A bounty has been put on their heads. It's time to go hunting.",

"The Free Lancers",
"Tales have been told of the honourable Free Lancers, known for their fighting prowess with spear and javelin. Yet it seems that honour has made way for gold, as they have been hired to attack those they would have once defended. This tale has an end, and it wont be a happy one for the Free Lancers.",

"The Free Riders",
"A group of mercenary cavalry, eschewing their honour for gold, pillage the land. As they never stay in the same place for long, they'll be difficult to track down. We'll have to follow their trail of destruction.",

"City Insurrection",
"A town in a neighbouring territory, tired of paying high taxes, has declared independence from its lord's rule. The lord of the town wishes to make an example of the leaders of the insurrection and has offered a reward for their heads. ",

"Dark Cult Leaders",
"The leaders of a dark cult have been captured by one of our allies but their followers have descended on his castle demanding their release. It's only a matter of time before they find a way in, and once they do, who knows what kind of depravity they will perform. We must be quick and go to his aid!",

"Invading Viking Army ",
"Viking longships have broken through the coastal defences, allowing them to come ashore in great numbers. We must push back the ones who have landed and re-establish the defences before they gather a force large enough for an invasion.",

"Village Siege",
"A nearby village is under siege. They've been stockpiling grain for Winter and a large group of bandits wishes to relieve them of it. Their gates currently hold, but it won't be long until their walls are breached. Dispersing the bandits will surely see us returning with a healthy share of the grain, as a reward.",

"Invading Pict King",
"The Picts have proclaimed one of their own 'King' and he has his sights set on conquering the South. His army have been spotted marching along the coast. If we come at them from the East, they'll have their backs to the sea and no where to run.",

"Rampaging Heretics",
"Heretics are rampaging across the land, stealing from churches and desecrating the holy ground. An act against the church is an act against heaven itself. They must be stopped!",

"Bandit Horde",
"A great swarm of bandits is scouring the land. When one brigand falls, another takes his place. We must stand against them. They shall break upon us like waves against the cliffs.",

"Mounted Vanguard",
"A contingent of mounted knights have been spotted patrolling the eastern grasslands. They are most likely awaiting reinforcements before attacking the settlements there. Best we engage them now before their number swell.",

"Dark Cult Legion",
"A dark cult has arisen to prey on the weak minded and the desperate. They recruit those whose prayers go unanswered and during these hard times their numbers have swelled. Their god demands blood and death and so the dark legion marches across the land in search of it, they must be stopped.",

"Large Invading Army",
"A seemingly unstoppable army has swept through several territories, leaving only devastation. Our scouts report that they intend to move into one of our neighbours territory. If we aid our neighbour in defending their land from this threat, they would hold us in high regard.",

"Northern Invaders",
"A lord to the North has been recruiting soldiers for over a year and he now has a formidable army. He plans to invade the lands of his former ally, for failing to come to his aid when picts raided his towns. Although the grudge is valid, it should not be allowed to escalate to war.",

"Surprise Invasion",
"Cries for aid come from the lands to the East. An army larger than any seen in recent times has appeared with no warning and they have decimated numerous towns and villages that were caught off guard. Their numbers may be great, but they will count for naught when they face our men on the battlefield.",

"Renegade Hideout",
"We have discovered the hideout of some known fugitives. They each have a bounty on their head and if we were to capture them all, we would collect a healthy sum.",

"The Golden Badgers",
"A dishevelled group of deserters and oath breakers have been traveling from tavern to tavern, drinking themselves into a drunken stupor and causing mayhem. The tavern owners have asked that the group be stopped and coin for unpaid drinks and damages be taken from them.",

"Rampaging Pagan King ",
"A man who follows the pagan religion wishes to take control of the kingdom and declare himself king. Although the godless will receive just punishment in the after life, they nevertheless remain a problem. He must be put to the sword for his treason.",

"Regional Insurrection",
"We've had no word from our allies town in the North for a long time and all scouts sent there have not returned. I fear that it has been overrun. There's a chance our ally is still alive and if so he'll need help reclaiming  the town. ",

"The Crimson Tide",
"A band of fearsome warriors adorned in red armour have been sacking villages and setting them ablaze. All forces that have stood against them have fallen, now it's up to us to make a stand.",

"The Falcon Feathers",
"The Falcon Feathers are feared for good reason - they specialise in death from afar. Swift, sharp and efficient. After raiding an outlying settlement, they disappeared into the forest. Our scouts have managed to track them back to their hideout without being detected. Now is the perfect time to attack.",

"Elite Vanguard",
"A breathless messenger has spoken of a vanguard of elite troops that have entered his master's city and declared it their own. They've stated that any resistance will be met with their main force bearing down on them. His master believes they are bluffing, yet he lacks the men to combat the vanguard. He's asked for our forces to bolster his own.",

"The White Riders",
"A group of zealous warriors known as the  White Riders have been purging the land of those deemed 'unworthy'. Only god can decide who is worthy and we'll see how these men fair when we send them to meet him.",

"Large Viking Army",
"The Vikings are upon us! Our scouts say there are too many longboats on the east shore to count. This is no skirmishing band, they march in force.",

"Dark Cult Swarm",
"They have been quietly gathering followers to their dark cause and now they've made their move, attacking several towns at once. We don't have enough men to fight each of these threats but we can try and remove the head of the serpent, by killing their leader, and pray the rest withdraw.",

"Throne Seeker Army",
"A large army marches on the capital with one purpose, to usurp the crown. These traitors must be stopped at all costs!",

"Rampaging Pict King",
"The men of the north have come down from their hills again! This time they are lead by a man who marauds through the countryside and pillages without mercy.",

"Elite Mercenaries",
"With mercenaries, you get what you pay for and judging by the skill of the ones hired to ransack a nearby town, they must have cost a hefty sum. Let's see how skilled they are when pitted against more worthy opponents.",

"Capital City Insurrection",
"The capital, previously steadfast and resolute in its fealty to its lord has broken away, declaring itself free. This could lead to other smaller cities following the same course of action if we don't intervene.",

"The Great Insurrection",

"The Defence of Horse Ham",
"Horse Ham is under attack! Peasants rampage through the town, and the guards can do little to stop them. We need to quell the uprising and restore order.",

"The Agitators",
"We have traced the source of the rebellion to a band of foreign insurgents. These agitators must be dealt with quickly, before they have a chance to sow more discord.",

"Rain of Steel",

"Clearing the Hills",
"Lord Humber, a most tainted individual, demands extortionate taxes to pass through his lands. These paths are vital to trade, if we clear the hills it will allow the merchants to come and go as they please.",

"The Barricades",
"In an effort to preserve his tax on passing merchants, Lord Humber has ordered his men to set up a barricades on the hill paths. Clearing his men from the hills will be tougher this time around but we must persevere.",

"Lord Humber",
"Although Lord Humber has now been humbled, he cannot be trusted. He should be dealt with, before his corruption festers and spreads.",

"Lord Curt's Madness",

"The Hell Hounds",
"Lord Curt has suffered many hardships in his life. Having watched his family die in an ambush meant for him, madness consumed him and now he and his men - the Hell Hounds - are killing indiscriminately. They must be stopped!",

"The Hammer",
"One of the more infamous members of Lord Curt's Hell Hounds known as 'The Hammer' has been ransacking local taverns and maiming anyone who dares to cross his path. He is a mindless brute who will continue unabated unless we do something.",

"The Anvil",
"The Hammer has been dealt with but it would seem that his brother, fondly referred to as 'The Anvil', has assumed his position. This one's cruelty and malevolence are well known and I imagine we'll have a tougher time stopping him than we did his kin.",

"Curt's Flame Knights",
"I fear there is no salvation for Lord Curt. His experiences have driven him beyond the pale. He and his Flame Knights wish to 'purify the land' with fire, which they shall do unless we stand against them.",

"Oglaf the Usurper",

"The Vanguard",
"Oglaf stands accused of patricide and incest. These are unforgivable crimes and we must act with haste! If we neutralise his vanguard, we can move against him undetected.",

"Bleeding them Dry",
"Oglaf has won his people's support, by trickery no doubt. We need to break them quickly, lest we build a mountain of corpses before the war's end.",

"The Usurper",
"Oglaf and his men are isolated, but resolute. We need to break their resolve and end this once and for all.",

"The Rabunhod Rebellion",

"Disbanding the Scouts",
"A man clouded in mystery and known only as Rabunhod, has seized control of an outpost in the forest. We should take down his scouts, leaving his flanks exposed to attack.",

"Making an Example",
"This Rabunhod's army is many in number, but fragile. If we destroy the main host, it will be an example to the others.",

"Clearing the Woods",
"The rebels certainly have the advantage, fighting in the woods they know so well. If we drive them out of the trees, we'll be on equal footing.",

"Destroying the Main Camp",
"By destroying their main camp it will give them nowhere left to run. No doubt the rebels will fight to the bitter end rather than surrender.",

"The Riding Queen",

"The Left Flank",
"Not content with murdering her lord husband, taking control of his army and declaring herself Queen, she now has her sights set on the capital. Her force moves South, allowing us the opportunity to attack her left flank from the East.",

"The Right Flank",
"With the left flank destroyed, the queen's force has begun to falter, yet it remains potent. If we attack the right flank, they will be left relatively undefended.",

"The Queen's Knights",
"Only the queen and her personal guard remain. She must be kept alive, as we cannot afford a campaign against her uncle.",

"Curt's Nightmare",

"Hounds Unleashed",
"Thought to have died - Lord Curt - has returned, his madness is now darker and more dangerous than ever. He has proclaimed himself Lucifer's herald and his knights as 'Hell Hounds'. These hounds must be put down if we wish to stop him.",

"Burning the Dog House",
"The Hell Hounds have retreated to a nearby village, taking refuge in a tavern. We must raze it to the ground, forcing the hounds to engage us.",

"The Sons of Lucifer",
"The Flame Knights, Curt's most loyal and dangerous troops, now go by the name 'Sons of Lucifer', and are abroad to exact hellish judgement. I say we send these villains to the devil they speak of so highly.",

"The Heart of Darkness",
"Only Curt and his guards remain, holding out in his stronghold. He is a man possessed by evil - death for sure will resolve his madness.",


"Grasswell Watchtower",
"Wedgeford Watchtower",
"Brookshire Watchtower",
"Leythorpe Watchtower",
"Avamore Watchtower",

"New Player",
"Start Game",
"Continue Game",
"New Game",
"Total War Account",
"Log In",
"E-mail",
"Password",
"Remember Me",
"Forgot Password?",
"Help",

"Oops...",
"We are unable to connect you to our servers at the moment.",
"OK",

"Select 'Accept' to continue",
"I have read and accept the latest terms of: {0}",
"I have read and accept the latest terms of: {0} and {1}",
"I have read and accept the latest terms of: {0}, {1} and {2}",
"I have read and accept the latest terms of: {0}, {1}, {2} and {3}",

"I have read and accept the updated terms of: {0}",
"I have read and accept the updated terms of: {0} and {1}",
"I have read and accept the updated terms of: {0}, {1} and {2}",
"I have read and accept the updated terms of: {0}, {1}, {2} and {3}",

"Start a new game",
"Continue game",

"Start playing immediately, you will be given the option to create a Total War Account later on in the game.",

"Continue playing the game without logging in using a Total War Account.",

"Log in using an existing Total War Account",
"If you have previously played Total War Battles: Kingdom using your Total War Account, you can continue your game, on any platform, by logging in.",

"If you have never played Total War Battles: Kingdom but already have a Total War Account, you can log in with it and start a brand new game. ",

"Verify Email",
"Please verify your email address before you log in. A verification email has been sent to:",
"Resend Email",

"Access denied, token is invalid.",
"Access denied, malformed token.",
"Session timed out, please log in again.",
"No available server, please try again later.",
"Player not found.",

"The Total War Account you are trying to sign in with has gameplay progress associated with it. You can log into it from the title screen.\n To continue your current progress, please register a new Total War Account or continue playing as an unregistered player.",


"Unable to verify your account details. Please log in again.",

"Incorrect email address or password. Please make sure you entered your email address and password correctly. Please contact customer support if the problem persists.",

"This account is disabled. You must click the link in the email you received to re-activate it. If you don't receive the email, please check your junk/spam folders or contact customer support.",

"The server responded with an empty xml document. This is a sign of temporary misconfiguration, please try again later or contact customer support if the problem persists.",

"Invalid xml response was received from the server. If this happened during login/registration, please check that you have submitted a valid email address and password (containing upper- and lowercase characters and at least one digit). Please contact customer support if the problem persists.",

"There was an error parsing the xml response from the server. Please try again later or contact customer support if the problem persists.",

"This user account is locked due to too many failed login attempts within a short amount of time. Please wait an hour before trying to log in again. If the problem persists, please contact customer support.",

"This email address has already been registered to a Total War Account, please try another one.",

"There was an error establishing a secure connection to the servers, please try again. If the problem persists, please contact customer support.",

"Connection to the server timed out. Please try again.",

"You have been disconnected from the server, please try again.",

"Registration Complete",
"Registered Account Reward",

"You can now access your Kingdom from any supported device! ",

"Your password must contain at least 8 characters.",

"Your password must contain at least 8 characters.",
"Invalid email address format",
"This email address is already registered",
"Invalid email address format",
"This name has already been taken.",
"Error registering account, please try again later.",
"Unable to find an available world.",
"Unable to create trial account, please try again later.",
"Access denied, invalid trial account data.",
"Access denied, malformed trial account data.",
"No linked trial account, have you already registered?",
"Unable to find assigned world.",
"Email address is too long.",
"Client doesn't match server, please update client.",
"Anonymous access not allowed.",
"Page not found.",
"Access forbidden, error 0x101",
"Access denied, invalid order.",
"No available server, please try again later.",
"Connection timed out.",

"The account you are trying to access was not found. Please try to log in again. If the problem persists, please contact customer support.",

"Your session has expired, please log in again.",

"Please try to log in again.",

"We were unable to load your realm. Please contact customer support.",

"Your account has been logged into from a different client. Please log in again or contact customer support, if you believe someone is using your account without permission.",

"There was an error processing the order you sent, please log in again.",

"Unable to reconnect to an ongoing battle, please try again in {0} minutes. ",

"This kingdom is already registered to a Total War Account",

"You have been disconnected from the server due to a bad connection.",

"Unable to connect, please check your internet connection.",

"Unknown error happened, please try again.",

"Connection timed out.",

"User info is no longer valid. Please start a new realm.",

"Invalid email address or password.",

"This account is disabled. You must click the link you received in email to activate it. Please check your junk/spam folders and if you still receive no email in a few minutes, please contact customer support.",

"A Steam transaction is already pending, please wait until the transaction has been cancelled (this can take several hours).",

"You are not currently logged into Steam, please retry the transaction later.",

"Your Steam Account is temporarily unavailable, please try again later.",

"The transaction was declined, please try again later.",

"The transaction was declined as payment is not currently accepted from the country you are in.",

"The transaction failed as you have insufficient funds in your Steam Wallet. Please add funds and try again.",

"The transaction timed out, no funds have been deducted from your Steam Wallet. Please try again later.",

"This Steam Account is disabled, you are unable to make a transaction using this account.",

"You cannot make a transaction with this Steam Account",

"Steam has detected that this transaction may be fraudulent and the transaction has been denied.",

"You have entered an incorrect email, password combination too many times. Please try again later.",

"The game is currently undergoing maintenance, please try again later.",

"Checking connection",

"Connected",

"Disconnected",

"This account is already verified.",

"Gold Refund",

"Gold Purchases Refunded",

"Gold purchased prior to Beta Version 0.3 has been refunded plus an additional 20%. ",

"Kingdom News",

"The Kingdom awaits your command, my lord.",

"Our people eagerly await your return, my lord.",

"Your throne room is starting to gather dust...",

"The bards tell tales of your past feats, let's give them something new to speak about.",

"The people say you've abandoned them, yet I believe there is still hope for your return.",

"The game has been updated! Come and see what's changed.",
"Register for a Total War account now and be awarded 50 Gold!",

"The Kingdom has a new Champion and Saint Protector!",
"Can't be built in a river",
"Extend",
"{0} - You have reached the maximum of 100,000.",
"You do not have enough of the resources needed to recruit this unit."

	};

}
