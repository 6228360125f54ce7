/*
 * Converts between seconds and colon-separated time strings and works out whole and remaining
 * seconds for rank-based progress.
 */
using System;

internal static class TimeHelpers
{
	public static int GetUnixTime()
	{
		// Whole seconds since the Unix epoch, truncated to int.
		return (int)DateTime.UtcNow.Subtract( new DateTime( 1970, 1, 1 ) ).TotalSeconds;
	}
	
	public static int TimeToSeconds( string time )
	{
		if( string.IsNullOrEmpty(time) )
			return 0;

		string[] timeParts = time.Split(':');

		// Two parts mean hours:minutes, three mean days:hours:minutes, and four add seconds; any
		// other count or a non-integer part throws SystemException.
		bool valid = timeParts.Length >= 2 && timeParts.Length <= 4;
		if( valid )
		{
			int result = 0;
			foreach( string part in timeParts )
			{
				if( !int.TryParse( part, out result ) )
				{
					valid = false;
					break;
				}
			}
		}

		if( !valid )
			throw new SystemException( "Invalid time specification '" + time + "'" );

		int day = 0;
		int hour = 0;
		int minute = 0;
		int seconds = 0;
		
		if( timeParts.Length > 2 )
		{
			day = int.Parse( timeParts[0] );
			hour = int.Parse( timeParts[1] );
			minute = int.Parse( timeParts[2] );
			
			if( timeParts.Length > 3 )
				seconds = int.Parse( timeParts[3] );
		}
		else
		{
			hour = int.Parse( timeParts[0] );
			minute = int.Parse( timeParts[1] );
		}

		// E.g. "1:02:30" gives 86400 + 7200 + 1800 = 95400, and "02:30" gives 9000.
		return minute * 60 + hour * 60 * 60 + day * 60 * 60 * 24 + seconds;
	}

	public static string FormatTime( int timeInSeconds, bool includeDays = false, bool includeSeconds = true )
	{
		int day = timeInSeconds / 86400;
		// Hours wrap at 24 even when days are not shown, so 90000 seconds formats as "01:00:00";
		// every field except days is padded to two digits.
		int hours = timeInSeconds / 3600 % 24;
		int minutes = timeInSeconds / 60 % 60;
		int seconds = timeInSeconds % 60;
		
		return ( includeDays ? day + ":" : string.Empty ) + hours / 10 + hours % 10 + ":" + minutes / 10 + minutes % 10 + ( includeSeconds ? ":" + seconds / 10 + seconds % 10 : string.Empty );
	}

	public static bool CalculateRankBasedTimeDetails( int rank, int maxRank, float rankTimeRemaining, float rankTimeTotal, out float totalSeconds, out float secondsRemaining )
	{
		bool result = false;
		// Example: rank 2 of 5 with 30 of 60 seconds left gives 0.4 + 0.1 progress, so it returns
		// true with a total of 300 and remaining 60 * 2 + 30 = 150.
		float progressTimeTotal = 1.0f / maxRank;
		float percentDone = progressTimeTotal * rank;
		float rankScale = rankTimeRemaining / rankTimeTotal;
		float scaledProgressRemaining = progressTimeTotal * ( 1 - rankScale );
		percentDone += scaledProgressRemaining;
		float leftOverProgress = 1.0f - percentDone;
		if( leftOverProgress > 0 )
		{
			result = true;
			int futureRankCount = maxRank - rank;
			float adjRankTimeRemaining = rankTimeTotal * ( futureRankCount - 1 ) + rankTimeRemaining;
			totalSeconds = maxRank * rankTimeTotal;
			secondsRemaining = adjRankTimeRemaining;
		}
		else
		{
			secondsRemaining = totalSeconds = 0;
		}
		
		return result;
	}
}
