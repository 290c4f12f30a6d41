/*
 * Runs the pause menu of a two-player test scene. Start finds the players by tag and playerNum,
 * gives each a separate gameplay action map, collects the menu buttons and hides the UI. Pause
 * toggles the paused state: the pausing player switches to a menu action map while the other
 * player's input is deactivated, and unpausing restores both gameplay maps. PauseMenuNav moves the
 * selection through the button grid, wrapping at the ends.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SampleScene : MonoBehaviour
{
	public GameObject player1GO; 
	public PlayerInput player1PI; 
	public SampleSceneController P1; 

	public GameObject player2GO; 
	public PlayerInput player2PI; 
	public SampleSceneController P2; 

	public bool isPaused; 

	public GameObject UI; 
	public Text UITitle; 
	public GameObject[] buttons; 
	public int currentButton;
	public int rows; 
	public int columns;

    // Start is called before the first frame update
    void Start()
    {
		// Any tagged player whose playerNum isn't 1 becomes player 2, so with more than two tagged
		// players the last one found wins.
		foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
		{
			if (player.GetComponent<SampleSceneController>().playerNum == 1)
			{
				player1GO = player;
				player1PI = player1GO.GetComponent<PlayerInput>();
				player1PI.SwitchCurrentActionMap("Gameplay");
				P1 = player.GetComponent<SampleSceneController>(); 
			}
			else
			{
				player2GO = player;
				player2PI = player2GO.GetComponent<PlayerInput>();
				player2PI.SwitchCurrentActionMap("Gameplay2");
				P2 = player.GetComponent<SampleSceneController>();
			}
		}


		UI = GameObject.Find("UI"); 
		// UI child 1 must be the title Text, and child 2 must be the parent of the buttons,
		// arranged in selection order.
		UITitle = UI.transform.GetChild(1).GetComponent<Text>();
		buttons = new GameObject[UI.transform.GetChild(2).childCount]; 
		for (int i = 0; i < buttons.Length; i ++)
		{
			buttons[i] = UI.transform.GetChild(2).GetChild(i).gameObject; 
		}
		

		UI.SetActive(false);
		isPaused = false; 
    }

    void Update()
    {

    }

	/// <summary>
	/// Both the pause and cancel actions call this, so each call flips the state. The player number
	/// only chooses whose input stays live and what the title shows.
	/// </summary>
	public void Pause(int playerNum = -1)
	{
		isPaused = !isPaused;
		UI.SetActive(isPaused);
		

		if (isPaused)
		{
			UITitle.text = "Player " + playerNum + " Pause" ;
			if (playerNum == 1)
			{
				player2PI.GetComponent<PlayerInput>().DeactivateInput();
				player1PI.SwitchCurrentActionMap("Menu");
			}
			else
			{
				player1PI.GetComponent<PlayerInput>().DeactivateInput();
				player2PI.SwitchCurrentActionMap("Menu2");
			}
			EventSystem.current.SetSelectedGameObject(buttons[0]);
			currentButton = 0;
		}
		else
		{
			player1PI.GetComponent<PlayerInput>().ActivateInput();
			player2PI.GetComponent<PlayerInput>().ActivateInput();
			player1PI.SwitchCurrentActionMap("Gameplay");
			player2PI.SwitchCurrentActionMap("Gameplay2");
		}
	}

	public void PauseMenuNav(float x = 0, float y = 0)
	{
		// Inputs are truncated toward zero, so only full deflections move the selection.
		// Horizontal input steps by one button and vertical input by a full row: with 6 buttons
		// and 3 columns, index 1 with y = -1 gives -2, which wraps to 4.
		currentButton += (int)x + (columns * (int)y);
		print(currentButton);

		if (currentButton < 0)
		{
			currentButton = buttons.Length +  currentButton;
		}
		else if (currentButton >= buttons.Length)
		{
			currentButton -= buttons.Length;
		}

		print (currentButton);

		EventSystem.current.SetSelectedGameObject(buttons[currentButton]);
	}
}
