/*
 * Carries a projectile's attack data and applies it on trigger contact. An opposing character's
 * hurtbox receives the full hit and a hit effect, after which the whole projectile is destroyed.
 * An opposing projectile loses HP equal to damage.
 */
using UnityEngine;

public class _ProjectileHitbox : MonoBehaviour
{
	private Transform _transform;

	public PlayerNumber user;
	public int damage;
	public int chipDamage;
	public float proration;
	public int hitStun;
	public int blockStun;
	public AttackType attackType;
	public float hKnockback;
	public float vKnockback;
	public float hKnockbackAir;
	public float vKnockbackAir;
	public float hKnockbackBlocked;
	public float vKnockbackBlocked;
	public int knockdownLevel;
	public int hitStop;
	public bool causesWallBounce;
	public bool causesWallSplat;
	public bool isSuper;
	public AudioClip hitSoundEffect;
	public AudioClip blockSoundEffect;

	public GameObject hitEffect;
	public int rotation;
	public float distanceX = -1.5f;
	public float distanceY;
	
	private void Awake()
	{
		_transform = GetComponent<Transform>();
	}

	private void Update()
	{
		
	}

	private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Hurtbox")
        {
            // Hurtboxes of the same player are ignored; user comes from the parent projectile.
            if (col.transform.parent.gameObject.GetComponent<_Character>().playerNumber != user)
            {
                print("Hit " + col.gameObject.name);

                // Casting the parent's x scale gives the hit direction, so a projectile flipped to
                // scale -1 passes -1.
                col.transform.parent.gameObject.GetComponent<_Character>().Attacked(damage, chipDamage, proration, hitStun , blockStun, (int)transform.parent.localScale.x, attackType, hKnockback, vKnockback, hKnockbackAir, vKnockbackAir, hKnockbackBlocked, vKnockbackBlocked, knockdownLevel, hitStop, causesWallBounce, causesWallSplat, isSuper, hitSoundEffect, blockSoundEffect, false, false);
                
				col.transform.parent.gameObject.GetComponent<_Character>().SpawnHitEffect(rotation, distanceX, distanceY, hitEffect);
                
				// Destroys the parent projectile directly, so a single hit ends it.
				Destroy(_transform.parent.gameObject);
            }
        }else if(col.gameObject.tag == "Projectile"){
			if (col.transform.parent.GetComponent<_Projectile>().user != user)
            {
                print("Connect");
                // This hitbox stays; a clash here only reduces the other projectile's HP.
                col.transform.parent.GetComponent<_Projectile>().UpdateHP(damage);
            }
		}
    }
}
