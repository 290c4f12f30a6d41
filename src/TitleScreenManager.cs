/*
 * Runs the title screen: Start binds every Player-tagged Controller to this object and finds
 * canvas parts by child index, then the title animation counts down frames until it ends or a
 * press cuts it short. After that, a press starts the blackout toward the main menu, and cancel
 * opens a yes/no exit menu whose yes starts the same blackout with isExiting set. Update watches
 * the blackout and, once it reaches its done state, loads the main menu or quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class TitleScreenManager : MonoBehaviour 
{
    GameManager gm;
    Transform canvasTransform;

    // TITLE ANIMATION

    public bool isInTitleAnimation;
    private bool navigateCheck;

    [Space (10)] 
    
    public GameObject titleAnimation;
    public Animator titleAnimationAnimator;
    public int titleAnimationTimeMax;
    public int titleAnimationTimeLeft;

    [Space (10)] 
    
    public GameObject buttonPressPrompt;

    // EXIT MENU

    [Space (10)] 
    
    public GameObject exitMenuGO;
    public Animator exitMenuNoButton;
    public Animator exitMenuYesButton;

    public bool exitMenuOpen;
    public bool exitMenuTrue; // true for yes, false for no

    [Space (10)] 

    public AudioMenu audioMenu;

    [Space (10)] 

    public GameObject blackout;
    public Animator blackoutAnimator;

    public int blackoutPlayerNum;

    public bool isInBlackout;

    public bool isExiting;
	
    void Start()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();

        audioMenu = transform.GetChild(0).GetComponent<AudioMenu>();
        audioMenu.Setup(gm);

        // Must run before the loop below, which reads firstControllerIndex.
        gm.SetFirstControllerIndex();

        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (var player in players)
        {
            player.GetComponent<Controller>().currentScreen = "Title Screen";
            player.GetComponent<Controller>().tsm = this;
            
            if (player.name == "PController")
            {
                // An index equal to the device count points past the last device, so the gamepad
                // player object is destroyed instead of bound.
                if (gm.firstControllerIndex != InputSystem.devices.Count)
                {
                    player.GetComponent<PlayerInput>().SwitchCurrentControlScheme("P1 Gamepad", InputSystem.devices[gm.firstControllerIndex]);
                }
                else
                {
                    Destroy(player);
                }
            }
            else
            {
                // Other players get the keyboard scheme named from their playerNum, so playerNum 2
                // gives "P2", on the first device.
                player.GetComponent<PlayerInput>().SwitchCurrentControlScheme("P" + player.GetComponent<Controller>().playerNum, InputSystem.devices[0]);
            }
        }

        canvasTransform = GameObject.Find("Canvas").transform;

		titleAnimation = canvasTransform.GetChild(3).gameObject;
		titleAnimationAnimator = titleAnimation.GetComponent<Animator>();
		isInTitleAnimation = true;
		titleAnimationAnimator.SetBool("isInTitleAnimation", true);
		// Counted down in frames by Update.
		titleAnimationTimeLeft = titleAnimationTimeMax;

		buttonPressPrompt = canvasTransform.GetChild(2).gameObject;
		buttonPressPrompt.SetActive(false);
		
		exitMenuGO = canvasTransform.GetChild(1).gameObject;
		exitMenuNoButton = exitMenuGO.transform.GetChild(1).GetChild(1).GetComponent<Animator>();
		exitMenuYesButton = exitMenuGO.transform.GetChild(2).GetChild(1).GetComponent<Animator>();
		exitMenuGO.SetActive(false);

        blackout = canvasTransform.GetChild(4).gameObject;
        blackoutAnimator = blackout.GetComponent<Animator>();
        blackout.SetActive(true);
    }
	
	void Update()
	{
		// the title animation countdown is brought down below zero
		if (isInTitleAnimation) 
		{
			// If titleAnimationTimeMax is 0 or less, the count passes zero without ending, and
			// only a press ends the animation.
			titleAnimationTimeLeft -= 1;
			
			// the title animation concludes and announces its conclusion to the Animator
            if (titleAnimationTimeLeft == 0)
            {
                isInTitleAnimation = false;
                titleAnimationAnimator.SetBool("isInTitleAnimation", false);

                buttonPressPrompt.SetActive(true);
            }
        }
        
        if (isInBlackout)
        {
            // isExiting decides between quitting and loading the main menu; both start from the
            // same blackout.
            if (blackoutAnimator.GetCurrentAnimatorStateInfo(0).IsName("Blackout_Done"))
            {
                if (isExiting)
                {
                    print("Exit");
                    Application.Quit();
                }
                else
                {
                    gm.LoadNewScene("MainMenu");                    
                }
            }
        }
	}

	// OTHER PHASE MANAGEMENT STUFF
	
	void ExitMenu(bool onOrOff)
	{
		exitMenuOpen = onOrOff;
		exitMenuGO.SetActive(onOrOff);
        buttonPressPrompt.SetActive(!onOrOff);

		// Opening or closing the menu always resets the choice to No.
		exitMenuTrue = false;
		
		ExitMenuUpdate();
	}

	void ExitMenuUpdate(float directionX = 0)
	{
		// If the left OR right directional arrow key is pressed, the global bool
		// for the Yes/No is changed

		if (directionX != 0) 
		{
			// Any nonzero x toggles the choice, so left and right both switch between Yes and No.
			exitMenuTrue = !exitMenuTrue;
		}
		
		if (exitMenuTrue == false)
		{
			// The selected button gets phase 1 and the other gets 0.
			exitMenuNoButton.SetInteger("phase", 1);
			exitMenuYesButton.SetInteger("phase", 0);
		}
		else
		{
			exitMenuNoButton.SetInteger("phase", 0);
			exitMenuYesButton.SetInteger("phase", 1);
		}
	}

	public void ControllerPress(int playerNum)
    {
        print("pressed");
        
		// During the title animation a press only skips it; starting the blackout needs a second
		// press.
		if (isInTitleAnimation)
		{
			// the Title Animation is cut short

			isInTitleAnimation = false;
			titleAnimationAnimator.SetBool("isInTitleAnimation", false);

			buttonPressPrompt.SetActive(true);
		}
		else
		{
            blackout.GetComponent<Animator>().SetTrigger("Start");
			isInBlackout = true;
            blackoutPlayerNum = playerNum;

			buttonPressPrompt.SetActive(false);

            audioMenu.PlaySFX("Confirm");
		}
	}

	public void ControllerNavigate(int playerNum, float x, float y)
    {
        // Ignores input with no axis at exactly 1 or -1, and ignores all input while navigateCheck
        // is set.
        if ((x != 1 && x != -1 && y != 1 && y != -1) || navigateCheck)
        {
            return;
        }
        else if (navigateCheck && x == 0 && y == 0)
        {
            navigateCheck = false;
            return;
        }

        if (exitMenuOpen && x != 0)
        {
            ExitMenuUpdate(x);
            audioMenu.PlaySFX("Navigate");
        }
        else if (exitMenuOpen == false)
        {
            // Outside the exit menu, a full directional input counts as a press.
            ControllerPress(playerNum);
            audioMenu.PlaySFX("Navigate");
        }
	}

	public void ControllerSubmit(int playerNum)
    {
        if (exitMenuOpen)
        {
            // A false exitMenuTrue means No, so submit closes the menu.
            if (exitMenuTrue == false)
            {
                ExitMenu(false);
                audioMenu.PlaySFX("Cancel");
            }
            else
            {
                // Yes reuses the blackout; once it is done, Update quits instead of loading.
                blackout.GetComponent<Animator>().SetTrigger("Start");
                isInBlackout = true;
                isExiting = true;

                buttonPressPrompt.SetActive(false);

                audioMenu.PlaySFX("Confirm");
            }
        }
        else
        {
            ControllerPress(playerNum);
        }
    }

    public void ControllerCancel(int playerNum)
	{
		// Cancel skips the title animation, and after that toggles the exit menu open and shut.
		if (isInTitleAnimation)
		{
			// the Title Animation is cut short

			isInTitleAnimation = false;
			titleAnimationAnimator.SetBool("isInTitleAnimation", false);

			buttonPressPrompt.SetActive(true);
		}
        else if (exitMenuOpen == false)
        {
            ExitMenu(true);
            audioMenu.PlaySFX("Cancel");
        }
        else if (exitMenuOpen)
        {
            ExitMenu(false);
            audioMenu.PlaySFX("Cancel");
        }
	}
}
