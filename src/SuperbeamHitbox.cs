/*
 * Beam hitbox that applies the full hit to an opposing character's hurtbox, or takes its damage
 * off an opposing projectile's HP, without removing the beam.
 */
using UnityEngine;

public class SuperbeamHitbox : _ProjectileHitbox
{
	private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Hurtbox")
        {
            if (col.transform.parent.gameObject.GetComponent<_Character>().playerNumber != user)
            {
                print("Hit " + col.gameObject.name);

                // The knockback direction is the parent's x scale, cast to int.
                col.transform.parent.gameObject.GetComponent<_Character>().Attacked(damage, chipDamage, proration, hitStun , blockStun, (int)transform.parent.localScale.x, attackType, hKnockback, vKnockback, hKnockbackAir, vKnockbackAir, hKnockbackBlocked, vKnockbackBlocked, knockdownLevel, hitStop, causesWallBounce, causesWallSplat, isSuper, hitSoundEffect, blockSoundEffect, false, false);
                
				col.transform.parent.gameObject.GetComponent<_Character>().SpawnHitEffect(rotation, distanceX, distanceY, hitEffect);
            }
        }else if(col.gameObject.tag == "Projectile"){
			// Reaches through the other collider's parent, which must carry a _Projectile.
			if (col.transform.parent.GetComponent<_Projectile>().user != user)
            {
                print("Connect");
                col.transform.parent.GetComponent<_Projectile>().UpdateHP(damage);
            }
		}
    }
}
