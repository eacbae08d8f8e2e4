/*
 * Drives the runner's body and animation each frame. Update runs three steps in order: it advances
 * the timed action (attack, evade, hit) through UpdateActionTime, which BFEnemy also uses; it
 * drains or refills stamina from the current move loop; and it places the body collider for rag
 * doll, combat slot, jump or roll. Callers pick a move with Idle, Walk or Run, start actions, and
 * read state through the getters. Health and stamina changes are clamped and raise
 * EventHealthChange. The move animation is held back while an action, jump, roll or rag doll is
 * active, so PlayMove is called again when an action, jump or roll ends and when rag doll mode is
 * left.
 */
using System;
using UnityEngine;

/// <summary>
/// The runner: health and stamina, run, walk, jump and roll, and its side of a combat.
/// </summary>
public class BFCharacter : KGFObject, IBFCharacterAnimation
{
	public enum DeathType
	{
		Fall,
		Combat
	}

	/// <summary>
	/// With eAll both weapon objects are shown, and GetWeapon picks from the near weapons for every
	/// value except eBow.
	/// </summary>
	public enum eWeaponEquiped
	{
		eSword,
		eBow,
		eAll
	}

	public int itsHealthMax = 3;
	public int itsStaminaMax = 3;

	/// <summary>
	/// Seconds of running that cost one stamina point.
	/// </summary>
	public float itsStaminaTimeRun = 5f;

	/// <summary>
	/// Seconds of walking that give one stamina point back.
	/// </summary>
	public float itsStaminaTimeWalk = 2f;

	/// <summary>
	/// The body: jump lifts it, roll lowers it, evade carries it between the combat positions.
	/// </summary>
	public Collider itsBodyCollider;
	public Transform itsLongRangeDestination;
	public float itsJumpTime = 1f;
	public float itsJumpHeight = 2f;
	public float itsRollTime = 1f;
	public float itsRollDepth = 1f;
	public float itsMoveSpeed = 10f;
	public float itsTimeHit = 0.5f;

	/// <summary>
	/// Indexed by BFInventory.GetMaxWeaponNear and GetMaxWeaponLongrange.
	/// </summary>
	public BFWeapon[] itsWeaponsNear = new BFWeapon[0];
	public BFWeapon[] itsWeaponsLongRange = new BFWeapon[0];
	public GameObject itsGOSword;
	public GameObject itsGOBow;

	public string itsAnimationIdle = "idle";
	public string itsAnimationWalk = "walk";
	public string itsAnimationRun = "run";
	public string itsAnimationJump = "jump";
	public string itsAnimationRoll = "roll";
	public string itsAnimationEvade = "evade";
	public string itsAnimationHit = "hit";
	public string itsAnimationDeath = "death";

	/// <summary>
	/// The speed at which walk and run play at their normal rate.
	/// </summary>
	public float itsAnimationVelocity = 10f;

	public KGFDelegate EventHealthChange = new KGFDelegate();
	public KGFDelegate EventDamage = new KGFDelegate();
	public KGFDelegate EventShot = new KGFDelegate();
	public KGFDelegate EventProjectileHit = new KGFDelegate();

	public BFActionType itsActiveAction = BFActionType.None;
	public int itsPositionIDCurrent;
	public int itsAttackPositionIDCurrent;

	private int itsHealth;
	private int itsStamina;
	private float itsStaminaTime;
	private string itsAnimationMove;
	private eWeaponEquiped itsWeaponEquiped = eWeaponEquiped.eAll;
	private BFWeapon itsWeaponActive;
	/// <summary>
	/// Seconds since StartAction; UpdateActionTime compares it with the weapon's timings.
	/// </summary>
	private float itsActionTime;
	/// <summary>
	/// Set the moment the attack's damage or shot fires, so that it fires once per action;
	/// StartAction clears it.
	/// </summary>
	private bool itsDamageDone;
	/// <summary>
	/// The body is offset while one of these timers is above zero; Jump and Roll each zero the
	/// other, so only one of them applies.
	/// </summary>
	private float itsJumpTimeLeft;
	private float itsRollTimeLeft;
	private Vector3[] itsCombatPositions;
	/// <summary>
	/// The body's rest position, taken in Awake; jump and roll offsets are added to it, and
	/// ResetRepresentation puts the body back there.
	/// </summary>
	private Vector3 itsBodyPosition;
	private bool itsRagDoll;
	private Vector3 itsRagDollVelocity;
	private Animation itsAnimation;
	private Material itsMaterial;
	private Color itsColor;

