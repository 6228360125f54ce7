/*
 * Static front end over AkSoundEngine for listener placement, one-shot and UI sounds, advice voice
 * events, volume settings and menu music. Initialise must run first: it instantiates the
 * ClientSoundSettings prefab from Resources and the engine object that prefab names. Most getters
 * and SetListener read ms_soundSettings, which stays null until then. SetListener creates the
 * listener GameObject that UI and advice events are posted on, so those calls need it to have run.
 * One-shot sounds spawn their own GameObjects under a lazily created "Sounds" node.
 */
using System;
using UnityEngine;

public static class SoundEngine
{
    public enum CameraType
    {
        Battle,
        Realm,
        None,
    }

    /// <summary>
    /// Parent for spawned one-shot sound objects, created on first use by SoundGroupNode.
    /// </summary>
    private static Transform ms_soundGroupNode = null;

    /// <summary>
    /// Set once both global banks have been requested; nothing shown here clears it.
    /// </summary>
    private static bool ms_loadedGlobalBanks = false;

    /// <summary>
    /// The single listener object; each SetListener call replaces it.
    /// </summary>
    private static GameObject ms_soundListener = null;

    private static ClientSoundSettings ms_soundSettings = null;

    private static GameObject ms_soundEngineInstance = null;

    /// <summary>
    /// Guards PlayMainMenuMusic against posting the start event twice.
    /// </summary>
    private static bool ms_playingMainMenuMusic = false;

    /// <summary>
    /// Forwards to the settings object, so Initialise must have run.
    /// </summary>
    public static string GetGrazerActionButtonSound( string capabilityName )
    {
        return ms_soundSettings.GetGrazerActionButtonSound( capabilityName );
    }

    public static string GetStructureActionButtonSound( string capabilityName )
    {
        return ms_soundSettings.GetStructureActionButtonSound( capabilityName );
    }

    public static string GetStructureActionDeferredSound( string capabilityName )
    {
        return ms_soundSettings.GetStructureActionDeferredSound( capabilityName );
    }

    public static void SetCurrentLanguage( string value )
    {
        AkSoundEngine.SetCurrentLanguage( value );
    }

    /// <summary>
    /// Reads the listener created by SetListener; it is null until then.
    /// </summary>
    public static Vector3 SoundListenerPosition
    {
        get
        {
            return ms_soundListener.transform.position;
        }
    }

    /// <summary>
    /// Each read returns a new random float between the settings' min and max, inclusive of both
    /// ends.
    /// </summary>
    public static float BattleVocalIdleHumanTime
    {
        get
        {
            return UnityEngine.Random.Range( ms_soundSettings.BattleVocalIdleHumanMinTime, ms_soundSettings.BattleVocalIdleHumanMaxTime );
        }
    }

    public static float BattleVocalIdleHorseTime
    {
        get
        {
            return UnityEngine.Random.Range( ms_soundSettings.BattleVocalIdleHorseMinTime, ms_soundSettings.BattleVocalIdleHorseMaxTime );
        }
    }

    public static float BattleVocalChargeHumanTime
    {
        get
        {
            return UnityEngine.Random.Range( ms_soundSettings.BattleVocalChargeHumanMinTime, ms_soundSettings.BattleVocalChargeHumanMaxTime );
        }
    }

    public static float BattleVOFightingTime
    {
        get
        {
            return UnityEngine.Random.Range( ms_soundSettings.BattleVOFightingMinTime, ms_soundSettings.BattleVOFightingMaxTime );
        }
    }

    public static float BattleVOTauntingTime
    {
        get
        {
            return UnityEngine.Random.Range( ms_soundSettings.BattleVOTauntingMinTime, ms_soundSettings.BattleVOTauntingMaxTime );
        }
    }

    public static float BattleMaxAnimationDistance
    {
        get
        {
            return ms_soundSettings.MaxAnimationDistance;
        }
    }

    public static float BattleNumberOfAnimationSoldiers
    {
        get
        {
            return ms_soundSettings.NumberOfAnimationSoldiers;
        }
    }

    /// <summary>
    /// The null check on the engine instance makes repeated calls no-ops, which lets the volume
    /// setters call this freely.
    /// </summary>
    public static void Initialise()
    {
        if( ms_soundEngineInstance != null )
        {
            return;
        }

        ms_soundSettings = ( UnityEngine.Object.Instantiate( Resources.Load( "ClientSoundSettings" ) ) as GameObject ).GetComponent<ClientSoundSettings>();

        ms_soundEngineInstance = UnityEngine.Object.Instantiate( ms_soundSettings.SoundEngineObject ) as GameObject;

        // The settings instance is placed under a scene object named "ClientSettings" when one
        // exists, otherwise it stays at the scene root; the engine instance is not reparented.
        GameObject goClientSettings = GameObject.Find( "ClientSettings" );
        if( goClientSettings != null )
        {
            ms_soundSettings.gameObject.transform.parent = goClientSettings.transform;
        }
    }

    /// <summary>
    /// Loads both global banks on the first call only; the flag is set after both LoadBank calls
    /// whatever their results.
    /// </summary>
    public static void LoadGlobalBanks()
    {
        if( !ms_loadedGlobalBanks )
        {
            LoadBank( "Global.bnk" );
            LoadBank( "GlobalLocalised.bnk" );

            ms_loadedGlobalBanks = true;
        }
    }

