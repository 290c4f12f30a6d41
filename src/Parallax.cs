using UnityEngine;
using UnityEngine.SceneManagement;

public class Parallax : MonoBehaviour 
{
	private Vector2 startPosition;
	public float distX;
	public float distY;
	public GameObject camera;
	public float parallaxEffect; // between 0 and 1
	

//	A parallax value of 0 = the background is static (ex: a parallaxEffect of 0
//	would have a static background painting, which does not move at all with
//	the camera)
//
//	1 would be an instance where the background moves with the camera perfectly
//	(ex: the background of a television, which a player technically holds in
//	their hand)

	void Start () 
	{
		startPosition = new Vector2(transform.position.x, transform.position.y);
	}
	
	/// <summary>
	/// Only x follows the camera. With parallaxEffect 0.5 and the camera at x 10, the layer sits 5
	/// units right of its start. distY acts as a fixed inspector offset.
	/// </summary>
	void Update () 
	{
		distX = camera.transform.position.x * parallaxEffect;
		transform.position = new Vector2(startPosition.x + distX, startPosition.y + distY);
	}
}