	protected override void KGFAwake()
	{
		base.KGFAwake();
		itsAnimation = GetComponentInChildren<Animation>();
		// The colour comes from the shared material, so ResetMaterial can restore it on every
		// renderer that uses that material.
		itsMaterial = GetComponentInChildren<Renderer>().sharedMaterial;
		itsColor = itsMaterial.color;
		itsBodyPosition = itsBodyCollider.transform.localPosition;
		BFProjectileDestination aDestination = itsLongRangeDestination.GetComponent<BFProjectileDestination>();
		aDestination.itsMainChar = true;
		aDestination.EventProjectileHit += OnProjectileHit;
		itsAnimationMove = itsAnimationIdle;
		itsHealth = itsHealthMax;
		itsStamina = itsStaminaMax;
	}

	private void Update()
	{
		UpdateAction();
		UpdateStamina();
		UpdateBody();
	}

	private void UpdateAction()
	{
		if (itsActiveAction == BFActionType.None)
		{
			return;
		}
		itsActionTime += Time.deltaTime;
		// Returns true once the action has run its full length; EndAction then clears it and
		// brings the body back to position 0.
		if (UpdateActionTime(this, itsActiveAction, itsWeaponActive, itsTimeHit, itsActionTime, ref itsDamageDone, EventShot, EventDamage))
		{
			EndAction();
		}
	}

	/// <summary>
	/// The action timing of the runner and of BFEnemy; true when the action is over. A weapon with a
	/// projectile shoots at its long range start time, any other deals damage at its deferred damage time.
	/// </summary>
	internal static bool UpdateActionTime(object theSender, BFActionType theAction, BFWeapon theWeapon, float theTimeHit, float theActionTime, ref bool theDamageDone, KGFDelegate theEventShot, KGFDelegate theEventDamage)
	{
		if (theAction == BFActionType.Attack)
		{
			bool aLongRange = theWeapon.itsPrefabLongRange != null;
			// For example, a sword with deferred damage time 0.3 deals damage on the first frame
			// at or after 0.3 s.
			float aDamageTime = aLongRange ? theWeapon.itsLongRangeStartTime : theWeapon.itsDeferedDamageTime;
			if (!theDamageDone && theActionTime >= aDamageTime)
			{
				theDamageDone = true;
				KGFAccessor.GetObject<KGFSoundManager>().PlaySFX(theWeapon.itsSoundAttack);
				(aLongRange ? theEventShot : theEventDamage).Trigger(theSender);
			}
			// Continuing the example, with itsTimeAttack 0.8 and itsTimePrepareAttackAfter 0.2 the
			// attack ends at max(0.8, 0.3) + 0.2 = 1.0 s. Until damage is done the attack cannot
			// end.
			return theDamageDone && theActionTime >= Mathf.Max(theWeapon.itsTimeAttack, aDamageTime) + theWeapon.itsTimePrepareAttackAfter;
		}
		if (theAction == BFActionType.Evade)
		{
			// Uses the active weapon's evade time, which is why Evade picks the weapon before
			// starting.
			return theActionTime >= theWeapon.itsTimeEvad;
		}
		// A None action never reports an end.
		return theAction == BFActionType.Hit && theActionTime >= theTimeHit;
	}

	private void UpdateStamina()
	{
		if (BFGameController.GetGameMode() != BFGameController.GameMode.InGame)
		{
			return;
		}
		// Running costs one point per itsStaminaTimeRun seconds, so with the defaults 3 points
		// last 15 s. Walking gives one point back every 2 s. Idling, or walking at full stamina,
		// leaves the timer where it is.
		if (itsAnimationMove == itsAnimationRun && itsStamina > 0)
		{
			itsStaminaTime += Time.deltaTime;
			if (itsStaminaTime >= itsStaminaTimeRun)
			{
				// The timer is set to zero rather than reduced, so any time past the threshold in
				// that frame is dropped.
				itsStaminaTime = 0;
				ChangeStamina(-1);
			}
		}
		else if (itsAnimationMove == itsAnimationWalk && itsStamina < itsStaminaMax)
		{
			itsStaminaTime += Time.deltaTime;
			if (itsStaminaTime >= itsStaminaTimeWalk)
			{
				itsStaminaTime = 0;
				ChangeStamina(1);
			}
		}
	}

