// Stand-in for the engine's math types (Vector2, Vector3, Quaternion, Mathf, Color, Rect); no engine can be had here.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float theX, float theY)
		{
			x = theX;
			y = theY;
		}

		public static Vector2 one { get { return new Vector2(1, 1); } }

		public float sqrMagnitude { get { return x * x + y * y; } }

		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static bool operator ==(Vector2 lhs, Vector2 rhs) { return (lhs - rhs).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 lhs, Vector2 rhs) { return !(lhs == rhs); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public override bool Equals(object theOther)
		{
			return theOther is Vector2 && x.Equals(((Vector2)theOther).x) && y.Equals(((Vector2)theOther).y);
		}

		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float theX, float theY, float theZ)
		{
			x = theX;
			y = theY;
			z = theZ;
		}

		public Vector3(float theX, float theY)
		{
			x = theX;
			y = theY;
			z = 0;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }

		public Vector3 normalized
		{
			get
			{
				float aLength = magnitude;
				return aLength > 1E-05f ? this / aLength : zero;
			}
		}

		public static float Dot(Vector3 lhs, Vector3 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
		}

		public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 aDelta = target - current;
			float aLength = aDelta.magnitude;
			if (aLength <= maxDistanceDelta || aLength == 0f)
				return target;
			return current + aDelta / aLength * maxDistanceDelta;
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 lhs, Vector3 rhs) { return (lhs - rhs).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }

		public override bool Equals(object theOther)
		{
			if (!(theOther is Vector3))
				return false;
			Vector3 aOther = (Vector3)theOther;
			return x.Equals(aOther.x) && y.Equals(aOther.y) && z.Equals(aOther.z);
		}

		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float theX, float theY, float theZ, float theW)
		{
			x = theX;
			y = theY;
			z = theZ;
			w = theW;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 anAxis = axis.normalized;
			float aHalf = angle * Mathf.Deg2Rad * 0.5f;
			float aSin = Mathf.Sin(aHalf);
			return new Quaternion(anAxis.x * aSin, anAxis.y * aSin, anAxis.z * aSin, Mathf.Cos(aHalf));
		}

		/// Rotates z degrees around z, then x around x, then y around y, as the engine does.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public Vector3 eulerAngles
		{
			get
			{
				float aR12 = 2f * (y * z - w * x);
				float aSinX = Mathf.Clamp(-aR12, -1f, 1f);
				float anX = (float)Math.Asin(aSinX);
				float aY, aZ;
				if (Mathf.Abs(aSinX) < 0.9999f)
				{
					aY = Mathf.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					aZ = Mathf.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					aY = Mathf.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					aZ = 0f;
				}
				return new Vector3(Mathf.Repeat(anX * Mathf.Rad2Deg, 360f), Mathf.Repeat(aY * Mathf.Rad2Deg, 360f), Mathf.Repeat(aZ * Mathf.Rad2Deg, 360f));
			}
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			// A zero forward vector gives identity silently here, whereas the engine also logs
			// that the look rotation viewing vector is zero.
			if (forward.sqrMagnitude < 1E-12f)
				return identity;
			Vector3 aZ = forward.normalized;
			Vector3 aX = Vector3.Cross(upwards, aZ);
			if (aX.sqrMagnitude < 1E-12f)
				aX = Vector3.right;
			Vector3 aY = Vector3.Cross(aZ, aX).normalized;
			aX = Vector3.Cross(aY, aZ);
			return FromAxes(aX, aY, aZ);
		}

		/// The rotation whose matrix has the given columns (orthonormal).
		static Quaternion FromAxes(Vector3 theX, Vector3 theY, Vector3 theZ)
		{
			float aTrace = theX.x + theY.y + theZ.z;
			Quaternion aQ;
			if (aTrace > 0f)
			{
				float s = Mathf.Sqrt(aTrace + 1f) * 2f;
				aQ = new Quaternion((theY.z - theZ.y) / s, (theZ.x - theX.z) / s, (theX.y - theY.x) / s, 0.25f * s);
			}
			else if (theX.x > theY.y && theX.x > theZ.z)
			{
				float s = Mathf.Sqrt(1f + theX.x - theY.y - theZ.z) * 2f;
				aQ = new Quaternion(0.25f * s, (theY.x + theX.y) / s, (theZ.x + theX.z) / s, (theY.z - theZ.y) / s);
			}
			else if (theY.y > theZ.z)
			{
				float s = Mathf.Sqrt(1f + theY.y - theX.x - theZ.z) * 2f;
				aQ = new Quaternion((theY.x + theX.y) / s, 0.25f * s, (theZ.y + theY.z) / s, (theZ.x - theX.z) / s);
			}
			else
			{
				float s = Mathf.Sqrt(1f + theZ.z - theX.x - theY.y) * 2f;
				aQ = new Quaternion((theZ.x + theX.z) / s, (theZ.y + theY.z) / s, 0.25f * s, (theX.y - theY.x) / s);
			}
			return Normalized(aQ);
		}

		static Quaternion Normalized(Quaternion q)
		{
			float aLength = Mathf.Sqrt(Dot(q, q));
			return new Quaternion(q.x / aLength, q.y / aLength, q.z / aLength, q.w / aLength);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static float Angle(Quaternion a, Quaternion b)
		{
			float aDot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1f);
			return aDot > 0.999999f ? 0f : Mathf.Acos(aDot) * 2f * Mathf.Rad2Deg;
		}

		static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			float aDot = Dot(a, b);
			if (aDot < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				aDot = -aDot;
			}
			float aWa, aWb;
			if (aDot > 0.9995f)
			{
				aWa = 1f - t;
				aWb = t;
			}
			else
			{
				float anAngle = Mathf.Acos(aDot);
				float aSin = Mathf.Sin(anAngle);
				aWa = Mathf.Sin((1f - t) * anAngle) / aSin;
				aWb = Mathf.Sin(t * anAngle) / aSin;
			}
			return Normalized(new Quaternion(a.x * aWa + b.x * aWb, a.y * aWa + b.y * aWb, a.z * aWa + b.z * aWb, a.w * aWa + b.w * aWb));
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float anAngle = Angle(from, to);
			if (anAngle == 0f)
				return to;
			return SlerpUnclamped(from, to, Mathf.Min(1f, maxDegreesDelta / anAngle));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			Vector3 anAxis = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 aT = Vector3.Cross(anAxis, point) * 2f;
			return point + aT * rotation.w + Vector3.Cross(anAxis, aT);
		}

		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals(object theOther)
		{
			if (!(theOther is Quaternion))
				return false;
			Quaternion aQ = (Quaternion)theOther;
			return x.Equals(aQ.x) && y.Equals(aQ.y) && z.Equals(aQ.z) && w.Equals(aQ.w);
		}

		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * Clamp01(t);
		}

		public static float InverseLerp(float from, float to, float value)
		{
			return from == to ? 0f : Clamp01((value - from) / (to - from));
		}

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Abs(target - current) <= maxDelta)
				return target;
			return current + Sign(target - current) * maxDelta;
		}

		/// <summary>
		/// The engine clamps this result to the range 0 to length; here it is returned unclamped.
		/// </summary>
		public static float Repeat(float t, float length)
		{
			return t - Floor(t / length) * length;
		}

		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Abs(t - length);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			float aDeltaTime = Time.deltaTime;
			smoothTime = Max(0.0001f, smoothTime);
			float anOmega = 2f / smoothTime;
			float aX = anOmega * aDeltaTime;
			float anExp = 1f / (1f + aX + 0.48f * aX * aX + 0.235f * aX * aX * aX);
			float aChange = current - target;
			float anOriginalTarget = target;
			target = current - aChange;
			float aTemp = (currentVelocity + anOmega * aChange) * aDeltaTime;
			currentVelocity = (currentVelocity - anOmega * aTemp) * anExp;
			float aResult = target + (aChange + aTemp) * anExp;
			if (anOriginalTarget - current > 0f == aResult > anOriginalTarget)
			{
				aResult = anOriginalTarget;
				currentVelocity = 0f;
			}
			return aResult;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float theR, float theG, float theB, float theA)
		{
			r = theR;
			g = theG;
			b = theB;
			a = theA;
		}

		public Color(float theR, float theG, float theB) : this(theR, theG, theB, 1f)
		{
		}

		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color yellow { get { return new Color(1, 0.921568632f, 0.0156862754f, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		/// <summary>
		/// Channels are compared exactly here, whereas the engine compares colors as four-component
		/// vectors with a small tolerance, so nearly equal colors count as equal there.
		/// </summary>
		public static bool operator ==(Color lhs, Color rhs) { return lhs.r == rhs.r && lhs.g == rhs.g && lhs.b == rhs.b && lhs.a == rhs.a; }
		public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

		public override bool Equals(object theOther) { return theOther is Color && this == (Color)theOther; }
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float left, float top, float theWidth, float theHeight)
		{
			x = left;
			y = top;
			width = theWidth;
			height = theHeight;
		}
	}
}
