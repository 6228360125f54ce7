using System;

public static class MathHelpers
{
	/// <summary>
	/// Rotate the value right so that the bits are cycled left to right and the bits in the left show up in the right
	/// </summary>
	public static byte RotateRight( this byte value, int amount, int bitRange )
	{
		// Only the low bitRange bits take part; for example 0b001 rotated right by 1 over 3 bits
		// becomes 0b100.
		for( int i = 0; i < amount; i++ )
		{
			byte bit = (byte)( value & 1 );
			value = (byte)( ( value >> 1 ) | ( bit << ( bitRange - 1 ) ) );
		}

		return value;
	}

	/// <summary>
	/// Rotate the value left so that the bits are cycled right to left and the bits in the right show up in the left
	/// </summary>
	public static byte RotateLeft( this byte value, int amount, int bitRange )
	{
		int bit;
		for( int i = 0; i < amount; i++ )
		{
			if( ( value & ( 1 << ( bitRange - 1 ) ) ) != 0 ) bit = 1; else bit = 0;
			// The mask clears the bit shifted past bitRange before the saved top bit is put back
			// at bit 0.
			value = (byte)( ( ( value << 1 ) & ( ( ( 1 << bitRange ) - 1 ) ) ) | (byte)bit );
		}
		
		return value;
	}

	public static int Clamp(int value, int min, int max)
	{
		return Math.Min( Math.Max( value, min ), max );
	}

	public static float Clamp(float value, float min, float max)
	{
		return Math.Min( Math.Max( value, min ), max );
	}

	public static float ClampRotation(float rotation)
	{
		return ClampRotation(rotation, -180f);
	}

	/// <summary>
	/// This shifts by a single 360, so input more than one turn outside [min, min+360) is still out
	/// of range afterwards.
	/// </summary>
	public static float ClampRotation(float rotation, float min)
	{
		if( rotation < min )
		{
			return rotation + 360f;
		}
		if( rotation >= min + 360f )
		{
			return rotation - 360f;
		}

		return rotation;
	}

	public static int Factorial(int i)
	{
		int factorial = 1;
		// An int overflows past 12!; inputs below 2 return 1.
		for( int j = 2; j <= i; j++ )
		{
			factorial *= j;
		}
		return factorial;
	}

	public static float DeltaAngle(float angleFrom, float angleTo)
	{
		return ClampRotation(angleTo - angleFrom);
	}

	public static float UpdateAngle(float angle, float targetAngle, float maxChange)
	{
		// The target is moved into the half-turn around the current angle so the step takes the
		// shorter direction.
		targetAngle = ClampRotation(targetAngle, angle - 180f);
		if( targetAngle > angle )
		{
			angle = Math.Min( angle + maxChange, targetAngle );
		}
		if( targetAngle < angle )
		{
			angle = Math.Max( angle - maxChange, targetAngle );
		}

		return angle;
	}
	
	public static void UpdateValue(ref float value, float targetValue, float maxChange)
	{
		if( value < targetValue )
		{
			value = Math.Min( value + maxChange, targetValue );
		}
		else if( value > targetValue )
		{
			value = Math.Max( value - maxChange, targetValue );
		}
	}
}
