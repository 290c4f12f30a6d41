/*
 * Each time it is enabled, mirrors itself horizontally to match the Pageflip two levels up, then
 * hides itself after one length of its current animation state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageflipEffect : MonoBehaviour
{
	private Animator _animator;

	private Pageflip pageflipScript;

	public int direction;

	private void OnEnable()
	{
		if (_animator == null)
		{
			_animator = gameObject.GetComponent<Animator>();
			pageflipScript = transform.parent.parent.GetComponent<Pageflip>();
		}

		// A currentDirection of -1 gives an x scale of -1, which mirrors the flip.
		transform.localScale = new Vector2(pageflipScript.currentDirection, 1);
		StartCoroutine(Deactivate());
	}

	IEnumerator Deactivate()
	{
		yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);

		gameObject.SetActive(false);
		gameObject.GetComponent<Image>().enabled = false;
	}
}
