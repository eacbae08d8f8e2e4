using System;
using UnityEngine;

/// <summary>
/// Sits on a fighter's long range destination. A projectile of the other side that passes within
/// itsRadius reaches it, and the fighter relays EventProjectileHit.
/// </summary>
public class BFProjectileDestination : KGFObject
{
	public class HitEventArgs : EventArgs
	{
		public BFProjectile itsProjectile;

		public HitEventArgs(BFProjectile theProjectile)
		{
			itsProjectile = theProjectile;
		}
	}

	/// <summary>
	/// True on the runner, false on an enemy. The fighter sets it.
	/// </summary>
	public bool itsMainChar;

	public float itsRadius = 0.75f;

	public KGFDelegate EventProjectileHit = new KGFDelegate();

	/// <summary>
	/// True if the way from theFrom to theTo passes within itsRadius.
	/// </summary>
	public bool GetIsReached(Vector3 theFrom, Vector3 theTo)
	{
		Vector3 aPosition = transform.position;
		Vector3 aWay = theTo - theFrom;
		float aPart = 0;
		if (aWay.sqrMagnitude > 0)
		{
			aPart = Mathf.Clamp01(Vector3.Dot(aPosition - theFrom, aWay) / aWay.sqrMagnitude);
		}
		return Vector3.Distance(theFrom + aWay * aPart, aPosition) <= itsRadius;
	}

	public void Hit(BFProjectile theProjectile)
	{
		EventProjectileHit.Trigger(this, new HitEventArgs(theProjectile));
	}
}
