/*
 * Drives two zombie models around a player. Reset hides them, Arise shows them and plays their
 * rise clips, and Attack cross-fades to attack clips, sets spin and height targets and fades the
 * main material darker. Hide swaps in new targets, and Dissappear hides the models and recentres
 * the object. Update moves the object only while the attacking flag that Attack sets is on.
 */
using UnityEngine;

  public class EnemyFollower : KGFObject
{
    private string itsAnimationArise1 = "arise2";
    private string itsAnimationArise2 = "arise3";
    private string itsAnimationAttack1 = "attack1";
    private string itsAnimationAttack2 = "attack2";


    public GameObject itsZombie1;
    public GameObject itsZombie2;
    public Transform itsPlayerSpine;

    private float itsRotationY;
    private float itsTargetRotationY;
    private float itsTargetY;
    private float itsPositionTime = 0;

    private bool itsAttacking = false;
    public Transform itsChar;
    public Material itsMainCharMaterial;
    private Transform itsTransform;

    protected override void KGFAwake()
    {
        base.KGFAwake();
        Reset();

        itsTransform = transform;
    }

    void OnEnable()
    {
        var myEmitters = GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem myEmitter in myEmitters)
        {
            myEmitter.Clear(true);
        }
    }

    void OnDisable()
    {
        var myEmitters = GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem myEmitter in myEmitters)
        {
            myEmitter.Clear(true);
        }
    }

    public void Reset()
    {
        itsZombie1.SetActive(false);
        itsZombie2.SetActive(false);
        itsRotationY = 0f;
        itsAttacking = false;
        itsPositionTime = 0f;
    }

    public void Arise()
    {
        itsZombie1.SetActive(true);
        itsZombie2.SetActive(true);

        var myAnimation1State = itsZombie1.animation[itsAnimationArise1];
        // A speed of length/3 makes each rise clip last three seconds; for example, a 6-second
        // clip plays at speed 2.
        myAnimation1State.speed = myAnimation1State.length / 3f;

        var myAnimation2State = itsZombie2.animation[itsAnimationArise2];
        myAnimation2State.speed = myAnimation2State.length / 3f;

        itsZombie1.animation.Play(itsAnimationArise1);
        itsZombie2.animation.Play(itsAnimationArise2);
    }

    public void Attack()
    {
        itsAttacking = true;
        itsTargetRotationY = 720f;
        itsTargetY = -0.8f;
        itsPositionTime = .5f;

        itsZombie1.animation.CrossFade(itsAnimationAttack1);
        itsZombie2.animation.CrossFade(itsAnimationAttack2);

        // iTween calls UpdateColor each frame with a value going from 1 to 0.1 over five seconds,
        // greying the material.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0.1f, "time", 5f, "onupdate", "UpdateColor"));
    }

    public void Hide()
    {
        // Hide does not set the attacking flag, so these targets move the object only while that
        // flag from Attack is still on.
        itsTargetRotationY = -6000f;
        itsTargetY = 6f;
        itsPositionTime = 1f;
    }

    public void Dissappear()
    {
        itsAttacking = false;

        transform.localPosition = Vector3.zero;

        itsZombie1.SetActive(false);
        itsZombie2.SetActive(false);
    }

    void UpdateColor(float theColor)
    {
        itsMainCharMaterial.color = new Color(theColor, theColor, theColor);
    }

    void Update()
    {
        if (itsAttacking)
        {
            // With t = deltaTime/10, about 0.0017 at 60 fps, the rotation eases very slowly toward
            // its target.
            itsRotationY = Mathf.Lerp(itsRotationY, itsTargetRotationY, Time.deltaTime / 10);
            itsTransform.localRotation = Quaternion.Euler(0, itsRotationY, 0);
            //only rotate around y axis

            var myPosition = itsPlayerSpine.transform.position;
            myPosition.y = itsTargetY;
            // Attack sets itsPositionTime to 0.5, giving t of about 0.033 per frame at 60 fps; the
            // attacking flag keeps this line from running with the zero that Reset leaves.
            itsTransform.position = Vector3.Lerp(itsTransform.position, myPosition, Time.deltaTime / itsPositionTime);
        }
    }
}
