/*
 * A trigger that delivers one attack's values to an opposing character when it touches their
 * hurtbox. It also pushes the attacker back and spawns a hit effect. Stun and hit-stop come from
 * the attack level, unless a unique value overrides them. An optional per-activation hit limit
 * allows up to maximumHitsMax hits each time the box is enabled.
 */
using UnityEngine;

public class Hitbox : MonoBehaviour
{
    public _Character characterScript;
    public Rigidbody2D userRB;

    public PlayerNumber user;

    [Space(10)]
    public AttackType attackType;
    public bool isSuper;

    public int damage;
    public int chipDamage;
    public float proration;

    [Space(10)]
    public int attackLevel;
    public int uniqueHitStun, uniqueBlockStun, uniqueHitStop;
    protected int hitStun, blockStun, hitStop;

    [Space(10)]
    public float hKnockback, vKnockback;
    public float hKnockbackAir, vKnockbackAir;
    public float hKnockbackBlocked, vKnockbackBlocked;

    public float selfHKnockback, selfVKnockback;

    [Space(10)]
    public int knockdownLevel;
    public bool causesWallBounce;
    public bool causesWallSplat;

    [Space(10)]
    public bool canHitCancel;
    public bool canJumpCancel;

    [Space(10)]
    public AudioClip hitSoundEffect;
    public AudioClip blockSoundEffect;

    [Space(10)]
    public GameObject hitEffect;
    public float distanceX = -1.5f;
    public int rotation;
    public float distanceY;

    [Space(10)]
    public int maximumHitsMax;
    public int maximumHitsLeft;

    /// <summary>
    /// References are looked up two levels up, on the first enable only. The hit budget, though,
    /// refills on every enable.
    /// </summary>
    public virtual void OnEnable()
    {
        if (characterScript == null)
        {
            characterScript = transform.parent.parent.gameObject.GetComponent<_Character>();
            userRB = transform.parent.parent.gameObject.GetComponent<Rigidbody2D>();
            user = characterScript.playerNumber;
        }

        maximumHitsLeft = maximumHitsMax;
    }

    public virtual void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Hurtbox")
        {
            // A maximumHitsMax of 0 means no limit.
            if (maximumHitsMax > 0 && maximumHitsLeft == 0)
                return;

            if (col.transform.parent.gameObject.GetComponent<_Character>().playerNumber != user)
            {
                AttackLevelValues(attackLevel);

                // The attacker's localScale.x, cast to int, is the facing direction, for example 1
                // or -1. It is passed as the hit direction and also scales the self-knockback
                // below.
                col.transform.parent.gameObject.GetComponent<_Character>().Attacked(damage, chipDamage, proration, hitStun, blockStun, (int)transform.parent.parent.transform.localScale.x, attackType, hKnockback, vKnockback, hKnockbackAir, vKnockbackAir, hKnockbackBlocked, vKnockbackBlocked, knockdownLevel, hitStop, causesWallBounce, causesWallSplat, isSuper, hitSoundEffect, blockSoundEffect, canHitCancel, canJumpCancel);
                userRB.AddForce(new Vector2(selfHKnockback * (int)transform.parent.parent.transform.localScale.x, selfVKnockback), ForceMode2D.Impulse);

                col.transform.parent.gameObject.GetComponent<_Character>().SpawnHitEffect(rotation, distanceX, distanceY, hitEffect);

                if (maximumHitsMax > 0)
                    maximumHitsLeft--;
            }
        }
    }

    /// <summary>
    /// Levels 0 to 4 give hitStun 20+level, blockStun 12+level and hitStop 7+level; level 2, for
    /// example, gives 22, 14 and 9. Any other level only prints, so the values from the last call
    /// stay in place.
    /// </summary>
    public void AttackLevelValues(int attackLevel)
    {
        switch (attackLevel)
        {
            case 0:
                hitStun = 20;
                blockStun = 12;
                hitStop = 7;
                break;

            case 1:
                hitStun = 21;
                blockStun = 13;
                hitStop = 8;
                break;

            case 2:
                hitStun = 22;
                blockStun = 14;
                hitStop = 9;
                break;

            case 3:
                hitStun = 23;
                blockStun = 15;
                hitStop = 10;
                break;

            case 4:
                hitStun = 24;
                blockStun = 16;
                hitStop = 11;
                break;

            default:
                print("???");
                break;
        }

        // Only positive unique values override the level defaults; 0 keeps the default.
        if (uniqueHitStun > 0)
            hitStun = uniqueHitStun;
        if (uniqueBlockStun > 0)
            blockStun = uniqueBlockStun;
        if (uniqueHitStop > 0)
            hitStop = uniqueHitStop;
    }
}