	private void UpdateBody()
	{
		Transform aBody = itsBodyCollider.transform;
		if (itsRagDoll)
		{
			// The drift slows by 10 units/s every second; a velocity of 5 comes to rest after 0.5
			// s.
			aBody.position += itsRagDollVelocity * Time.deltaTime;
			itsRagDollVelocity = Vector3.MoveTowards(itsRagDollVelocity, Vector3.zero, 10f * Time.deltaTime);
			return;
		}
		// In combat the body moves in world space toward the slot given by itsPositionIDCurrent,
		// and the jump and roll timers do not count down.
		if (BFGameController.GetCombatMode() && itsCombatPositions != null)
		{
			aBody.position = Vector3.MoveTowards(aBody.position, itsCombatPositions[itsPositionIDCurrent], itsMoveSpeed * Time.deltaTime);
			return;
		}
		Vector3 anOffset = Vector3.zero;
		if (itsJumpTimeLeft > 0)
		{
			itsJumpTimeLeft -= Time.deltaTime;
			anOffset = Vector3.up * itsJumpHeight;
		}
		else if (itsRollTimeLeft > 0)
		{
			itsRollTimeLeft -= Time.deltaTime;
			anOffset = Vector3.down * itsRollDepth;
		}
		// True only on the frame a timer crosses zero. For example, 0.01 s left with a 0.02 s
		// frame gives −0.01: the body goes back to rest and the move animation resumes once, not
		// every frame.
		if (itsJumpTimeLeft <= 0 && itsRollTimeLeft <= 0 && anOffset != Vector3.zero)
		{
			anOffset = Vector3.zero;
			PlayMove();
		}
		aBody.localPosition = itsBodyPosition + anOffset;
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
		// After an evade this returns the body to position 0, and UpdateBody moves it back there.
		itsPositionIDCurrent = 0;
		PlayMove();
	}

	private void SetMove(string theAnimation)
	{
		// The timer resets only on a real change of move, so calling Run every frame still lets
		// stamina drain.
		if (itsAnimationMove != theAnimation)
		{
			itsStaminaTime = 0;
		}
		itsAnimationMove = theAnimation;
		PlayMove();
	}

	private void PlayMove()
	{
		if (itsActiveAction == BFActionType.None && itsJumpTimeLeft <= 0 && itsRollTimeLeft <= 0 && !itsRagDoll)
		{
			itsAnimation.CrossFade(itsAnimationMove);
		}
	}

	private void OnProjectileHit(object theSender, EventArgs theArgs)
	{
		EventProjectileHit.Trigger(this, theArgs);
	}

	public void Idle()
	{
		SetMove(itsAnimationIdle);
	}

	public void Walk()
	{
		SetMove(itsAnimationWalk);
	}

	public void Run()
	{
		SetMove(itsAnimationRun);
	}

	public void SetVelocity(float theSpeed)
	{
		// For example, a speed of 5 with itsAnimationVelocity 10 plays walk and run at half rate.
		itsAnimation[itsAnimationWalk].speed = theSpeed / itsAnimationVelocity;
		itsAnimation[itsAnimationRun].speed = theSpeed / itsAnimationVelocity;
	}

	public void Jump()
	{
		itsRollTimeLeft = 0;
		itsJumpTimeLeft = itsJumpTime;
		itsAnimation.CrossFade(itsAnimationJump);
	}

	public void Roll()
	{
		itsJumpTimeLeft = 0;
		itsRollTimeLeft = itsRollTime;
		itsAnimation.CrossFade(itsAnimationRoll);
	}

	public void Attack()
	{
		Attack(false);
	}

	public void Attack(bool theKillShot)
	{
		// The weapon is chosen when the attack starts, and the same weapon drives its timing until
		// the attack ends.
		itsWeaponActive = GetWeapon();
		StartAction(BFActionType.Attack, itsWeaponActive.itsAnimationName);
		KGFAccessor.GetObject<KGFSoundManager>().PlaySFX(itsWeaponActive.itsSoundSwing);
	}

	public void Evade()
	{
		itsWeaponActive = GetWeapon();
		// Switches between positions 0 and 1, and GetEvadePositionID turns 1 into 0 again.
		itsPositionIDCurrent = GetEvadePositionID();
		StartAction(BFActionType.Evade, itsAnimationEvade);
	}

	public void Hit()
	{
		itsPositionIDCurrent = 0;
		StartAction(BFActionType.Hit, itsAnimationHit);
	}

	public void Death(DeathType theType)
	{
		// Clears the action and the jump and roll timers but does not call PlayMove, so the death
		// animation keeps playing.
		itsActiveAction = BFActionType.None;
		itsJumpTimeLeft = 0;
		itsRollTimeLeft = 0;
		itsAnimation.CrossFade(itsAnimationDeath);
	}

	public BFActionType GetActiveAction()
	{
		return itsActiveAction;
	}

	public bool GetDamageOnAttackAlreadyDone()
	{
		return itsDamageDone;
	}

	public void SetCombatPositions(Vector3[] thePositions)
	{
		itsCombatPositions = thePositions;
	}

	public int GetCurrentPositionID()
	{
		return itsPositionIDCurrent;
	}

	public int GetEvadePositionID()
	{
		return 1 - itsPositionIDCurrent;
	}

