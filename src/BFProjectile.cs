using UnityEngine;

/// <summary>
/// A projectile in flight, added by BFSimulatorEnemies.ShootLongRange. It flies along itsDirection, or
/// homes on itsDestinationFixed, until it reaches a destination of the other side.
/// </summary>
public class BFProjectile : MonoBehaviour
{
	public BFWeapon itsWeapon;
	public bool itsFromMainChar;
	public bool itsKillAtOnce;
	public float itsVelocity;
	public Vector3 itsDirection;
	public Transform itsDestinationFixed;

	/// <summary>
	/// A projectile that reaches no destination is removed after this time.
	/// </summary>
	public float itsLifeTime = 5f;

	private void Update()
	{
		if (itsDestinationFixed != null)
		{
			itsDirection = (itsDestinationFixed.position - transform.position).normalized;
		}
		Vector3 aFrom = transform.position;
		Vector3 aTo = aFrom + itsDirection * itsVelocity * Time.deltaTime;
		transform.position = aTo;
		foreach (BFProjectileDestination aDestination in KGFAccessor.GetObjects<BFProjectileDestination>())
		{
			if (aDestination.itsMainChar != itsFromMainChar && aDestination.gameObject.activeInHierarchy && aDestination.GetIsReached(aFrom, aTo))
			{
				aDestination.Hit(this);
				Destroy(gameObject);
				return;
			}
		}
		itsLifeTime -= Time.deltaTime;
		if (itsLifeTime <= 0)
		{
			Destroy(gameObject);
		}
	}
}
