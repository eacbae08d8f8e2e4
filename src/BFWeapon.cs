using System;
using UnityEngine;

/// <summary>
/// Represents a weapon in the game.
/// </summary>
[System.Serializable]
public class BFWeapon
{
	/// <summary>
	/// The damage the weapon deals.
	/// </summary>
	public int itsDamage;
	
	/// <summary>
	/// The stamina damage the weapon deals
	/// </summary>
	public int itsDamageStamina;
	
	/// <summary>
	/// The time that it takes to attack with this weapon.
	/// </summary>
	public float itsTimeAttack;
	
	/// <summary>
	/// The time after the character can prepare another attack.
	/// </summary>
	public float itsTimePrepareAttackAfter;
	
	/// <summary>
	/// The defered damage time.
	/// </summary>
	public float itsDeferedDamageTime;
	
	/// <summary>
	/// The animation that should be played when the weapon is used [prepareAttack].
	/// </summary>
	public string itsAnimationName;
	
	/// <summary>
	/// The time the sound should be played when starting the attack.
	/// </summary>
	public float itsSoundSwingTime;
	
	/// <summary>
	/// The sound that should be played when starting the attack.
	/// </summary>
	public string itsSoundSwing;
	
	/// <summary>
	/// The sound that should be played when start doing damage to the opponent.
	/// </summary>
	public string itsSoundAttack;
	
	/// <summary>
	/// The time until the projectile reaches the character and the effect happens.
	/// </summary>
	public float itsLongRangeStartTime;
	
	/// <summary>
	/// The prefab for the projectile that should be instantiated when executing.
	/// </summary>
	public GameObject itsPrefabLongRange;
	
	/// <summary>
	/// The transform where the projectile should be instantiated.
	/// </summary>
	public Transform itsTransformLongRangeStart;
	
	/// <summary>
	/// The velocity of the projectile.
	/// </summary>
	public float itsLongRangeVelocity = 20.0f;
	
	/// <summary>
	/// The time how long the character can evad to the next lane.
	/// </summary>
	public float itsTimeEvad = 1.0f;
	
	/// <summary>
	/// The character animation speed is scaled with itsTimeforAnimation/itsTimeAttack so if the attack is shorter than the animation it will be played faster.
	/// </summary>
	public float itsTimeAnimationHit = 0.5f;
	
	/// <summary>
	/// The effect that will be instantiated when damage is successfully applied.
	/// </summary>
	public BFSpriteAnimator itsEffect;
	
	
	/// <summary>
	/// Gets the projectile time (weapon animation end - projectile life time)
	/// </summary>
	/// <returns>
	/// The projectile time.
	/// </returns>
	public float GetProjectileTime ()
	{
		// Deferred damage time minus long range start time; 1.0 and 0.4 give 0.6. The result goes
		// negative if the start time is the larger of the two.
		return itsDeferedDamageTime - itsLongRangeStartTime;
	}
	
}