	public BFWeapon GetWeapon()
	{
		BFInventory aInventory = KGFAccessor.GetObject<BFInventory>();
		if (itsWeaponEquiped == eWeaponEquiped.eBow)
		{
			// The index is the level that BFInventory reports, so each array needs an entry for
			// every level it can return.
			return itsWeaponsLongRange[aInventory.GetMaxWeaponLongrange()];
		}
		return itsWeaponsNear[aInventory.GetMaxWeaponNear()];
	}

	public void SetWeaponEquiped(eWeaponEquiped theWeapon)
	{
		itsWeaponEquiped = theWeapon;
		itsGOSword.SetActive(theWeapon != eWeaponEquiped.eBow);
		itsGOBow.SetActive(theWeapon != eWeaponEquiped.eSword);
	}

	public bool GetShieldActive()
	{
		return KGFAccessor.GetObject<BFInventory>().HasShield();
	}

	public int GetHealth()
	{
		return itsHealth;
	}

	public int GetHealthMax()
	{
		return itsHealthMax;
	}

	public int GetStamina()
	{
		return itsStamina;
	}

	public int GetStaminaMax()
	{
		return itsStaminaMax;
	}

	public void ChangeHealth(int theDelta)
	{
		SetHealth(itsHealth + theDelta);
	}

	public void ChangeStamina(int theDelta)
	{
		SetStamina(itsStamina + theDelta);
	}

	private void SetHealth(int theValue)
	{
		// For example, 2 health with a change of −5 gives 0. The event fires even when the value
		// does not change.
		itsHealth = Mathf.Clamp(theValue, 0, itsHealthMax);
		EventHealthChange.Trigger(this);
	}

	public void SetStamina(int theValue)
	{
		itsStamina = Mathf.Clamp(theValue, 0, itsStaminaMax);
		// Stamina changes raise EventHealthChange as well.
		EventHealthChange.Trigger(this);
	}

	public void SetHealthMax(int theValue)
	{
		// Lowering the maximum clamps current health down to it; raising it leaves current health
		// as it is.
		itsHealthMax = theValue;
		SetHealth(itsHealth);
	}

	public void SetStaminaMax(int theValue)
	{
		itsStaminaMax = theValue;
		SetStamina(itsStamina);
	}

	public void SetHealthToMax()
	{
		SetHealth(itsHealthMax);
	}

	public void SetStaminaToMax()
	{
		SetStamina(itsStaminaMax);
	}

	/// <summary>
	/// A rag doll no longer touches triggers; leaving it puts the body back.
	/// </summary>
	public void SetRagDollMode(bool theRagDoll)
	{
		itsRagDoll = theRagDoll;
		// The collider is turned off in rag doll mode; UpdateBody then moves the body by the rag
		// doll velocity alone.
		itsBodyCollider.enabled = !theRagDoll;
		if (theRagDoll)
		{
			itsAnimation.Stop();
		}
		else
		{
			ResetRepresentation();
		}
	}

	/// <summary>
	/// A push is a force over one physics step (0.02 s).
	/// </summary>
	public void PushDir(Vector3 theDirection)
	{
		// For example, a direction of (0, 500, 0) adds 10 upward to the drift velocity.
		itsRagDollVelocity += theDirection * 0.02f;
	}

	public void SetVelocityRotate(Vector3 theVelocity)
	{
		itsRagDollVelocity = theVelocity;
	}

	public void ResetMaterial()
	{
		itsMaterial.color = itsColor;
	}

	public void ResetRepresentation()
	{
		itsActiveAction = BFActionType.None;
		itsPositionIDCurrent = 0;
		itsJumpTimeLeft = 0;
		itsRollTimeLeft = 0;
		itsRagDollVelocity = Vector3.zero;
		itsBodyCollider.transform.localPosition = itsBodyPosition;
		PlayMove();
	}

	public Transform GetRoot()
	{
		return itsBodyCollider.transform;
	}

	public Transform GetTransform()
	{
		return transform;
	}

	public Transform GetLongRangeDestination()
	{
		return itsLongRangeDestination;
	}

	/// <summary>
	/// Plays the effect of theWeapon, whose hit landed, where projectiles hit the runner.
	/// </summary>
	public void ShowHitEffect(BFWeapon theWeapon)
	{
		theWeapon.itsEffect.transform.position = itsLongRangeDestination.position;
		theWeapon.itsEffect.Play();
	}

	public string Serialize()
	{
		// For example, "5;4". Only the maxima are stored, not current health or stamina.
		return string.Format("{0};{1}", itsHealthMax, itsStaminaMax);
	}

	public void DeSerialize(string theData)
	{
		string[] aData = theData.Split(';');
		SetHealthMax(int.Parse(aData[0]));
		SetStaminaMax(int.Parse(aData[1]));
		// A load also refills health and stamina to the loaded maxima.
		SetHealthToMax();
		SetStaminaToMax();
	}
}
