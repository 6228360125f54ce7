/*
 * A 2D vector of Fixed32 components with arithmetic, dot product, normalisation, rotation and an
 * "x_y" text form. The angle constructor copies a unit vector from a static per-degree table,
 * which CreateRotations must build first; the BattleSimulation constructor calls it.
 */
using System;

public struct Vector2D
{
	public Fixed32 x;
	public Fixed32 y;

	public Vector2D (Fixed32 x, Fixed32 y)
	{
		this.x = x;
		this.y = y;
	}
	
	public Vector2D (Fixed32 angleCCWInDegrees)
	{
		// Truncates to whole degrees and wraps into the table, so -90 becomes 270 and 450 becomes
		// 90. This throws until CreateRotations has filled the table.
		int index = (int)angleCCWInDegrees;
		index %= m_rotations.Length;
		if (index < 0) index += m_rotations.Length;
		this = m_rotations[index]; // The Vector2D struct gets copied by value here.
	}

	private static readonly Fixed32 m_rotationTimes = Fixed32.One; // How many rotations per degree? If 10, then each degree is split into 10 parts. Rotations per Full Circle = 360*m_rotationTimes.
	private static Vector2D[] m_rotations; // How many rotations per 360 degrees?

	public static Vector2D Zero { get { return new Vector2D(Fixed32.Zero, Fixed32.Zero); } }
	public static Vector2D One { get { return new Vector2D(Fixed32.One, Fixed32.One); } }
	public Fixed32 Magnitude { get { return Fixed32.Sqrt((x * x) + (y * y)); } }
	public Fixed32 MagnitudeSquared { get { return (x * x) + (y * y); } }
	
	public static Fixed32 Dot(Vector2D lhs, Vector2D rhs) { return (lhs.x * rhs.x) + (lhs.y * rhs.y); }
	public static Vector2D Scale(Vector2D a, Vector2D b) { return new Vector2D(a.x * b.x, a.y * b.y); }
	
	public Vector2D Normalized { get { Vector2D result = new Vector2D(x, y); result.Normalize(); return result; } }
	/// <summary>
	/// Returns (y, -x), the vector turned 90 degrees clockwise: (1, 0) gives (0, -1).
	/// </summary>
	public Vector2D Cross2D { get { return new Vector2D(y, -x); } }
	
	public void Set(Fixed32 newX, Fixed32 newY)
	{
		this.x = newX;
		this.y = newY;
	}
	
	public void Scale(Vector2D scale)
	{
		x *= scale.x;
		y *= scale.y;
	}
	
	public void Normalize()
	{
		Fixed32 magnitude = Magnitude;
		// A zero vector stays zero instead of dividing by zero.
		if (magnitude > 0)
		{
			x /= magnitude;
			y /= magnitude;
		}
		else
		{
			this = Vector2D.Zero;
		}
	}
	
	public override int GetHashCode()
	{
		return x.GetHashCode() ^ (y.GetHashCode() << 2);
	}
	
	public override bool Equals(object other)
	{
		if (!(other is Vector2D)) return false;
		
		Vector2D rhs = (Vector2D)other;
		return this.x.Equals(rhs.x) && this.y.Equals(rhs.y);
	}
	
	public override string ToString()
	{
		return x + ", " + y;
	}
	
	public Vector2D Rotate (Fixed32 angleCCWInDegrees)
	{
		// Computes sine and cosine on each call, so fractional angles keep their fraction, unlike
		// the table-based constructor.
		Fixed32 angleRad = Fixed32.Deg2Rad * angleCCWInDegrees;
		Fixed32 sine = Fixed32.Sin(angleRad);
		Fixed32 cosine = Fixed32.Cos(angleRad);
		return new Vector2D(x*cosine - y*sine, x*sine + y*cosine); // reference http://en.wikipedia.org/wiki/Rotation_matrix
	}
	
	public Fixed32 GetAngle ()
	{
		return Fixed32.Rad2Deg * Fixed32.Atan2(y, x);
	}
	
	public string Serialize()
	{
		// The underscore separator lets the value survive order text that is split on spaces.
		// ToString's comma form is not read back by Deserialize.
		return x.Serialize() + "_" + y.Serialize();
	}
	
	public static Vector2D Deserialize(string s)
	{
		// Input without an underscore throws on words[1].
		string[] words = s.Split('_');
		Fixed32 x = Fixed32.Deserialize (words[0]);
		Fixed32 y = Fixed32.Deserialize (words[1]);
		return new Vector2D (x, y);
	}
	
	public static void CreateRotations() {
		m_rotations = new Vector2D[360 * (int)m_rotationTimes];
		for(int i = 0; i < m_rotations.Length; i++) {
			// Entry i holds the unit vector at i / m_rotationTimes degrees.
			Fixed32 nextAngle = (Fixed32)i;
			nextAngle /= m_rotationTimes;
			m_rotations[i].x = Fixed32.Cos(Fixed32.Deg2Rad * nextAngle);
			m_rotations[i].y = Fixed32.Sin(Fixed32.Deg2Rad * nextAngle);
		}
	}

	public static Vector2D operator +(Vector2D a, Vector2D b) { return new Vector2D (a.x + b.x, a.y + b.y); }
	public static Vector2D operator -(Vector2D a, Vector2D b) { return new Vector2D (a.x - b.x, a.y - b.y); }
	public static Vector2D operator -(Vector2D a) { return new Vector2D (-a.x, -a.y); }
	public static Vector2D operator *(Vector2D a, Fixed32 d) { return new Vector2D (a.x*d, a.y*d); }
	public static Vector2D operator *(Fixed32 d, Vector2D a) { return new Vector2D (a.x*d, a.y*d); }
	public static Vector2D operator /(Vector2D a, Fixed32 d) { return new Vector2D (a.x/d, a.y/d); }
} // Vector2D
