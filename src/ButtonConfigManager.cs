using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;


/// <summary>
/// Menu for remapping each player's controls. Row 0 of each side is back, the last row is reset,
/// and the rows in between are one binding each. Player 1 uses the left-side objects and player 2
/// uses the right-side objects.
/// </summary>
public class ButtonConfigManager : MonoBehaviour
{
    // Game Manager.
    public GameManager gm;
    // Battle Manager.
    private BattleManager bm;
    // Main Menu Manager.
    public MainMenuManager mmm;
    // Character Select Manager.
    public CharacterSelectManager csm;
    
    // Animator.
    public Animator animator;
    
    // How many options are in the player 1 and 2 sides.
    public int optionCount;

    // The scene name: "MainMenu", "CharacterSelect", or "Battle"
    public string sceneName;
    // Whether or not we are fading in/out.
    public bool isInFadeIn;
    public bool isInFadeOut;

    // The variables of player 1.
    [Space(10)]

    // Whether or not player 1 is active.
    public bool p1Active;
    // The Controller attached to Player 1.
    public Controller p1Controller;
    // The PlayerInput for player 1's inputs.
    public PlayerInput p1PlayerInput;
    // The index for which keyboard type we're using.
    public int p1SchemeType;
    // The player's current index.
    public int p1Index;

    // The variables of player 2.
    [Space(10)]

    // Whether or not player 2 is active.
    public bool p2Active;
    // The Controller attached to Player 2.
    public Controller p2Controller;
    // The PlayerInput for player 2's inputs.
    public PlayerInput p2PlayerInput;
    // The index for which keyboard type we're using.
    public int p2SchemeType;
    // The player's current index.
    public int p2Index;

    // All the images for the keyboard buttons.
    [Space(10)]

    // The sprites for keyboard inputs.
    public Sprite[] keyboardSprites;
    // The sprites for arrowkeyboard inputs.
    public Sprite[] keyboardArrowkeysSprites;
    // The sprites for gamepad inputs.
    public Sprite[] gamepadSprites;

    // All the GameObjects that belong to this ButtonConfig.
    [Header("GameObjects")]

    // The GameObjects of the texts representing each controller.
    public GameObject[] controllerTextGOs;

    // The Left Side variables.
    [Space(10)]

    // The Game Object for Player 1's side.
    public GameObject leftSideGO;
    // All the cursor GameObjects for Player 1's side.
    public GameObject[] leftSideCursors;
    // All the button Images for Player 1's side.
    public Image[] leftSideButtons;
    // The Game Object for Player 1's message.
    public GameObject leftSideMessageGO;
    // All the message Text for Player 1's side.
    public Text[] leftSideMessageTexts;
    // The Game Object for Player 1's message for duplicate inputs.
    public GameObject leftSideDuplicateOptionGO;
    // All the cursor GameObjects for Player 1's duplicate message.
    public GameObject[] leftSideDuplicateOptionCursors;

    // The Right Side variables.
    [Space(10)]

    // The Game Object for Player 2's side.
    public GameObject rightSideGO;
    // All the cursor GameObjects for Player 2's side.
    public GameObject[] rightSideCursors;
    // All the button Images for Player 2's side.
    public Image[] rightSideButtons;
    // The Game Object for Player 2's message.
    public GameObject rightSideMessageGO;
    // All the message Text for Player 2's side.
    public Text[] rightSideMessageTexts;
    // The Game Object for Player 2's message for duplicate inputs.
    public GameObject rightSideDuplicateOptionGO;
    // All the cursor GameObjects for Player 2's duplicate message.
    public GameObject[] rightSideDuplicateOptionCursors;

    // Input Remapping variables.
    [Header("Input Remapping")]

    // The name of the control for Player 1's input.
    public string p1InputName;
    // Whether or not Player 1 can change their buttons.
    public bool p1ChangeOn;
    // The name of the control for Player 2's input.
    private string p2InputName;
    // Whether or not Player 2 can change their buttons.
    public bool p2ChangeOn;

    // Input Duplication Variables.
    [Header("Input Duplication")]

    // Whether or not Player 1's new input is a duplicate and must be double checked.
    public bool p1DuplicateCheck;
    // The InputAction for Player 1 (for duplication).
    public InputAction p1DuplicateInput;
    // The CompositeBindingsIndex for Player 1.
    public int p1DuplicateIndex;
    // Whether or not they are replacing the conflicted input. True means replace.
    public bool p1DuplicateOption;

    // The variables of player 2.
    [Space(10)]

    // Whether or not Player 2's new input is a duplicate and must be double checked.
    public bool p2DuplicateCheck;
    // The InputAction for Player 2 (for duplication).
    public InputAction p2DuplicateInput;
    // The CompositeBindingsIndex for Player 2.
    public int p2DuplicateIndex;
    // Whether or not they are replacing the conflicted input. True means replace.
    public bool p2DuplicateOption;

