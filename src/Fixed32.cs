using System;

/// <summary>
/// Deterministic fixed-point number for the battle simulation: a 64-bit raw value with 16
/// fractional bits, so every client computes the same results. Sqrt, Sin, Cos and Atan2 use
/// integer arithmetic only (CORDIC for the angles).
/// </summary>
public struct Fixed32
{
	private const int FractionBits = 16;
	private const long OneRaw = 1L << FractionBits;
	private const long PiRaw = 205887;
	private const long HalfPiRaw = PiRaw / 2;
	private const int CordicSteps = 16;
	// atan(2^-i) and the CORDIC gain 1/K, both as raw values.
	private static readonly long[] ms_atanTable = { 51472, 30386, 16055, 8150, 4091, 2047, 1024, 512, 256, 128, 64, 32, 16, 8, 4, 2 };
	private const long CordicGainRaw = 39797;

	private long m_raw;

	private Fixed32(long raw)
	{
		m_raw = raw;
	}

	public static readonly Fixed32 Zero = new Fixed32(0);
	public static readonly Fixed32 One = new Fixed32(OneRaw);
	public static readonly Fixed32 Two = new Fixed32(2 * OneRaw);
	public static readonly Fixed32 OneHundred = new Fixed32(100 * OneRaw);
	public static readonly Fixed32 OneThousand = new Fixed32(1000 * OneRaw);
	public static readonly Fixed32 MaxValue = new Fixed32(long.MaxValue);
	public static readonly Fixed32 Deg2Rad = new Fixed32(1144);
	public static readonly Fixed32 Rad2Deg = new Fixed32(3754936);

	public static Fixed32 Abs(Fixed32 a) { return a.m_raw < 0 ? new Fixed32(-a.m_raw) : a; }
	public static Fixed32 Min(Fixed32 a, Fixed32 b) { return a < b ? a : b; }
	public static Fixed32 Max(Fixed32 a, Fixed32 b) { return a > b ? a : b; }

	/// <summary>
	/// Integer square root of the raw value shifted up by the fraction bits; negative input gives
	/// Zero.
	/// </summary>
	public static Fixed32 Sqrt(Fixed32 a)
	{
		if (a.m_raw <= 0) return Zero;
		ulong n = (ulong)a.m_raw << FractionBits;
		ulong result = 0;
		ulong bit = 1UL << 62;
		while (bit > n) bit >>= 2;
		while (bit != 0)
		{
			if (n >= result + bit)
			{
				n -= result + bit;
				result = (result >> 1) + bit;
			}
			else
			{
				result >>= 1;
			}
			bit >>= 2;
		}
		return new Fixed32((long)result);
	}

	public static Fixed32 Sin(Fixed32 radians)
	{
		long sin, cos;
		SinCos(radians.m_raw, out sin, out cos);
		return new Fixed32(sin);
	}

	public static Fixed32 Cos(Fixed32 radians)
	{
		long sin, cos;
		SinCos(radians.m_raw, out sin, out cos);
		return new Fixed32(cos);
	}

	/// <summary>
	/// Angle of (x, y) in radians, from -Pi to Pi; (0, 0) gives Zero.
	/// </summary>
	public static Fixed32 Atan2(Fixed32 y, Fixed32 x)
	{
		long vx = x.m_raw, vy = y.m_raw;
		if (vx == 0 && vy == 0) return Zero;
		long angle = 0;
		// Rotate into the right half-plane first, CORDIC converges only for |angle| <= 99 degrees.
		if (vx < 0)
		{
			angle = vy >= 0 ? PiRaw : -PiRaw;
			vx = -vx;
			vy = -vy;
		}
		// Scale down large vectors so the shifts below cannot overflow.
		while (vx > (1L << 40) || vy > (1L << 40) || vy < -(1L << 40))
		{
			vx >>= 1;
			vy >>= 1;
		}
		for (int i = 0; i < CordicSteps; i++)
		{
			long nx;
			if (vy > 0)
			{
				nx = vx + (vy >> i);
				vy -= vx >> i;
				angle += ms_atanTable[i];
			}
			else
			{
				nx = vx - (vy >> i);
				vy += vx >> i;
				angle -= ms_atanTable[i];
			}
			vx = nx;
		}
		if (angle > PiRaw) angle -= 2 * PiRaw;
		if (angle < -PiRaw) angle += 2 * PiRaw;
		return new Fixed32(angle);
	}

