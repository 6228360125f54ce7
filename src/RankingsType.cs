/// <summary>
/// Indexes BattleSystemSetup.GoldAwardedToPlayers: the gold a player is given for each kind of
/// award. Registration is 1, the entry RegistrationPanel shows as the registration reward.
/// </summary>
public enum RankingsType
{
    Registration = 1
}