    // Reset variables.
    [Header("Reset")]

    // Whether or not player 1 is resetting their inputs.
    public bool leftSideReset;
    // Whether or not player 1 wants to double check resetting their inputs.
    public bool leftSideResetCheck;
    // Whether or not player 2 is resetting their inputs.
    public bool rightSideReset;
    // Whether or not player 2 wants to double check resetting their inputs.
    public bool rightSideResetCheck;

    // Set things up for the Main Menu.
    public void Setup()
    {
        // Setup can run on its own for the Main Menu, so it fetches the Animator itself even when
        // BattleScreenSetup already did.
        animator = GetComponent<Animator>();

        // Control Texts.
        controllerTextGOs = new GameObject[this.transform.GetChild(1).childCount];
        // The hierarchy is read by position. Child 1 holds the controller texts, child 2 is player
        // 1's option list, child 3 is player 1's message, and children 4 and 5 are player 2's list
        // and message. Reordering children in the prefab breaks every lookup here.
        for (int i = 0; i < controllerTextGOs.Length; i++)
        {
            controllerTextGOs[i] = this.transform.GetChild(1).GetChild(i).gameObject;
        }
        
        // The menu starts hidden. ButtonConfig turns it back on when it opens.
        this.gameObject.SetActive(false);

        // Option Count.
        optionCount = this.transform.GetChild(2).childCount;

        // Player 1's side. Game Object, Cursor Game Objects, and Button Images.
        leftSideGO = this.transform.GetChild(2).gameObject;
        // This needs at least two options, because the first and last rows are filled outside the
        // loop. With fewer, the index optionCount - 1 or the size optionCount - 2 goes out of
        // range.
        leftSideCursors = new GameObject[optionCount];
        // The first and last rows keep their cursor at child 1, while the binding rows keep their
        // icon at child 1 and their cursor at child 2.
        leftSideCursors[0] = leftSideGO.transform.GetChild(0).GetChild(1).gameObject;
        leftSideCursors[optionCount - 1] = leftSideGO.transform.GetChild(optionCount - 1).GetChild(1).gameObject;
        // leftSideButtons[i] is the row at i + 1. For example, with optionCount 10 there are 8
        // button images for rows 1 to 8, and row 9 is reset.
        leftSideButtons = new Image[optionCount - 2];
        for (int i = 0; i < optionCount - 2; i ++)
        {
            leftSideButtons[i] = leftSideGO.transform.GetChild(i + 1).GetChild(1).GetComponent<Image>();
            leftSideCursors[i + 1] = leftSideGO.transform.GetChild(i + 1).GetChild(2).gameObject;
        }

        // Player 1's message. Game Object and Message Texts.
        leftSideMessageGO = this.transform.GetChild(3).gameObject;
        // Each message always has exactly two Text children, and both get the same string.
        leftSideMessageTexts = new Text[2];
        for (int i = 0; i < 2; i ++)
        {
            leftSideMessageTexts[i] = leftSideMessageGO.transform.GetChild(i).GetComponent<Text>();
        }

        // Player 1's duplicate option message Game Object and cursor Game Objects.
        leftSideDuplicateOptionGO = leftSideMessageGO.transform.GetChild(2).gameObject;
        // The two cursors are the two answers of the yes/no prompt that the duplicate and reset
        // confirmations share.
        leftSideDuplicateOptionCursors = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            leftSideDuplicateOptionCursors[i] = leftSideDuplicateOptionGO.transform.GetChild(i).GetChild(2).gameObject;
        }
    }

    // Set things up for the Battle Screen.
    public void BattleScreenSetup(GameManager theGM, BattleManager theBM)
    {
        this.gm = theGM;
        this.bm = theBM;

        // Battle is set here. The other scenes must set sceneName themselves before ButtonConfig
        // is used.
        sceneName = "Battle";

        animator = GetComponent<Animator>();

        // Does the Setup for the left side.
        Setup();
        
        // Player 2's side. Game Object, Cursor Game Objects, and Button Images.
        rightSideGO = this.transform.GetChild(4).gameObject;
        // This mirrors the left side. Player 2's list must have the same optionCount as player
        // 1's, since the count is taken only from child 2.
        rightSideCursors = new GameObject[optionCount];
        rightSideCursors[0] = rightSideGO.transform.GetChild(0).GetChild(1).gameObject;
        rightSideCursors[optionCount - 1] = rightSideGO.transform.GetChild(optionCount - 1).GetChild(1).gameObject;
        rightSideButtons = new Image[optionCount - 2];
        for (int i = 0; i < optionCount - 2; i ++)
        {
            rightSideButtons[i] = rightSideGO.transform.GetChild(i + 1).GetChild(1).GetComponent<Image>();
            rightSideCursors[i + 1] = rightSideGO.transform.GetChild(i + 1).GetChild(2).gameObject;
        }

        // Player 2's message. Game Object and Message Texts.
        rightSideMessageGO = this.transform.GetChild(5).gameObject;
        rightSideMessageTexts = new Text[2];
        for (int i = 0; i < 2; i ++)
        {
            rightSideMessageTexts[i] = rightSideMessageGO.transform.GetChild(i).GetComponent<Text>();
        }

        // Player 2's duplicate option message Game Object and cursor Game Objects.
        rightSideDuplicateOptionGO = rightSideMessageGO.transform.GetChild(2).gameObject;
        rightSideDuplicateOptionCursors = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            rightSideDuplicateOptionCursors[i] = rightSideDuplicateOptionGO.transform.GetChild(i).GetChild(2).gameObject;
        }
    }

    // Updates the Controller texts.
    public virtual void ControllerTextsUpdate()
    {
        // Texts 0 and 1 belong to the two players. Texts 2 to 5 are one per connected joystick, so
        // text i is shown when at least i - 1 joysticks are reported. For example, with 2
        // joysticks texts 2 and 3 show.
        for (int i = 2; i < 6; i ++)
        {
            // Basically turn off all the texts representing controllers we don't have.
            controllerTextGOs[i].SetActive(i - 1 <= Input.GetJoystickNames().Length);
        }
    }

	// Update is called once per frame
	void Update()
    {
        // Fade in.
        if (isInFadeIn)
        {
            // The fade-in ends once the animator reaches either idle state, the battle one or the
            // Main Menu one. Only then does input setup run, so nothing reacts during the fade.
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("Button Config") || animator.GetCurrentAnimatorStateInfo(0).IsName("Button Config MM"))
            {
                // The flag is cleared before the activation calls, so ControllerNavigate and
                // ControllerSubmit stop ignoring input from this frame on.
                isInFadeIn = false;

                // Figure out who needs activating.
                if(sceneName == "Battle")
                {
                    // In Battle, only the player who opened the menu is activated. The other
                    // player joins later by pressing submit.
                    if(p1Active) 
                    {
                        PlayerActivate(1);
                    }
                    else
                    {
                        PlayerActivate(2);
                    }
                }
                else if (sceneName == "MainMenu")
                {
                    ButtonConfigMM();
                }
                // The return skips the fade-out check for this frame.
                return;
            }
        }
        
        // Fade out.
        if (isInFadeOut)
        {
            // The exit work waits until the fade-out animation has actually started playing, not
            // just until it was triggered.
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("Fade Out 2"))
            {
                print(sceneName);
                isInFadeOut = false;
                // The Battle scene.
                if (sceneName == "Battle")
                {
                    // In Battle, closing hands control back to the pause screen.
                    bm.PauseScreen2(false);
                }
                // The Main Menu scene.
                else if (sceneName == "MainMenu")
                {
                    mmm.ButtonConfigClose();
                }
            }
        }
	}

    // Turn on/off button config.
    public void ButtonConfig(bool onOrOff = true, bool isPlayer1 = true)
    {
        // The Main Menu animator parameter picks the Main Menu variant of the animations before
        // any trigger fires.
        animator.SetBool("Main Menu", sceneName == "MainMenu");

        // Turn on the button config.
        if (onOrOff)
        {
            // Control sprite stuff.
            if (sceneName != "CharacterSelect")
            {
                // Character Select skips the controller texts.
                ControllerTextsUpdate();
            }

            // Battle Scene.
            if (sceneName == "Battle")
            {
                this.gameObject.SetActive(onOrOff);
                // Only the opening player starts active. PlayerActivate later checks these flags
                // to decide when both have left.
                p1Active = isPlayer1;
                p2Active = !isPlayer1;

                // Game Manager stuff.
                if (p1Controller == null)
                {
                    p1Controller = bm.p1Controller;
                    p1PlayerInput = bm.p1PlayerInput;
                    // The scheme type picks which group of bindings is read. ButtonsUpdate uses it
                    // as an offset into the movement bindings and as a direct binding index.
                    p1SchemeType = p1Controller.controllerType;

                    p2Controller = bm.p2Controller;
                    p2PlayerInput = bm.p2PlayerInput;
                    p2SchemeType = p2Controller.controllerType;

                    AllButtonsUpdate();
                }

                // Each open sets the back-reference so the controllers route their menu input to
                // this instance.
                p1Controller.bcm = this;
                p2Controller.bcm = this;

                // Tell the players we're in Button Config.
                p1Controller.isInButtonConfig = true;
                p2Controller.isInButtonConfig = true;

                // Switch player maps to accommodate both players needing to change inputs and they don't do the inputs while changing them.
                if (isPlayer1)
                {
                    // The player who did not open the menu is moved to a menu map, so their
                    // fighting actions do not fire while the other player edits bindings.
                    p2PlayerInput.SwitchCurrentActionMap("Menu2");
                }
                else
                {
                    p1PlayerInput.SwitchCurrentActionMap("Menu");
                }
                
                // Control Texts.
                controllerTextGOs[0].transform.GetChild(1).gameObject.SetActive(gm.p1ControllerType == ControllerType.Keyboard);
                controllerTextGOs[1].transform.GetChild(1).gameObject.SetActive(gm.p2ControllerType == ControllerType.Keyboard);
                print(gm.p1ControllerIndex);
                // Joystick i has text i + 2, the texts that ControllerTextsUpdate shows.
                // Each text shows a P1 marker at child 0 and a P2 marker at child 1 for the
                // controller index that the player owns.
                for (int i = 0; i < Input.GetJoystickNames().Length; i ++)
                {
                    controllerTextGOs[i + 2].transform.GetChild(1).GetChild(0).gameObject.SetActive(i + gm.firstControllerIndex == gm.p1ControllerIndex);
                    controllerTextGOs[i + 2].transform.GetChild(1).GetChild(1).gameObject.SetActive(i + gm.firstControllerIndex == gm.p2ControllerIndex);
                }
                
                // Fade In
                isInFadeIn = true;
                // isInFadeIn blocks input until Update sees the idle state.
                animator.SetTrigger("Fade In");
            }

            // Character Select.
            else if (sceneName == "CharacterSelect")
            {
                // Controller, PlayerInput, and FamilyType.
                if (p1Controller == null)
                {
                    p1Controller = csm.p1Controller;
                    p1PlayerInput = csm.p1PlayerInput;
                    p1SchemeType = p1Controller.controllerType;

                    p2Controller = csm.p2Controller;
                    p2PlayerInput = csm.p2PlayerInput;
                    p2SchemeType = p2Controller.controllerType;

                    AllButtonsUpdate();
                }

                // Button Config.
                p1Controller.bcm = this;
                p2Controller.bcm = this;

                // Character Select opens through its own override rather than a fade.
                ButtonConfigCS(isPlayer1);
            }

            // Main Menu
            else if (sceneName == "MainMenu")
            {
                this.gameObject.SetActive(onOrOff);

                // Fade In
                isInFadeIn = true;
                animator.SetTrigger("Fade In");
            }
        }
        else
        {
            // Battle Scene.
            if (sceneName == "Battle")
            {
                // Tell the players we're no longer in Button Config.
                p1Controller.isInButtonConfig = false;
                p2Controller.isInButtonConfig = false;

                // Game Manager stuff.
                gm.UpdateControllerInputs(p1Controller.P1Inputs, p2Controller.P2Inputs, -1, -1);
            }
            // Main Menu
            else if (sceneName == "MainMenu")
            {
                ButtonConfigMM(false);
            }
            // Character Select.
            else if (sceneName == "CharacterSelect")
            {

                // Game Manager stuff.
                gm.UpdateControllerInputs(p1Controller.P1Inputs, p2Controller.P2Inputs, -1, -1);
                // Character Select also saves each player's inputs together with their scheme
                // type.
                gm.UpdatePlayerInputs(1, p1Controller.P1Inputs, p1SchemeType, isDefault: false);
                gm.UpdatePlayerInputs(2, p2Controller.P2Inputs, p2SchemeType, isDefault: false);
            }
        }
    }

    // For Main Menu.
    public virtual void ButtonConfigMM(bool onOrOff = true)
    {

    }
    
    // For Character Select.
    public virtual void ButtonConfigCS(bool isPlayer1)
    {
        
    }

    // Turn a player on/off.
    public virtual void PlayerActivate(int playerNum, bool onOrOff = true)
    {
        // When a player is deactivated, the fade-out starts only if the other player is already
        // inactive. The active flag is written last, so the check sees the other side's state from
        // before this call.
        if (playerNum == 1)
        {
            this.leftSideGO.SetActive(onOrOff);
            this.leftSideMessageGO.SetActive(onOrOff);
            if (onOrOff)
            {
                // On activation the side resets to its default prompt with the cursor on row 0,
                // the back row.
                MessageUpdate(1, 0);
                p1Index = 0;
                OptionsUpdate(1);
            }
            else if(!p2Active)
            {
                isInFadeOut = true;
                animator.SetTrigger("Fade Out");
                
            }
            p1Active = onOrOff;
        }
        else
        {
            this.rightSideGO.SetActive(onOrOff);
            this.rightSideMessageGO.SetActive(onOrOff);
            if (onOrOff)
            {
                MessageUpdate(2, 0);
                p2Index = 0;
                OptionsUpdate(2);
            }
            else if(!p1Active)
            {
                isInFadeOut = true;
                animator.SetTrigger("Fade Out");
            }
            p2Active = onOrOff;
        }
    }

    // Update which option we're on.
    public virtual void OptionsUpdate(int playerNum, float y = 0)
    {
        if (playerNum == 1)
        {
            // A positive y moves up the list, which lowers the index. The index wraps at both
            // ends. For example, with optionCount 10, pressing up on row 0 gives row 9. The cast
            // truncates, so stick values between -1 and 1 do not move the cursor.
            p1Index -= (int)y;
            if (p1Index < 0)
            {
                p1Index = optionCount - 1;
            }
            else if (p1Index >= optionCount)
            {
                p1Index = 0;
            }

            // Exactly one cursor on the side is shown.
            for (int i = 0; i < optionCount; i ++)
            {
                leftSideCursors[i].SetActive(i == p1Index);
            }
        }
        else
        {
            p2Index -= (int)y;
            if (p2Index < 0)
            {
                p2Index = optionCount - 1;
            }
            else if (p2Index >= optionCount)
            {
                p2Index = 0;
            }

            for (int i = 0; i < optionCount; i ++)
            {
                rightSideCursors[i].SetActive(i == p2Index);
            }
        }
    }

    // Update a button.
    public void ButtonsUpdate(int playerNum, int index, string indexName = "")
    {
        // Figure out. inputName.
        if (index < 4)
        {
            if (playerNum == 1)
            {
                indexName =  InputControlPath.ToHumanReadableString(
                    p1Controller.movement.bindings[index + 1 + 5 * p1SchemeType].effectivePath,
                    InputControlPath.HumanReadableStringOptions.UseShortNames
                );
            }
            else
            {
                indexName =  InputControlPath.ToHumanReadableString(
                    p2Controller.movement.bindings[index + 1 + 5 * p2SchemeType].effectivePath,
                    InputControlPath.HumanReadableStringOptions.UseShortNames
                );
            }
        }
        else
        {
            // Slots 4 and up map to action index minus 2, with the scheme type used directly as
            // the binding index. For example, slot 4 reads action 2.
            if (playerNum == 1)
            {
                indexName =  InputControlPath.ToHumanReadableString(
                    p1Controller.P1Inputs[index - 2].bindings[p1SchemeType].effectivePath,
                    InputControlPath.HumanReadableStringOptions.UseShortNames
                );
            }
            else
            {
                indexName =  InputControlPath.ToHumanReadableString(
                    p2Controller.P2Inputs[index - 2].bindings[p2SchemeType].effectivePath,
                    InputControlPath.HumanReadableStringOptions.UseShortNames
                );
            }
        }
        
        // Now use that to determine the sprite to put up.
        Sprite spriteChosen;
        // This matches the short human-readable names. Any name that is not listed falls to the
        // default case.
        switch (indexName)
        {
            // ArrowKey keys.
            case "Up Arrow":
                spriteChosen = keyboardArrowkeysSprites[0];
                break;
            case "Down Arrow":
                spriteChosen = keyboardArrowkeysSprites[1];
                break;
            case "Left Arrow":
                spriteChosen = keyboardArrowkeysSprites[2];
                break;
            case "Right Arrow":
                spriteChosen = keyboardArrowkeysSprites[3];
                break;
                
            // Keyboard symbol keys.
            case ",":
                // The comma uses a fixed slot after the letter sprites.
                spriteChosen = keyboardSprites[28];
                break;
            

            // Gamepad keys.
            case "Button South":
                spriteChosen = gamepadSprites[0];
                break;
            case "Button East":
                spriteChosen = gamepadSprites[1];
                break;
            case "Button West":
                spriteChosen = gamepadSprites[2];
                break;
            case "Button North":
                spriteChosen = gamepadSprites[3];
                break;
            
            case "D-Pad/Right":
                spriteChosen = gamepadSprites[4];
                break;
            case "D-Pad/Left":
                spriteChosen = gamepadSprites[5];
                break;
            case "D-Pad/Down":
                spriteChosen = gamepadSprites[6];
                break;
            case "D-Pad/Up":
                spriteChosen = gamepadSprites[7];
                break;
            
            case "Left Stick/Right":
                spriteChosen = gamepadSprites[8];
                break;
            case "Left Stick/Left":
                spriteChosen = gamepadSprites[9];
                break;
            case "Left Stick/Down":
                spriteChosen = gamepadSprites[10];
                break;
            case "Left Stick/Up":
                spriteChosen = gamepadSprites[11];
                break;
            
            case "Right Stick/Right":
                spriteChosen = gamepadSprites[12];
                break;
            case "Right Stick/Left":
                spriteChosen = gamepadSprites[13];
                break;
            case "Right Stick/Down":
                spriteChosen = gamepadSprites[14];
                break;
            case "Right Stick/Up":
                spriteChosen = gamepadSprites[15];
                break;
            
            case "Select":
                spriteChosen = gamepadSprites[16];
                break;
            case "Start":
                spriteChosen = gamepadSprites[17];
                break;

            case "Left Trigger":
                spriteChosen = gamepadSprites[18];
                break;
            case "Right Trigger":
                spriteChosen = gamepadSprites[19];
                break;
            case "Left Shoulder":
                spriteChosen = gamepadSprites[20];
                break;
            case "Right Shoulder":
                spriteChosen = gamepadSprites[21];
                break;
            
            // A-Z letters.
            default:
                // A single uppercase letter takes its character minus 64, so A is 1 and Z is 26 in
                // keyboardSprites. Any other name (digits, "Space", empty) takes slot 0, before A.
                char[] letter = indexName.ToCharArray();
                spriteChosen = keyboardSprites[letter.Length == 1 && letter[0] >= 'A' && letter[0] <= 'Z' ? letter[0] - 64 : 0];
                break;
        }

        // Now apply that "spriteChosen" image to the appropriate position.
        if (playerNum == 1)
        {
            leftSideButtons[index].sprite = spriteChosen;
        }
        else
        {
            rightSideButtons[index].sprite = spriteChosen;
        }
    }

    // Update all the buttons at once.
    public virtual void AllButtonsUpdate()
    {
        // Both sides are refreshed for every slot, using player 1's button count for both.
        for (int i = 0; i < leftSideButtons.Length; i ++)
        {
            ButtonsUpdate(1, i);
            ButtonsUpdate(2, i);
        }
    }

    // Update a message.
    public void MessageUpdate(int playerNum, int defaultMessageNum = -1, string message = "")
    {
        // Codes 0 to 4 are the preset prompts. Any other code, including the default -1, shows the
        // message passed in.
        switch (defaultMessageNum)
        {
            case 0:
                message = "Select an input to change.";
                break;
            
            case 1:
                // This names the action or composite part that is waiting for a new key.
                message = "Select a button for " + (playerNum == 1 ? p1InputName : p2InputName) + ".";
                break;

            case 2:
                // Code 2 names the other player's conflicting action. It relies on
                // ButtonConfigDuplicateStart having set both duplicate inputs first.
                if (playerNum == 1)
                {
                    // Message changes depending what the other player was trying to change their inputs to.
                    message = "Already taken by other player's " + p2DuplicateInput.name + ". Switch it?";
                }
                else
                {
                    message = "Already taken by other player's " + p1DuplicateInput.name + ". Switch it?";
                }
                break;
            
            case 3:
                message = "Waiting for other player to finish...";
                break;

            // For ResetInputs.
            case 4:
                message = "Conflicts with opponent's buttons. Change anyway?";
                break;

            default:
                break;
        }

        // Now change the appropriate message Texts.
        if (playerNum == 1)
        {
            for (int i = 0; i < leftSideMessageTexts.Length; i ++)
            {
                leftSideMessageTexts[i].text = message;
            }
        }
        else
        {
            for (int i = 0; i < rightSideMessageTexts.Length; i ++)
            {
                rightSideMessageTexts[i].text = message;
            }
        }
    }

    // Turn button change on.
    public virtual void ButtonChangeOn(int playerNum, int inputIndex)
    {
        // Retrieve the name of the input that we're checking.
        if (playerNum == 1)
        {
            // Movement.
            if (inputIndex < 5)
            {
                p1InputName = p1Controller.P1Inputs[0].bindings[inputIndex].name;
            }

            // Buttons and horz_. 
            else
            {
                p1InputName = p1Controller.P1Inputs[inputIndex - 3].name;
            }
            
            MessageUpdate(1, 1);
            // The other player is told to wait while this side listens for a key.
            MessageUpdate(2, 3);
            p1ChangeOn = true;

            // Now tell the controller to check for input.
            p1Controller.InputRemap(p1InputName);
        }
        else
        {
            // Movement.
            if (inputIndex < 5)
            {
                p2InputName = p2Controller.P2Inputs[0].bindings[inputIndex].name;
            }

            // Buttons and horz_. 
            else
            {
                p2InputName = p2Controller.P2Inputs[inputIndex - 3].name;
            }
            
            MessageUpdate(2, 1);
            MessageUpdate(1, 3);
            p2ChangeOn = true;

            // Now tell the controller to check for input.
            p2Controller.InputRemap(p2InputName);
        }
    }

    // Turn button change off.
    public virtual void ButtonChangeOff(int playerNum)
    {
        if (playerNum == 1)
        {
            p1ChangeOn = false;
            p1DuplicateCheck = false;
            leftSideDuplicateOptionGO.SetActive(false);
        }
        else
        {
            p2ChangeOn = false;
            p2DuplicateCheck = false;
            rightSideDuplicateOptionGO.SetActive(false);
        }

        MessageUpdate(1, 0);
        MessageUpdate(2, 0);
        AllButtonsUpdate();
    }

    // For when a button is already taken and both players want to change to it.
    public virtual void ButtonConfigDuplicateStart(int playerNum, InputAction inputActionP1, InputAction inputActionP2,
                                                   int compositeBindingIndexP1, int compositeBindingIndexP2)
    {
        
        p1DuplicateInput = inputActionP1;
        p2DuplicateInput = inputActionP2;
        p1DuplicateIndex = compositeBindingIndexP1;
        p2DuplicateIndex = compositeBindingIndexP2;

        if (playerNum == 1)
        {
            MessageUpdate(1, 2);
            p1DuplicateCheck = true;
            p1DuplicateOption = false;
            leftSideDuplicateOptionGO.SetActive(true);
            leftSideDuplicateOptionCursors[0].SetActive(false);
            leftSideDuplicateOptionCursors[1].SetActive(true);
        }
        else
        {
            MessageUpdate(2, 2);
            p2DuplicateCheck = true;
            p2DuplicateOption = false;
            rightSideDuplicateOptionGO.SetActive(true);
            rightSideDuplicateOptionCursors[0].SetActive(false);
            rightSideDuplicateOptionCursors[1].SetActive(true);
        }
    }

    // Start resetting inputs.
    // Resetting inputs already have a check, so it won't be as easy in terms of duplicate check.
    public void ResetInputsStart(int playerNum)
    {
        print("ResetInputsStart");
        if (playerNum == 1)
        {
            MessageUpdate(1, 4);
            MessageUpdate(2, 3);
            leftSideReset = true;
            leftSideDuplicateOptionGO.SetActive(true);
            leftSideDuplicateOptionCursors[0].SetActive(false);
            leftSideDuplicateOptionCursors[1].SetActive(true);
        }
        else
        {
            MessageUpdate(2, 4);
            MessageUpdate(1, 3);
            rightSideReset = true;
            rightSideDuplicateOptionGO.SetActive(true);
            rightSideDuplicateOptionCursors[0].SetActive(false);
            rightSideDuplicateOptionCursors[1].SetActive(true);
        }
    }

    // Stop resetting inputs.
    public virtual void ResetInputsEnd(int playerNum)
    {
        if (playerNum == 1)
        {
            leftSideReset = false;
            leftSideResetCheck = false;
            leftSideDuplicateOptionGO.SetActive(false);
        }
        else
        {
            rightSideReset = false;
            rightSideResetCheck = false;
            rightSideDuplicateOptionGO.SetActive(false);
        }
        
        MessageUpdate(1, 0);
        // Player 2's message is reset only in scenes that show player 2's side. Main Menu has only
        // the left side.
        if (sceneName == "Battle" || sceneName == "CharacterSelect")
            MessageUpdate(2, 0);

        AllButtonsUpdate();
    }

    // Controller inputs relayed.
    public virtual void ControllerNavigate(int playerNum, float x = 0, float y = 0)
    {
        // Every navigation input is ignored while a fade is running.
        if (isInFadeIn || isInFadeOut)
        {
            print("None");
            return;
        }

        // Duplicate Option check selection.
        if (p1DuplicateCheck && playerNum == 1)
        {
            // Any vertical press flips the yes/no answer. Cursor 0 means yes.
            if (y != 0)
            {
                p1DuplicateOption = !p1DuplicateOption;
                leftSideDuplicateOptionCursors[0].SetActive(p1DuplicateOption);
                leftSideDuplicateOptionCursors[1].SetActive(!p1DuplicateOption);
            }
        }
        else if (p2DuplicateCheck && playerNum == 2)
        {
            if (y != 0)
            {
                p2DuplicateOption = !p2DuplicateOption;
                rightSideDuplicateOptionCursors[0].SetActive(p2DuplicateOption);
                rightSideDuplicateOptionCursors[1].SetActive(!p2DuplicateOption);
            }
        }

        // Reset Option check selection.
        else if (leftSideReset && playerNum == 1)
        {
            if (y != 0)
            {
                leftSideResetCheck = !leftSideResetCheck;
                leftSideDuplicateOptionCursors[0].SetActive(leftSideResetCheck);
                leftSideDuplicateOptionCursors[1].SetActive(!leftSideResetCheck);
            }
        }
        else if (rightSideReset && playerNum == 2)
        {
            if (y != 0)
            {
                rightSideResetCheck = !rightSideResetCheck;
                rightSideDuplicateOptionCursors[0].SetActive(rightSideResetCheck);
                rightSideDuplicateOptionCursors[1].SetActive(!rightSideResetCheck);
            }
        }

        // Normal selection.
        else if(!p1ChangeOn || p1DuplicateCheck)
        {
            if(!p2ChangeOn || p2DuplicateCheck)
            {
                OptionsUpdate(playerNum, y);
            }
        }
    }

    // Controller inputs relayed.
    public virtual void ControllerSubmit(int playerNum)
    {
        if (isInFadeIn || isInFadeOut)
        {
            print("None");
            return;
        }

        // Pressing submit on an inactive side joins that player. Submit on a side is ignored while
        // the other side is confirming a reset.
        if (playerNum == 1)
        {
            if (!p1Active)
            {
                PlayerActivate(1);
            }
            else if (p1DuplicateCheck)
            {
                p1Controller.InputRemapDuplicateEnd(p1DuplicateOption, p1DuplicateInput, p2DuplicateInput,
                                                    p1DuplicateIndex, p2DuplicateIndex);
            }
            // Reset inputs confirmation.
            else if (leftSideReset)
            {
                // Check if we want to reset the input.
                if (leftSideResetCheck == true)
                {
                    // Confirming a reset calls ResetInputs with 1. Selecting the reset row calls
                    // it with 0.
                    p1Controller.ResetInputs(1);
                }
                else
                {
                    ResetInputsEnd(1);
                }
            }
            else if (!rightSideReset)
            {
                // Store the name of whatever input we're changing.
                if (p1Index == 0)
                {
                    PlayerActivate(1, false);
                }
                else if (p1Index == leftSideCursors.Length - 1)
                {
                    p1Controller.ResetInputs(0);
                }
                else 
                {
                    ButtonChangeOn(1, p1Index);
                    
                }
            }
        }
        else if (playerNum == 2)
        {
            if (!p2Active)
            {
                PlayerActivate(2);
            }
            else if (p2DuplicateCheck)
            {
                p2Controller.InputRemapDuplicateEnd(p2DuplicateOption, p1DuplicateInput, p2DuplicateInput,
                                                    p1DuplicateIndex, p2DuplicateIndex);
            }
            // Reset inputs confirmation.
            else if (rightSideReset)
            {
                // Check if we want to reset the input.
                if (rightSideResetCheck == true)
                {
                    p2Controller.ResetInputs(1);
                }
                else
                {
                    ResetInputsEnd(2);
                }
            }
            else if (!leftSideReset)
            {
                // Store the name of whatever input we're changing.
                if (p2Index == 0)
                {
                    PlayerActivate(2, false);
                }
                else if (p2Index == leftSideCursors.Length - 1)
                {
                    p2Controller.ResetInputs(0);
                }
                else 
                {
                    ButtonChangeOn(2, p2Index);
                    
                }
            }
        }
    }

    // Controller B input.
    // Mostly goes back or turns off the player.
    public virtual void ControllerCancel(int playerNum)
    {
        if (!isInFadeIn && !isInFadeOut)
        {
            // Cancel on an inactive side does nothing.
            if (playerNum == 1 && !p1Active || playerNum == 2 && !p2Active)
            {
                print("None");
                return;
            }
            // Exit out of player 1 changing their button option.
            if (p1DuplicateCheck && playerNum == 1)
            {
                // Cancelling a duplicate prompt ends it with false, the same as choosing No.
                p1Controller.InputRemapDuplicateEnd(false, p1DuplicateInput, p2DuplicateInput,
                                                    p1DuplicateIndex, p2DuplicateIndex);
                return;
            }
            // Exit out of player 2 changing their button option.
            else if (p2DuplicateCheck && playerNum == 2)
            {
                p2Controller.InputRemapDuplicateEnd(false, p1DuplicateInput, p2DuplicateInput,
                                                    p1DuplicateIndex, p2DuplicateIndex);
                return;
            }
            // Exit out of player 1's input resetting confirmation.
            if (leftSideReset && playerNum == 1)
            {
                ResetInputsEnd(1);
                return;
            }
            // Exit out of player 2's input resetting confirmation.
            else if (rightSideReset && playerNum == 2)
            {
                ResetInputsEnd(2);
                return;
            }

            // Deactive the player.
            if (playerNum == 1)
            {
                PlayerActivate(1, false);
            }
            else if (playerNum == 2)
            {
                PlayerActivate(2, false);
            }
        }
        else
        {
            Debug.Log("None");
        }
    }

    // Unpauses in the Battle scene, turns the player off in Character Select.
    public virtual void ControllerStart(int playerNum)
    {
        if (isInFadeIn || isInFadeOut)
        {
            print("None");
            return;
        }
        
        if (sceneName == "Battle")
        {
            bm.PauseScreen2Unpause(playerNum);
        }
        else if (sceneName == "CharacterSelect")
        {
            PlayerActivate(playerNum, false);
        }
    }

    public void ControllerSelect(int playerNum)
    {
        
    }
}
