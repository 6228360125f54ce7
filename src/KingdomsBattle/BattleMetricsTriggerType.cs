namespace KingdomsBattle
{
	/// <summary>
	/// Battle events reported to BattleTriggerSender.
	/// </summary>
	public enum BattleMetricsTriggerType
	{
		UnitAction = 0,
		PowerUsed,
		ArmyFinished,
	}
}