    /// <summary>
    /// Loads into the default memory pool; the returned bank ID is not kept.
    /// </summary>
    public static void LoadBank( string bankName )
    {
        uint outBankID;
        AKRESULT result = AkSoundEngine.LoadBank( bankName, AkSoundEngine.AK_DEFAULT_POOL_ID, out outBankID );

        if( result != AKRESULT.AK_Success )
        {
        }
    }

    // For now just listener at focus position
    public static void SetListener( GameObject camera, CameraType type )
    {
        // Destroying the old listener first keeps a single listener object in the scene.
        if( ms_soundListener != null )
        {
            UnityEngine.Object.Destroy( ms_soundListener );
        }

        ms_soundListener = new GameObject( "Sound Listener" );

        // Parenting to the camera makes the listener follow it; copying position and rotation
        // starts it exactly at the camera.
        ms_soundListener.transform.parent = camera.transform;
        ms_soundListener.transform.position = camera.transform.position;
        ms_soundListener.transform.rotation = camera.transform.rotation;

        // Translate works in local space, so the offset moves the listener along the camera's
        // forward axis; CameraType.None leaves it at the camera.
        switch( type )
        {
            case CameraType.Battle:
                ms_soundListener.transform.Translate( 0.0f, 0.0f, ms_soundSettings.ListenerOffsetBattle );
                break;
            case CameraType.Realm:
                ms_soundListener.transform.Translate( 0.0f, 0.0f, ms_soundSettings.ListenerOffsetRealm );
                break;
        }


        // The AkAudioListener component is what makes this object the engine's listener.
        ms_soundListener.AddComponent( typeof( AkAudioListener ) );
    }

    public static Transform SoundGroupNode
    {
        get
        {
            // Unity's == treats a destroyed object as null, so the node is recreated if it was
            // destroyed.
            if( ms_soundGroupNode == null )
            {
                ms_soundGroupNode = new GameObject( "Sounds" ).transform;
            }

            return ms_soundGroupNode;
        }
    }

    /// <summary>
    /// This overload uses the event ID as given; the string overload below converts a name and also
    /// puts it in the object's name.
    /// </summary>
    public static void TriggerOneShotSound( uint soundEvent, Vector3 position )
    {

        GameObject soundObject = new GameObject( "One Shot Sound" );

        soundObject.transform.parent = SoundGroupNode;
        soundObject.transform.position = position;

        AkOneShotSound oneShotSound = soundObject.AddComponent<AkOneShotSound>();
        oneShotSound.soundEvent = soundEvent;

    }

    public static void TriggerOneShotSound( string soundEvent, Vector3 position )
    {
        GameObject soundObject = new GameObject( "One Shot Sound(" + soundEvent + ")" );

        soundObject.transform.parent = SoundGroupNode;
        soundObject.transform.position = position;

        AkOneShotSound oneShotSound = soundObject.AddComponent<AkOneShotSound>();
        // GetIDFromString turns the event name into the numeric ID the component expects.
        oneShotSound.soundEvent = AkSoundEngine.GetIDFromString( soundEvent );
    }

    /// <summary>
    /// Posted on the listener object, so SetListener must have run first.
    /// </summary>
    public static void TriggerUISound( uint soundEvent )
    {
        AkSoundEngine.PostEvent( soundEvent, ms_soundListener );
    }

    public static void TriggerUISound( string soundEvent )
    {
        AkSoundEngine.PostEvent( soundEvent, ms_soundListener );
    }

    /// <summary>
    /// The event name is built by prefixing "play_", so "intro" posts "play_intro".
    /// </summary>
    public static void TriggerAdvice( string name )
    {
        AkSoundEngine.PostEvent( "play_" + name, ms_soundListener );
    }

    public static void StopAdvice()
    {
        AkSoundEngine.PostEvent( "global_stop_advice", ms_soundListener );
    }

    /// <summary>
    /// Calls Initialise first so the volume can be set before any other setup; the value goes to
    /// the global_music_volume RTPC.
    /// </summary>
    public static void SetListenerMusicPercent( int value )
    {
        SoundEngine.Initialise();
        AkSoundEngine.SetRTPCValue( "global_music_volume", value );
    }

    public static void SetListenerSoundPercent( int value )
    {
        SoundEngine.Initialise();
        AkSoundEngine.SetRTPCValue( "global_sfx_volume", value );
    }

    /// <summary>
    /// Loads the menu bank and posts the start event with an end-of-event callback, so the bank is
    /// unloaded once that event finishes.
    /// </summary>
    public static void PlayMainMenuMusic()
    {
        if( ms_playingMainMenuMusic )
        {
            return;
        }

        AkBankManager.LoadBank( "MenuMusic.bnk" );
        AkSoundEngine.PostEvent( "global_music_menu_start", ms_soundEngineInstance, (uint)AkCallbackType.AK_EndOfEvent, UnloadMenuMusicBank, null );
        ms_playingMainMenuMusic = true;
    }

    public static void StopMainMenuMusic()
    {
        if( ms_playingMainMenuMusic )
        {
            AkSoundEngine.PostEvent( "global_music_menu_stop", ms_soundEngineInstance );
        }
    }

    /// <summary>
    /// Signature matches the engine's event callback; the cookie, type and info arguments are
    /// ignored.
    /// </summary>
    private static void UnloadMenuMusicBank( System.Object in_cookie, AkCallbackType in_type, System.Object in_info )
    {
        AkBankManager.UnloadBank( "MenuMusic.bnk" );
    }
}
