/*
 * Receives one player's input messages by name. Movement sets a horizontal speed that Update
 * applies every frame, while pause, cancel and navigate are forwarded to the SampleScene found on
 * the Main Camera object.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class SampleSceneController : MonoBehaviour
{
	private Rigidbody2D _rigidbody;

	public int playerNum;

	public float movementSpeed;

	public SampleScene screenScript;

	// Start is called before the first frame update
    void Start()
    {
		_rigidbody = GetComponent<Rigidbody2D>();
		screenScript = GameObject.Find("Main Camera").GetComponent<SampleScene>();
    }

    // Update is called once per frame
    void Update()
    {
		// Horizontal velocity is five times the stick's x value, and vertical velocity is left to
		// physics.
		_rigidbody.velocity = new Vector2(movementSpeed * 5, _rigidbody.velocity.y);
    }

	void Jump()
	{
	}

	public void OnMovement(InputValue value)
	{
		print(playerNum + "\tx: " + value.Get<Vector2>().x + "\ty: " + value.Get<Vector2>().y);
		movementSpeed = value.Get<Vector2>().x;
	}

	public void OnJump()
	{
		print(playerNum + " Jump");
	}

	public void OnPause()
	{
		print(playerNum + " paused");
		screenScript.Pause(playerNum);
	}

	public void OnNavigate(InputValue value)
	{
		// Zero vectors, such as a released stick, are ignored, so the selection moves only on real
		// input.
		if (value.Get<Vector2>().x != 0 || value.Get<Vector2>().y != 0)
		{
			screenScript.PauseMenuNav(value.Get<Vector2>().x, value.Get<Vector2>().y);
		}
	}

	public void OnCancel()
	{
		print(playerNum + " unpaused");
		screenScript.Pause(playerNum);
	}
}
