/*
 * Runs the main menu's button-config screen in two stages, using only the left-side panel. First
 * the user picks the input device for player 1 from a list sized by the connected joysticks plus
 * two keyboard entries; confirming assigns both players' PlayerInputs, Controllers and stored
 * control profiles. Then player 1's option rows are shown: row 0 goes back and saves the controls
 * to the GameManager, the last row requests a reset, and rows between start a remap. The
 * Controller reports conflicts and resets back through ButtonConfigDuplicateStart and
 * ResetInputsEnd, and while those prompts are open vertical input toggles a two-choice cursor.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ButtonConfigManagerMM : ButtonConfigManager
{
    [Header("Main Menu")]
    public bool isInControllerSelect;
    /// <summary>
    /// 0 and 1 are keyboard rows and 2 upward are joysticks. It also indexes mmm.playerInputs and
    /// decides which player number may drive the menu.
    /// </summary>
    public int controllerSelectIndex;
    public GameObject controllerSelectGO;
    public GameObject[] controllerCursors;

    public void MainMenuScreenSetup(GameManager theGM, MainMenuManager theMMM)
    {
        gm = theGM;
        mmm = theMMM;
        sceneName = "MainMenu";

        Setup();

        // The cursor array is sized by the children of child 1, while each cursor is child 1 of
        // the matching entry in controllerTextGOs.
        controllerSelectGO = transform.GetChild(1).gameObject;
        controllerCursors = new GameObject[controllerSelectGO.transform.childCount];

        for(int i = 0; i < controllerTextGOs.Length; i++)
        {
            controllerCursors[i] = controllerTextGOs[i].transform.GetChild(1).gameObject;
        }
    }

    public override void ControllerTextsUpdate()
    {
        if (isInControllerSelect)
        {
            base.ControllerTextsUpdate();
        }
    }

    /// <summary>
    /// The "Main Menu" bool is set on every call; only onOrOff true returns the screen to device
    /// choice, hiding the option rows and showing the first two device labels.
    /// </summary>
    public override void ButtonConfigMM(bool onOrOff = true)
    {
        animator.SetBool("Main Menu", true);

        if (onOrOff)
        {
            isInControllerSelect = true;

            controllerSelectGO.SetActive(true);

            leftSideGO.SetActive(false);
            leftSideMessageGO.SetActive(false);

            controllerTextGOs[0].SetActive(true);
            controllerTextGOs[1].SetActive(true);

            ControllerTextsUpdate();
            // With y at 0 this just reapplies the wrap to the kept index and redraws the cursors.
            ControllerSelectUpdate();
        }
    }

    /// <summary>
    /// Player 1 gets the PlayerInput at the chosen index and player 2 gets entry 1, except at index
    /// 1, where entries 0 and 1 swap. For example, index 3 gives player 1 entry 3 and player 2
    /// entry 1.
    /// </summary>
    void AssignP1P2()
    {
        if(controllerSelectIndex == 1)
        {
            p1PlayerInput = mmm.playerInputs[1];
            p2PlayerInput = mmm.playerInputs[0];
        }
        else
        { 
           p1PlayerInput = mmm.playerInputs[controllerSelectIndex];
           p2PlayerInput = mmm.playerInputs[1];
        }

        p1Controller = p1PlayerInput.GetComponent<Controller>();
        p1SchemeType = p1Controller.controllerType;
        p2Controller = p2PlayerInput.GetComponent<Controller>();
        p2SchemeType = p2Controller.controllerType;

        p1Controller.InputActionsSetup(1, p1PlayerInput.actions, p1SchemeType, p2PlayerInput.actions, p2SchemeType);
        p2Controller.InputActionsSetup(2, p1PlayerInput.actions, p2SchemeType, p2PlayerInput.actions, p1SchemeType);

        // Both keyboards for index 0, the same pair crossed for index 1, and gamepads 1 to 4 for
        // player 1 with keyboard 2 for player 2 at indexes 2 to 5. Any other index applies no
        // profile.
        switch (controllerSelectIndex)
        {
            case 0:
                p1Controller.UpdatePlayerControls(gm.keyboard1Controls, -1);
                p2Controller.UpdatePlayerControls(gm.keyboard2Controls, -1);
                break;
            case 1:
                print("controllerSelectIndex == 1");
                p1Controller.UpdatePlayerControls(gm.keyboard2Controls, 1);
                p2Controller.UpdatePlayerControls(gm.keyboard1Controls, 2);
                break;
            case 2:
                p1Controller.UpdatePlayerControls(gm.gamepad1Controls, -1);
                p2Controller.UpdatePlayerControls(gm.keyboard2Controls, - 1);
                break;
            case 3:
                p1Controller.UpdatePlayerControls(gm.gamepad2Controls, -1);
                p2Controller.UpdatePlayerControls(gm.keyboard2Controls, -1);
                break;
            case 4:
                p1Controller.UpdatePlayerControls(gm.gamepad3Controls, -1);
                p2Controller.UpdatePlayerControls(gm.keyboard2Controls, -1);
                break;
            case 5:
                p1Controller.UpdatePlayerControls(gm.gamepad4Controls, -1);
                p2Controller.UpdatePlayerControls(gm.keyboard2Controls, -1);
                break;
        }
    }

    /// <summary>
    /// Moves player 1's cursor whatever playerNum is. y is truncated to an int, so 0.6 moves
    /// nothing, and positive y moves up. With 8 rows, index 0 and y = 1 gives -1, which wraps to 7.
    /// </summary>
    public override void OptionsUpdate(int playerNum, float y = 0)
    {
        p1Index -= (int)y;

        if (p1Index < 0)
        {
            p1Index = optionCount - 1;
        }

        else if (p1Index >= optionCount)
        {
            p1Index = 0;
        }

        for (int i = 0; i < optionCount; i++)
        {
            leftSideCursors[i].SetActive(i == p1Index);
        }
    }

    public override void AllButtonsUpdate()
    {
        for (int i = 0; i < leftSideButtons.Length; i++)
        {
            ButtonsUpdate(1, i);
        }
    }

    /// <summary>
    /// Rows run from 0 to joystick count + 1. With two joysticks, index 0 and y = 1 wraps to 3, and
    /// index 3 with y = -1 reaches 4 and wraps to 0.
    /// </summary>
    void ControllerSelectUpdate(float y = 0)
    {
        controllerSelectIndex -= (int)y;

        if (controllerSelectIndex < 0)
        {
            controllerSelectIndex = (Input.GetJoystickNames().Length + 1);
        }
        else if (controllerSelectIndex == (Input.GetJoystickNames().Length + 2))
        {
            controllerSelectIndex = 0;
        }

        for (int i = 0; i < controllerCursors.Length; i++)
        {
            controllerCursors[i].SetActive(i == controllerSelectIndex);
        }
    }

    /// <summary>
    /// Cancel starts the fade-out and sets isInFadeOut, which makes navigate, submit and cancel
    /// return early. Confirm shows the rows and only the chosen device's label among the first six,
    /// then binds both players before the cursor and buttons are drawn.
    /// </summary>
    void ControllerSelectButton(bool cancel = false)
    {
        if(cancel)
        {
            print("Cancel");

            isInFadeOut = true;

            animator.SetTrigger("Fade Out");

            controllerSelectIndex = 0;
        }
        else
        {
            leftSideGO.SetActive(true);
            leftSideMessageGO.SetActive(true);

            for (int i = 0; i < 6; i++)
            {
                controllerTextGOs[i].SetActive(i == controllerSelectIndex);
            }

            controllerCursors[controllerSelectIndex].SetActive(false);

            MessageUpdate(1, 0);
            p1Index = 0;

            AssignP1P2();

            OptionsUpdate(1);

            AllButtonsUpdate();

            isInControllerSelect = false;
        }
    }

    /// <summary>
    /// Only player 1 is handled, and the Controller comes from the same PlayerInput that player 1
    /// uses. Rows 1 to 4 name bindings 1 to 4 of the first action. Each later row r names action r
    /// - 3, so row 5 uses action 2.
    /// </summary>
    public override void ButtonChangeOn(int playerNum, int inputIndex)
    {
        if (playerNum == 1)
        {
            if (inputIndex < 5)
                p1InputName = mmm.playerInputs[controllerSelectIndex].GetComponent<Controller>().P1Inputs[0].bindings[inputIndex].name;
            else
                p1InputName = mmm.playerInputs[controllerSelectIndex].GetComponent<Controller>().P1Inputs[inputIndex - 3].name;

            MessageUpdate(1, 1);

            // Remains set until ButtonChangeOff clears it.
            p1ChangeOn = true;
            p1Controller.InputRemap(p1InputName);
        }
    }

    /// <summary>
    /// Clears the remap and duplicate flags together for player 1, whatever playerNum is.
    /// </summary>
    public override void ButtonChangeOff(int playerNum)

    {
        p1ChangeOn = false;
        p1DuplicateCheck = false;

        leftSideDuplicateOptionGO.SetActive(false);
        MessageUpdate(1, 0);

        AllButtonsUpdate();
    }

    /// <summary>
    /// Keeps both conflicting actions and their binding indexes so a later submit or cancel can
    /// pass them to InputRemapDuplicateEnd. The choice starts as false, with the cursor on the
    /// second option.
    /// </summary>
    public override void ButtonConfigDuplicateStart(int playerNum, InputAction inputActionP1, InputAction inputActionP2, int compositeBindingIndexP1, int compositeBindingIndexP2)
    {
        p1DuplicateInput = inputActionP1;
        p2DuplicateInput = inputActionP2;

        p1DuplicateIndex = compositeBindingIndexP1;
        p2DuplicateIndex = compositeBindingIndexP2;

        MessageUpdate(1, 2);
        p1DuplicateCheck = true;

        p1DuplicateOption = false;
        leftSideDuplicateOptionGO.SetActive(true);
        leftSideDuplicateOptionCursors[0].SetActive(false);
        leftSideDuplicateOptionCursors[1].SetActive(true);
    }

    /// <summary>
    /// The reset prompt reuses the duplicate prompt's objects, so closing it hides those.
    /// </summary>
    public override void ResetInputsEnd(int playerNum)
    {
        leftSideReset = false;
        leftSideResetCheck = false;

        leftSideDuplicateOptionGO.SetActive(false);
        MessageUpdate(1, 0);

        AllButtonsUpdate();
    }

    public override void ControllerNavigate(int playerNum, float x = 0, float y = 0)
    {
        if (isInFadeOut)
        {
            print("None");
            return;
        }

        if(isInControllerSelect)
        {
            ControllerSelectUpdate(y);
        }
        else
        {
            // Player numbers 1 and 2 must match index 0 or 1, and any number above 2 passes
            // whenever a joystick row (2 or more) was chosen. For example, index 3 with player 1
            // compares 0 to 3, so the input is dropped.
            if (playerNum <= 2)
            {
                if ((playerNum - 1) != controllerSelectIndex)
                {
                    print("Can't");
                    return;
                }
            }
            else
            {
                if (controllerSelectIndex < 2)
                {
                    print("Can't");
                    return;
                }
            }

            // Any vertical input flips the prompt's choice; cursor 0 marks true and cursor 1
            // false.
            if (p1DuplicateCheck)
            {
                if (y != 0)
                {
                    p1DuplicateOption = !p1DuplicateOption;
                    leftSideDuplicateOptionCursors[0].SetActive(p1DuplicateOption);
                    leftSideDuplicateOptionCursors[1].SetActive(!p1DuplicateOption);
                }
            }
            else if (leftSideReset)
            {
                if (y != 0)
                {
                    leftSideResetCheck = !leftSideResetCheck;
                    leftSideDuplicateOptionCursors[0].SetActive(leftSideResetCheck);
                    leftSideDuplicateOptionCursors[1].SetActive(!leftSideResetCheck);
                }
            }
            else
            {
                OptionsUpdate(1, y);
            }
        }
    }

    public override void ControllerSubmit(int playerNum)
    {
        if (isInFadeOut)
        {
            print("None");
            return;
        }

        if (isInControllerSelect)
        {
            ControllerSelectButton();
        }
        else
        {
            if (playerNum <= 2)
            {
                if ((playerNum - 1) != controllerSelectIndex)
                {
                    print("Can't");
                    return;
                }
            }
            else
            {
                if (controllerSelectIndex < 2)
                {
                    print("Can't");
                    return;
                }
            }

            if (p1DuplicateCheck)
            {
                p1Controller.InputRemapDuplicateEnd(p1DuplicateOption, p1DuplicateInput, p2DuplicateInput, p1DuplicateIndex, p2DuplicateIndex);
            }
            else
            {
                if (leftSideReset)
                {
                    // A confirmed reset calls ResetInputs(1); declining only closes the prompt.
                    if (leftSideResetCheck)
                    {
                        p1Controller.ResetInputs(1);
                    }
                    else
                    {
                        ResetInputsEnd(1);
                    }
                }
                else if (p1Index == leftSideCursors.Length - 1)
                {
                    // The last row asks for a reset.
                    p1Controller.ResetInputs(0);
                }
                else if (p1Index == 0)
                {
                    // Returns to device choice and saves both players' controls. At index 1 the
                    // arguments swap and 0 is passed, matching the swapped PlayerInputs from
                    // AssignP1P2.
                    ButtonConfigMM();

                    if (controllerSelectIndex == 1)
                        gm.UpdateControllerInputs(p2Controller.P2Inputs, p1Controller.P1Inputs, 0, 1);
                    else
                        gm.UpdateControllerInputs(p1Controller.P1Inputs, p2Controller.P2Inputs, controllerSelectIndex, 1);
                }
                else
                {
                    ButtonChangeOn(1, p1Index);
                }
            }
        }
    }

    public override void ControllerCancel(int playerNum)
    {
        if (isInFadeOut)
        {
            print("None");
            return;
        }

        if (isInControllerSelect)
        {
            ControllerSelectButton(true);
        }
        else
        {
            if (playerNum <= 2)
            {
                if ((playerNum - 1) != controllerSelectIndex)
                {
                    print("Can't");
                    return;
                }
            }
            else
            {
                if (controllerSelectIndex < 2)
                {
                    print("Can't");
                    return;
                }
            }

            // Cancel passes false on a duplicate prompt and closes a reset prompt without
            // resetting. Otherwise it acts like submitting row 0.
            if (p1DuplicateCheck)
            {
                p1Controller.InputRemapDuplicateEnd(false, p1DuplicateInput, p2DuplicateInput, p1DuplicateIndex, p2DuplicateIndex);
            }
            else if (leftSideReset)
            {
                ResetInputsEnd(1);
            }
            else
            {
                ButtonConfigMM();
                if (controllerSelectIndex == 1)
                    gm.UpdateControllerInputs(p2Controller.P2Inputs, p1Controller.P1Inputs, 0, 1);
                else
                    gm.UpdateControllerInputs(p1Controller.P1Inputs, p2Controller.P2Inputs, controllerSelectIndex, 1);
            }
        }
    }

}
