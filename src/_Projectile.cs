/*
 * Base moving projectile: ChangeStats sets the owner, the BattleManager and any overrides. Update
 * moves it at speed times direction and removes it when its frame count runs out. Running out of
 * HP or leaving every camera's view also removes it, through the virtual DestroySelf.
 */
using UnityEngine;

public class _Projectile : MonoBehaviour
{
	public Animator _animator;
	public Rigidbody2D _rigidbody;
	public Transform _transform;
	public BattleManager bm;
	
	public int HP;
	public PlayerNumber user;
	public int direction;
	public int speed;
	public float maxDuration;
	public float duration;
	public bool isSuper;
	
	private void Start()
	{
		_animator = GetComponent<Animator>();
		_rigidbody = GetComponent<Rigidbody2D>();
		_transform = GetComponent<Transform>();
		
		duration = maxDuration;

		// The hitbox is on child 0 and the guard range on child 1; subclasses with another layout
		// override SetGuardRangeUser.
		_transform.GetChild(0).GetComponent<_ProjectileHitbox>().user = user;
		_transform.GetChild(1).GetComponent<GuardRange>().user = user;
	}

	public virtual void Update()
	{
		_rigidbody.velocity = new Vector2(speed * direction, 0);
		// Drops by one per frame, so maxDuration is a frame count here.
		duration -= 1;

		if (duration < 0) { DestroySelf(gameObject); }
	}
	
	public void ChangeStats(PlayerNumber newUser, BattleManager newBM, int newDamage = 0, int newDirection = 0, int newSpeed = 0)
	{
		user = newUser;
		bm = newBM;
		
		// A zero argument keeps the current value.
		if (newDamage != 0){ transform.GetChild(0).GetComponent<_ProjectileHitbox>().damage = newDamage; }

		if (newDirection != 0)
		{
			direction = newDirection;
			
			Vector2 newV2;
			newV2 = new Vector2();
			newV2 = GetComponent<Transform>().localScale;
			// Multiplies rather than sets: an x scale of 1 with direction -1 gives -1, and a
			// second call with -1 gives 1 again.
			newV2.x *= newDirection;

			GetComponent<Transform>().localScale = newV2; 
		}
		
		if (newSpeed != 0){ speed = newSpeed; }
		
		SetGuardRangeUser(newUser);
	}

	public virtual void SetGuardRangeUser(PlayerNumber pNum = PlayerNumber.P1)
    {
        transform.GetChild(1).GetComponent<GuardRange>().user = pNum;
    }

	public void UpdateHP(int damage)
	{
		HP -= damage;
		print(gameObject.name + " HP: " + HP);

		if (HP <= 0)
		{             
            // Tells BattleManager that the owner's guard range has ended before the object is
            // removed.
            bm.EndIsInGuardRange(user);
			DestroySelf(gameObject);
		}
	}

    void OnBecameInvisible()
    {
        DestroySelf(gameObject);
    }
    
    public virtual void DestroySelf(GameObject go)
	{
		Destroy(go);
	}
}
