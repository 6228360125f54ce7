// Stand-in for the Wwise sound engine's Unity integration (not Wwise itself): it plays nothing,
// and keeps the language, the loaded banks, the RTPC values and the posted events for later reads.
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT
{
    AK_NotImplemented = 0,
    AK_Success = 1,
    AK_Fail = 2,
}

public enum AkCallbackType
{
    AK_EndOfEvent = 0x0001,
}

public static class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
}

public static class AkSoundEngine
{
    public const int AK_DEFAULT_POOL_ID = -1;

    public static string CurrentLanguage { get; private set; }
    public static readonly List<string> LoadedBanks = new List<string>();
    public static readonly Dictionary<string, float> RTPCValues = new Dictionary<string, float>();
    /// <summary>Every posted event as (event id, game object), oldest first.</summary>
    public static readonly List<KeyValuePair<uint, GameObject>> PostedEvents = new List<KeyValuePair<uint, GameObject>>();

    private static uint ms_nextPlayingID;

    public static AKRESULT SetCurrentLanguage(string language)
    {
        CurrentLanguage = language;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT LoadBank(string bankName, int memPoolId, out uint bankID)
    {
        bankID = GetIDFromString(bankName);
        if (!LoadedBanks.Contains(bankName))
        {
            LoadedBanks.Add(bankName);
        }
        return AKRESULT.AK_Success;
    }

    public static AKRESULT UnloadBank(string bankName)
    {
        return LoadedBanks.Remove(bankName) ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
    }

    /// <summary>Wwise's FNV-1 32-bit hash of the lower-cased name.</summary>
    public static uint GetIDFromString(string name)
    {
        uint hash = 2166136261;
        foreach (char c in name.ToLowerInvariant())
        {
            hash = (hash * 16777619) ^ (byte)c;
        }
        return hash;
    }

    public static uint PostEvent(uint eventID, GameObject gameObject)
    {
        PostedEvents.Add(new KeyValuePair<uint, GameObject>(eventID, gameObject));
        return ++ms_nextPlayingID;
    }

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        return PostEvent(GetIDFromString(eventName), gameObject);
    }

    /// <summary>Nothing plays, so no callback is called.</summary>
    public static uint PostEvent(string eventName, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        return PostEvent(eventName, gameObject);
    }

    public static AKRESULT SetRTPCValue(string name, float value)
    {
        RTPCValues[name] = value;
        return AKRESULT.AK_Success;
    }
}

public static class AkBankManager
{
    public static void LoadBank(string name)
    {
        uint id;
        AkSoundEngine.LoadBank(name, AkSoundEngine.AK_DEFAULT_POOL_ID, out id);
    }

    public static void UnloadBank(string name)
    {
        AkSoundEngine.UnloadBank(name);
    }
}

/// <summary>The listener component; the stand-in only marks its game object.</summary>
public class AkAudioListener : MonoBehaviour
{
}

/// <summary>Posts its event once, on its first frame, from its own game object.</summary>
public class AkOneShotSound : MonoBehaviour
{
    public uint soundEvent;

    public void Start()
    {
        AkSoundEngine.PostEvent(soundEvent, gameObject);
    }
}
