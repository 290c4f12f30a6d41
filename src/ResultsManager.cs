/*
 * Runs the post-match results screen: Start reads the winner and win counts from GameManager,
 * points both player Controllers at this object, finds UI parts by fixed child index and starts
 * the page-flip transition in. Controllers then call ControllerSubmit, ControllerNavigate and
 * ControllerCancel; the first submit opens the options, where each player moves a cursor, locks in
 * a rematch or picks a menu. Picking a menu, or both players locking a rematch, sets nextScene and
 * blackoutActive, and Update loads that scene once the page flip or blackout reaches its end
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class ResultsManager : MonoBehaviour
{
    // Managers and Scripts 
    
    GameManager gm;
    public AudioMenu audioMenu;

    // Players 

    public int winnerPlayerNum;
    public string winnerName;
    public int winnerColor;
    public string loserName;

    public Controller p1Controller;
    public Controller p2Controller;

    // UI-related fields 

    public GameObject UI;
    
    public Animator UIPortrait;
    
    public Text UIWinQuote;

    public Text P1Score;
    public Text P2Score;
    
    public Text UIFlavorText;

    // Options

    public GameObject options;
    public Animator[] optionAnimators;
    
    public bool optionsOpen;
    public float p1Option;
    public bool p1Rematch;
    public float p2Option;
    public bool p2Rematch;

    // Blackout

    public string nextScene;

    public GameObject reverseBlackout;
    private Animator reverseBlackoutAnimator;
    public bool reverseBlackoutActive;

    public GameObject blackout;
    private Animator blackoutAnimator;
    public bool blackoutActive;

    private Pageflip pageFlipScript;
    private Animator pageFlipAnimator;

    void Start()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();

        // Audio

        audioMenu = transform.GetChild(0).GetComponent<AudioMenu>();
        audioMenu.Setup(gm);

        // Players

        if (gm.mostRecentWin != 2)
        {
            // Any value other than 2, including 0, makes player 1 the winner.
            winnerPlayerNum = 1;
            winnerName = gm.p1Character;
            winnerColor = gm.p1Color;
            loserName = gm.p2Character;
        }
        else
        {
            winnerPlayerNum = 2;
            winnerName = gm.p2Character;
            winnerColor = gm.p2Color;
            loserName = gm.p1Character;
        }

        FindPlayers();

        // UI

        UI = GameObject.Find("UI");
        
        UIPortrait = UI.transform.GetChild(0).GetChild(1).GetComponent<Animator>();
        UIPortrait.SetTrigger(winnerName + "");
        // Colors are stored from 1 and the Animator expects them from 0, so color 1 becomes 0.
        UIPortrait.SetInteger("color", winnerColor - 1);

        UIWinQuote = UI.transform.GetChild(2).GetComponent<Text>();

        P1Score = UI.transform.GetChild(4).GetChild(0).GetComponent<Text>();
        P2Score = UI.transform.GetChild(4).GetChild(1).GetComponent<Text>();

        // Options

        options = UI.transform.GetChild(5).gameObject;
        optionsOpen = false;
        
        // One animator per child of the options object. Their order defines the indices used in
        // ControllerSubmit: 0 rematch, 1 character select, 2 main menu.
        optionAnimators = new Animator[options.transform.childCount];
        for (int i = 0; i < options.transform.childCount; i++)
        {
            optionAnimators[i] = options.transform.GetChild(i).GetComponent<Animator>();
        }

        // Sets each button's highlight bools from the current cursors before any input arrives.
        UpdateOptionButtons();

        UpdateUI();

        reverseBlackout = UI.transform.GetChild(7).gameObject;
        reverseBlackoutAnimator = reverseBlackout.GetComponent<Animator>();

        blackout = UI.transform.GetChild(8).gameObject;
        blackoutAnimator = blackout.GetComponent<Animator>();

        pageFlipScript = UI.transform.GetChild(9).GetComponent<Pageflip>();
        pageFlipAnimator = UI.transform.GetChild(9).GetComponent<Animator>();
        
        // Transition in

        pageFlipScript.PlayAnimation("", 2);
        reverseBlackoutActive = true;
    }

    void Update()
    {
        // If the pageflip has finished the transition-in AND the reverseBlackout variable returns true,
        // the reverseBlackout variable is set to false.

        if (pageFlipAnimator.GetCurrentAnimatorStateInfo(0).IsName("pageflip") && reverseBlackoutActive)
        {
            reverseBlackoutActive = false;
        }

        // If the pageflip has reached the end of its transition-out AND the blackout variable returns true,
        // the blackout variable is set to false and the scene is loaded.

        else if(pageFlipAnimator.GetCurrentAnimatorStateInfo(0).IsName("pageflipBlank") && blackoutActive)
        {
            print(true);

            // Cleared before loading so that the scene load is requested only once.
            blackoutActive = false;
            gm.LoadNewScene(nextScene);
        }

        else if (blackoutAnimator.GetCurrentAnimatorStateInfo(0).IsName("Blackout_Done") && blackoutActive)
        {
            print(true);

            // Battle transitions use the blackout instead of the page flip, so the blackout's end
            // state is checked here.
            blackoutActive = false;
            gm.LoadNewScene(nextScene);
        }
    }
    
    void FindPlayers()
	{
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        foreach (var player in players)
		{
            // Only the object named "Player 1" is player 1; every other Player-tagged object is
            // treated as player 2.
            if (player.name == "Player 1")
            {
                p1Controller = player.GetComponent<Controller>();
                p1Controller.currentScreen = "Results";
                p1Controller.rm = this;

                // A stored index above 0 binds that entry of InputSystem.devices as a gamepad; 0
                // or less falls back to the keyboard scheme on the first device.
                if (gm.p1ControllerIndex > 0)
                {
                    player.GetComponent<PlayerInput>().SwitchCurrentControlScheme( "P1 Gamepad", InputSystem.devices[gm.p1ControllerIndex]);
                }
                else
                {
                    player.GetComponent<PlayerInput>().SwitchCurrentControlScheme("P1", InputSystem.devices[0]);
                }
            }
            else
            {
                p2Controller = player.GetComponent<Controller>();
                p2Controller.currentScreen = "Results";
                p2Controller.rm = this;

                if (gm.p2ControllerIndex > 0)
                {
                    player.GetComponent<PlayerInput>().SwitchCurrentControlScheme( "P2 Gamepad", InputSystem.devices[gm.p2ControllerIndex]);
                }
                else
                {
                    player.GetComponent<PlayerInput>().SwitchCurrentControlScheme("P2", InputSystem.devices[0]);
                }
            }
		}
	}

    /// <summary>
    /// Fills the quote, the medals and the score texts from the winner and GameManager's win
    /// counts.
    /// </summary>
    void UpdateUI()
    {
        // Text

        if (winnerName == "Nora") {UIWinQuote.text = "I could have beaten you with my eyes closed.";} 
        else {UIWinQuote.text = "Of course I won.";}

        // Medals

        // This next bit annoys me to no end because you can choose a winner even if both players have ZERO wins,
        // but still... no medals should be shown at this time
        // We are, therefore, at the mercy of another the GameObject.SetActive option

        UI.transform.GetChild(3).GetChild(0).gameObject.SetActive(gm.p1GameWins <= gm.p2GameWins);
        // Equal counts, 0 to 0 included, show both medals; otherwise only one is active. Example:
        // 2 to 1 makes child 0 inactive (2 <= 1 is false) and child 1 active.
        UI.transform.GetChild(3).GetChild(1).gameObject.SetActive(gm.p1GameWins >= gm.p2GameWins);

        // Scores

        P1Score.text = gm.p1GameWins + "";
        P2Score.text = gm.p2GameWins + "";
    }

    /// <summary>
    /// Starts the exit toward nextSceneName; Update performs the actual load once the transition's
    /// end state is reached.
    /// </summary>
    void BlackoutBegin(string nextSceneName)
    {
        audioMenu.PlaySFX("Confirm");

        nextScene = nextSceneName;
        
        if (nextSceneName != "Battle")
        {
            // resets the opposing page's Results scene when jumping to other scenes

            gm.mostRecentWin = 0;
            // Clearing mostRecentWin makes a later results screen default to player 1 as winner;
            // the Result outro with index 0 turns the page with direction -1.
            pageFlipScript.PlayAnimation("Result", 0);
        }
        else
        {
            // activates the blackout when entering into the Battle scene

            blackout.SetActive(true);
            blackoutAnimator.SetTrigger("Start");
        }

        // Also stops the rematch check in ControllerSubmit from starting a second transition.
        blackoutActive = true;
    }

    void OpenOptions()
	{
        UI.transform.GetChild(6).gameObject.SetActive(false);

		optionsOpen = true;
		UpdateOptionButtons();
	}

	/// <summary>
	/// Moves one player's cursor and redraws every option button. The direction is subtracted, so y
	/// = 1 moves up the list, and the index wraps: with three options, 0 minus 1 gives -1, which
	/// wraps to 2, and 2 plus 1 gives 3, which wraps to 0. With playerNum 0 the call takes the
	/// player-2 branch, but direction 0 leaves the cursor unchanged, so it only redraws.
	/// </summary>
	void UpdateOptionButtons(int playerNum = 0, float direction = 0)
	{
        if (playerNum == 1)
        {
            p1Option -= direction;

            if (p1Option >= optionAnimators.Length)
            {
                p1Option = 0;
            }
            else if (p1Option < 0)
            {
                p1Option = optionAnimators.Length - 1;
            }
        }
        else
        {
            p2Option -= direction;

            if (p2Option >= optionAnimators.Length)
            {
                p2Option = 0;
            }
            else if (p2Option < 0)
            {
                p2Option = optionAnimators.Length - 1;
            }
        }

        for (int i = 0; i < optionAnimators.Length; i++)
        {
            // Each button gets both players' highlight and rematch flags, so a single button can
            // show both cursors.
            optionAnimators[i].SetBool("P1", i == p1Option);
            optionAnimators[i].SetBool("P1Rematch", p1Rematch);

            optionAnimators[i].SetBool("P2", i == p2Option);
            optionAnimators[i].SetBool("P2Rematch", p2Rematch);
        }
	}

    public void ControllerNavigate(int playerNum, float x = 0, float y = 0)
	{
        if (optionsOpen) 
        {
            // A player who has locked a rematch cannot move their cursor until they cancel.
            if (playerNum == 1 && p1Rematch == false || playerNum == 2 && p2Rematch == false)
            {
                UpdateOptionButtons(playerNum, y);
            }
        }

        if (optionsOpen)
        {
            // The sound plays on any full vertical input while options are open, even for a locked
            // player.
            if (y == 1 || y == -1)
            {
                audioMenu.PlaySFX("Navigate");
            }
        }
	}

	public void ControllerSubmit(int playerNum)
    {
        // The first submit from either player only opens the options and picks nothing.
        if (!optionsOpen)
		{
            OpenOptions();

            audioMenu.PlaySFX("Confirm");
		}
		else
		{
			// Each player's own cursor decides, so either player alone can leave for character
			// select or the main menu.
			switch(playerNum == 1 ? p1Option : p2Option)
			{
				case 0:
				{
                    if (playerNum == 1)
                    {
                        p1Rematch = true;
                        UpdateOptionButtons();
                    }
                    else
                    {
                        p2Rematch = true;
                        UpdateOptionButtons();
                    }
                    
                    audioMenu.PlaySFX("Confirm");
                    break;
				}
				case 1:
				{
                    BlackoutBegin("CharacterSelect");
                    break;
				}
				case 2:
				{
                    BlackoutBegin("MainMenu");
                    break;
				}
			}
        }

        // Checked after every submit, so the second player to lock in starts the rematch;
        // blackoutActive prevents a repeat once a transition has begun.
        if (p1Rematch && p2Rematch && !blackoutActive)
        {
            BlackoutBegin("Battle");
        }
    }
    
    /// <summary>
    /// Cancel only withdraws a locked rematch; with no rematch set it does nothing, and the options
    /// stay open.
    /// </summary>
    public void ControllerCancel(int playerNum)
	{
        if (playerNum == 1 && p1Rematch)
        {
            p1Rematch = false;
            UpdateOptionButtons();
            
            audioMenu.PlaySFX("Cancel");
        }
        else if (playerNum == 2 && p2Rematch)
        {
            p2Rematch = false;
            UpdateOptionButtons();
            
            audioMenu.PlaySFX("Cancel");
        }
    }
}
