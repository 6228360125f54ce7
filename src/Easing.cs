/// <summary>
/// Maps elapsed time to an eased value. Each private curve takes t (elapsed time), b (start value),
/// c (total change) and d (duration), and for t from 0 to d moves from b toward b + c along its own
/// shape. Function is the only public entry: it switches on the Equation value and forwards the
/// four arguments unchanged to the matching curve. The OutIn variants and BounceInOut build their
/// result from two halves by calling single-sided curves with doubled time and half the change. No
/// state is kept, so calls are independent.
/// </summary>
public static class Easing
{
    /// <summary>
    /// Selectors for Function, with one case each there; the SinIn, SinOut and SinInOut values
    /// route to the Sine* methods.
    /// </summary>
    public enum Equation
    {
		Linear = 0,
        QuadraticIn = 1, QuadraticOut = 2, QuadraticInOnt = 3,
        CubicIn = 4, CubicOut = 5, CubicInOut = 6,
        QuartIn = 7, QuartOut = 8, QuartInOut = 9,
        QuintIn = 10, QuintOut = 11, QuintInOut = 12,
        SinIn = 13, SinOut = 14, SinInOut = 15,
        ExpIn = 16, ExpOut = 17, ExpInOut = 18,
        CircularIn = 19, CircularOut = 20, CircularInOut = 21,
        ElasticIn = 22, ElasticOut = 23, ElasticInOut = 24, ElasticOutIn = 25,
        BounceIn = 26, BounceOut = 27, BounceInOut = 28, BounceOutIn = 29,
        BackIn = 30, BackOut = 31, BackInOut = 32, BackOutIn = 33
    };

    private static float Linear(float t, float b, float c, float d)
    {
		// Straight interpolation: with t = 0.5, b = 10, c = 20 and d = 1 this gives 20, halfway
		// between 10 and 30. A d of 0 makes the float division give infinity or NaN instead of
		// throwing, here and in the other curves.
		return c * t / d + b;
    }

    private static float SineIn(float t, float b, float c, float d)
    {
        // Starts at b because cos(0) = 1 cancels the + c, and reaches b + c at t = d, where
        // cos(π/2) = 0.
        return -c * UnityEngine.Mathf.Cos(t / d * (UnityEngine.Mathf.PI / 2.0f)) + c + b;
    }

    private static float SineOut(float t, float b, float c, float d)
    {
        return c * UnityEngine.Mathf.Sin(t / d * (UnityEngine.Mathf.PI / 2.0f)) + b;
    }

    private static float SineInOut(float t, float b, float c, float d)
    {
        // Half a cosine wave over the whole duration; at t = d/2 the cosine is 0, which gives b +
        // c/2.
        return -c / 2.0f * (UnityEngine.Mathf.Cos(UnityEngine.Mathf.PI * t / d) - 1.0f) + b;
    }

    private static float QuadraticIn(float t, float b, float c, float d)
    {
        // Normalizes t to the fraction of the duration before squaring, so the curves below work
        // on 0..1.
        t /= d;
        return c * t * t + b;
    }

    private static float QuadraticOut(float t, float b, float c, float d)
    {
        t /= d;
        // -t(t - 2) equals 1 - (1 - t)², so the value starts fast and flattens into b + c at t =
        // 1.
        return -c * t * (t - 2.0f) + b;
    }

    private static float QuadraticInOnt(float t, float b = 0.0f, float c = 1.0f, float d = 1.0f)
    {
        // Normalizes against half the duration, so t runs 0..2 and the value 1 marks the midpoint.
        t /= (d / 2.0f);
        // Below 1 the first half accelerates over c/2; otherwise --t moves t back into 0..1 for
        // the decelerating half. For t = 0.75 and d = 1, t becomes 1.5 and then 0.5, and -c/2 ×
        // (0.5 × -1.5 - 1) = 0.875c.
        return t < 1.0f ? c / 2.0f * t * t + b : -c / 2 * ((--t) * (t - 2) - 1) + b;
    }

