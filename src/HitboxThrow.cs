/*
 * A throw hitbox, owned by the character three levels up. Each hit sends the full attack to the
 * opponent and then sets their grabbed state. Non-final hits keep the opponent held. The final hit
 * releases them and turns on their grounded solid collider. This class has no hit limit.
 */
using UnityEngine;

public class HitboxThrow : Hitbox
{
    [Header("Throw Hitbox")]
    public bool isFinalHit;

    public override void OnEnable()
    {
        if (characterScript == null)
        {
            // Stun values are worked out once, on the first enable, instead of on each hit.
            // Changes to attackLevel made later therefore have no effect.
            AttackLevelValues(attackLevel);

            characterScript = transform.parent.parent.parent.gameObject.GetComponent<_Character>();
            userRB = transform.parent.parent.parent.gameObject.GetComponent<Rigidbody2D>();
            user = characterScript.playerNumber;
        }
    }

    public override void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Hurtbox")
        {
            if (col.transform.parent.gameObject.GetComponent<_Character>().playerNumber != user)
            {
                col.transform.parent.gameObject.GetComponent<_Character>().Attacked(damage, chipDamage, proration, hitStun, blockStun, (int)transform.parent.parent.parent.transform.localScale.x, attackType, hKnockback, vKnockback, hKnockbackAir, vKnockbackAir, hKnockbackBlocked, vKnockbackBlocked, knockdownLevel, hitStop, causesWallBounce, causesWallSplat, isSuper, hitSoundEffect, blockSoundEffect, canHitCancel, canJumpCancel);
                userRB.AddForce(new Vector2(selfHKnockback * (int)transform.parent.parent.parent.transform.localScale.x, selfVKnockback), ForceMode2D.Impulse);

                col.transform.parent.gameObject.GetComponent<_Character>().SpawnHitEffect(rotation, distanceX, distanceY, hitEffect);

                // Grabbed stays true through the middle hits and turns false on the final hit.
                col.transform.parent.gameObject.GetComponent<_Character>().isBeingGrabbed = !isFinalHit;

                if (isFinalHit)
                    col.transform.parent.gameObject.GetComponent<_Character>().solidColliderGrounded.SetActive(true);
            }
        }
    }
}
