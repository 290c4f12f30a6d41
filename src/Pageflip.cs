/*
 * Drives a page-turn Animator: PlayAnimation maps a scene name and an index to triggers and
 * parameters and records currentDirection, which PageflipEffect reads to mirror its flip;
 * UpdateImage puts a texture on the page image.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pageflip : MonoBehaviour
{
	private Animator _animator;

	public Image image;

	public Sprite battleScreenshot;

	//		A
	// 		0 = manual control transition out
	// 		1 = fade-in transition
	// 		2 = instant blank page
	//		3 = manual control, flips direction RIGHT
	//		4 = manual control, flips direction LEFT
	//
	//		---
	//
	//		B
	//		Forwards:	1 = MS transition
	//					0 = other
	//
	//		Backwards:	0 = P1 Results reset
	//					1 = P2 Results reset
	[Space (10)]
	
	public int currentDirection;

	private void Start()
	{
		_animator = gameObject.GetComponent<Animator>();
		// Replaces any Inspector value with the Image on the second child.
		image = transform.GetChild(1).GetComponent<Image>();
	}

	private void Update()
	{
		
	}

	public void PlayAnimation(string sceneName = "", int index = 0)
	{
		// Fetched here as well because a caller such as ResultsManager.Start may call this before
		// this object's Start has run.
		if (_animator == null) { _animator = gameObject.GetComponent<Animator>(); }

		if (sceneName == "")
		{
			if (index == 0){ _animator.SetTrigger("none"); }

			if (index == 1){ _animator.SetTrigger("fadeIn"); _animator.SetBool("noFadeIn", false); }
			
			// Uses the same trigger as index 1; the noFadeIn bool picks the variant.
			if (index == 2) 
			{ 
				_animator.SetTrigger("fadeIn");
				_animator.SetBool("noFadeIn", true);
			}
			
			if (index == 3) 
			{ 
				currentDirection = 1;
				_animator.SetTrigger("turn"); 
			}
			
			if (index == 4) 
			{ 
				currentDirection = -1;
				_animator.SetTrigger("turn");
			}
		}
		else if (sceneName == "Battle")
		{
			_animator.SetInteger("index", index);

			// Index 0 turns the page with direction -1, and any other index turns it with 1.
			if (index == 0){ currentDirection = -1; }else{ currentDirection = 1; }

			_animator.SetTrigger("battleOutro");
		}
		else if (sceneName == "Result")
		{
			_animator.SetInteger("index", index);

			if (index == 0){ currentDirection = -1; }else{ currentDirection = 1; }

			_animator.SetTrigger("resultOutro");
		}
	}

	public void UpdateImage(Texture2D texture2D)
	{
		// The rect spans the full screen size, so the texture must be at least Screen.width by
		// Screen.height; the pivot is centred, at 100 pixels per unit.
		image.sprite = Sprite.Create(texture2D, 
			new Rect(0, 0, Screen.width, Screen.height), 
			new Vector2(0.5f, 0.5f), 100);
	}
}
