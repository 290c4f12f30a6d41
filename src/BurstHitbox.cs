/*
 * A Hitbox whose OnEnable does nothing and whose trigger strikes any hurtbox of a character other
 * than its user, passing the base class's attack values and the parent's facing to Attacked and
 * then spawning the hit effect.
 */
using UnityEngine;

public class BurstHitbox : Hitbox
{
    public override void OnEnable()
    {
        
    }

    public override void OnTriggerEnter2D(Collider2D col)
	{
		// The hurtbox's parent must carry a _Character. Facing is the truncated x scale of the
		// burst object, which Burst.Setup sets.
		if (col.gameObject.tag == "Hurtbox" && col.transform.parent.gameObject.GetComponent<_Character>().playerNumber != user)
		{
            AttackLevelValues(attackLevel);
			col.transform.parent.gameObject.GetComponent<_Character>().Attacked(damage, chipDamage, proration, hitStun, blockStun, (int)transform.parent.transform.localScale.x, attackType, hKnockback, vKnockback, hKnockbackAir, vKnockbackAir, hKnockbackBlocked, vKnockbackBlocked, knockdownLevel, hitStop, causesWallBounce, causesWallSplat, isSuper, hitSoundEffect, blockSoundEffect, canHitCancel, canJumpCancel);
            col.transform.parent.gameObject.GetComponent<_Character>().SpawnHitEffect(rotation, distanceX, distanceY, hitEffect);
        }
	}


}
