/*
 * Keeps one running Stopwatch per id in a static dictionary while GALDAVIA_DEBUG is defined; Start
 * ignores an id that is already running, and Stop stops and forgets it, ignoring unknown ids.
 */
using System.Collections.Generic;
using System.Diagnostics;

public class DebugTiming
{
	static readonly Dictionary<string, Stopwatch> ms_timings = new Dictionary<string, Stopwatch>();
	
	[Conditional("GALDAVIA_DEBUG")]
	public static void Start(string id = "<unnamed>")
	{
		if( ms_timings.ContainsKey(id) )
			return;

		Stopwatch stopwatch = new Stopwatch();
		ms_timings.Add( id, stopwatch );
		stopwatch.Start();
	}
	
	[Conditional("GALDAVIA_DEBUG")]
	public static void Stop(string id = "<unnamed>", int minElapsedMsecsForDisplay = -1 )
	{
		if( !ms_timings.ContainsKey(id) )
			return;
		
		Stopwatch stopwatch = ms_timings[id];
		stopwatch.Stop();
		ms_timings.Remove( id );
	}
}
