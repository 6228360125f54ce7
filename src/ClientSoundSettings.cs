/*
 * Holds the sound engine object, listener offsets, battle voice timing ranges and two tables of
 * capability sounds. The three getters look up a capability by name in the grazer or structure
 * table through Find. They return its button sound or its deferred sound, or an empty string when
 * the table is null or has no match.
 */
using System;
using UnityEngine;

/// <summary>
/// One capability and the sound events its button plays, at once and after the action.
/// </summary>
[Serializable]
public class CapabilitySound
{
    public string Capability;
    public string ButtonSound;
    public string DeferredSound;
}

/// <summary>
/// The sound engine object, listener offsets, battle voice timings and the action button sounds.
/// </summary>
public class ClientSoundSettings : MonoBehaviour
{
    public GameObject SoundEngineObject;

    public float ListenerOffsetRealm;

    public float ListenerOffsetBattle;

    public float BattleVocalIdleHumanMinTime;
    public float BattleVocalIdleHumanMaxTime;
    public float BattleVocalIdleHorseMinTime;
    public float BattleVocalIdleHorseMaxTime;
    public float BattleVocalChargeHumanMinTime;
    public float BattleVocalChargeHumanMaxTime;
    public float BattleVOFightingMinTime;
    public float BattleVOFightingMaxTime;
    public float BattleVOTauntingMinTime;
    public float BattleVOTauntingMaxTime;

    public float MaxAnimationDistance;

    public int NumberOfAnimationSoldiers;

    public CapabilitySound[] GrazerActionSounds;

    public CapabilitySound[] StructureActionSounds;

    public string GetGrazerActionButtonSound(string capabilityName)
    {
        CapabilitySound sound = Find(GrazerActionSounds, capabilityName);
        // Only button sounds are read from the grazer table; its deferred sounds are never looked
        // up in this class.
        return sound != null ? sound.ButtonSound : string.Empty;
    }

    public string GetStructureActionButtonSound(string capabilityName)
    {
        CapabilitySound sound = Find(StructureActionSounds, capabilityName);
        return sound != null ? sound.ButtonSound : string.Empty;
    }

    public string GetStructureActionDeferredSound(string capabilityName)
    {
        CapabilitySound sound = Find(StructureActionSounds, capabilityName);
        return sound != null ? sound.DeferredSound : string.Empty;
    }

    /// <summary>
    /// Array.Find returns the first element whose Capability equals the name, or null when none
    /// does. A null table also yields null, and each getter turns both cases into string.Empty.
    /// </summary>
    private static CapabilitySound Find(CapabilitySound[] sounds, string capabilityName)
    {
        if (sounds == null)
            return null;
        return Array.Find(sounds, s => s.Capability == capabilityName);
    }
}
