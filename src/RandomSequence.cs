using System.Collections.Generic;

/// <summary>
/// A seeded sequence of random numbers that can be rewound: every value drawn is kept, and
/// NextIndex is the position of the next one, so setting it back replays the same values.
/// </summary>
public class RandomSequence
{
	private readonly SystemDotRandom m_random;
	private readonly List<int> m_values = new List<int>();

	public RandomSequence(int seed)
	{
		m_random = new SystemDotRandom(seed);
	}

	public int NextIndex { get; set; }

	/// <summary>
	/// A value from 0 up to, not including, maxValue; 0 when maxValue is 0 or less.
	/// </summary>
	public int Next(int maxValue)
	{
		while (m_values.Count <= NextIndex)
			m_values.Add(m_random.Next());
		int value = m_values[NextIndex++];
		return maxValue <= 0 ? 0 : (int)((long)value * maxValue / int.MaxValue);
	}
}
