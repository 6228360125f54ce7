/*
 * Static logging helpers that write each message both to the Unity console and to an event log
 * file in the persistent data folder. The GALDAVIA_DEBUG and GALDAVIA_RALLETRA_DEBUG attributes
 * make the compiler drop calls when the symbol is undefined, while the latency, gold and
 * transaction loggers run in every build. All file output goes through LogEventToFile, which opens
 * one shared writer on first use and keeps it open for the rest of the run.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

internal static class DebugHelpers
{
	public enum LogLevel
	{
		Info,
		Warning,
		Error
	}

	[Conditional("GALDAVIA_DEBUG")]
	public static void Assert( bool expression, string message = null )
	{
		// A false expression throws ApplicationException, with the message appended in brackets
		// when one is given, e.g. "Assertion failed (no unit)".
		if( !expression )
			throw new ApplicationException("Assertion failed" + ( string.IsNullOrEmpty(message) ? string.Empty : " (" + message + ")" ) );
	}

	[Conditional("GALDAVIA_DEBUG")]
	public static void Assert( bool expression, object message )
	{
	}

	[Conditional("GALDAVIA_DEBUG")]
	public static void Log( object message )
	{
		// The console line is prefixed with the Unity frame count, so lines from one frame share a
		// number; the file copy omits that prefix.
		Debug.Log( Time.frameCount + " : " + message );
		LogEventToFile(LogLevel.Info, message);
	}

	[Conditional("GALDAVIA_RALLETRA_DEBUG")]
	public static void RalletraLog( object message )
	{
		Debug.Log( Time.frameCount + " : " + message );
		LogEventToFile(LogLevel.Info, message);
	}

	public static void LogBattleOrderLatency( object message )
	{
		Debug.Log( Time.frameCount + " : " + message );
		LogEventToFile(LogLevel.Info, message);
	}
	
	public static void LogBattleOrderFrequency( object message )
	{
	}

	public static void LogGoldSpent( object message )
	{
		Debug.Log( Time.frameCount + " : " + message );
		LogEventToFile(LogLevel.Info, message);
	}

	public static void LogTransaction( object message )
	{
		Debug.Log( Time.frameCount + " : " + message );
		LogEventToFile(LogLevel.Info, message);
	}
	
	[Conditional("GALDAVIA_DEBUG")]
	public static void LogWarning( object message )
	{
		Debug.LogWarning( message );
		LogEventToFile(LogLevel.Warning, message);
	}

	[Conditional("GALDAVIA_DEBUG")]
	public static void LogError( object message )
	{
		Debug.LogError( message );
		LogEventToFile(LogLevel.Error, message);
	}

	public static void LogEventToFile( LogLevel level, object message)
	{
		string appDataPath = string.Empty;
		if (ms_persistentDataPath == null)
		{
			// The data path is fetched only on the first call and cached for every later call.
			ms_persistentDataPath = KingdomsClient.Client.GetPersistentDataPath();
		}
		appDataPath = ms_persistentDataPath;
		
		string filename = appDataPath + "Eventlog.txt";

		try
		{
			// Create a file to write to.
			if (ms_logStream == null)
			{
				// Opened once with append false, so the first logged event of a run overwrites the
				// previous file; the writer then stays open and each entry is flushed so its lines
				// reach the file without waiting for a close.
				ms_logStream = new StreamWriter(filename, false); // replace the file          
			}
			if (message is Exception)
			{
				Exception e = (message as Exception);
				ms_logStream.WriteLine(DateTime.Now + "\t" + level.ToString().ToUpper() + "\n" + e.Message);
				ms_logStream.WriteLine("Stacktrace: " + e.StackTrace);
			}
			else
			{
				ms_logStream.WriteLine(DateTime.Now + "\t" + level.ToString().ToUpper() + "\n" + message);
			}
			ms_logStream.Flush();
		}
		catch (Exception e)
		{
			Debug.LogError( e );
		}
	}

	private static StreamWriter ms_logStream = null;
	private static string ms_persistentDataPath = null;
	
}
