/*
 * Turns a finished battle, its rewards and the PvP rank change into a "Battle_Result_Realm"
 * metrics record. The record holds the battle name, an ID, the result and up to two rewards. It
 * leaves CellsChanged at the base value of false.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

public class GameActionBattleResult : GameAction
{
    private readonly int m_pvpRankChange;
    private readonly CompletedBattleInfo m_battleInfo;

    public GameActionBattleResult(CompletedBattleInfo battleInfo, BattleReward rewards, int pvpRankChange)
    {
        m_battleInfo = battleInfo;
        m_pvpRankChange = pvpRankChange;
        Rewards = rewards;
    }

    public override string MetricsID
    {
        get
        {
            return "Battle_Result_Realm";
        }
    }

    public CompletedBattleInfo BattleInfo {
        get { return m_battleInfo; }
    }

    public int PVPRankchange {
        get { return m_pvpRankChange; }
    }

    public readonly BattleReward Rewards;

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // Friendly battles are reported under the name "Duel" instead of their ID. Spaces in
            // the chosen name become underscores, so "Iron Pass" becomes "Iron_Pass".
            string battleName = m_battleInfo.BattleID;
            if (BattleInfo.Friendly)
            {
                battleName = "Duel";
            }
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "Battle_Name", battleName.Replace(" ", "_") },
                { "Battle_ID", m_battleInfo.NameStringID },
                { "Result", m_battleInfo.PlayerWon ? "win" : "lost" },
            };

            // Rewards may be null. Each slot is added only when its type is not ResourceType.Count
            // and its amount is positive, keyed "Reward_" plus the type name. If both slots hold
            // the same type with positive amounts, the second Add throws on the duplicate key.
            if (Rewards != null)
            {
                if (Rewards.Type1 != ResourceType.Count &&
                    Rewards.Amount1 > 0)
                {
                    values.Add("Reward_" + Rewards.Type1, Rewards.Amount1);
                }
                if (Rewards.Type2 != ResourceType.Count &&
                    Rewards.Amount2 > 0)
                {
                    values.Add("Reward_" + Rewards.Type2, Rewards.Amount2);
                }
            }

            return values;
        }
    }
}
