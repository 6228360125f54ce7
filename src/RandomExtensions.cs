using System;

internal static class RandomExtensions
{
	/// <summary>
	/// Get a float between [-max, max)
	/// </summary>
	public static float Next(this Random random, float max )
	{
		// Maps NextDouble's [0,1) onto [-1,1) and scales it by max.
		return max * (2.0f * (float)random.NextDouble() - 1.0f);
	}

	/// <summary>
	/// Call this if the start of the random sequence always repeats.
	/// </summary>
	public static void Warmup(this Random random)
	{
		// Draws and discards 1000 values so the caller starts further into the sequence.
		for( int i = 0; i < 1000; i++)
			random.Next();
	}
}
