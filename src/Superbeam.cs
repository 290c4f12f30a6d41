/*
 * A projectile whose Start gives its owner to the two hitboxes on children 0 and 1 and to the
 * guard range on child 2.
 */
using UnityEngine;

public class Superbeam : _Projectile
{
	private void Start()
	{
		_animator = GetComponent<Animator>();
		_rigidbody = GetComponent<Rigidbody2D>();
		_transform = GetComponent<Transform>();
		
		duration = maxDuration;
		
		_transform.GetChild(0).GetComponent<_ProjectileHitbox>().user = user;
		_transform.GetChild(1).GetComponent<_ProjectileHitbox>().user = user;
		_transform.GetChild(2).GetComponent<GuardRange>().user = user;
	}

	public override void SetGuardRangeUser(PlayerNumber pNum = PlayerNumber.P1)
    {
        // Uses child 2 rather than the base's child 1, because the beam has two hitboxes.
        transform.GetChild(2).GetComponent<GuardRange>().user = pNum;
    }
}
