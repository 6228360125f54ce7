/*
 * Unity components that each hold one battle setup object as a public field, so that set of
 * settings can be attached to a scene object.
 */
using UnityEngine;

namespace KingdomsBattle {
public class BattleSimulationGlobalSetupWrapper : MonoBehaviour {
	public BattleSimulationGlobalSetup GlobalSettings;
}

public class BattleSimulationRangeSetupWrapper : MonoBehaviour {
	public BattleSimulationRangeSetup RangeSettings;
}

public class BattleSimulationAISetupWrapper : MonoBehaviour {
	public BattleSimulationAISetup AISettings;
}

public class BattleSimulationChargeSetupWrapper : MonoBehaviour {
	public BattleSimulationChargeSetup ChargeSettings;
}

} // eof namespace KingdomsBattle
