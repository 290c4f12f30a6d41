/*
 * Holds both players' input action sets, routes battle and menu input to the character or to
 * whichever screen manager matches currentScreen, and runs in-game rebinding. InputActionsSetup
 * must run first: it fills P1Inputs from the first action map and P2Inputs from the second, then
 * points the named action fields at one set. InputRemap starts an interactive rebind, and
 * InputRemapComplete handles the result: it swaps the displaced key onto any clashing binding, or,
 * when both players are on keyboard, hands the clash to the button config manager.
 * InputRemapDuplicateEnd applies the outcome of such a clash. ResetInputs follows the same
 * check-then-prompt pattern before ResetInputsDo restores defaults. Binding indices depend on
 * controllerType t: the movement composite's up, down, left and right parts sit at 5t+1 to 5t+4,
 * and every other action keeps one binding at index t.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Layouts;

public class Controller : MonoBehaviour
{
    [Space(10)]
    public bool isActive = true;
    public int playerNum;   // 0 means computer, 1 means player 1, 2 means player 2
    /// <summary>
    /// -1 means no override. InputRemapComplete treats 0 as forcing Player 1's set even when
    /// playerNum is 2. After a remap on the Battle or Character Select screen, any value is cleared
    /// back to -1 before that choice is made.
    /// </summary>
    public int forcedPN;
    /// <summary>
    /// Matched by exact string against "Title Screen", "Main Menu", "Character Select", "Battle"
    /// and "Results". Any other value makes the routing handlers do nothing unless isInButtonConfig
    /// is set.
    /// </summary>
    public string currentScreen;

    public _Character characterScript;  // Holds a reference to the character that this object is controlling

    /// <summary>
    /// Also selects binding indices. For type 2 the movement up part is at 11, and each other
    /// action's binding is at 2.
    /// </summary>
    public int controllerType;
    /*
    0: Keyboard
    1: Gamepad
    2: Steam Deck
    */
    [Space(10)]
    public bool isInButtonConfig;
    /// <summary>
    /// While true, OnStart ignores screen input unless button config is open, and OnPause stops
    /// toggling the character's pause.
    /// </summary>
    public bool isInGameEnd;

    #region Input Actions
    /// <summary>
    /// Aliases into P1Inputs or P2Inputs, set by InputActionsSetup; InputRemap and the remap
    /// completion work through these, while UpdatePlayerControls and the reset code index the lists
    /// directly.
    /// </summary>
    [Header("Input Actions")]
    public InputAction movement;
    public InputAction jump;
    public InputAction dash;
    public InputAction pause;
    public InputAction attackA;
    public InputAction attackB;
    public InputAction attackC;
    public InputAction function;
    public InputAction parry;

    // Player 1 and Player 2 has separate input action sets until control remap is enabled or disabled
    [Space(10)]
    [Tooltip("0. Movement\n1. Jump\n2. Dash\n3. Pause\n4. Attack A\n5. Attack B\n6. Attack C\n7. Function\n8. Parry")]
    public List<InputAction> P1Inputs = new List<InputAction>(9);
    /// <summary>
    /// Like P1Inputs, this list must already hold nine entries before InputActionsSetup runs. new
    /// List(9) only reserves capacity, and the setup loop stops at Count.
    /// </summary>
    [Tooltip("0. Movement\n1. Jump\n2. Dash\n3. Pause\n4. Attack A\n5. Attack B\n6. Attack C\n7. Function\n8. Parry")]
    public List<InputAction> P2Inputs = new List<InputAction>(9);
    #endregion

    #region Managers
    [Header("Managers")]
    public GameManager gm;
    public TitleScreenManager tsm;
    public MainMenuManager mmm;
    public BattleManager bm;
    public ResultsManager rm;
    public CharacterSelectManager csm;
    public ButtonConfigManager bcm;
    #endregion

    // Start is called before the first frame update
    void Start()
    {
        // Requires an active object named GameManager in the scene. InputRemapComplete later reads
        // gm.p1ControllerType and gm.p2ControllerType.
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    #region Update Player Controls
    /// <summary>
    /// Writes a full set of paths onto one player's actions for the current controllerType. The
    /// target is Player 1 when forcedPlayerNum is 1, or when it is -1 and playerNum isn't 2,
    /// because &amp;&amp; binds tighter than ||; otherwise the target is Player 2.
    /// </summary>
    public void UpdatePlayerControls(InputBinding[] controls, int forcedPlayerNum = -1)
    {
        if (playerNum != 2 && forcedPlayerNum == -1 || forcedPlayerNum == 1)
        {
            for (int i = 1; i < 5; i++)
            {
                // Example for a gamepad (type 1): i=1 writes controls[0] to binding 6, the up
                // part, and i=4 writes controls[3] to binding 9, the right part.
                P1Inputs[0].ApplyBindingOverride(i + (5 * controllerType), controls[i - 1].path);
            }

            // Jump takes the same path as up, keeping the two tied.
            P1Inputs[1].ApplyBindingOverride(controllerType, controls[0].path); 
            for (int i = 2; i < 9; i++)
            {
                // i+3 maps dash (2) to controls[5] through parry (8) to controls[11], so controls
                // needs twelve entries; entry 4 is not read.
                P1Inputs[i].ApplyBindingOverride(controllerType, controls[i + 3].path);
            }
        }
        else
        {
            // Same layout, applied to Player 2's actions.
            for (int i = 1; i < 5; i++)
            {
                P2Inputs[0].ApplyBindingOverride(i + (5 * controllerType), controls[i - 1].path);
            }

            P2Inputs[1].ApplyBindingOverride(controllerType, controls[0].path);
            for (int i = 2; i < 9; i++)
            {
                P2Inputs[i].ApplyBindingOverride(controllerType, controls[i + 3].path);
            }
        }

        if (forcedPlayerNum != -1)
        {
            forcedPlayerNum = forcedPN;
        }
        else
        {
            forcedPlayerNum = -1;
        }
    }

    /// <summary>
    /// Copies action i of p1IAA's first action map and of p2IAA's second map into slot i, so both
    /// maps must order their actions as the tooltip lists. The playerNum parameter, not the field,
    /// then decides which set the named fields alias; any value other than 1 selects Player 2.
    /// </summary>
    public void InputActionsSetup(int playerNum, InputActionAsset p1IAA, int p1controlType, InputActionAsset p2IAA, int p2controlType)
    {
        for (int i = 0; i < P1Inputs.Count; i++)
        {
            P1Inputs[i] = p1IAA.actionMaps[0].actions[i];
            P2Inputs[i] = p2IAA.actionMaps[1].actions[i];
        }

        if (playerNum == 1)
        {
            movement = P1Inputs[0];
            jump = P1Inputs[1];
            dash = P1Inputs[2];
            pause = P1Inputs[3];
            attackA = P1Inputs[4];
            attackB = P1Inputs[5];
            attackC = P1Inputs[6];
            function = P1Inputs[7];
            parry = P1Inputs[8];
        }
        else
        {
            movement = P2Inputs[0];
            jump = P2Inputs[1];
            dash = P2Inputs[2];
            pause = P2Inputs[3];
            attackA = P2Inputs[4];
            attackB = P2Inputs[5];
            attackC = P2Inputs[6];
            function = P2Inputs[7];
            parry = P2Inputs[8];
        }
    }

    /// <summary>
    /// Starts an interactive rebind of one binding, chosen by name. The four directions select a
    /// part of the movement composite at 5*controllerType plus 1 to 4; the rest select the single
    /// binding at controllerType. Jump has no case of its own; it is rebound together with up.
    /// </summary>
    public void InputRemap(string input)
    {
        switch (input)
        {
            case "up":
                currentRemapAction = movement;
                currentRemapIndex = 1 + (5 * controllerType);
                break;
            case "down":
                currentRemapAction = movement;
                currentRemapIndex = 2 + (5 * controllerType);
                break;
            case "left":
                currentRemapAction = movement;
                currentRemapIndex = 3 + (5 * controllerType);
                break;
            case "right":
                currentRemapAction = movement;
                currentRemapIndex = 4 + (5 * controllerType);
                break;
            case "AttackA":
                currentRemapAction = attackA;
                currentRemapIndex = 0 + controllerType;
                break;
            case "AttackB":
                currentRemapAction = attackB;
                currentRemapIndex = 0 + controllerType;
                break;
            case "AttackC":
                currentRemapAction = attackC;
                currentRemapIndex = 0 + controllerType;
                break;
            case "Function":
                currentRemapAction = function;
                currentRemapIndex = 0 + controllerType;
                break;
            case "Dash":
                currentRemapAction = dash;
                currentRemapIndex = 0 + controllerType;
                break;
            case "Parry":
                currentRemapAction = parry;
                currentRemapIndex = 0 + controllerType;
                break;
            case "Pause":
                currentRemapAction = pause;
                currentRemapIndex = 0 + controllerType;
                break;
            default:
                print(input + "?");
                break;
        }

        // Saves the binding's path before the rebind. InputRemapComplete and
        // InputRemapDuplicateEnd give this old path to whichever binding clashes, which swaps the
        // two keys, or put it back when a clash prompt is declined.
        currentRemapString = currentRemapAction.bindings[currentRemapIndex].effectivePath;

        if (input != "up")
        {
            // Mouse controls are ignored. On a match, the operation waits a further 0.1 seconds
            // for another candidate before completing. The callback reads currentRemapAction and
            // currentRemapIndex when it fires, so they must not change while a rebind is pending.
            rebindingOperation = 
                currentRemapAction.PerformInteractiveRebinding(currentRemapIndex)
                .WithControlsExcluding("Mouse")
                .OnMatchWaitForAnother(0.1f)
                .OnComplete
                (operation =>
                {
                    InputRemapComplete(currentRemapAction, currentRemapIndex);
                })
                .Start();
        }
        // Makes sure that the overswitchables for the directional inputs are updated too
        else
        {
            // Up is rebound on the movement composite and on jump in parallel, keeping jump tied
            // to up. Only the jump operation finishes the remap, and it disposes itself; the
            // movement operation is replaced in the field and never disposed here.
            rebindingOperation =
                movement.PerformInteractiveRebinding(currentRemapIndex)
                .WithControlsExcluding("Mouse")
                .OnMatchWaitForAnother(0.1f)
                .Start();

            jump.PerformInteractiveRebinding(-1)
                .WithControlsExcluding("Mouse")
                .OnMatchWaitForAnother(0.1f)
                .OnComplete
                (operation =>
                {
                    operation.Dispose();
                    // Passes the movement composite and the up part's index, so the duplicate
                    // check runs against the up part and not against jump.
                    InputRemapComplete(currentRemapAction, currentRemapIndex);
                })
                .Start();
        }
        
    }

    /// <summary>
    /// Target of the pending rebind; InputRemap sets it and the completion callbacks read it.
    /// </summary>
    private InputAction currentRemapAction;
    /// <summary>
    /// The binding's path from before the rebind. This is the key handed to a clashing binding, or
    /// restored when a clash is declined.
    /// </summary>
    private string currentRemapString;
    private int currentRemapIndex;
    /// <summary>
    /// Last result of InputRemapDuplicateCheck. Player 2's confirm path in InputRemapDuplicateEnd
    /// writes through it.
    /// </summary>
    private InputAction currentRemapDuplicate;
    /// <summary>
    /// Side result of InputRemapDuplicateCheck: the binding index of the clash it reports, or the
    /// checked index when nothing clashes.
    /// </summary>
    private int inputRemapDuplicateCheckBindingIndex;
    /// <summary>
    /// The running rebind, disposed by InputRemapComplete. For the up remap it holds the movement
    /// operation.
    /// </summary>
    private InputActionRebindingExtensions.RebindingOperation rebindingOperation;

    /// <summary>
    /// Returns the action whose binding has the same effective path as action's binding at
    /// compositeBindingIndex, and stores that binding's index in
    /// inputRemapDuplicateCheckBindingIndex. With no clash it returns action itself, and the stored
    /// index equals compositeBindingIndex. Movement parts are checked first, then actions 2 onward,
    /// so jump is never reported by the second loop.
    /// </summary>
    private InputAction InputRemapDuplicateCheck(InputAction action, int compositeBindingIndex, List<InputAction> inputList, bool isOtherPlayer = false)
    {
        InputAction reportAction = action;
        inputRemapDuplicateCheckBindingIndex = compositeBindingIndex;

        /* Checks if the directional inputs (besides movement) are assigned to the same key as movement as their effective path.
        If true, and their inputs are not tied to movement, assigns the action to the duplicateActions. */
        for (int i = 1; i < 5; i++)
        {
            // A rebound movement part always matches itself here, so a match returns at once only
            // if the part names differ or the list is the other player's. Example on keyboard: up
            // moved onto down's key first matches at i=1, its own part, which the name test passes
            // over. It then matches at i=2 with a different name, so movement and index 2 are
            // returned.
            if (action.bindings[compositeBindingIndex].effectivePath == inputList[0].bindings[i + (5 * controllerType)].effectivePath)
            {
                reportAction = inputList[0];
                inputRemapDuplicateCheckBindingIndex = i + (5 * controllerType);
                print("inputRemapDuplicateCheckBindingIndex: " + inputRemapDuplicateCheckBindingIndex);

                if (action.bindings[compositeBindingIndex].name != reportAction.bindings[inputRemapDuplicateCheckBindingIndex].name || isOtherPlayer)
                {
                    return reportAction;
                }
            }
        }

        // Later matches overwrite earlier ones, so if several actions share the key, the last in
        // list order is reported. Each action is compared at its binding for this controller's
        // type.
        for (int i = 2; i < inputList.Count; i++)
        {
            // Skips comparing the remapping action with the action bindings of the same player, because the comparison is already done when the Player 2 comparison is checked
            if (action != inputList[i])
            {
                if (action.bindings[compositeBindingIndex].effectivePath == inputList[i].bindings[controllerType].effectivePath)
                {
                    reportAction = inputList[i];
                    inputRemapDuplicateCheckBindingIndex = controllerType;
                }
            }
        }

        return reportAction;
    }

    /// <summary>
    /// Finishes a rebind. It disposes the operation, checks the remapping player's own set for a
    /// clash and swaps the old path onto it, and on keyboard also checks the other player's set. It
    /// ends with ButtonChangeOff unless a cross-player clash is handed to the button config
    /// manager.
    /// </summary>
    public void InputRemapComplete(InputAction action, int compositeBindingIndex = 0)
    {
        rebindingOperation.Dispose();
        rebindingOperation = null;

        if (forcedPN != -1)
        {
            print("Forced player number: " + forcedPN);

            // On these screens forcedPN is cleared before the branch below, so it cannot redirect
            // the remap there.
            if (currentScreen == "Battle" || currentScreen == "Character Select")
            {
                forcedPN = -1;
            }

        }

        // Player 1's set is used unless this is Player 2 with no forced 0; playerNum 0 also lands
        // here.
        if (playerNum != 2 || forcedPN == 0)
        {
            // Check to see if remapping the buttons will create a duplicate
            currentRemapDuplicate = InputRemapDuplicateCheck(action, compositeBindingIndex, P1Inputs);      
            // A clash exists when another action was reported, or when the same action was
            // reported at a different index, as when one movement part is moved onto another.
            if (currentRemapDuplicate != action || currentRemapDuplicate == action && compositeBindingIndex != inputRemapDuplicateCheckBindingIndex)
            {
                print("Duplicate: " + currentRemapDuplicate.name + " (" + inputRemapDuplicateCheckBindingIndex + ")");
                // In both branches the clashing binding takes the old path, which completes the
                // swap; a composite binding also resets the stored index to 0.
                if (currentRemapDuplicate.bindings[inputRemapDuplicateCheckBindingIndex].isComposite)
                {
                    currentRemapDuplicate.ApplyBindingOverride(inputRemapDuplicateCheckBindingIndex, currentRemapString);
                    inputRemapDuplicateCheckBindingIndex = 0;
                }
                else
                {
                    currentRemapDuplicate.ApplyBindingOverride(inputRemapDuplicateCheckBindingIndex, currentRemapString);
                }
            }

            // Remapping the keyboard at the player select screen requires everything to be set up 
            if (controllerType == 0)
            {
                // The new key is also checked against Player 2's set. isOtherPlayer makes a
                // movement-part match count even when the part names agree.
                currentRemapDuplicate = InputRemapDuplicateCheck(action, compositeBindingIndex, P2Inputs, true);

                // When the other player is not on keyboard, the other set's matching binding is
                // overwritten straight away with no prompt.
                if (gm.p2ControllerType != 0 && currentRemapDuplicate != action)
                {
                    currentRemapDuplicate.ApplyBindingOverride(inputRemapDuplicateCheckBindingIndex, currentRemapString);
                }
                else
                {
                    if (currentRemapDuplicate != action)
                    {
                        print("Duplicate: " + currentRemapDuplicate.name + " (" + inputRemapDuplicateCheckBindingIndex + ")");

                        // Arguments are Player 1's action, then Player 2's, each followed by its
                        // index; the Player 2 branch below keeps the same order. Returning here
                        // skips ButtonChangeOff; InputRemapDuplicateEnd makes that call instead.
                        bcm.ButtonConfigDuplicateStart(playerNum, action, currentRemapDuplicate, compositeBindingIndex, inputRemapDuplicateCheckBindingIndex);

                        return;
                    }
                }
            }
        }
        else
        {
            // Check to see if remapping the buttons will create a duplicate
            currentRemapDuplicate = InputRemapDuplicateCheck(action, compositeBindingIndex, P2Inputs);
            if (currentRemapDuplicate != action || currentRemapDuplicate == action && compositeBindingIndex != inputRemapDuplicateCheckBindingIndex)
            {
                print("Duplicate: " + currentRemapDuplicate.name + " (" + inputRemapDuplicateCheckBindingIndex + ")");
                if (currentRemapDuplicate.bindings[inputRemapDuplicateCheckBindingIndex].isComposite)
                {
                    currentRemapDuplicate.ApplyBindingOverride(inputRemapDuplicateCheckBindingIndex, currentRemapString);
                    inputRemapDuplicateCheckBindingIndex = 0;
                }
                else
                {
                    currentRemapDuplicate.ApplyBindingOverride(inputRemapDuplicateCheckBindingIndex, currentRemapString);
                }
            }

            // Remapping the keyboard at the player select screen requires everything to be set up 
            if (controllerType == 0)
            {
                // Mirrors the Player 1 cross-check. gm.p1ControllerType decides between a silent
                // overwrite and a prompt.
                currentRemapDuplicate = InputRemapDuplicateCheck(action, compositeBindingIndex, P1Inputs, true);

                if (gm.p1ControllerType != 0 && currentRemapDuplicate != action)
                {
                    currentRemapDuplicate.ApplyBindingOverride(inputRemapDuplicateCheckBindingIndex, currentRemapString);
                }
                else
                {
                    if (currentRemapDuplicate != action)
                    {
                        print("Duplicate: " + currentRemapDuplicate.name + " (" + inputRemapDuplicateCheckBindingIndex + ")");

                        // The arguments are swapped relative to the Player 1 branch, so Player 1's
                        // action still comes first.
                        bcm.ButtonConfigDuplicateStart(playerNum, currentRemapDuplicate, action, inputRemapDuplicateCheckBindingIndex, compositeBindingIndex);

                        return;
                    }
                }
            }
        }

        // Reached only when no prompt was needed.
        bcm.ButtonChangeOff(playerNum);
    }

    /// <summary>
    /// Applies the answer to a cross-player keyboard clash. For Player 1, confirming gives Player
    /// 2's clashing binding the old path, and declining puts the old path back on Player 1's
    /// rebound binding. Player 2's branch does the reverse, and its confirm writes through
    /// currentRemapDuplicate and the stored index. Indices 1 and 0 are the keyboard up part and
    /// jump binding, matching InputRemapComplete, which only prompts when controllerType is 0.
    /// </summary>
    public void InputRemapDuplicateEnd(bool isConfirm, InputAction inputActionP1, InputAction inputActionP2, int compositeBindingIndexP1, int compositeBindingIndexP2)
    {
        if (playerNum == 1)
        {
            if (isConfirm)
            {
                inputActionP2.ApplyBindingOverride(compositeBindingIndexP2, currentRemapString);
                // When the binding given the path is the up part, jump's keyboard binding follows
                // it, as the up remap keeps the two tied.
                if (inputActionP2.name == "Movement" && compositeBindingIndexP2 == 1)
                {
                    P2Inputs[1].ApplyBindingOverride(0, currentRemapString);
                }
            }
            else
            {
                inputActionP1.ApplyBindingOverride(compositeBindingIndexP1, currentRemapString);
                if (inputActionP1.name == "Movement" && compositeBindingIndexP1 == 1)
                {
                    P1Inputs[1].ApplyBindingOverride(0, currentRemapString);
                }
            }
        } // Input has been changed from keyboard on player select
        else
        {
            if (isConfirm)
            {
                currentRemapDuplicate.ApplyBindingOverride(inputRemapDuplicateCheckBindingIndex, currentRemapString);
                if (inputActionP1.name == "Movement" && compositeBindingIndexP1 == 1)
                {
                    print("bringe");
                    P1Inputs[1].ApplyBindingOverride(0, currentRemapString);
                }
            }
            else
            {
                inputActionP2.ApplyBindingOverride(compositeBindingIndexP2, currentRemapString);
                if (inputActionP2.name == "Movement" && compositeBindingIndexP2 == 1)
                {
                    P2Inputs[1].ApplyBindingOverride(0, currentRemapString);
                }
            }
        }

        bcm.ButtonChangeOff(playerNum);
    }

    /// <summary>
    /// Restores the player's default bindings. Phase 0 resets at once for non-keyboard devices. On
    /// keyboard it first looks for a default path already in use by the other player; if it finds
    /// one, it calls ResetInputsStart and stops. Any other phase value resolves those clashes by
    /// swapping, then resets.
    /// </summary>
    public void ResetInputs(int phase = 0)
    {
        // Before changing any of the inputs, it needs to be checked if it has any duplicates by starting 
        if (phase == 0)
        {
            if (playerNum == 1)
            {
                // For the directional inputs, it only needs to be checked for the movement action
                if (controllerType > 0)
                {                   
                    ResetInputsDo();
                }
                else
                {
                    for (int i = 1; i < 5; i++)
                    {
                        // Compares this player's authored path, the one a reset would restore,
                        // with the other player's current effective path. Keyboard indices 1 to 4
                        // are the movement parts.
                        if (P1Inputs[0].bindings[i].path == P2Inputs[0].bindings[i].effectivePath)
                        {
                            print(P1Inputs[0].bindings[i].name);

                            bcm.ResetInputsStart(1);
                            // Stopping here also skips ResetInputsEnd below.
                            return;
                        }
                    }

                    // Starts at 1, so jump is checked here; each action is compared at binding 0,
                    // its keyboard binding.
                    for (int i = 1; i < P1Inputs.Count; i++)
                    {
                        if (P1Inputs[i].bindings[0].path == P2Inputs[i].bindings[0].effectivePath)
                        {
                            print(P1Inputs[i].name);

                            bcm.ResetInputsStart(1);
                            return;
                        }
                    }

                    ResetInputsDo();
                }
            }
            else
            {
                // For the directional inputs, it only needs to be checked for the movement action
                if (controllerType > 0)
                {
                    ResetInputsDo();
                }
                else
                {
                    for (int i = 1; i < 5; i++)
                    {
                        if (P2Inputs[0].bindings[i].path == P1Inputs[0].bindings[i].effectivePath)
                        {
                            print(P2Inputs[0].bindings[i].name);

                            bcm.ResetInputsStart(2);
                            return;
                        }
                    }

                    for (int i = 1; i < P1Inputs.Count; i++)
                    {
                        if (P2Inputs[i].bindings[0].path == P1Inputs[i].bindings[0].effectivePath)
                        {
                            print(P2Inputs[i].name);

                            bcm.ResetInputsStart(2);
                            return;
                        }
                    }

                    ResetInputsDo();
                }
            }

            bcm.ResetInputsEnd(playerNum);
        }
        else
        {
            print("ResetInputs: phase 2, player " + playerNum);

            if (playerNum == 1)
            {
                for (int i = 1; i < 5; i++)
                {
                    if (P1Inputs[0].bindings[i].path == P2Inputs[0].bindings[i].effectivePath)
                    {
                        print(P1Inputs[0].bindings[i].name);
                        // The other player's binding takes this player's current key, so the two
                        // swap. Example: Player 1's jump defaults to a key Player 2 now uses for
                        // jump, while Player 1 currently jumps with another key. Player 2 moves to
                        // that other key, and the reset returns Player 1 to the default.
                        P2Inputs[0].ApplyBindingOverride(i, P1Inputs[0].bindings[i].effectivePath);
                    }
                }

                for (int i = 1; i < P1Inputs.Count; i++)
                {
                    if (P1Inputs[i].bindings[0].path == P2Inputs[i].bindings[0].effectivePath)
                    {
                        print(P1Inputs[i].name);
                        P2Inputs[i].ApplyBindingOverride(0, P1Inputs[i].bindings[0].effectivePath);
                    }
                }
            }
            else
            {
                for (int i = 1; i < 5; i++)
                {
                    if (P2Inputs[0].bindings[i].path == P1Inputs[0].bindings[i].effectivePath)
                    {
                        print(P2Inputs[0].bindings[i].name);
                        P1Inputs[0].ApplyBindingOverride(i, P2Inputs[0].bindings[i].effectivePath);
                    }
                }

                for (int i = 1; i < P2Inputs.Count; i++)
                {
                    if (P2Inputs[i].bindings[0].path == P1Inputs[i].bindings[0].effectivePath)
                    {
                        print(P2Inputs[i].name);
                        P1Inputs[i].ApplyBindingOverride(0, P2Inputs[i].bindings[0].effectivePath);
                    }
                }
            }

            // Runs after the swaps, which read this player's effective paths before the reset
            // replaces them.
            ResetInputsDo();
            bcm.ResetInputsEnd(playerNum);
        }
    }

    /// <summary>
    /// Overrides each binding for the current controllerType with that binding's own authored path,
    /// which returns its effective path to the default. This covers the four movement parts and the
    /// bindings of actions 1 onward.
    /// </summary>
    public void ResetInputsDo()
    {
        if (playerNum == 1)
        {
            for (int i = 1; i < 5; i++)
            {
                P1Inputs[0].ApplyBindingOverride(i + (5 * controllerType), P1Inputs[0].bindings[i + (5 * controllerType)].path);
            }

            P1Inputs[1].ApplyBindingOverride(controllerType, P1Inputs[1].bindings[0 + controllerType].path);
            for (int i = 1; i < P1Inputs.Count; i++)
            {
                P1Inputs[i].ApplyBindingOverride(controllerType, P1Inputs[i].bindings[0 + controllerType].path);
            }
        }
        else
        {
            for (int i = 1; i < 5; i++)
            {
                P2Inputs[0].ApplyBindingOverride(i + (5 * controllerType), P2Inputs[0].bindings[i + (5 * controllerType)].path);
            }

            P2Inputs[1].ApplyBindingOverride(controllerType, P2Inputs[1].bindings[0 + controllerType].path);
            for (int i = 1; i < P2Inputs.Count; i++)
            {
                P2Inputs[i].ApplyBindingOverride(controllerType, P2Inputs[i].bindings[0 + controllerType].path);
            }
        }
    }
    #endregion

    #region In Battle
    /// <summary>
    /// Forwards the vector's x and y to the character only while active and in battle;
    /// characterScript must be assigned by then.
    /// </summary>
    public void OnMovement(InputValue value)
    {
        if (isActive && currentScreen == "Battle")
        {
            characterScript.ControllerMovement(value.Get<Vector2>().x, value.Get<Vector2>().y);
        }
        
    }

    /// <summary>
    /// Each battle action handler from here on uses the same gate as OnMovement and calls the
    /// matching character method.
    /// </summary>
    public void OnJump()
    {
        if (isActive && currentScreen == "Battle")
        {
            characterScript.ControllerJump();
        }
    }

    public void OnDash()
    {
        if (isActive && currentScreen == "Battle")
        {
            characterScript.ControllerDash();
        }
    }

    /// <summary>
    /// The print happens when inactive or before game end. The toggle also needs isActive and the
    /// Battle screen, so it flips isPausing only for an active controller in battle before game
    /// end. Example: an active controller with isInGameEnd true fails the outer test, so nothing
    /// happens.
    /// </summary>
    public void OnPause()
    {
        if (!isActive || !isInGameEnd)
        {
            print(playerNum + " pause");

            if (isActive && currentScreen == "Battle")
            {
                characterScript.isPausing = !characterScript.isPausing;
            }
        }
    }

    public void OnAttackA()
    {
        if (isActive && currentScreen == "Battle")
        {
            characterScript.ControllerAttackA();
        }   
    }

    public void OnAttackB()
    {
        if (isActive && currentScreen == "Battle")
        {
            characterScript.ControllerAttackB();
        }
    }

    public void OnAttackC()
    {
        if (isActive && currentScreen == "Battle")
        {
            characterScript.ControllerAttackC();
        }
    }

    public void OnFunction()
    {
        if (isActive && currentScreen == "Battle")
        {
            characterScript.ControllerFunction();
        }
    }

    public void OnParry()
    {
        if (isActive && currentScreen == "Battle")
        {
            characterScript.ControllerParry();
        }
    }

    public void OnItem()
    {
        if (isActive && currentScreen == "Battle")
        {
            characterScript.ControllerItem();
        }
    }
    #endregion

    #region UI Inputs

    /// <summary>
    /// Button config takes priority over every screen. The title screen receives every vector,
    /// including zero; the other screens only receive non-zero vectors, so they never see the stick
    /// return to centre.
    /// </summary>
    public void OnNavigate(InputValue value)
    {
        if (isActive)
        {
            if (isInButtonConfig)
            {
                bcm.ControllerNavigate(playerNum, value.Get<Vector2>().x, value.Get<Vector2>().y);
            }
            else if (currentScreen == "Title Screen")
            {
                tsm.ControllerNavigate(playerNum, value.Get<Vector2>().x, value.Get<Vector2>().y);
            }
            else if (currentScreen == "Main Menu")
            {
                if (value.Get<Vector2>().x != 0 || value.Get<Vector2>().y != 0)
                {
                    mmm.ControllerNavigate(playerNum, value.Get<Vector2>().x, value.Get<Vector2>().y);
                }
            }
            else if (currentScreen == "Character Select")
            {
                if (value.Get<Vector2>().x != 0 || value.Get<Vector2>().y != 0)
                {
                    csm.ControllerNavigate(playerNum, value.Get<Vector2>().x, value.Get<Vector2>().y);
                }
            }
            else if (currentScreen == "Battle")
            {
                if (value.Get<Vector2>().x != 0 || value.Get<Vector2>().y != 0)
                {
                    bm.ControllerNavigate(playerNum, value.Get<Vector2>().x, value.Get<Vector2>().y);
                }
            }
            else if (currentScreen == "Results")
            {
                if (value.Get<Vector2>().x != 0 || value.Get<Vector2>().y != 0)
                {
                    rm.ControllerNavigate(playerNum, value.Get<Vector2>().x, value.Get<Vector2>().y);
                }
            }
        }
    }

    /// <summary>
    /// Same priority as OnNavigate: button config first, then the manager for currentScreen.
    /// </summary>
    public void OnSubmit()
    {
        if (isActive)
        {
            if (isInButtonConfig)
            {
                bcm.ControllerSubmit(playerNum);
            }
            else if (currentScreen == "Title Screen")
            {
                print("pressed");
                tsm.ControllerSubmit(playerNum);
            }
            else if (currentScreen == "Main Menu")
            {
                mmm.ControllerSubmit(playerNum);
            }
            else if (currentScreen == "Character Select")
            {
                csm.ControllerSubmit(playerNum);
            }
            else if (currentScreen == "Battle")
            {
                bm.ControllerSubmit(playerNum);
            }
            else if (currentScreen == "Results")
            {
                rm.ControllerSubmit(playerNum);
            }
        }
    }

    public void OnCancel()
    {
        if (isActive)
        {
            if (isInButtonConfig)
            {
                bcm.ControllerCancel(playerNum);
            }
            else if (currentScreen == "Title Screen")
            {
                tsm.ControllerCancel(playerNum);
            }
            else if (currentScreen == "Main Menu")
            {
                mmm.ControllerCancel(playerNum);
            }
            else if (currentScreen == "Character Select")
            {
                csm.ControllerCancel(playerNum);
            }
            else if (currentScreen == "Battle")
            {
                bm.ControllerCancel(playerNum);
            }
            else if (currentScreen == "Results")
            {
                rm.ControllerCancel(playerNum);
            }
        }
    }

    /// <summary>
    /// Button config receives Start even at game end; otherwise isInGameEnd blocks it. The title
    /// screen gets ControllerPress rather than ControllerStart, and Main Menu and Results ignore
    /// Start.
    /// </summary>
    public void OnStart()
    {
        if (isActive == true)
        {
            if (isInButtonConfig)
            {
                bcm.ControllerStart(playerNum);
            }
            else if (isInGameEnd == false)
            {
                if (currentScreen == "Title Screen")
                {
                    tsm.ControllerPress(playerNum);
                }
                else if (currentScreen == "Character Select")
                {
                    csm.ControllerStart(playerNum);
                }
                else if (currentScreen == "Battle")
                {
                    bm.ControllerStart(playerNum);
                }
            }
        }
    }

    /// <summary>
    /// Only Character Select and Battle respond. There is no isInButtonConfig check here, so Select
    /// still goes to the screen while button config is open.
    /// </summary>
    public void OnSelect()
    {
        if (isActive)
        {
            if (currentScreen == "Character Select")
            {
                csm.ControllerSelect(playerNum);
            }
            else if (currentScreen == "Battle")
            {
                bm.ControllerSelect(playerNum);
            }
        }
    }

    #endregion
}