    private static float CubicIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * t + b;
    }

    private static float CubicOut(float t, float b, float c, float d)
    {
        // Shifts the normalized t into -1..0, so t³ + 1 rises from 0 to 1.
        t /= d; --t;
        return c * (t * t * t + 1) + b;
    }

    private static float CubicInOut(float t, float b, float c, float d)
    {
        t /= (d / 2.0f);
        // The assignment t -= 2 is evaluated before the following t factors are read, so the whole
        // product uses the shifted -1..0 value.
        return t < 1.0f ? c / 2.0f * t * t * t + b : c / 2.0f * ((t -= 2) * t * t + 2) + b;
    }

    private static float QuartIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * t * t + b;
    }

    private static float QuartOut(float t, float b, float c, float d)
    {
        t /= d; --t;
        // An even power stays positive, so the sign is flipped: -(t⁴ - 1) rises from 0 to 1 as t
        // goes from -1 to 0.
        return -c * (t * t * t * t - 1) + b;
    }

    private static float QuartInOut(float t, float b, float c, float d)
    {
        t /= (d / 2.0f);
        // At the shifted t = -1 this gives c/2 × 1 = 0.5c, matching the end of the first half; at
        // 0 it gives c.
        return t < 1.0f ? c / 2.0f * t * t * t * t + b : -c / 2.0f * ((t -= 2) * t * t * t - 2) + b;
    }

    private static float QuintIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * t * t * t + b;
    }

    private static float QuintOut(float t, float b, float c, float d)
    {
        t /= d; --t;
        return c * (t * t * t * t * t + 1) + b;
    }

    private static float QuintInOut(float t, float b, float c, float d)
    {
        t /= (d / 2.0f);
        return t < 1.0f ? c / 2.0f * t * t * t * t * t + b : c / 2.0f * ((t -= 2) * t * t * t * t + 2) + b;
    }

    private static float ExpIn(float t, float b, float c, float d)
    {
        // With no special case for t = 0, this starts at b + c/1024 (2^-10 of c) and reaches b + c
        // at t = d.
        return c * UnityEngine.Mathf.Pow(2.0f, 10.0f * ((t / d) - 1.0f)) + b;
    }

    private static float ExpOut(float t, float b, float c, float d)
    {
        // At t = 0 this is exactly b; at t = d it gives b + c × (1 - 1/1024).
        return c * (-UnityEngine.Mathf.Pow(2.0f, -10.0f * t / d) + 1.0f) + b;
    }

    private static float ExpInOut(float t, float b, float c, float d)
    {
        t /= (d / 2.0f);
        // The else branch pre-decrements t into 0..1 before the exponent, so both halves use the
        // same 0..1 scale.
        return t < 1.0f ? c / 2.0f * UnityEngine.Mathf.Pow(2.0f, 10.0f * (t - 1.0f)) + b : c / 2.0f * (-UnityEngine.Mathf.Pow(2.0f, -10.0f * --t) + 2.0f) + b;
    }

    private static float CircularIn(float t, float b, float c, float d)
    {
        t /= d;
        // Follows a quarter circle: sqrt(1 - t²) falls from 1 to 0 as t goes from 0 to 1, so the
        // result climbs from b to b + c. A normalized t beyond ±1 makes the root's argument
        // negative and the result NaN.
        return -c * (UnityEngine.Mathf.Sqrt(1 - t * t) - 1) + b;
    }

    private static float CircularOut(float t, float b, float c, float d)
    {
        t /= d; --t;
        return c * UnityEngine.Mathf.Sqrt(1 - t * t) + b;
    }

    private static float CircularInOut(float t, float b, float c, float d)
    {
        t /= (d / 2.0f);
        return t < 1.0f ? -c / 2.0f * (UnityEngine.Mathf.Sqrt(1 - t * t) - 1) + b : c / 2.0f * (UnityEngine.Mathf.Sqrt(1 - (t -= 2) * t) + 1) + b;
    }

    private static float ElasticOut(float t, float b, float c, float d)
    {
        // Returns exactly b + c at the end. Without this, the decaying sine would leave an offset
        // of about c/2048.
        if ((t /= d) == 1.0f) return b + c;
        // p is the oscillation period in time units, 0.3 of the duration, and a is a quarter
        // period.
        float p = d * 0.3f;
        float a = p / 4.0f;
        // t × d turns the normalized t back into time units so it matches p. At t = 0 the sine's
        // argument is -a × 2π/p = -π/2, which gives -c + c + b = b.
        return (c * UnityEngine.Mathf.Pow(2.0f, -10.0f * t) * UnityEngine.Mathf.Sin((t * d - a) * (2.0f * UnityEngine.Mathf.PI) / p) + c + b);
    }

    private static float ElasticIn(float t, float b, float c, float d)
    {
        if ((t /= d) == 1.0f) return b + c;
        float p = d * 0.3f;
        float a = p / 4.0f;

        // t -= 1 shifts t into -1..0, so the exponential grows from 2^-10 to 1 and the oscillation
        // swells toward the end.
        return -(c * UnityEngine.Mathf.Pow(2.0f, 10.0f * (t -= 1.0f)) * UnityEngine.Mathf.Sin((t * d - a) * (2.0f * UnityEngine.Mathf.PI) / p)) + b;
    }

    private static float ElasticInOut(float t, float b, float c, float d)
    {
        // t is normalized to 0..2 over the duration, and exactly 2 returns the end value.
        if ((t /= d * 0.5f) == 2.0f) return b + c;
        // The period here is 0.45000002 × d; a stays a quarter of it.
        float p = d * 0.45000002f;
        float a = p / 4.0f;

        // Both branches apply t -= 1, which puts the first half in -1..0 and the second half in
        // 0..1, each scaled by 0.5 around the midpoint.
        if (t < 1.0f)
            return -0.5f * (c * UnityEngine.Mathf.Pow(2.0f, 10.0f * (t -= 1.0f)) * UnityEngine.Mathf.Sin((t * d - a) * (2.0f * UnityEngine.Mathf.PI) / p)) + b;

        return c * UnityEngine.Mathf.Pow(2.0f, -10.0f * (t -= 1.0f)) * UnityEngine.Mathf.Sin((t * d - a) * (2.0f * UnityEngine.Mathf.PI) / p) * 0.5f + c + b;
    }

    private static float ElasticOutIn(float t, float b, float c, float d)
    {
        // The first half plays ElasticOut over c/2 from b on doubled time. The second half plays
        // ElasticIn from b + c/2, with time restarted at 0.
        if (t < d / 2.0f) return ElasticOut(t * 2.0f, b, c / 2.0f, d);
        else return ElasticIn((t * 2.0f) - d, b + c / 2.0f, c / 2.0f, d);
    }

    private static float BounceOut(float t, float b, float c, float d)
    {
        // Four parabolic segments split at 1/2.75, 2/2.75 and 2.5/2.75 of normalized time. Since
        // 7.5625 = 2.75², the first segment reaches exactly 1 at t = 1/2.75.
        if ((t /= d) < (1.0f / 2.75f))
        {
            return c * (7.5625f * t * t) + b;
        }
        else if (t < (2.0f / 2.75f))
        {
            // Each later segment subtracts its own centre from t and adds an offset, so each
            // bounce is smaller than the one before and touches 1 at both ends. For example,
            // 0.5/2.75 squared × 7.5625 + 0.75 = 1.
            return c * (7.5625f * (t -= (1.5f / 2.75f)) * t + 0.75f) + b;
        }
        else if (t < (2.5f / 2.75f))
        {
            return c * (7.5625f * (t -= (2.25f / 2.75f)) * t + 0.9375f) + b;
        }
        else
        {
            // At t = 1 the shift leaves 0.125/2.75; its square × 7.5625 is 0.015625, and adding
            // 0.984375 gives exactly 1.
            return c * (7.5625f * (t -= (2.625f / 2.75f)) * t + 0.984375f) + b;
        }
    }

    private static float BounceIn(float t, float b, float c, float d)
    {
        // Plays BounceOut backwards in time and flips it. At t = 0, BounceOut(d) is c, so the
        // result is b; at t = d the result is c - 0 + b.
        return c - BounceOut(d - t, 0.0f, c, d) + b;
    }

    private static float BounceInOut(float t, float b, float c, float d)
    {
        // Both halves are computed from 0 with the full c and then halved. The else branch adds
        // c/2 so the second half starts where the first ended, and b is added outside the calls.
        if (t < d / 2.0f) return BounceIn(t * 2.0f, 0.0f, c, d) * 0.5f + b;
        else return BounceOut(t * 2.0f - d, 0.0f, c, d) * 0.5f + c * 0.5f + b;
    }

    private static float BounceOutIn(float t, float b, float c, float d)
    {
        // Same split as ElasticOutIn: BounceOut over the first half, then BounceIn starting from b
        // + c/2.
        if (t < d / 2.0f) return BounceOut(t * 2.0f, b, c / 2.0f, d);
        else return BounceIn((t * 2.0f) - d, b + c / 2.0f, c / 2.0f, d);
    }

    private static float BackOut(float t, float b, float c, float d)
    {
        // s sets how far the curve goes past its end value before settling.
        const float s = 1.70158f;
        // The assignment normalizes t and shifts it into -1..0 inside the expression; at t = d the
        // shifted value is 0, which gives exactly b + c.
        return c * ((t = t / d - 1.0f) * t * ((s + 1.0f) * t + s) + 1.0f) + b;
    }

    private static float BackIn(float t, float b, float c, float d)
    {
        const float s = 1.70158f;
        // At t = d this is c × ((s + 1) - s) + b = b + c. For small t, the -s term makes the value
        // dip below b first.
        return c * (t /= d) * t * ((s + 1.0f) * t - s) + b;
    }

    private static float BackInOut(float t, float b, float c, float d)
    {
        // s is a local that is reset on every call, so the in-place multiply by 1.525 scales it
        // only once per call.
        float s = 1.70158f;
        if ((t /= d / 2.0f) < 1.0f)
        {
            return c / 2.0f * (t * t * (((s *= (1.525f)) + 1) * t - s)) + b;
        }
        else
        {
            return c / 2.0f * ((t -= 2.0f) * t * (((s *= (1.525f)) + 1.0f) * t + s) + 2.0f) + b;
        }
    }

    private static float BackOutIn(float t, float b, float c, float d)
    {
        if (t < d / 2.0f) return BackOut(t * 2.0f, b, c / 2.0f, d);
        else return BackIn((t * 2.0f) - d, b + c / 2.0f, c / 2.0f, d);
    }

    /// <summary>
    /// The defaults b = 0, c = 1 and d = 1 let callers pass a 0..1 progress and get back the eased
    /// value. None of the curves clamp t.
    /// </summary>
    public static float Function(Equation equation, float t, float b = 0.0f, float c = 1.0f, float d = 1.0f)
	{
		switch(equation)
		{
			case Equation.Linear: return Linear(t, b, c, d);
			case Equation.QuadraticIn: return QuadraticIn(t, b, c, d);
			case Equation.QuadraticOut: return QuadraticOut(t, b, c, d);
			case Equation.QuadraticInOnt: return QuadraticInOnt(t, b, c, d);
			case Equation.CubicIn: return CubicIn(t, b, c, d);
			case Equation.CubicOut: return CubicOut(t, b, c, d);
			case Equation.CubicInOut: return CubicInOut(t, b, c, d);
			case Equation.QuartIn: return QuartIn(t, b, c, d);
			case Equation.QuartOut: return QuartOut(t, b, c, d);
			case Equation.QuartInOut: return QuartInOut(t, b, c, d);
			case Equation.QuintIn: return QuintIn(t, b, c, d);
			case Equation.QuintOut: return QuintOut(t, b, c, d);
			case Equation.QuintInOut: return QuintInOut(t, b, c, d);
			case Equation.SinIn: return SineIn(t, b, c, d);
			case Equation.SinOut: return SineOut(t, b, c, d);
			case Equation.SinInOut: return SineInOut(t, b, c, d);
			case Equation.ExpIn: return ExpIn(t, b, c, d);
			case Equation.ExpOut: return ExpOut(t, b, c, d);
			case Equation.ExpInOut: return ExpInOut(t, b, c, d);
			case Equation.CircularIn: return CircularIn(t, b, c, d);
			case Equation.CircularOut: return CircularOut(t, b, c, d);
			case Equation.CircularInOut: return CircularInOut(t, b, c, d);
			case Equation.ElasticIn: return ElasticIn(t, b, c, d);
			case Equation.ElasticOut: return ElasticOut(t, b, c, d);
			case Equation.ElasticInOut: return ElasticInOut(t, b, c, d);
			case Equation.ElasticOutIn: return ElasticOutIn(t, b, c, d);
			case Equation.BounceIn: return BounceIn(t, b, c, d);
			case Equation.BounceOut: return BounceOut(t, b, c, d);
			case Equation.BounceInOut: return BounceInOut(t, b, c, d);
			case Equation.BounceOutIn: return BounceOutIn(t, b, c, d);
			case Equation.BackIn: return BackIn(t, b, c, d);
			case Equation.BackOut: return BackOut(t, b, c, d);
			case Equation.BackInOut: return BackInOut(t, b, c, d);
			case Equation.BackOutIn: return BackOutIn(t, b, c, d);
			// An Equation value outside the declared members, such as a cast integer, lands here
			// and yields 0.
			default: return 0.0f;
		}
	}
};
