/*
 * Generates pseudo-random numbers with a subtractive scheme over a 55-entry table. The constructor
 * fills and mixes the table from a seed, InternalSample advances two cursors 21 apart and stores
 * each difference back, and the public methods scale those samples into ints and floats. The same
 * seed gives the same sequence.
 */
using System;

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
        // Negative seeds use their absolute value, and int.MinValue, which has none, maps to
        // int.MaxValue.
        var previous = Seed - (seed == int.MinValue ? int.MaxValue : Math.Abs(seed));
        m_seedArray[55] = previous;
        var value = 1;
        for (var i = 1; i < 55; i++)
        {
            // 21*i mod 55 scatters entries across the table, so i = 1, 2, 3 fill slots 21, 42 and
            // 8.
            var index = 21 * i % 55;
            m_seedArray[index] = value;
            value = previous - value;
            if (value < 0)
            {
                value += int.MaxValue;
            }
            previous = m_seedArray[index];
        }
        for (var j = 1; j < 5; j++)
        {
            for (var k = 1; k < 56; k++)
            {
                // Four passes subtract a shifted entry from each slot and wrap negatives back into
                // range.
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
        var range = (long)maxValue - (long)minValue;
        if (range <= int.MaxValue)
        {
            // The result runs from minValue up to but not including maxValue.
            return (int)(Sample() * range) + minValue;
        }
        return (int)((long)(GetSampleForLargeRange() * range) + minValue);
    }

    public int Next(int exclusiveUpperBoundValue)
    {
        return (int)(Sample() * exclusiveUpperBoundValue);
    }

    public float NextFloat()
    {
        return (float)Sample();
    }

    public float Next(float maxPosNeg)
    {
        // Maps [0, 1) onto [-maxPosNeg, maxPosNeg); e.g. 5 with a float of 0.25 gives -2.5.
        return maxPosNeg * (2f * NextFloat() - 1f);
    }

    private double Sample()
    {
        // Scales an integer sample into a fraction from 0 up to just below 1.
        return InternalSample() * 4.6566128752457969E-10;
    }

    private int InternalSample()
    {
        var next = m_inext;
        var nextP = m_inextp;
        if (++next >= 56)
        {
            next = 1;
        }
        if (++nextP >= 56)
        {
            nextP = 1;
        }
        var sample = m_seedArray[next] - m_seedArray[nextP];
        // A difference equal to int.MaxValue is lowered by one and negatives wrap, so samples stay
        // below int.MaxValue.
        if (sample == int.MaxValue)
        {
            sample--;
        }
        if (sample < 0)
        {
            sample += int.MaxValue;
        }
        m_seedArray[next] = sample;
        m_inext = next;
        m_inextp = nextP;
        return sample;
    }

    private double GetSampleForLargeRange()
    {
        var sample = InternalSample();
        // A second sample picks the sign before the value is mapped into the 0 to 1 range.
        if (InternalSample() % 2 == 0)
        {
            sample = -sample;
        }
        return (sample + 2147483646.0) / 4294967293.0;
    }
}
