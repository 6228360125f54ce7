/*
 * Turns one line of the realm server's battle results into a CompletedBattleInfo, or into null
 * when there was no battle, and gives two shortcuts on the battle type. Fields are read by
 * position, so the sender's field order must match the reading order below.
 */
using System;
using System.IO;

/// <summary>
/// The result of the player's last battle, sent by the realm server in the BattleResults section
/// as one comma line: "x" when there is none, else
/// "v,battleID,nameStringID,battleType,playerWon,friendly,difficulty,surrendered,boughtConsumable,
/// rewardBonus,experience,killedEnemyUnits,killedEnemyPicts,opponentName" (opponentName "x" for
/// none, its commas sent as ';').
/// </summary>
public class CompletedBattleInfo
{
    public string         BattleID;
    public string         NameStringID;
    public BattleType     BattleType;
    public bool           PlayerWon;
    public bool           Friendly;
    public DifficultyType Difficulty;
    public bool           Surrendered;
    public bool           BoughtConsumable;
    public bool           RewardBonus;
    public int            Experience;
    public int            KilledEnemyUnitCount;
    public int            KilledEnemyPictsCount;
    public string         OpponentName;

    public bool WasDuelBattle    { get { return BattleType == BattleType.PVP; } }
    public bool WasMissionBattle { get { return BattleType == BattleType.Mission; } }

    public static CompletedBattleInfo DeserializeForClient(TextReader reader)
    {
        // Trim removes surrounding whitespace, so the "x" check and the last field compare without
        // stray spaces.
        string[] words = reader.ReadLine().Trim().Split(',');
        if (words[0] == "x")
            return null;

        // Index 0 holds only the marker word, so fields start at 1, and the opponent name ends up
        // at index 13.
        int i = 1;
        CompletedBattleInfo info = new CompletedBattleInfo();
        info.BattleID = words[i++];
        info.NameStringID = words[i++];
        // Enum.Parse matches the member name and throws on an unknown name.
        info.BattleType = (BattleType)Enum.Parse(typeof(BattleType), words[i++]);
        info.PlayerWon = bool.Parse(words[i++]);
        info.Friendly = bool.Parse(words[i++]);
        info.Difficulty = (DifficultyType)Enum.Parse(typeof(DifficultyType), words[i++]);
        info.Surrendered = bool.Parse(words[i++]);
        info.BoughtConsumable = bool.Parse(words[i++]);
        info.RewardBonus = bool.Parse(words[i++]);
        info.Experience = int.Parse(words[i++]);
        info.KilledEnemyUnitCount = int.Parse(words[i++]);
        info.KilledEnemyPictsCount = int.Parse(words[i++]);
        // The sender writes commas in the name as ';' so they cannot split the line; for example
        // "A;B" becomes "A,B".
        info.OpponentName = words[i] == "x" ? null : words[i].Replace(';', ',');
        return info;
    }
}
