/*
 * Holds the projectile still for animation0Duration frames, fires "Phase2", then moves it and
 * counts its lifetime down in seconds; removing it clears the owner's fireball-on-screen flag.
 */
using UnityEngine;

public class Fireball : _Projectile
{
	public int animation0Duration;

	public override void Update()
	{
		if (animation0Duration > 0)
		{
			animation0Duration -= 1;

			if (animation0Duration == 0)
			{
				_animator.SetTrigger("Phase2");
			}
		}
		else
		{
			// Does not move until the animation ends

			_rigidbody.velocity = new Vector2(speed * direction, 0);
			// Counts seconds here, unlike the one-per-frame count in the base Update.
			duration -= Time.deltaTime;
			
			if (duration < 0) { DestroySelf(gameObject); }
		}
	}

	public override void DestroySelf(GameObject go)
	{
		Destroy(go);

		if (user == PlayerNumber.P1)
		{
			bm.P1.gameObject.GetComponent<Nora>().fireballOnScreen = false;
		}
		else
		{
			bm.P2.gameObject.GetComponent<Nora>().fireballOnScreen = false;
		}
	}
}