	private static void SinCos(long angle, out long sin, out long cos)
	{
		// Reduce to [-Pi, Pi], then to [-Pi/2, Pi/2] with a sign flip.
		angle %= 2 * PiRaw;
		if (angle > PiRaw) angle -= 2 * PiRaw;
		if (angle < -PiRaw) angle += 2 * PiRaw;
		bool flip = false;
		if (angle > HalfPiRaw) { angle -= PiRaw; flip = true; }
		else if (angle < -HalfPiRaw) { angle += PiRaw; flip = true; }

		long x = CordicGainRaw, y = 0;
		for (int i = 0; i < CordicSteps; i++)
		{
			long nx;
			if (angle >= 0)
			{
				nx = x - (y >> i);
				y += x >> i;
				angle -= ms_atanTable[i];
			}
			else
			{
				nx = x + (y >> i);
				y -= x >> i;
				angle += ms_atanTable[i];
			}
			x = nx;
		}
		cos = flip ? -x : x;
		sin = flip ? -y : y;
	}

	/// <summary>
	/// The raw value in decimal: digits and a minus sign only, read back exactly by Deserialize.
	/// </summary>
	public string Serialize()
	{
		return m_raw.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public static Fixed32 Deserialize(string s)
	{
		return new Fixed32(long.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
	}

	public override string ToString()
	{
		return ((double)this).ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public override bool Equals(object obj)
	{
		return obj is Fixed32 && ((Fixed32)obj).m_raw == m_raw;
	}

	public override int GetHashCode()
	{
		return m_raw.GetHashCode();
	}

	public static implicit operator Fixed32(int value) { return new Fixed32((long)value << FractionBits); }
	public static explicit operator Fixed32(float value) { return new Fixed32((long)Math.Round(value * (double)OneRaw)); }
	public static explicit operator Fixed32(double value) { return new Fixed32((long)Math.Round(value * OneRaw)); }
	public static explicit operator float(Fixed32 value) { return (float)((double)value.m_raw / OneRaw); }
	public static explicit operator double(Fixed32 value) { return (double)value.m_raw / OneRaw; }
	/// <summary>
	/// Truncates toward zero, as a cast from float does.
	/// </summary>
	public static explicit operator int(Fixed32 value) { return (int)(value.m_raw / OneRaw); }

	public static Fixed32 operator +(Fixed32 a, Fixed32 b) { return new Fixed32(a.m_raw + b.m_raw); }
	public static Fixed32 operator -(Fixed32 a, Fixed32 b) { return new Fixed32(a.m_raw - b.m_raw); }
	public static Fixed32 operator -(Fixed32 a) { return new Fixed32(-a.m_raw); }
	public static Fixed32 operator *(Fixed32 a, Fixed32 b) { return new Fixed32((a.m_raw * b.m_raw) >> FractionBits); }
	public static Fixed32 operator /(Fixed32 a, Fixed32 b) { return new Fixed32((a.m_raw << FractionBits) / b.m_raw); }
	public static bool operator ==(Fixed32 a, Fixed32 b) { return a.m_raw == b.m_raw; }
	public static bool operator !=(Fixed32 a, Fixed32 b) { return a.m_raw != b.m_raw; }
	public static bool operator <(Fixed32 a, Fixed32 b) { return a.m_raw < b.m_raw; }
	public static bool operator >(Fixed32 a, Fixed32 b) { return a.m_raw > b.m_raw; }
	public static bool operator <=(Fixed32 a, Fixed32 b) { return a.m_raw <= b.m_raw; }
	public static bool operator >=(Fixed32 a, Fixed32 b) { return a.m_raw >= b.m_raw; }
}
