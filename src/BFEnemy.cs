using System;
using UnityEngine;

/// <summary>
/// An enemy fighter. BFSimulatorEnemies keeps one instance per prefab and shows or hides it; it is
/// never destroyed.
/// </summary>
public class BFEnemy : MonoBehaviour, IBFCharacterAnimation
{
	public enum CombatDistance
	{
		Near,
		Far
	}

	/// <summary>
	/// The id the level data uses for this enemy.
	/// </summary>
	public string itsID;
	public CombatDistance itsCombatDistance;
	public int itsHealthMax = 3;
	public BFWeapon itsWeapon;

	/// <summary>
	/// Shows the hint to buy a better weapon while the runner has the weakest one.
	/// </summary>
	public bool itsDisplayWeaponInfo;

	/// <summary>
	/// Chance (0..1) that aborting the combat costs the penalties below.
	/// </summary>
	public float itsAbortPercentLoose;

	/// <summary>
	/// Health change on a lost abort (a delta, so negative).
	/// </summary>
	public int itsAbortLooseHealth;

	/// <summary>
	/// Stamina points lost on a lost abort.
	/// </summary>
	public int itsAbortLooseStamina;
	public bool itsAbortLooseMaxHealth;
	public bool itsAbortLooseMaxStamina;
	public bool itsAbortLooseLife;

	/// <summary>
	/// The body: evade carries it between the combat positions.
	/// </summary>
	public Transform itsBody;
	public Transform itsLongRangeDestination;
	public float itsMoveSpeed = 10f;
	public float itsTimeHit = 0.5f;

	public string itsAnimationIdle = "idle";
	public string itsAnimationEvade = "evade";
	public string itsAnimationHit = "hit";
	public string itsAnimationDeath = "death";

	public KGFDelegate EventDamage = new KGFDelegate();
	public KGFDelegate EventShot = new KGFDelegate();
	public KGFDelegate EventProjectileHit = new KGFDelegate();

	public int itsPositionIDCurrent;
	public int itsAttackPositionIDCurrent;

	private int itsHealth;
	private BFActionType itsActiveAction = BFActionType.None;
	private float itsActionTime;
	private bool itsDamageDone;
	private Vector3[] itsCombatPositions;
	private Vector3 itsBodyPosition;
	private Animation itsAnimation;

	private void Awake()
	{
		itsAnimation = GetComponentInChildren<Animation>();
		itsBodyPosition = itsBody.localPosition;
		itsLongRangeDestination.GetComponent<BFProjectileDestination>().EventProjectileHit += OnProjectileHit;
		itsHealth = itsHealthMax;
	}

	private void Update()
	{
		UpdateAction();
		if (BFGameController.GetCombatMode() && itsCombatPositions != null)
		{
			itsBody.position = Vector3.MoveTowards(itsBody.position, itsCombatPositions[itsPositionIDCurrent], itsMoveSpeed * Time.deltaTime);
		}
		else
		{
			itsBody.localPosition = itsBodyPosition;
		}
	}

	private void UpdateAction()
	{
		if (itsActiveAction == BFActionType.None)
		{
			return;
		}
		itsActionTime += Time.deltaTime;
		if (BFCharacter.UpdateActionTime(this, itsActiveAction, itsWeapon, itsTimeHit, itsActionTime, ref itsDamageDone, EventShot, EventDamage))
		{
			EndAction();
		}
	}

	private void StartAction(BFActionType theAction, string theAnimation)
	{
		itsActiveAction = theAction;
		itsActionTime = 0;
		itsDamageDone = false;
		itsAnimation.CrossFade(theAnimation);
	}

	private void EndAction()
	{
		itsActiveAction = BFActionType.None;
		itsPositionIDCurrent = 0;
		itsAnimation.CrossFade(itsAnimationIdle);
	}

	private void OnProjectileHit(object theSender, EventArgs theArgs)
	{
		EventProjectileHit.Trigger(this, theArgs);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		Reset();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Full health, idle, body back in place.
	/// </summary>
	public void Reset()
	{
		itsHealth = itsHealthMax;
		itsCombatPositions = null;
		itsBody.localPosition = itsBodyPosition;
		EndAction();
	}

	public void Attack()
	{
		StartAction(BFActionType.Attack, itsWeapon.itsAnimationName);
		KGFAccessor.GetObject<KGFSoundManager>().PlaySFX(itsWeapon.itsSoundSwing);
	}

	public void Evade()
	{
		itsPositionIDCurrent = 1 - itsPositionIDCurrent;
		StartAction(BFActionType.Evade, itsAnimationEvade);
	}

	public void Hit()
	{
		itsPositionIDCurrent = 0;
		StartAction(BFActionType.Hit, itsAnimationHit);
	}

	public void Death()
	{
		itsActiveAction = BFActionType.None;
		itsAnimation.CrossFade(itsAnimationDeath);
	}

	public BFActionType GetActiveAction()
	{
		return itsActiveAction;
	}

	public bool GetIsIdle()
	{
		return itsActiveAction == BFActionType.None;
	}

	public int GetHealth()
	{
		return itsHealth;
	}

	public void ChangeHealth(int theDelta)
	{
		itsHealth = Mathf.Clamp(itsHealth + theDelta, 0, itsHealthMax);
	}

	public BFWeapon GetWeapon()
	{
		return itsWeapon;
	}

	/// <summary>
	/// Plays the effect of theWeapon, whose hit landed, where projectiles hit this enemy.
	/// </summary>
	public void ShowHitEffect(BFWeapon theWeapon)
	{
		theWeapon.itsEffect.transform.position = itsLongRangeDestination.position;
		theWeapon.itsEffect.Play();
	}

	public Transform GetLongRangeDestination()
	{
		return itsLongRangeDestination;
	}

	public void SetCombatPositions(Vector3[] thePositions)
	{
		itsCombatPositions = thePositions;
	}
}
