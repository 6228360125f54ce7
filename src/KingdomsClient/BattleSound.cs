using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The battle's sound: the listener rides on the battle camera, the battle bank is loaded for
    /// as long as the battle runs, the ambience and music play, the fighting intensity (the share
    /// of units in melee or charging, 0 to 100) drives the mix, and the soldiers shout now and
    /// then: idle calls, charge cries and fighting voices, each on its own random timer from the
    /// sound settings, from a unit of the kind that fits.
    /// </summary>
    public class BattleSound
    {
        const string BattleBank = "Battle.bnk";

        readonly GameObject m_gameObject;
        readonly BattlefieldView m_battlefield;

        float m_idleVocalTime;
        float m_chargeVocalTime;
        float m_fightingVoiceTime;
        bool m_ended;

        public BattleSound(GameObject gameObject, BattlefieldView battlefield)
        {
            m_gameObject = gameObject;
            m_battlefield = battlefield;
            SoundEngine.Initialise();
            SoundEngine.LoadGlobalBanks();
            AkBankManager.LoadBank(BattleBank);
            SoundEngine.SetListener(gameObject, SoundEngine.CameraType.Battle);
            AkSoundEngine.PostEvent("battle_ambience_start", m_gameObject);
            AkSoundEngine.PostEvent("battle_music_start", m_gameObject);

            m_idleVocalTime = SoundEngine.BattleVocalIdleHumanTime;
            m_chargeVocalTime = SoundEngine.BattleVocalChargeHumanTime;
            m_fightingVoiceTime = SoundEngine.BattleVOFightingTime;
        }

        public void FramestepUpdate(float deltaRealtime)
        {
            if (m_ended)
            {
                return;
            }

            int unitCount = 0;
            int fightingCount = 0;
            UnitView idleUnit = null;
            UnitView chargingUnit = null;
            UnitView fightingUnit = null;
            foreach (ArmyView army in new[] { m_battlefield.LeftArmy, m_battlefield.RightArmy })
            {
                foreach (UnitView unit in army.Units)
                {
                    if (!unit.IsAlive || !unit.Model.CurrentState.Enabled)
                    {
                        continue;
                    }
                    ++unitCount;
                    UnitModel.StateType state = unit.Model.CurrentState.State;
                    if (state == UnitModel.StateType.Melee || state == UnitModel.StateType.Charge)
                    {
                        ++fightingCount;
                    }
                    // The player's own units call and cry; any unit in melee can be heard.
                    if (army.IsPlayerArmy && state == UnitModel.StateType.Charge)
                    {
                        chargingUnit = unit;
                    }
                    else if (army.IsPlayerArmy && (state == UnitModel.StateType.Idle || state == UnitModel.StateType.Wait))
                    {
                        idleUnit = unit;
                    }
                    if (state == UnitModel.StateType.Melee)
                    {
                        fightingUnit = unit;
                    }
                }
            }
            AkSoundEngine.SetRTPCValue("battle_intensity", unitCount > 0 ? 100.0f * fightingCount / unitCount : 0.0f);

            m_idleVocalTime -= deltaRealtime;
            if (m_idleVocalTime <= 0.0f && idleUnit != null)
            {
                bool horse = idleUnit.Model.IsCavalry;
                Shout(idleUnit, horse ? "battle_vocal_idle_horse" : "battle_vocal_idle_human");
                m_idleVocalTime = horse ? SoundEngine.BattleVocalIdleHorseTime : SoundEngine.BattleVocalIdleHumanTime;
            }

            m_chargeVocalTime -= deltaRealtime;
            if (m_chargeVocalTime <= 0.0f && chargingUnit != null)
            {
                Shout(chargingUnit, "battle_vocal_charge_human");
                m_chargeVocalTime = SoundEngine.BattleVocalChargeHumanTime;
            }

            m_fightingVoiceTime -= deltaRealtime;
            if (m_fightingVoiceTime <= 0.0f && fightingUnit != null)
            {
                Shout(fightingUnit, "battle_vo_fighting");
                m_fightingVoiceTime = SoundEngine.BattleVOFightingTime;
            }
        }

        public void SetPauseState(bool pause)
        {
            AkSoundEngine.PostEvent(pause ? "battle_pause" : "battle_resume", m_gameObject);
        }

        /// <summary>
        /// The battle music gives way to the victory or defeat music; the shouting stops.
        /// </summary>
        public void BattleEnded(bool localClientWon)
        {
            m_ended = true;
            AkSoundEngine.PostEvent("battle_music_stop", m_gameObject);
            AkSoundEngine.PostEvent(localClientWon ? "battle_music_victory" : "battle_music_defeat", m_gameObject);
        }

        public void Release()
        {
            AkSoundEngine.PostEvent("battle_music_stop", m_gameObject);
            AkSoundEngine.PostEvent("battle_ambience_stop", m_gameObject);
            AkBankManager.UnloadBank(BattleBank);
        }

        void Shout(UnitView unit, string soundEvent)
        {
            SoundEngine.TriggerOneShotSound(soundEvent, m_battlefield.GlobalPosition(unit.Army.GetLocalTerrainPosition(unit.CentrePosition)));
        }
    }
}
