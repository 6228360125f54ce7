using System;

/// <summary>
/// Subtractive generator matching the System.Random algorithm, so the same seed gives the same
/// sequence on every platform.
/// </summary>
public class SystemDotRandom
{
    private const int Seed = 161803398;
    private int m_inext;
    private int m_inextp;
    private readonly int[] m_seedArray;

    public SystemDotRandom() : this(Environment.TickCount)
    {
    }

    public SystemDotRandom(int seed)
    {
        m_seedArray = new int[56];
        // int.MinValue has no positive Abs, so it maps to int.MaxValue.
        var num = Seed - (seed == int.MinValue ? int.MaxValue : Math.Abs(seed));
        m_seedArray[55] = num;
        var num2 = 1;
        for (var i = 1; i < 55; i++)
        {
            var num3 = 21 * i % 55;
            m_seedArray[num3] = num2;
            num2 = num - num2;
            if (num2 < 0)
            {
                num2 += int.MaxValue;
            }
            num = m_seedArray[num3];
        }
        for (var j = 1; j < 5; j++)
        {
            for (var k = 1; k < 56; k++)
            {
                m_seedArray[k] -= m_seedArray[1 + (k + 30) % 55];
                if (m_seedArray[k] < 0)
                {
                    m_seedArray[k] += int.MaxValue;
                }
            }
        }
        m_inext = 0;
        m_inextp = 21;
    }

    public int Next()
    {
        return InternalSample();
    }

    public int Next(int minValue, int maxValue)
    {
        // The span is computed in long so wide ranges such as int.MinValue to int.MaxValue do not
        // overflow.
        var num = (long)maxValue - (long)minValue;
        if (num <= 2147483647L)
        {
            return (int)(Sample() * num) + minValue;
        }
        return (int)((long)(GetSampleForLargeRange() * num) + minValue);
    }

    /// <summary>
    /// The result lies in [0, bound) for a positive bound.
    /// </summary>
    public int Next(int exclusiveUpperBoundValue)
    {
        return (int)(Sample() * exclusiveUpperBoundValue);
    }

    public float NextFloat()
    {
        return (float)Sample();
    }

    /// <summary>
    /// Returns a value in [-maxPosNeg, maxPosNeg).
    /// </summary>
    public float Next(float maxPosNeg)
    {
        return maxPosNeg * (2f * NextFloat() - 1f);
    }

    private double Sample()
    {
        // The factor is 1 / int.MaxValue, mapping samples into [0, 1).
        return InternalSample() * 4.6566128752457969E-10;
    }

    private int InternalSample()
    {
        var num = m_inext;
        var num2 = m_inextp;
        if (++num >= 56)
        {
            num = 1;
        }
        if (++num2 >= 56)
        {
            num2 = 1;
        }
        var num3 = m_seedArray[num] - m_seedArray[num2];
        // int.MaxValue is excluded so that Sample stays below 1.
        if (num3 == 2147483647)
        {
            num3--;
        }
        if (num3 < 0)
        {
            num3 += int.MaxValue;
        }
        m_seedArray[num] = num3;
        m_inext = num;
        m_inextp = num2;
        return num3;
    }

    /// <summary>
    /// Combines a second sample as a sign to give finer steps across a range wider than
    /// int.MaxValue.
    /// </summary>
    private double GetSampleForLargeRange()
    {
        var num = InternalSample();
        if (InternalSample() % 2 == 0)
        {
            num = -num;
        }
        return (num + 2147483646.0) / 4294967293.0;
    }
}
