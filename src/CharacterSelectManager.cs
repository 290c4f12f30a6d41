// Screen after choosing Versus, choosing characters from the roster.
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs a two-player character select screen. Each player joins, moves a cursor over the roster
/// grid (phase 0), picks a colour (phase 1) and readies up (phase 2). Once both are ready, a page
/// flip opens a stage list, and confirming it copies the picks into the GameManager and loads the
/// next scene. Input arrives through the public Controller* methods, which branch on the return
/// menu, then button config, then phase, then stage select. Update watches animator states to
/// finish each transition and runs the countdown.
/// </summary>
public class CharacterSelectManager : MonoBehaviour
{
    GameManager gm;
    ButtonConfigManagerCS bcm;

    // System
    public bool p1Active, p2Active;      // Controls whether the players have joined yet.
    /// <summary>
    /// Set in Start and cleared by Update once the page flip animator reaches its "pageflip" state.
    /// While it is set, the cursor re-lighting fallback at the end of Update is skipped.
    /// </summary>
    public bool isInBlackoutReverse;     // Controls whether blackout reverse is currently active.
    /// <summary>
    /// Set only by StageSelect. The input handlers test it after the phase checks, so a player
    /// normally reaches stage input once they are in phase 2.
    /// </summary>
    public bool stageSelect;             // On map select screen.
    /// <summary>
    /// While set, navigation, submit and cancel act only for returnMenuPlayer, and the countdown in
    /// Update stops decreasing.
    /// </summary>
    public bool returnMenu;              // Overlay of "Quit/Cancel"
    /// <summary>
    /// Set when the countdown first runs out. From then on ControllerCancel ignores every player,
    /// so nobody can back out of the forced ready.
    /// </summary>
    public bool timerExpired;            // Timer has expired.
    public bool isInBlackout;            // Checks whether a blackout is currently active.
    /// <summary>
    /// Set when a page flip is started by ready-up, stage confirm, closing stage select or
    /// quitting. Update clears it at the "pageflipFadeIn" state and hands over to isInPageflipFade.
    /// ControllerSubmit and ControllerCancel ignore input while either flag is set.
    /// </summary>
    public bool isInPageflip;            // Checks whether we transitioning to a new scene; stop all inpout at this point.
    public bool isInPageflipFade;        // Checks if we are both in the middle of pageflip.
    /// <summary>
    /// Update compares this with the empty string after a page flip. A set name is loaded through
    /// the GameManager, otherwise the flip toggles stage select. StageSelectConfirm sets "Versus",
    /// ReturnMenuButton sets "MainMenu" and BlackoutBegin sets the training destination.
    /// </summary>
    public string nextScene;             // Destination scene.
    [Space(10)]
    public bool trainingSelect;          // Opened via training menu instead of post-battle.
    
    // Visuals
    [Header("Visuals")]
    public GameObject characterSelectBG;

    // Player 1
    [Header("Players")]
    // Player 1
    public int p1Phase;
    /// <summary>
    /// Indexes rosterButtons, rosterButtonsNames, colorsPerCharacter, helpMenuDescription,
    /// helpMenuDifficulty and rosterButtonsSelectable alike. Those lists must follow the same
    /// roster order and cover every roster button. LayoutUpdate holds it at -1 until the player
    /// joins.
    /// </summary>
    public int p1CurrentButton;         // Character Select. Which roster button is currently active?
    public bool p1HelpOpen;
    public GameObject P1UIGO;
    /// <summary>
    /// Filled in Start from the children of P1UI's first child. ColorSelectAnimationUpdate makes
    /// the first p1Color of these images opaque and the rest transparent, and every one receives
    /// the same "character", "ready" and "random" parameters.
    /// </summary>
    public Animator[] P1UIAnimators;    // p1UI Animators
    public Text P1UINameText;           // Character Name
    public GameObject P1UIColorGO;      // Container for Color Select.
    public Text P1UIColorText;          // Color Select
    public GameObject P1UIColorMaxGO;
    public Text P1UIColorMaxText;       // Color Max
    public GameObject P1UIEasyModeText;
    public GameObject P1UIEasyModeFillGO;
    public GameObject P1UIEasyModeFill; // controls whether fill on the 'easy mode toggle' symbol should be full or not.
    public GameObject P1UIReady;        // Container for P1 Ready slash select.
    public Text P1UIReadyText;          // Ready cue.
    public Text P1UIBio;              // "P1"
    public GameObject P1ButtonConfig;
    public GameObject P1ButtonConfigButtonChange;
    public Text P1ButtonConfigButtonChangeText;
    public GameObject P1HelpGO;
    public Text P1HelpDescription;
    public Text P1HelpDifficulty;

    
    [Space(10)] // Player 2
    // Player 2
    public int p2Phase;
    /// <summary>
    /// Same role for player 2 as p1CurrentButton. In training mode player 1's input drives it once
    /// player 1 is ready.
    /// </summary>
    public int p2CurrentButton;       // Character Select. Which roster button is currently active?
    public bool p2HelpOpen;
    public GameObject P2UIGO;
    /// <summary>
    /// In training mode this parent is hidden in Start and shown again only while player 1 is
    /// ready, so player 2's portrait appears only when player 1 starts choosing for them.
    /// </summary>
    public GameObject P2UIAnimatorParent; // Container for Color Select.
    public Animator[] P2UIAnimators;  // p2UI Animators
    public Text P2UINameText;         // Character Name
    public GameObject P2UIColorGO;    // Container for Color Select.
    public Text P2UIColorText;        // Color Select.
    public GameObject P2UIColorMaxGO;
    public Text P2UIColorMaxText;     // Color Max.
    public GameObject P2UIEasyModeText;
    public GameObject P2UIEasyModeFillGO;
    public GameObject P2UIEasyModeFill; // controls whether fill on the 'easy mode toggle' symbol should be full or not.
    public GameObject P2UIReady;      // Container for P2 Ready slash select.
    public Text P2UIReadyText;        // Ready cue.
    public Text P2UIBio;            // "P2"
    public GameObject P2ButtonConfig;
    public GameObject P2ButtonConfigButtonChange;
    public Text P2ButtonConfigButtonChangeText;
    public GameObject P2HelpGO;
    public Text P2HelpDescription;
    public Text P2HelpDifficulty;

    [Space(10)] // Random
    // Random
    public int currentRandomButton;
    

    
    // Timer
    [Header("Timer")]
    public float timerMax;
    /// <summary>
    /// Counts down from timerMax by 0.02 per Update call while the return menu is closed. For
    /// example, timerMax 60 runs out after 3000 frames. The text shows the ceiling, so 9.01 reads
    /// "10".
    /// </summary>
    public float timerCurrent;
    /// <summary>
    /// When this is off at Start, the timer animator is frozen, "∞" is shown and Update never
    /// counts down. StageSelectConfirm turns it off so a later run-out cannot confirm twice.
    /// </summary>
    public bool timerIsOn;           // Toggles timer on or off based on what is chosen in settings; off once a stage is confirmed.
    Animator timerAnimator;
    Animator timerTextAnimator;
    // UI
    // Does not include P1UI / P2UI
    
    // Roster
    [Header("Roster")]
    public GameObject roster;
    /// <summary>
    /// Rebuilt in Start from the roster object's children, so its length is the wrap size used by
    /// CharacterSelectButtonNav and the loop bound in CharacterSelectButtonAnimUpdate.
    /// </summary>
    public GameObject[] rosterButtons;
    /// <summary>
    /// The last entry is treated specially by HelpMenuUpdate, which shows "Various" for it instead
    /// of a difficulty score.
    /// </summary>
    public List<string> rosterButtonsNames;
    public Animator[] rosterButtonAnimators;
    /// <summary>
    /// A false entry makes a submit on that roster button return before any state change or sound,
    /// so the player stays in phase 0.
    /// </summary>
    public bool[] rosterButtonsSelectable;
    public int rows;
    /// <summary>
    /// Step size for a vertical cursor move. One unit of stick y moves the cursor by this many
    /// roster buttons.
    /// </summary>
    public int columns;

    // Help Menu
    [Header("Help Menu")]
    public List<string> helpMenuDescription;
    /// <summary>
    /// Shown as "n/5" for every roster entry except the last. For example, 3 becomes "3/5".
    /// </summary>
    public List<int> helpMenuDifficulty;
    
    
    // Colors
    [Header("Colors")]
    [Tooltip("1. Nora\n2. TODO")]
    public List<int> colorsPerCharacter;
    /// <summary>
    /// Colour 1 is shown as "Default" and any other as "Color n". Colours run from 1 to
    /// colorsPerCharacter at the cursor, and ColorSelectUpdate wraps within that range.
    /// </summary>
    public int p1Color = 1;
    public int p2Color = 1;
    
    
    // Stage Select
    [Header("Stage Select")]
    public int stageSelectIndex;
    /// <summary>
    /// Scroll offset of the visible name list. stageSelectIndex plus this value is the position in
    /// stageSelectTitles and stageSelectDescriptions.
    /// </summary>
    public int stageSelectRow;        // which sub-list are we in on the current board?
    public GameObject stageSelectGO;
    public Text[] stageSelectNames;
    public GameObject[] stageSelectNameIcons;
    public Animator stageSelectDisplay;
    public List<string> stageSelectTitles;
    public List<string> stageSelectDescriptions;
    public Text stageSelectDescriptionText;
    public int stageSelectClosePlayer;           // Tells the closing animation which player last closed it.
    
    // Return Menu
    [Header("Return Menu")]
    public int returnMenuPlayer;
    /// <summary>
    /// 0 or 1. ReturnMenuButton treats 0 as quit to the main menu and any other value as close the
    /// menu.
    /// </summary>
    public int returnMenuIndex;
    public GameObject[] returnMenuButtons;
    
    // Button Config Messages
    [Header("Button Config")]
    public GameObject configMessageGO;
    /// <summary>
    /// Indexed by letter position, "A" to 1 through "Z" to 26, with entry 0 used for every other
    /// keyboard name. At least 27 sprites are needed for "Z" to resolve.
    /// </summary>
    public List<Sprite> configMessageKeyboardIcons = new List<Sprite>();
    /// <summary>
    /// ConfigMessageUpdateInputs reads fixed indices 0 to 21 from this list, one per gamepad
    /// control name it recognises, so it needs at least 22 sprites.
    /// </summary>
    public List<Sprite> configMessageGamepadIcons = new List<Sprite>();
    GameObject configMessageP1GO;
    Animator configMessageP1GOAnimator;
    private Animator configMessageP2GOAnimator;
    GameObject configMessageP1ConfirmText;
    Image configMessageP1ConfirmInput;
    GameObject configMessageP1CancelText;
    Image configMessageP1CancelInput;
    GameObject configMessageP1ConfigText;
    Image configMessageP1ConfigInput;
    GameObject configMessageP1HelpText;
    Image configMessageP1HelpInput;
    GameObject configMessageP2GO;
    GameObject configMessageP2ConfirmText;
    Image configMessageP2ConfirmInput;
    GameObject configMessageP2CancelText;
    Image configMessageP2CancelInput;
    GameObject configMessageP2ConfigText;
    Image configMessageP2ConfigInput;
    GameObject configMessageP2HelpText;
    Image configMessageP2HelpInput;

    [Space(10)] // Button Config
    // Player 1
    public bool p1ButtonConfigActive;
    /// <summary>
    /// 0 for keyboard and 1 for gamepad. Start sets it to 1 when the player's device index is at or
    /// past firstControllerIndex. ButtonConfigUpdateInputs uses it to pick bindings: 5 places
    /// further for movement parts and 1 further for single buttons.
    /// </summary>
    public int p1ButtonConfigControlScheme;
    /// <summary>
    /// -1 means the config panel has not been opened yet. ButtonConfigUpdate then activates the
    /// panel and starts the highlight at row 0.
    /// </summary>
    public int p1ButtonConfigIndex;
    public bool p1ButtonConfigChangeOn;
    /// <summary>
    /// While a duplicate prompt is open for either player, ButtonConfigNavigate does nothing for
    /// both players, and the other player's config submit and cancel are ignored.
    /// </summary>
    public bool p1ButtonConfigDuplicateCheck;
    /// <summary>
    /// Set by ButtonConfigResetInputsStart and cleared by ButtonConfigResetInputsEnd. It blocks
    /// navigation and the other player's submit and cancel the same way the duplicate check does.
    /// </summary>
    public bool P1ButtonConfigResetCheck;
    
    [Space(10)] // Player 2
    // Player 2
    public bool p2ButtonConfigActive;
    public int p2ButtonConfigControlScheme;
    public int p2ButtonConfigIndex;
    public bool p2ButtonConfigChangeOn;
    public bool p2ButtonConfigDuplicateCheck;
    public bool P2ButtonConfigResetCheck;
    
    
    [Space(10)] // Temp Variables
    // Temporary variables
    public InputAction buttonConfigDuplicateP1Input;
    /// <summary>
    /// These four fields are stored by ButtonConfigDuplicateStart and passed back unchanged to the
    /// controller's InputRemapDuplicateEnd on submit or cancel, so they must hold until one of
    /// those runs.
    /// </summary>
    public InputAction buttonConfigDuplicateP2Input;
    public int buttonConfigDuplicateP1Index;
    public int buttonConfigDuplicateP2Index;
    public Animator buttonConfigDuplicateAnimator;     // When remapping buttons, the duplicate animator controls the Apple icon.
    
    
    // GameObjects
    [Header("GameObjects")]
    // Controllers
    public Controller p1Controller;
    /// <summary>
    /// Start hands the action sets of both PlayerInputs to both controllers, so each controller can
    /// see the other player's bindings.
    /// </summary>
    public PlayerInput p1PlayerInput;
    public Controller p2Controller;
    public PlayerInput p2PlayerInput;
    
    // Sub-GameObjects
    public GameObject UI;
    /// <summary>
    /// Receives the "P1Active", "P2Active" and "returnMenu" bools and the "StageSelect" trigger
    /// from this class.
    /// </summary>
    public Animator UIAnimator;
    public Text timerText;
    public AudioMenu audioMenu;
    // Blackout actions between screens
    public GameObject blackoutReverse;
   public Animator blackoutReverseAnimator;
   public GameObject blackout;
   public Animator blackoutAnimator;


   /// <summary>
   /// PlayAnimation receives 1 for the entrance in Start, 3 for ready-up and the versus stage
   /// confirm, and 4 for closing stage select or quitting. Update watches pageflipAnimator to react
   /// when each flip reaches its fade-in and resting states.
   /// </summary>
   public Pageflip pageflipScript;
   public Animator pageflipAnimator;

    /// <summary>
    /// Builds every UI reference from fixed child indices of the object named "UI", so reordering
    /// those children in the scene shifts every lookup. The order matters: controllers are paired
    /// and switched to menu maps first, because the config messages later read the current action
    /// maps, and each player panel's fields are assigned before PlayerUIToggles and
    /// ColorSelectAnimationUpdate use them.
    /// </summary>
    private void Start()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        // Copied once here. In training mode player 2's controller is deactivated, player 2's
        // portrait and config message are hidden, and ready, cancel, start, select and navigate
        // calls from a ready player 1 are forwarded to player 2.
        trainingSelect = gm.trainingSelect;
        // The first child of this object must carry the AudioMenu that plays every menu sound
        // effect.
        audioMenu = transform.GetChild(0).GetComponent<AudioMenu>();
        audioMenu.Setup(gm);
        // Controller Configuration
        foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player"))
        {
            // Builds the control scheme name as "P" plus the player number, with " Gamepad"
            // appended for gamepads. For example, player 2 on a device past firstControllerIndex
            // uses "P2 Gamepad". Objects tagged Player need a Controller and a PlayerInput. Any
            // number other than 1 becomes player 2, and both players must be found because the
            // code after the loop uses both controllers.
            var currentScheme = "P" + player.GetComponent<Controller>().playerNum;

            // Attempts to assign control schemes based on what controllers are connected
            if(player.GetComponent<Controller>().playerNum == 1)
            {
                p1Controller = player.GetComponent<Controller>();
                p1PlayerInput = player.GetComponent<PlayerInput>();
                // Device indices from firstControllerIndex upward count as gamepads. The index
                // also selects the device from InputSystem.devices that is paired with this
                // player.
                if(gm.p1ControllerIndex >= gm.firstControllerIndex)
                {
                    currentScheme += " Gamepad";
                    p1ButtonConfigControlScheme = 1;
                    p1Controller.controllerType = 1;
                }
                player.GetComponent<PlayerInput>().SwitchCurrentControlScheme(currentScheme, InputSystem.devices[gm.p1ControllerIndex]);
                // Player 1 reads the "Menu" action map and player 2 reads "Menu2". Start later
                // reads actions 1 to 4 of these maps for the on-screen prompts.
                player.GetComponent<PlayerInput>().SwitchCurrentActionMap("Menu");
            }
            else
            {
                p2Controller = player.GetComponent<Controller>();
                p2PlayerInput = player.GetComponent<PlayerInput>();
                if(gm.p2ControllerIndex >= gm.firstControllerIndex)
                {
                    currentScheme += " Gamepad";
                    p2ButtonConfigControlScheme = 1;
                    p2Controller.controllerType = 1;
                }

                // In training mode player 2's controller is marked inactive, because player 1's
                // input is forwarded to player 2 instead.
                if (trainingSelect)
                {
                    p2Controller.isActive = false;
                }

                player.GetComponent<PlayerInput>().SwitchCurrentControlScheme(currentScheme, InputSystem.devices[gm.p2ControllerIndex]);
                player.GetComponent<PlayerInput>().SwitchCurrentActionMap("Menu2");
            }
        }
        
        // Finding P1UI & P2UI Text & Animators
        
        p1Controller.currentScreen = "Character Select";
        p1Controller.csm = this;
        p2Controller.currentScreen = "Character Select";
        p2Controller.csm = this;
        // Both calls receive both players' action sets and controller types, with their own player
        // number first. They must run after both maps are switched and both controllers are found.
        p1Controller.InputActionsSetup(1, p1PlayerInput.actions, p1Controller.controllerType, p2PlayerInput.actions, p2Controller.controllerType);
        p2Controller.InputActionsSetup(2, p1PlayerInput.actions, p1Controller.controllerType, p2PlayerInput.actions, p2Controller.controllerType);
        
        // Redefine UI
        UI = GameObject.Find("UI");
        // Fixed child order of UI used below: 1 background, 2 timer, 3 roster, 4 P1 panel, 5 P2
        // panel, 6 stage select, 8 return menu buttons, 9 config messages, 10 button config
        // manager, 11 blackout reverse, 12 blackout, 13 page flip.
        UIAnimator = UI.GetComponent<Animator>();
        characterSelectBG = UI.transform.GetChild(1).gameObject;
        
        // Finding Timer
        timerCurrent = timerMax;
        // The timer object's first child holds both the text Animator used for the low-time flag
        // and the Text showing the count.
        timerAnimator = UI.transform.GetChild(2).GetComponent<Animator>();
        timerTextAnimator = UI.transform.GetChild(2).GetChild(0).GetComponent<Animator>();
        timerText = UI.transform.GetChild(2).GetChild(0).GetComponent<Text>();
        if (!timerIsOn)
        {
            timerAnimator.SetBool("timerFrozen", true);
            timerText.text = ("∞");
        }

        
        // Finding Roster
        roster = UI.transform.GetChild(3).gameObject;
        // Both arrays are sized by the roster's child count, and every roster child must have an
        // Animator for the highlight bools.
        rosterButtons = new GameObject[roster.transform.childCount];
        rosterButtonAnimators = new Animator[roster.transform.childCount];
        for (int i = 0; i < roster.transform.childCount; i++)
        {
            rosterButtons[i] = roster.transform.GetChild(i).gameObject;
            rosterButtonAnimators[i] = roster.transform.GetChild(i).GetComponent<Animator>();
        }
        
        
        // Find PUI's for each player
        P1UIGO = UI.transform.GetChild(4).gameObject;
        // Each player panel uses the same layout: 0 portrait animators, 1 name, 2 colour, 3 colour
        // count, 4 easy mode text, 5 easy mode container with its fill at child 0, 6 ready, 7 bio,
        // 8 button config with its prompt at child 1, 9 help with description at child 0 and
        // difficulty at child 2.
        P1UIAnimators = new Animator[P1UIGO.transform.GetChild(0).childCount];
        for (int i = 0; i < P1UIGO.transform.GetChild(0).childCount; i++)
        {
            P1UIAnimators[i] = P1UIGO.transform.GetChild(0).GetChild(i).GetComponent<Animator>();
        }

        P1UINameText = P1UIGO.transform.GetChild(1).GetComponent<Text>();
        P1UIColorGO = P1UIGO.transform.GetChild(2).gameObject;
        P1UIColorText = P1UIColorGO.GetComponent<Text>();
        P1UIColorMaxGO = P1UIGO.transform.GetChild(3).gameObject;
        P1UIColorMaxText = P1UIColorMaxGO.GetComponent<Text>();
        P1UIEasyModeText = P1UIGO.transform.GetChild(4).gameObject;
        P1UIEasyModeFillGO = P1UIGO.transform.GetChild(5).gameObject; 
        P1UIEasyModeFill = P1UIEasyModeFillGO.transform.GetChild(0).gameObject; 
        P1UIReady = P1UIGO.transform.GetChild(6).gameObject;
        P1UIReadyText = P1UIReady.GetComponent<Text>();
        P1UIBio = P1UIGO.transform.GetChild(7).GetComponent<Text>();
        P1ButtonConfig = P1UIGO.transform.GetChild(8).gameObject;
        P1ButtonConfigButtonChange = P1ButtonConfig.transform.GetChild(1).gameObject;
        P1ButtonConfigButtonChangeText =
            P1ButtonConfigButtonChange.transform.GetChild(0).GetComponent<Text>();
        P1HelpGO = P1UIGO.transform.GetChild(9).gameObject;
        P1HelpDescription = P1HelpGO.transform.GetChild(0).GetComponent<Text>();
        P1HelpDifficulty = P1HelpGO.transform.GetChild(2).GetComponent<Text>();

        PlayerUIToggles(1); // Ensure the "color" and "ready" part of the image are inactive.
        P1UIGO.transform.GetChild(0).gameObject.SetActive(true); // Ensure that P1's UI is active by default.
        // Sets which colour images are visible from the current p1Color, so the panel matches that
        // value before any input.
        ColorSelectAnimationUpdate(1);
        
        
        P2UIGO = UI.transform.GetChild(5).gameObject;
        P2UIAnimatorParent = P2UIGO.transform.GetChild(0).gameObject;
        P2UIAnimators = new Animator[P2UIAnimatorParent.transform.childCount];  // For some reason only works without turning it on?
        for (int i = 0; i < P2UIAnimators.Length; i++)
        {
            P2UIAnimators[i] = P2UIAnimatorParent.transform.GetChild(i).GetComponent<Animator>();
            // The "player2" bool lets player 2's portraits share animator logic with player 1's
            // while the animator tells the sides apart.
            P2UIAnimators[i].SetBool("player2", true);
        }        
        P2UINameText = P2UIGO.transform.GetChild(1).GetComponent<Text>();
        P2UIColorGO = P2UIGO.transform.GetChild(2).gameObject;
        P2UIColorText = P2UIColorGO.GetComponent<Text>();
        P2UIColorMaxGO = P2UIGO.transform.GetChild(3).gameObject;
        P2UIColorMaxText = P2UIColorMaxGO.GetComponent<Text>();
        P2UIEasyModeText = P2UIGO.transform.GetChild(4).gameObject;
        P2UIEasyModeFillGO = P2UIGO.transform.GetChild(5).gameObject; 
        P2UIEasyModeFill = P2UIEasyModeFillGO.transform.GetChild(0).gameObject; 
        P2UIReady = P2UIGO.transform.GetChild(6).gameObject;
        P2UIReadyText = P2UIReady.GetComponent<Text>();
        P2UIBio = P2UIGO.transform.GetChild(7).GetComponent<Text>();
        P2ButtonConfig = P2UIGO.transform.GetChild(8).gameObject;
        P2ButtonConfigButtonChange = P2ButtonConfig.transform.GetChild(1).gameObject;
        P2ButtonConfigButtonChangeText =
            P2ButtonConfigButtonChange.transform.GetChild(0).GetComponent<Text>();
        P2HelpGO = P2UIGO.transform.GetChild(9).gameObject;
        P2HelpDescription = P2HelpGO.transform.GetChild(0).GetComponent<Text>();
        P2HelpDifficulty = P2HelpGO.transform.GetChild(2).GetComponent<Text>();
        
        PlayerUIToggles(2); // Ensure the "color" and "ready" text is inactive.
        P2UIAnimatorParent.gameObject.SetActive(true); // Ensure that P2's UI is active by default.
        // In training mode player 2's portrait starts hidden. PlayerReady shows it when player 1
        // readies and hides it again when player 1 unreadies.
        if (trainingSelect)
        {
            P2UIAnimatorParent.SetActive(false);   
        }
        ColorSelectAnimationUpdate(2);
        
        
        // Find Stage Select
        stageSelectGO = UI.transform.GetChild(6).gameObject;
        // Names come from stage child 1 and the highlight icons from child 2 at the same index, so
        // child 2 needs at least as many children as child 1.
        stageSelectNames = new Text[stageSelectGO.transform.GetChild(1).childCount];
        stageSelectNameIcons = new GameObject[stageSelectNames.Length];
        for (int i = 0; i < stageSelectNames.Length; i++)
        {
            stageSelectNames[i] = stageSelectGO.transform.GetChild(1).GetChild(i).GetComponent<Text>();
            stageSelectNameIcons[i] = stageSelectGO.transform.GetChild(2).GetChild(i).gameObject;
        }
        stageSelectDisplay = stageSelectGO.transform.GetChild(3).GetComponent<Animator>();
        stageSelectDescriptionText = stageSelectGO.transform.GetChild(4).GetComponent<Text>();
        
        // Find Return Menu
        returnMenuButtons = new GameObject[UI.transform.GetChild(8).childCount];
        // ReturnMenu and ReturnMenuNavigate use only buttons 0 and 1 of this list.
        for (int i = 0; i < UI.transform.GetChild(8).childCount; i++) 
        {
            returnMenuButtons[i] = UI.transform.GetChild(8).GetChild(i).gameObject;
        }

        
        
        // Find Button Config Messages
        configMessageGO = UI.transform.GetChild(9).gameObject;
        configMessageP1GO = configMessageGO.transform.GetChild(0).gameObject;
        configMessageP1GOAnimator = configMessageP1GO.GetComponent<Animator>();
        configMessageP2GO = configMessageGO.transform.GetChild(1).gameObject;
        configMessageP2GOAnimator = configMessageP2GO.GetComponent<Animator>();
        // Player 2's prompt strip is hidden in training mode, because player 2 has no separate
        // input there.
        configMessageP2GO.SetActive(!trainingSelect);
        
        // Assigns inputs to satisfy messages.
        int bindingIndex = 0;
        // Chooses which binding of each menu action is shown: 0 for keyboard and 1 for gamepad.
        // Any other type keeps 0. Player 1 reads p1ControlsCurrentType while player 2 reads
        // p2ControllerType.
        if (gm.p1ControlsCurrentType == ControllerType.Keyboard) {
            bindingIndex = 0;
        }
        else if (gm.p1ControlsCurrentType == ControllerType.Gamepad) {
            bindingIndex = 1;
        }
        configMessageP1ConfirmText = configMessageP1GO.transform.GetChild(0).gameObject;
        configMessageP1ConfirmInput = configMessageP1ConfirmText.transform.GetChild(1).GetComponent<Image>();
        // Actions 1 to 4 of the current map are shown as confirm, cancel, config and help, in that
        // order, so the action order in the map must match. The path is made human readable
        // without the device, for example "Button South", which ConfigMessageUpdateInputs then
        // matches.
        ConfigMessageUpdateInputs(1, configMessageP1ConfirmInput, 
            InputControlPath.ToHumanReadableString(p1PlayerInput.currentActionMap.actions[1].bindings[bindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice));
        configMessageP1CancelText = configMessageP1GO.transform.GetChild(1).gameObject;
        configMessageP1CancelInput = configMessageP1CancelText.transform.GetChild(1).GetComponent<Image>();
        ConfigMessageUpdateInputs(1, configMessageP1CancelInput, 
            InputControlPath.ToHumanReadableString(p1PlayerInput.currentActionMap.actions[2].bindings[bindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice));
        configMessageP1ConfigText = configMessageP1GO.transform.GetChild(2).gameObject;
        configMessageP1ConfigInput = configMessageP1ConfigText.transform.GetChild(1).GetComponent<Image>();
        ConfigMessageUpdateInputs(1, configMessageP1ConfigInput, 
            InputControlPath.ToHumanReadableString(p1PlayerInput.currentActionMap.actions[3].bindings[bindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice));
        configMessageP1HelpText = configMessageP1GO.transform.GetChild(3).gameObject;
        configMessageP1HelpInput = configMessageP1HelpText.transform.GetChild(1).GetComponent<Image>();
        ConfigMessageUpdateInputs(1, configMessageP1HelpInput, 
            InputControlPath.ToHumanReadableString(p1PlayerInput.currentActionMap.actions[4].bindings[bindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice));
        
        bindingIndex = 0;
        // Recomputed for player 2 because the two players can use different device types.
        if (gm.p2ControllerType == ControllerType.Keyboard) {
            bindingIndex = 0;
        }
        else if (gm.p2ControllerType == ControllerType.Gamepad) {
            bindingIndex = 1;
        }
        configMessageP2ConfirmText = configMessageP2GO.transform.GetChild(0).gameObject;
        configMessageP2ConfirmInput = configMessageP2ConfirmText.transform.GetChild(1).GetComponent<Image>();
        ConfigMessageUpdateInputs(2, configMessageP2ConfirmInput, 
            InputControlPath.ToHumanReadableString(p2PlayerInput.currentActionMap.actions[1].bindings[bindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice));
        configMessageP2CancelText = configMessageP2GO.transform.GetChild(1).gameObject;
        configMessageP2CancelInput = configMessageP2CancelText.transform.GetChild(1).GetComponent<Image>();
        ConfigMessageUpdateInputs(2, configMessageP2CancelInput, 
            InputControlPath.ToHumanReadableString(p2PlayerInput.currentActionMap.actions[2].bindings[bindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice));
        configMessageP2ConfigText = configMessageP2GO.transform.GetChild(2).gameObject;
        configMessageP2ConfigInput = configMessageP2ConfigText.transform.GetChild(1).GetComponent<Image>();
        ConfigMessageUpdateInputs(2, configMessageP2ConfigInput, 
            InputControlPath.ToHumanReadableString(p2PlayerInput.currentActionMap.actions[3].bindings[bindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice));
        configMessageP2HelpText = configMessageP2GO.transform.GetChild(3).gameObject;
        configMessageP2HelpInput = configMessageP2HelpText.transform.GetChild(1).GetComponent<Image>();
        ConfigMessageUpdateInputs(2, configMessageP2HelpInput, 
            InputControlPath.ToHumanReadableString(p2PlayerInput.currentActionMap.actions[4].bindings[bindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice));
        
        // Blackout Reverse
        blackoutReverse = UI.transform.GetChild(11).gameObject;
        blackoutReverseAnimator = blackoutReverse.GetComponent<Animator>();
        // Starts the entrance state. Update clears isInBlackoutReverse when the page flip started
        // below reaches its resting state, and only then does the roster highlighting begin.
        blackoutReverse.SetActive(true);
        isInBlackoutReverse = true;
        // Blackout
        blackout = UI.transform.GetChild(12).gameObject;
        blackoutAnimator = blackout.GetComponent<Animator>();
        blackout.SetActive(true);
        // Pageflip
        pageflipScript = UI.transform.GetChild(13).gameObject.GetComponent<Pageflip>();
        pageflipAnimator = UI.transform.GetChild(13).gameObject.GetComponent<Animator>();
        // Starts the entrance page flip (animation 1). Update watches the same animator for the
        // end of the entrance.
        pageflipScript.PlayAnimation("", 1);

        bcm = UI.transform.GetChild(10).GetComponent<ButtonConfigManagerCS>();
        bcm.CharacterSelectScreenSetup(gm, this);
        
        // With neither player joined yet, this puts both cursors and phases at -1 and tells the UI
        // animator that both players are inactive.
        LayoutUpdate();
    }
    
    
    // Update is called once per frame
    void Update()
    {
        // Blackout begin animation plays by default.
        if (isInBlackoutReverse && pageflipAnimator.GetCurrentAnimatorStateInfo(0).IsName("pageflip"))
        {
            // Clearing the flag lets the fallback at the end of Update re-light cursors. The
            // else-if chain handles at most one transition per frame, in the order entrance,
            // blackout, page flip, fade.
            isInBlackoutReverse = false;
            CharacterSelectButtonAnimUpdate(0); //temp but just gets P1 and P2 to be correctly within the frame when isInBlackoutReverse is done.
        }
        // Ensures that the player's inputs are locked during the beginning/ending transition.
        else if (isInBlackout && blackoutAnimator.GetCurrentAnimatorStateInfo(0).IsName("Blackout_Done"))
        {
            // isInBlackout is set only by BlackoutBegin, so this branch loads the training
            // destination once the blackout animator reaches "Blackout_Done".
            isInBlackout = false;
            gm.LoadNewScene(nextScene);
        }
        else if (isInPageflip && pageflipAnimator.GetCurrentAnimatorStateInfo(0).IsName("pageflipFadeIn"))
        {
            // The flip has reached its fade-in state, so the flip flag is swapped for the fade
            // flag. This keeps submit and cancel blocked until the flip returns to rest.
            isInPageflip = false;
            isInPageflipFade = true;
            // A set destination means the flip was a versus confirm or a quit. Returning here
            // skips the timer for this frame.
            if (nextScene != "")
            {
                gm.LoadNewScene(nextScene);
                return;
            }
            // Otherwise the flip came from ready-up or from cancelling stage select, and
            // StageSelect flips the current state: closed opens, open closes.
            StageSelect(!stageSelect, 0);
        }
        else if (isInPageflipFade && pageflipAnimator.GetCurrentAnimatorStateInfo(0).IsName("pageflip"))
        {
            // When the flip settles with stage select open, the display Index goes back to 1, the
            // same first slot StageSelect sets.
            isInPageflipFade = false;
            if (stageSelect) {
                stageSelectDisplay.SetInteger("Index", 1);
            }
        }
        
        // Timer
        if (timerIsOn)
        {
            // While the return menu is open the count stops, but the low-time and run-out checks
            // below still run.
            if (!returnMenu)
            {
                timerCurrent -= 1 * .02f;
                timerText.text = Mathf.Ceil(timerCurrent).ToString();
            }

            // Example: timerMax 30 turns on the low-timer flag when the count reaches 10, after
            // about 1000 frames.
            if (timerCurrent <= 10)
            {
                timerTextAnimator.SetBool("isLowTimer", true);
                // First run-out: both players are forced to ready, even from the roster. If this
                // readies both and neither has button config open, PlayerReady starts the page
                // flip to stage select.
                if (timerCurrent <= 0 && !timerExpired)
                {
                    // When player 1 has not picked while player 2 has, and both are on colour 1,
                    // player 1 is moved to colour 2 so they do not share colour 1.
                    if (p1Color == 1 && p2Color == 1 && p1Phase == 0 && p2Phase > 0)
                    {
                        p1Color = 2;
                    }
                    PlayerReady(true, 1);
                    // Player 2 moves to colour 2 when both are on colour 1 and player 2 has not
                    // picked. For example, if neither player has chosen, player 1 keeps 1 and
                    // player 2 gets 2.
                    if (p1Color == 1 && p2Color == 1 && p2Phase == 0)
                    {
                        p2Color = 2;
                    }
                    PlayerReady(true, 2);
                    
                    // Trigger final ready check.
                    timerExpired = true;
                    // Resets the count to 10, giving about 500 frames for the stage choice. With
                    // timerExpired set, the next run-out takes the branch below.
                    timerCurrent = 10;
                    timerTextAnimator.SetBool("isLowTimer", false);
                }
                else if(timerCurrent <= 0)
                {
                    // Second run-out confirms whatever stage is highlighted. StageSelectConfirm
                    // turns the timer off, so this runs once.
                    StageSelectConfirm();
                }
            }
        }

        // Fallback that re-lights the roster cursors if the P1 highlight was cleared, for example
        // by another animator state. LayoutUpdate holds an unjoined player's cursor at -1, so it
        // runs only once P1 has joined and lights P2's cursor only once P2 has joined.
        if (!isInBlackoutReverse && !returnMenu && p1Active && !rosterButtonAnimators[p1CurrentButton].GetBool("P1"))
        {
            rosterButtonAnimators[p1CurrentButton].SetBool("P1", true);
            if (p2Active) {
                rosterButtonAnimators[p2CurrentButton].SetBool("P2", true);
            }
        }
    }
    
    
    /// <summary>
    /// Chooses one of three panel states. colorActive shows the colour name, "n / max" and the easy
    /// mode toggle. readyActive without colorActive shows "READY!", and the easy mode symbol only
    /// when it is enabled. colorActive wins if both flags are true.
    /// </summary>
    void PlayerUIToggles(int playerNum, bool colorActive = false, bool readyActive = false)
    {
        // This function primarily controls the little changing text in the player's UI for their selection.
        // If neither is active, both turn off.
        if (playerNum == 1)
        {
            // Reads the current colour and cursor, so the cursor must be a valid roster index
            // whenever the colour display is turned on.
            if (colorActive)
            {
                if(p1Color == 1) {
                    P1UIColorText.text = "Default";
                }
                else {
                    P1UIColorText.text = "Color " + p1Color;
                }
                // Example: colour 2 of a character with 4 colours shows "2 / 4".
                P1UIColorMaxText.text = p1Color + " / " + colorsPerCharacter[p1CurrentButton];
                P1UIReadyText.text = "";
                P1UIEasyModeText.SetActive(true);
                P1UIEasyModeFillGO.SetActive(true);

                // The fill follows the GameManager's flag for player 1, which ControllerSelect
                // toggles while the player is in phase 1.
                P1UIEasyModeFill.SetActive(gm.p1IncreasedMaxBuffer);
            }
            else
            {
                if (readyActive)
                {
                    P1UIColorText.text = "";
                    P1UIColorMaxText.text = "";
                    P1UIReadyText.text = "READY!";
                    P1UIEasyModeText.SetActive(false);
                    // When ready, the easy mode container and fill are shown only if the option is
                    // on, so a ready player without it shows no symbol.
                    P1UIEasyModeFillGO.SetActive(gm.p1IncreasedMaxBuffer);
                    P1UIEasyModeFill.SetActive(gm.p1IncreasedMaxBuffer);
                }
                else
                {
                    P1UIColorText.text = "";
                    P1UIColorMaxText.text = "";
                    P1UIReadyText.text = "";
                    P1UIEasyModeFillGO.SetActive(false);
                    P1UIEasyModeText.SetActive(false);
                }
            }
        }
        else
        {
            if (colorActive)
            {
                if(p2Color == 1) {
                    P2UIColorText.text = "Default";
                }
                else {
                    P2UIColorText.text = "Color " + p2Color;
                }
                P2UIColorMaxText.text = p2Color + " / " + colorsPerCharacter[p2CurrentButton];
                P2UIReadyText.text = "";
                P2UIEasyModeText.SetActive(true);
                P2UIEasyModeFillGO.SetActive(true);
                P2UIEasyModeFill.SetActive(gm.p2IncreasedMaxBuffer);
            }
            else
            {
                if (readyActive)
                {
                    P2UIColorText.text = "";
                    P2UIColorMaxText.text = "";
                    P2UIReadyText.text = "READY!";
                    P2UIEasyModeText.SetActive(false);
                    P2UIEasyModeFillGO.SetActive(gm.p2IncreasedMaxBuffer);
                    P2UIEasyModeFill.SetActive(gm.p2IncreasedMaxBuffer);
                }
                else
                {
                    P2UIColorText.text = "";
                    P2UIColorMaxText.text = "";
                    P2UIReadyText.text = "";
                    P2UIEasyModeFillGO.SetActive(false);
                    P2UIEasyModeText.SetActive(false);
                }
                    
            }
        }
    }

    /// <summary>
    /// A player who joins starts on button 0 in phase 0 (roster); one already joined keeps their
    /// place. An unjoined player is at -1 for both. Phase 1 is colour select and phase 2 is ready.
    /// </summary>
    void LayoutUpdate()
    {
        UIAnimator.SetBool("P1Active", p1Active);
        UIAnimator.SetBool("P2Active", p2Active);
        
        if(p1Active && p1Phase == -1)
        {
            p1CurrentButton = 0;
            p1Phase = 0;
        }
        else if (!p1Active)
        {
            // A -1 cursor matches no roster index, so CharacterSelectButtonAnimUpdate lights no
            // button for an unjoined player.
            p1CurrentButton = -1;
            p1Phase = -1;
        }
        
        if (p2Active && p2Phase == -1)
        {
            p2CurrentButton = 0;
            p2Phase = 0;
        }
        else if (!p2Active)
        {
            p2CurrentButton = -1;
            p2Phase = -1;
        }
    }

    #region Blackout

    # region General
    
    /// <summary>
    /// Called only by StageSelectConfirm on the training route. Update loads nextScene once the
    /// blackout animator reaches "Blackout_Done".
    /// </summary>
    void BlackoutBegin(string nextSceneName)
    {
        nextScene = nextSceneName;
        blackout.SetActive(true);
        isInBlackout = true;
        blackoutAnimator.SetTrigger("Start");
    }

    #endregion
    #endregion


    #region CHARACTER SELECT
    void ConfigMessageUpdate(bool allOpen = true, int playerNum = 1, bool gameobjectOpen = true)
    {
        // Controls whether the UI is active at all, regardless of where the player is.
        configMessageGO.SetActive(allOpen);
    }
    
    /// <summary>
    /// Turns a human-readable binding name into a prompt icon. Arrow keys write an arrow glyph into
    /// the Text at child 2 of the image and keep the sprite. Recognised gamepad names pick a sprite
    /// from configMessageGamepadIcons by fixed index. Anything else goes to the keyboard icon
    /// lookup in the default case.
    /// </summary>
    void ConfigMessageUpdateInputs(int playerNum, Image inputImage, string inputString)
    {
        // For now, we're doing inputString that corresponds with a replacement image for the labeled error messages.
        // This could be potentially labor intensive, but would probably be the best solution for now.
        
        print(inputString);
        char[] inputChars = inputString.ToCharArray();

        // The case labels must match the exact strings that ToHumanReadableString returns with
        // OmitDevice. Any gamepad name not listed falls to the default case and shows keyboard
        // icon 0.
        switch (inputString)
        {
            case "Up Arrow":
                // The arrow-key cases need a Text component at child 2 of the image.
                inputImage.transform.GetChild(2).GetComponent<Text>().text = "↑";
                break;
            case "Down Arrow":
                inputImage.transform.GetChild(2).GetComponent<Text>().text = "↓";
                break;
            case "Left Arrow":
                inputImage.transform.GetChild(2).GetComponent<Text>().text = "←";
                break;
            case "Right Arrow":
                inputImage.transform.GetChild(2).GetComponent<Text>().text = "→";
                break;
            
            // Gamepad entries 0 to 21 follow the case order below, so the sprite list must follow
            // that same order.
            case "Button South":
                inputImage.sprite = configMessageGamepadIcons[0];
                break;
            case "Button East":
                inputImage.sprite = configMessageGamepadIcons[1];
                break;
            case "Button West":
                inputImage.sprite = configMessageGamepadIcons[2];
                break;
            case "Button North":
                inputImage.sprite = configMessageGamepadIcons[3];
                break;
            case "D-Pad/Right":
                inputImage.sprite = configMessageGamepadIcons[4];
                break;
            case "D-Pad/Left":
                inputImage.sprite = configMessageGamepadIcons[5];
                break;
            case "D-Pad/Down":
                inputImage.sprite = configMessageGamepadIcons[6];
                break;
            case "D-Pad/Up":
                inputImage.sprite = configMessageGamepadIcons[7];
                break;
            case "Left Stick/Right":
                inputImage.sprite = configMessageGamepadIcons[8];
                break;
            case "Left Stick/Left":
                inputImage.sprite = configMessageGamepadIcons[9];
                break;
            case "Left Stick/Down":
                inputImage.sprite = configMessageGamepadIcons[10];
                break;
            case "Left Stick/Up":
                inputImage.sprite = configMessageGamepadIcons[11];
                break;
            case "Right Stick/Right":
                inputImage.sprite = configMessageGamepadIcons[12];
                break;
            case "Right Stick/Left":
                inputImage.sprite = configMessageGamepadIcons[13];
                break;
            case "Right Stick/Down":
                inputImage.sprite = configMessageGamepadIcons[14];
                break;
            case "Right Stick/Up":
                inputImage.sprite = configMessageGamepadIcons[15];
                break;
            case "Select":
                inputImage.sprite = configMessageGamepadIcons[16];
                break;
            case "Start":
                inputImage.sprite = configMessageGamepadIcons[17];
                break;
            case "Left Trigger":
                inputImage.sprite = configMessageGamepadIcons[18];
                break;
            case "Right Trigger":
                inputImage.sprite = configMessageGamepadIcons[19];
                break;
            case "Left Shoulder":
                inputImage.sprite = configMessageGamepadIcons[20];
                break;
            case "Right Shoulder":
                inputImage.sprite = configMessageGamepadIcons[21];
                break;
            
            default:
                print(inputString);
                // A single letter A-Z uses its character code minus 64. Example: "A" (65) gives
                // keyboard icon 1. Any other name (digits, names such as "Space", empty) takes icon 0.
                inputImage.sprite = configMessageKeyboardIcons[inputChars.Length == 1 && inputChars[0] >= 'A' && inputChars[0] <= 'Z' ? inputChars[0] - 64 : 0];
                break;
        }
    }
    
    #region Roster
    /// <summary>
    /// Moves one player's roster cursor by a stick step. It then redraws every highlight, both
    /// names and both portraits.
    /// </summary>
    public void CharacterSelectButtonNav(int playerNum, float x = 0, float y = 0)
    {
        // Not a perfect version, but increases row count by "rows" or decreases it by the same, causing an off by 3 error on the edge.
        
        if (playerNum == 1)
        {
            // (int) truncates toward zero, so stick values below 1 in size do not move the cursor.
            // x moves one button and y moves columns buttons. Example: with columns 4, y = 1 adds
            // 4.
            p1CurrentButton += (int)x + (columns * (int)y);

            // Wraps by the whole roster length, not by row. Example with 12 buttons and columns 4:
            // cursor 1 with y = -1 gives -3, which becomes 9. Cursor 11 with x = 1 gives 12, which
            // becomes 0. A single correction is enough while a step is smaller than the roster
            // length.
            if (p1CurrentButton < 0)
            {
                p1CurrentButton = rosterButtons.Length + p1CurrentButton;
            }
            else if (p1CurrentButton >= rosterButtons.Length)
            {
                p1CurrentButton = p1CurrentButton - rosterButtons.Length;
            }
        }
        else if (playerNum == 2)
        {
            p2CurrentButton += (int)x + (columns * (int)y);

            if (p2CurrentButton < 0)
            {
                p2CurrentButton = rosterButtons.Length + p2CurrentButton;
            }
            else if (p2CurrentButton >= rosterButtons.Length)
            {
                p2CurrentButton = p2CurrentButton - rosterButtons.Length;
            }
        }
        
        // Called with no random player, so no portrait gets the "random" trigger from a normal
        // move.
        CharacterSelectButtonAnimUpdate();
    }

    /// <summary>
    /// randomPlayerNum 0 changes only parameters. 1 or 2 also fires "random" on that player's
    /// portraits, as the random roster pick does.
    /// </summary>
    void CharacterSelectButtonAnimUpdate(int randomPlayerNum = 0)
    {
        // Implements changes to the animator based on the updates committed by Nav.
        // Update bools for Roster
        for (int i = 0; i < rosterButtons.Length; i++)
        {
            // Each button's bools are true only at the matching cursor, so a -1 cursor clears that
            // player's highlight everywhere.
            rosterButtonAnimators[i].SetBool("P1", i == p1CurrentButton);
            // In training mode player 2's highlight appears only once player 1 is in phase 2, when
            // player 1's input starts driving player 2.
            rosterButtonAnimators[i].SetBool("P2", i == p2CurrentButton && (!trainingSelect || (trainingSelect && p1Phase == 2)));
        }
        
        // Update name text opposite roster.
        if(p1Active)
        {
            // The name lookup uses the cursor directly, which is why it runs only for joined
            // players whose cursor is not -1.
            P1UINameText.text = rosterButtonsNames[p1CurrentButton];
            if (p1HelpOpen)
            {
                // An open help panel follows the cursor, so its text always shows the highlighted
                // character.
                HelpMenuUpdate(1);
            }
        }
        if(p2Active)
        {
            P2UINameText.text = rosterButtonsNames[p2CurrentButton];
            if (p2HelpOpen)
            {
                HelpMenuUpdate(2);
            }
        }
        
        // Update P1 and P2's UI
        CharacterSelectUpdate(1, randomPlayerNum);
        // Both players' portraits are refreshed even when only one moved, so the other side keeps
        // its current character value.
        CharacterSelectUpdate(2, randomPlayerNum);
    }

    /// <summary>
    /// Sets the "character" integer on every portrait animator of one side to that player's cursor,
    /// which is -1 for an unjoined player.
    /// </summary>
    void CharacterSelectUpdate(int pNum, int randomPlayerNum = 0)
    {
        if (pNum == 1)
        {
            for (int i = 0; i < P1UIAnimators.Length; i++)
            {
                P1UIAnimators[i].SetInteger("character", p1CurrentButton);
                if (randomPlayerNum == 1)
                {
                    P1UIAnimators[i].SetTrigger("random");
                }
            }
        }
        else
        {
            for (int i = 0; i < P2UIAnimators.Length; i++)
            {
                P2UIAnimators[i].SetInteger("character", p2CurrentButton);
                if (randomPlayerNum == 2)
                {
                    P2UIAnimators[i].SetTrigger("random");
                }
            }
        }
    }
    #endregion
    #region Help Menu

    /// <summary>
    /// Shows or hides one player's help panel and records the open state. It then fills the text
    /// for the current cursor, even when hiding.
    /// </summary>
    void HelpMenu(int playerNum = 1, bool onOrOff = true)
    {
        if (playerNum == 1)
        {
            P1HelpGO.SetActive(onOrOff);
            p1HelpOpen = onOrOff;
        }
        else
        {
            P2HelpGO.SetActive(onOrOff);
            p2HelpOpen = onOrOff;
        }
        
        // Runs even when closing, so the cursor must be a valid index for helpMenuDescription
        // whenever HelpMenu is called.
        HelpMenuUpdate(playerNum);
    }

    /// <summary>
    /// Fills the description and difficulty for the player's current roster index.
    /// </summary>
    void HelpMenuUpdate(int playerNum = 1)
    {
        if (playerNum == 1)
        {
            P1HelpDescription.text = helpMenuDescription[p1CurrentButton];
            // The last roster entry shows "Various". Example: with 8 names, index 7 shows
            // "Various" while index 2 shows helpMenuDifficulty[2] + "/5".
            if (p1CurrentButton != (rosterButtonsNames.Count - 1))
            {
                P1HelpDifficulty.text = helpMenuDifficulty[p1CurrentButton] + "/5";
            }
            else
            {
                P1HelpDifficulty.text = "Various";
            }
        }
        else
        {
            
            P2HelpDescription.text = helpMenuDescription[p2CurrentButton];
            if (p2CurrentButton != (rosterButtonsNames.Count - 1))
            {
                P2HelpDifficulty.text = helpMenuDifficulty[p2CurrentButton] + "/5";
            }
            else
            {
                P2HelpDifficulty.text = "Various";
            }
        }
    }
    #endregion

    #region Colors

    /// <summary>
    /// Enters (true) or leaves (false) colour select. Entering sets phase 1, resets the colour to
    /// 1, lets ColorSelectUpdate resolve a clash with the other player, closes help and moves the
    /// prompt strip to phase 1. Leaving returns to phase 0 with colour 1.
    /// </summary>
    public void ColorSelect(bool onOrOff, int pNum)
    {
        if (pNum == 1)
        {
            // Runs before the colour reset, so on entry it briefly shows the previous colour until
            // ColorSelectUpdate rewrites the texts.
            PlayerUIToggles(1, onOrOff);
            if(onOrOff)
            {
                p1Phase = 1;   // 1 is color select range.
                p1Color = 1;
                // A direction of 0 triggers no sound, and a clash jumps straight to colour 2.
                ColorSelectUpdate(pNum, 0);
                if (p1HelpOpen)
                {
                    HelpMenu(1, false);
                }
                configMessageP1GOAnimator.SetInteger("phase", 1);
            }
            else
            {
                // Leaving resets the colour so the portrait images go back to showing only the
                // first colour image.
                p1Phase = 0;
                p1Color = 1;
                ColorSelectAnimationUpdate(1);
                configMessageP1GOAnimator.SetInteger("phase", 0);
            }
        }
        else
        {
            PlayerUIToggles(2, onOrOff);
            if (onOrOff)
            {
                p2Phase = 1;
                p2Color = 1;
                ColorSelectUpdate(pNum, 0);

                if (p2HelpOpen)
                {
                    HelpMenu(2, false);
                }
                configMessageP2GOAnimator.SetInteger("phase", 1);
            }
            else
            {
                p2Color = 1;
                p2Phase = 0;
                ColorSelectAnimationUpdate(2);
                configMessageP2GOAnimator.SetInteger("phase", 0);
            }
        }
    }

    /// <summary>
    /// Steps one player's colour by dir (stick x, truncated) and wraps within 1 to max. If the
    /// other player has picked the same character and holds the resulting colour, it steps once
    /// more. It then rewrites the colour texts and the portrait images.
    /// </summary>
    void ColorSelectUpdate(int pNum, float dir = 0)
    {
        print("ColorSelectUpdate");
        if (pNum == 1)
        {
            // Example with 4 colours: 4 + 1 = 5 wraps to 1, and 1 - 1 = 0 wraps to 4.
            p1Color += (int)dir;
            if (p1Color <= 0)
            {
                p1Color = colorsPerCharacter[p1CurrentButton];
            }
            else if (p1Color > colorsPerCharacter[p1CurrentButton])
            {
                p1Color = 1;
            }
            
            print(p1CurrentButton == p2CurrentButton);
            print(p2Phase > 0);
            print(p1Color == p2Color);
            // Clash rule: same character, the other player past the roster, and the same colour.
            // Example: player 2 is ready on colour 2, and player 1 moving right from 1 lands on 2,
            // then steps to 3. On entry (dir 0) a clash on colour 1 jumps to 2.
            if(p1CurrentButton == p2CurrentButton && p2Phase > 0 && p1Color == p2Color){
                p1Color = p1Color + (int)dir;
                if (dir == 0) {
                    p1Color = 2;
                }
                else if (p1Color <= 0) {
                    p1Color = colorsPerCharacter[p1CurrentButton];
                }
                else if (p1Color > colorsPerCharacter[p1CurrentButton]) {
                    p1Color = 1;
                }
            }
            
            if(p1Color == 1) {
                P1UIColorText.text = "Default";
            }
            else {
                P1UIColorText.text = "Color " + p1Color;
            }
            P1UIColorMaxText.text = p1Color + " / " + colorsPerCharacter[p1CurrentButton];
            ColorSelectAnimationUpdate(1);
        }
        else
        {
            p2Color += (int)dir;
            if (p2Color <= 0)
            {
                p2Color = colorsPerCharacter[p2CurrentButton];
            }
            else if (p2Color > colorsPerCharacter[p2CurrentButton])
            {
                p2Color = 1;
            }
            
            if(p1CurrentButton == p2CurrentButton && p1Phase > 0 && p1Color == p2Color){
                p2Color = p2Color + (int)dir;
                if (dir == 0) {
                    p2Color = 2;
                }
                else if (p2Color <= 0) {
                    p2Color = colorsPerCharacter[p2CurrentButton];
                }
                else if (p2Color > colorsPerCharacter[p2CurrentButton]) {
                    p2Color = 1;
                }
            }
            
            if(p2Color == 1) {
                P2UIColorText.text = "Default";
            }
            else {
                P2UIColorText.text = "Color " + p2Color;
            }
            P2UIColorMaxText.text = p2Color + " / " + colorsPerCharacter[p2CurrentButton];
            ColorSelectAnimationUpdate(2);
        }

        // The sound plays only for real stick moves, so entering colour select through ColorSelect
        // is silent here.
        if (dir != 0)
        {
            audioMenu.PlaySFX("Navigate");
        }
    }

    /// <summary>
    /// Makes portrait images 0 to colour - 1 opaque white and the rest fully transparent. Example:
    /// colour 3 with 5 images shows images 0, 1 and 2.
    /// </summary>
    void ColorSelectAnimationUpdate(int pNum)
    {
        if (pNum == 1)
        {
            for (int i = 0; i < P1UIAnimators.Length; i++)
            {
                // i + 1 <= colour keeps image i visible, so colour 1 shows only the first image.
                if (i + 1 <= p1Color)
                {
                    P1UIAnimators[i].gameObject.GetComponent<Image>().color = new Color(1, 1, 1);
                }
                else
                {
                    P1UIAnimators[i].gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                }   
            }
        }
        else
        {
            for (int i = 0; i < P2UIAnimators.Length; i++)
            {
                if (i + 1 <= p2Color)
                {
                    P2UIAnimators[i].gameObject.GetComponent<Image>().color = new Color(1, 1, 1);
                }
                else
                {
                    P2UIAnimators[i].gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                }   
            }
        }
    }
    #endregion

    /// <summary>
    /// Readies (true) or unreadies (false) one player. Readying sets phase 2 and may start the page
    /// flip to stage select. Unreadying drops back to phase 1, colour select, not the roster.
    /// </summary>
    public void PlayerReady(bool onOrOff, int pNum)
    {
        if (pNum == 1)
        {
            // Passes the opposite flags, so readying shows "READY!" and unreadying shows the
            // colour display again.
            PlayerUIToggles(1, !onOrOff, onOrOff);
            for (int i = 0; i < P1UIAnimators.Length; i++)
            {
                P1UIAnimators[i].SetBool("ready", onOrOff);
            }

            if (onOrOff)
            {
                P1UIReady.GetComponent<Text>().text = "READY!";
                p1Phase = 2;
                // The flip starts only when this call makes both players ready and neither has
                // button config open. Example: if player 2 is already ready and player 1 readies
                // with no config open, the flip starts.
                if (p2Phase == 2 && (!p1ButtonConfigActive && !p2ButtonConfigActive))
                {
                    StartCoroutine(PlayerReadyWait());
                }
                
                configMessageP1GOAnimator.SetInteger("phase", 2);
                // In training mode, player 1 readying reveals player 2's portrait and name and
                // relights the roster, so player 2's highlight appears under the rule in
                // CharacterSelectButtonAnimUpdate.
                if (trainingSelect)
                {
                    P2UIAnimatorParent.SetActive(true);
                    P2UINameText.gameObject.SetActive(true);
                    CharacterSelectButtonAnimUpdate();
                }
            }
            else
            {
                // Unreadying in training mode hides player 2 again, which also removes player 2's
                // roster highlight.
                p1Phase = 1;
                if (trainingSelect)
                {
                    P2UIAnimatorParent.SetActive(false);
                    P2UINameText.gameObject.SetActive(false);
                    CharacterSelectButtonAnimUpdate();
                }
            }
        }
        else
        {
            PlayerUIToggles(2, !onOrOff, onOrOff);
            for (int i = 0; i < P2UIAnimators.Length; i++)
            {
                P2UIAnimators[i].SetBool("ready", onOrOff);
            }

            if (onOrOff)
            {
                // Player 2's "READY!" text comes from PlayerUIToggles alone, and the training
                // reveal logic applies only to player 1.
                p2Phase = 2;
                if (p1Phase == 2 && (!p1ButtonConfigActive && !p2ButtonConfigActive))
                {
                    StartCoroutine(PlayerReadyWait());
                }
                configMessageP2GOAnimator.SetInteger("phase", 2);
            }
            else
            {
                p2Phase = 1;
            }
        }
    }

    IEnumerator PlayerReadyWait()
    {
        yield return new WaitForSeconds(.5f);   // Wait for the player icons to float in later.
        // After the delay, page flip 3 starts and the flag is set. Update then sees no destination
        // scene at fade-in and opens stage select.
        pageflipScript.PlayAnimation("", 3);
        isInPageflip = true;
    }

    #region StageSelect

    /// <summary>
    /// Opens or closes the stage list. The UI trigger fires in both directions, so the animator
    /// must switch state on each trigger. Opening highlights slot 1 with no scroll and moves both
    /// prompt strips to phase 3.
    /// </summary>
    void StageSelect(bool onOrOff, int pNum)
    {
        // Fired before the flag changes, so the animator switches on every call whichever way it
        // goes.
        UIAnimator.SetTrigger("StageSelect");
        
        stageSelect = onOrOff;
        if (onOrOff)
        {
            // Slot 1 with row 0 is the first entry after the random option at slot 0.
            stageSelectIndex = 1;
            stageSelectRow = 0;
            StageSelectUpdate();
            
            configMessageP1GOAnimator.SetInteger("phase", 3);
            configMessageP2GOAnimator.SetInteger("phase", 3);
        }
        else
        {
            // Closing unreadies one player. In training mode that is always player 2. In versus it
            // is the player who cancelled, recorded by ControllerCancel, who drops to colour
            // select while the other stays ready.
            if (trainingSelect)
            {
                // For training mode, P1 exits, all player 2 elements near him reset to their closing animation and P2 resets in the background.
                PlayerReady(false, 2);
            }
            else
            {
                // stageSelectClosePlayer must be 1 or 2 here. Any other value is handled as player
                // 2 by PlayerReady's else branch.
                PlayerReady(false, stageSelectClosePlayer);
            }

            // This ensures the player subcanvas is correctly set when the return menu is closed
            for (int i = 0; i < P1UIAnimators.Length; i++)
            {
                // Reapplies the "ready" bool on both sides from the phases, so the ready player's
                // portraits stay in their ready pose.
                P1UIAnimators[i].SetBool("ready", p1Phase == 2);
            }
            for (int i = 0; i < P2UIAnimators.Length; i++)
            {
                P2UIAnimators[i].SetBool("ready", p2Phase == 2);
            }
        }
    }

    /// <summary>
    /// direction is the truncated stick y and is subtracted, so pushing up (+1) moves to a lower
    /// slot. The list shows stageSelectNames.Length titles starting at stageSelectRow. Scrolling
    /// keeps the highlight at slot 4 while more titles remain in the direction of travel.
    /// </summary>
    void StageSelectUpdate(int direction = 0)
    {
        // stageSelectIndex starts at 1 because 0 is the "random" option.
        stageSelectIndex -= direction;
        // The branches below are exclusive, so one step applies at most one of scroll down, scroll
        // up, wrap to top or wrap to bottom.
        print(stageSelectIndex);
        // Moving down into slot 5 scrolls by one when titles remain below. Example with 6 slots
        // and 10 titles: from row 0 slot 4, down gives slot 5, and since 10-0-1 = 9 >= 6 the row
        // becomes 1 with the highlight back on slot 4. At row 4, 10-4-1 = 5 < 6, so no scroll
        // happens and slot 5 shows title 9.
        if (stageSelectIndex == 5 && direction == -1 && 
            (stageSelectTitles.Count - stageSelectRow - 1) >= stageSelectNames.Length)
        {
            stageSelectRow++;
            stageSelectIndex--;
        } 
        else if (stageSelectIndex == 3 && direction == 1 && stageSelectRow > 0)    // Refresh list -- scrolling up
        {
            // Moving up into slot 3 while scrolled scrolls back by one, keeping the highlight on
            // slot 4.
            stageSelectRow--;
            stageSelectIndex++;
        }
        else if ((stageSelectIndex + stageSelectRow) >= stageSelectTitles.Count)   // Reached the bottom
        {
            // Moving past the last title wraps to the top. Example: row 4 slot 5 moving down gives
            // 6 + 4 = 10 >= 10, so row 0 and slot 0, the random option.
            stageSelectRow = 0;
            stageSelectIndex = 0;
        }
        else if (stageSelectIndex <= -1)   // Reached the top.
        {
            // Moving above slot 0 wraps to the last title. Example with 10 titles and 6 slots:
            // slot 5 and row 4, which is title 9. With fewer titles than slots, the highlight goes
            // to the last filled slot with no scroll.
            if (stageSelectTitles.Count >= (stageSelectNames.Length))
            {
                stageSelectIndex = stageSelectNames.Length - 1;
                stageSelectRow = stageSelectTitles.Count - (stageSelectIndex + 1);
            }
            else
            {
                stageSelectIndex = stageSelectTitles.Count - 1;
            }
        }
        
        // Fills each slot with the title at slot + row. Slots beyond the title count are blanked
        // and their icons hidden.
        for (int i = 0; i < stageSelectNames.Length; i++)
        {
            if (i <= stageSelectTitles.Count - 1)
            {
                stageSelectNames[i].text = stageSelectTitles[i + stageSelectRow];
                if (i == stageSelectIndex)
                {
                    stageSelectNameIcons[i].SetActive(true);
                }
                else
                {
                    stageSelectNameIcons[i].SetActive(false);
                }
            }
            else
            {
                stageSelectNames[i].text = "";
                stageSelectNameIcons[i].SetActive(false);
            }
        }

        print("stageSelectIndex " + stageSelectIndex);
        // The display uses the slot index, not index + row. It follows the visible slot position;
        // the description is the highlighted stage's, at index + row.
        stageSelectDisplay.SetInteger("Index", stageSelectIndex);
        // Indexed by slot + row like the titles, so stageSelectDescriptions must be as long as
        // stageSelectTitles.
        stageSelectDescriptionText.text = stageSelectDescriptions[stageSelectIndex + stageSelectRow];
        
        if (direction != 0)
        {
            audioMenu.PlaySFX("Navigate");
        }
    }

    void StageSelectConfirm()
    {
        // The timer stops here, so its run-out cannot confirm the stage again on later frames.
        timerIsOn = false;
        // Saving gm information
        gm.p1Character = rosterButtonsNames[p1CurrentButton];
        // Character names come from each player's cursor and the colours are copied as they stand,
        // so both players must have a valid cursor when this runs.
        gm.p1Color = p1Color;
        gm.p2Character = rosterButtonsNames[p2CurrentButton];
        // Example for the stage index below: slot 4 with row 2 gives 4 + 2 - 1 = 5, and the random
        // entry (slot 0, row 0) gives -1.
        gm.p2Color = p2Color;
        // do not strictly need to include -1 here since in a versus situation the game instance it's calling doesn't include it.
        // Strictly speaking, full roster would be a +1 since stageselector includes "random"
        gm.battleStageIndex = stageSelectIndex + stageSelectRow - 1;
        
        // Begin Loading
        if (trainingSelect)
        {
            // The training route uses the blackout, which Update ends by loading "Battle".
            BlackoutBegin("Battle");
        }
        else
        {
            // The versus route uses page flip 3. Update loads nextScene at the flip's fade-in, and
            // the blackout trigger here sets no isInBlackout, so the load comes from the flip
            // branch.
            nextScene = "Versus";
            isInPageflip = true;
            pageflipScript.PlayAnimation("", 3);

            blackoutAnimator.SetTrigger("Start");
        }
        
        // Don't skip the intro/outro if the player entered from anywhere but the training menu.
        gm.canIntro = !trainingSelect;
        // Both flags are set after the load has been started. The scene itself changes later, in
        // Update.
        gm.canKO = !trainingSelect;
    }
    #endregion

    #region Return Menu
    
    /// <summary>
    /// Opens the return menu for player pNum or closes it. Opening selects button 0 in the
    /// EventSystem, records the opener in returnMenuPlayer and sets both prompt strips to phase -1,
    /// with "isPausing" only on the opener's strip.
    /// </summary>
    void ReturnMenu(bool onOrOff, int pNum = 0)
    {
        returnMenu = onOrOff;
        UIAnimator.SetBool("returnMenu", returnMenu);

        if (onOrOff)
        {
            returnMenuIndex = 0;
            // Selection goes through the EventSystem, so the highlighted button is whatever Unity
            // UI shows as selected.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(returnMenuButtons[0]);
            returnMenuPlayer = pNum;

            configMessageP1GOAnimator.SetInteger("phase", -1);
            configMessageP1GOAnimator.SetBool("isPausing", pNum == 1);
            configMessageP2GOAnimator.SetInteger("phase", -1);
            configMessageP2GOAnimator.SetBool("isPausing", pNum == 2);
        }
        else
        {
            // Closing clears the opener, relights the roster and restores each prompt strip's
            // phase from its player's current phase.
            returnMenuPlayer = 0;
            CharacterSelectButtonAnimUpdate();

            configMessageP1GOAnimator.SetInteger("phase", p1Phase);
            configMessageP1GOAnimator.SetBool("isPausing", false);
            configMessageP2GOAnimator.SetInteger("phase", p2Phase);
            configMessageP2GOAnimator.SetBool("isPausing", false);
        }
    }

    void ReturnMenuNavigate()
    {
        // Any vertical input toggles between the two buttons, so up and down behave the same.
        if (returnMenuIndex == 0)
        {
            returnMenuIndex = 1;
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(returnMenuButtons[1]);
        }
        else
        {
            returnMenuIndex = 0;
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(returnMenuButtons[0]);
        }
    }

    public void ReturnMenuButton(int index = 0)
    {
        if (index == 0)
        {
            // Quit: player phases are not changed. Page flip 4 starts, and Update loads "MainMenu"
            // at the flip's fade-in because nextScene is now set.
            nextScene = "MainMenu";
            isInPageflip = true;
            pageflipScript.PlayAnimation("", 4);
            blackoutAnimator.SetTrigger("Start");
        }
        else
        {
            ReturnMenu(false);
        }
    }
    #endregion

    #region Button Config

    void ButtonConfig(int playerNum, bool onOrOff)
    {
        
        print("Button Config");
        bcm.ButtonConfig(true, playerNum==1);
    }

    /// <summary>
    /// Highlights one row of a player's config panel. Animator "phase" 1 marks the selected row and
    /// 0 the others. Every child of the panel's first child needs an Animator.
    /// </summary>
    void ButtonConfigUpdate(int playerNum)
    {
        if (playerNum == 1)
        {
            // The first call for a player whose index is -1 shows the panel and starts the
            // highlight at row 0.
            if (p1ButtonConfigIndex == -1)
            {
                P1ButtonConfig.SetActive(true);
                p1ButtonConfigIndex = 0;
            }
            
            // Loops over every row, including "Reset" and "Back", so the highlight moves over
            // those rows as well.
            for (int i = 0; i < P1ButtonConfig.transform.GetChild(0).childCount; i++)
            {
                if (i == p1ButtonConfigIndex)
                {
                    P1ButtonConfig.transform.GetChild(0).GetChild(i).GetComponent<Animator>().SetInteger("phase", 1);
                }
                else
                {
                    P1ButtonConfig.transform.GetChild(0).GetChild(i).GetComponent<Animator>().SetInteger("phase", 0);
                }
            }
        }
        else
        {
            if (p2ButtonConfigIndex == -1)
            {
                P2ButtonConfig.SetActive(true);
                p2ButtonConfigIndex = 0;
            }
            
            for (int i = 0; i < P2ButtonConfig.transform.GetChild(0).childCount; i++)
            {
                if (i == p2ButtonConfigIndex)
                {
                    P2ButtonConfig.transform.GetChild(0).GetChild(i).GetComponent<Animator>().SetInteger("phase", 1);
                }
                else
                {
                    P2ButtonConfig.transform.GetChild(0).GetChild(i).GetComponent<Animator>().SetInteger("phase", 0);
                }
            }
        }
    }
    /// <summary>
    /// Writes each row's current binding into the Text at row child 1, then child 0. Rows 1 to 4
    /// show the movement composite's parts and rows 5 to 10 show AttackA, AttackB, AttackC,
    /// Function, Dash and Pause. Row 0 is left as it is.
    /// </summary>
    void ButtonConfigUpdateInputs(int playerNum)
    {
        if (playerNum == 1)
        {
            // The movement composite takes 5 bindings per scheme, its head plus four parts, so
            // keyboard reads bindings 1 to 4 and gamepad (scheme 1) reads 6 to 9.
            P1ButtonConfig.transform.GetChild(0).GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p1Controller.movement.bindings[1 + (5 * p1ButtonConfigControlScheme)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P1ButtonConfig.transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p1Controller.movement.bindings[2 + (5 * p1ButtonConfigControlScheme)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P1ButtonConfig.transform.GetChild(0).GetChild(3).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p1Controller.movement.bindings[3 + (5 * p1ButtonConfigControlScheme)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P1ButtonConfig.transform.GetChild(0).GetChild(4).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p1Controller.movement.bindings[4 + (5 * p1ButtonConfigControlScheme)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            // Single-button actions hold one binding per scheme, so scheme 0 reads binding 0 and
            // scheme 1 reads binding 1.
            P1ButtonConfig.transform.GetChild(0).GetChild(5).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p1Controller.attackA.bindings[0 + p1ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P1ButtonConfig.transform.GetChild(0).GetChild(6).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p1Controller.attackB.bindings[0 + p1ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P1ButtonConfig.transform.GetChild(0).GetChild(7).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p1Controller.attackC.bindings[0 + p1ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P1ButtonConfig.transform.GetChild(0).GetChild(8).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p1Controller.function.bindings[0 + p1ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P1ButtonConfig.transform.GetChild(0).GetChild(9).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p1Controller.dash.bindings[0 + p1ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P1ButtonConfig.transform.GetChild(0).GetChild(10).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p1Controller.pause.bindings[0 + p1ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        }
        else
        {
            P2ButtonConfig.transform.GetChild(0).GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p2Controller.movement.bindings[1 + (5 * p2ButtonConfigControlScheme)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P2ButtonConfig.transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p2Controller.movement.bindings[2 + (5 * p2ButtonConfigControlScheme)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P2ButtonConfig.transform.GetChild(0).GetChild(3).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p2Controller.movement.bindings[3 + (5 * p2ButtonConfigControlScheme)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P2ButtonConfig.transform.GetChild(0).GetChild(4).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p2Controller.movement.bindings[4 + (5 * p2ButtonConfigControlScheme)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P2ButtonConfig.transform.GetChild(0).GetChild(5).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p2Controller.attackA.bindings[0 + p2ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P2ButtonConfig.transform.GetChild(0).GetChild(6).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p2Controller.attackB.bindings[0 + p2ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P2ButtonConfig.transform.GetChild(0).GetChild(7).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p2Controller.attackC.bindings[0 + p2ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P2ButtonConfig.transform.GetChild(0).GetChild(8).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p2Controller.function.bindings[0 + p2ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P2ButtonConfig.transform.GetChild(0).GetChild(9).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p2Controller.dash.bindings[0 + p2ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            P2ButtonConfig.transform.GetChild(0).GetChild(10).GetChild(1).GetChild(0).GetComponent<Text>().text =
                InputControlPath.ToHumanReadableString(p2Controller.pause.bindings[0 + p2ButtonConfigControlScheme].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        }
    }


    /// <summary>
    /// Opens the "press a button" prompt for the chosen row. The row's GameObject name is used both
    /// in the prompt text and as the argument to the controller's InputRemap, so row names must be
    /// the action names the controller expects.
    /// </summary>
    public void ButtonConfigChangeOn(int playerNum, string inputName)
    {
        if (playerNum == 1)
        {
            P1ButtonConfigButtonChangeText.text = "Select the button you would like to map " + inputName + " to";
            P1ButtonConfigButtonChange.SetActive(true);
            p1ButtonConfigChangeOn = true;
            // Called after the flag is set, so the remap prompt state is already recorded when the
            // controller starts listening.
            p1Controller.InputRemap(inputName);
        }
        else
        {
            P2ButtonConfigButtonChangeText.text = "Select the button you would like to map " + inputName + " to";
            P2ButtonConfigButtonChange.SetActive(true);
            p2ButtonConfigChangeOn = true;
            p2Controller.InputRemap(inputName);
        }
    }

    /// <summary>
    /// Closes a remap or duplicate prompt for one player. It then refreshes both panels' binding
    /// texts and highlights, because a duplicate swap changes a binding on the other player's side
    /// too.
    /// </summary>
    public void ButtonConfigChangeOff(int playerNum)
    {
        if (playerNum == 1)
        {
            P1ButtonConfigButtonChange.SetActive(false);
            p1ButtonConfigChangeOn = false;
            p1ButtonConfigDuplicateCheck = false;
        }
        else
        {
            P2ButtonConfigButtonChange.SetActive(false);
            p2ButtonConfigChangeOn = false;
            p2ButtonConfigDuplicateCheck = false;
        }
        // Runs for both players even though only one prompt closed.
        ButtonConfigUpdateInputs(1);
        ButtonConfigUpdateInputs(2);
        ButtonConfigUpdate(1);
        ButtonConfigUpdate(2);
    }

    /// <summary>
    /// Called when a new binding is already used by the other player. It stores both actions and
    /// composite indices, marks the other player's matching row with animator phase 2, and asks the
    /// remapping player whether to swap.
    /// </summary>
    public void ButtonConfigDuplicateStart(int playerNum, 
        InputAction inputActionP1, InputAction inputActionP2, 
        int compositeBindingIndexP1, int compositeBindingIndexP2)
    {
        buttonConfigDuplicateP1Input = inputActionP1;
        buttonConfigDuplicateP2Input = inputActionP2;
        buttonConfigDuplicateP1Index = compositeBindingIndexP1;
        buttonConfigDuplicateP2Index = compositeBindingIndexP2;
        print(playerNum + "" + inputActionP2);
        
        if (playerNum == 1)
        {
            // The other player's row is found by action name. Movement uses the composite part
            // index as the row, since rows 1 to 4 hold the movement parts. Example: player 1
            // picking a key that player 2 uses for AttackB marks player 2's row 6.
            switch (inputActionP2.name)
            {
                case "Movement":
                    buttonConfigDuplicateAnimator = P2ButtonConfig.transform.GetChild(0).GetChild(compositeBindingIndexP2).GetComponent<Animator>();
                    break;
                case "AttackA":
                    buttonConfigDuplicateAnimator = P2ButtonConfig.transform.GetChild(0).GetChild(5).GetComponent<Animator>();
                    break;
                case "AttackB":
                    buttonConfigDuplicateAnimator = P2ButtonConfig.transform.GetChild(0).GetChild(6).GetComponent<Animator>();
                    break;
                case "AttackC":
                    buttonConfigDuplicateAnimator = P2ButtonConfig.transform.GetChild(0).GetChild(7).GetComponent<Animator>();
                    break;
                case "Function":
                    buttonConfigDuplicateAnimator = P2ButtonConfig.transform.GetChild(0).GetChild(8).GetComponent<Animator>();
                    break;
                case "Dash":
                    buttonConfigDuplicateAnimator = P2ButtonConfig.transform.GetChild(0).GetChild(9).GetComponent<Animator>();
                    break;
                case "Pause":
                    buttonConfigDuplicateAnimator = P2ButtonConfig.transform.GetChild(0).GetChild(10).GetComponent<Animator>();
                    break;
                default:
                    print("?");
                    break; 
            }
            // Phase 2 is the marked state that ButtonConfigNavigate cannot reach, because
            // navigation sets rows only to 0 or 1.
            buttonConfigDuplicateAnimator.SetInteger("phase", 2);
            P1ButtonConfigButtonChangeText.text = "Already taken by other player's " + inputActionP2.name + ". Switch it?";
            p1ButtonConfigDuplicateCheck = true;
        }
        else
        {
            switch (inputActionP1.name)
            {
                case "Movement":
                    buttonConfigDuplicateAnimator = P1ButtonConfig.transform.GetChild(0).GetChild(compositeBindingIndexP1).GetComponent<Animator>();
                    break;
                case "AttackA":
                    buttonConfigDuplicateAnimator = P1ButtonConfig.transform.GetChild(0).GetChild(5).GetComponent<Animator>();
                    break;
                case "AttackB":
                    buttonConfigDuplicateAnimator = P1ButtonConfig.transform.GetChild(0).GetChild(6).GetComponent<Animator>();
                    break;
                case "AttackC":
                    buttonConfigDuplicateAnimator = P1ButtonConfig.transform.GetChild(0).GetChild(7).GetComponent<Animator>();
                    break;
                case "Function":
                    buttonConfigDuplicateAnimator = P1ButtonConfig.transform.GetChild(0).GetChild(8).GetComponent<Animator>();
                    break;
                case "Dash":
                    buttonConfigDuplicateAnimator = P1ButtonConfig.transform.GetChild(0).GetChild(9).GetComponent<Animator>();
                    break;
                case "Pause":
                    buttonConfigDuplicateAnimator = P1ButtonConfig.transform.GetChild(0).GetChild(10).GetComponent<Animator>();
                    break;
                default:
                    print("?");
                    break; 
            }
            buttonConfigDuplicateAnimator.SetInteger("phase", 2);
            P2ButtonConfigButtonChangeText.text = "Already taken by other player's " + inputActionP1.name + ". Switch it?";
            p2ButtonConfigDuplicateCheck = true;
        }
    }

    /// <summary>
    /// Shows a confirmation prompt and sets the reset flag. Submit then calls the controller's
    /// ResetInputs(1), and cancel goes to ButtonConfigResetInputsEnd.
    /// </summary>
    public void ButtonConfigResetInputsStart(int playerNum)
    {
        if (playerNum == 1)
        {
            P1ButtonConfigButtonChangeText.text = "Conflicts with opponent's buttons. Change anyway?";
            P1ButtonConfigButtonChange.SetActive(true);
            P1ButtonConfigResetCheck = true;
        }
        else
        {
            P2ButtonConfigButtonChangeText.text = "Conflicts with opponent's buttons. Change anyway?";
            P2ButtonConfigButtonChange.SetActive(true);
            P2ButtonConfigResetCheck = true;
        }
    }
    
    /// <summary>
    /// Hides the prompt and clears the flag. It refreshes both players' binding texts, because a
    /// reset can change shared assignments, but only this player's highlight.
    /// </summary>
    public void ButtonConfigResetInputsEnd(int playerNum)
    {
        if (playerNum == 1)
        {
            P1ButtonConfigButtonChange.SetActive(false);
            P1ButtonConfigResetCheck = false;
        }
        else
        {
            P2ButtonConfigButtonChange.SetActive(false);
            P2ButtonConfigResetCheck = false;
        }
        ButtonConfigUpdateInputs(1);
        ButtonConfigUpdateInputs(2);
        ButtonConfigUpdate(playerNum);
    }

    /// <summary>
    /// Moves one player's highlight in the config panel. Any open duplicate or reset prompt on
    /// either side freezes navigation for both players.
    /// </summary>
    public void ButtonConfigNavigate(int playerNum, float x = 0, float y = 0)
    {
        if(!p1ButtonConfigDuplicateCheck && !P1ButtonConfigResetCheck && 
           !p2ButtonConfigDuplicateCheck && !P2ButtonConfigResetCheck)
        {
            if (playerNum == 1)
            {
                // Horizontal input jumps rather than steps: right goes to the last row and left to
                // row 0.
                if (x > 0)
                {
                    p1ButtonConfigIndex = P1ButtonConfig.transform.GetChild(0).childCount - 1;
                }
                else if (x < 0)
                {
                    p1ButtonConfigIndex = 0;
                }
                else
                {
                    // y is subtracted, so up moves to a lower row, with wrap at both ends. Example
                    // with 11 rows: row 0 up gives -1, which becomes 10, and row 10 down gives 11,
                    // which becomes 0.
                    p1ButtonConfigIndex -= (int)y;
                    if (p1ButtonConfigIndex < 0)
                    {
                        p1ButtonConfigIndex = P1ButtonConfig.transform.GetChild(0).childCount - 1;
                    }
                    else if (p1ButtonConfigIndex >= P1ButtonConfig.transform.GetChild(0).childCount)
                    {
                        p1ButtonConfigIndex = 0;
                    }
                }
                ButtonConfigUpdate(1);
            }
            else if (playerNum == 2)
            {
                if (x > 0)
                {
                    p2ButtonConfigIndex = P2ButtonConfig.transform.GetChild(0).childCount - 1;
                }
                else if (x < 0)
                {
                    p2ButtonConfigIndex = 0;
                }
                else
                {
                    p2ButtonConfigIndex -= (int)y;
                    if (p2ButtonConfigIndex < 0)
                    {
                        p2ButtonConfigIndex = P2ButtonConfig.transform.GetChild(0).childCount - 1;
                    }
                    else if (p2ButtonConfigIndex >= P2ButtonConfig.transform.GetChild(0).childCount)
                    {
                        p2ButtonConfigIndex = 0;
                    }
                }
                ButtonConfigUpdate(2);
            }
        }
    }

    /// <summary>
    /// Confirms in the config panel. Input is ignored while the other player has a prompt open. A
    /// duplicate prompt confirms the swap, a reset prompt resets, and otherwise the selected row's
    /// name decides what happens.
    /// </summary>
    public void ButtonConfigSubmit(int playerNum)
    {
        if (playerNum == 1)
        {
            if(!p2ButtonConfigDuplicateCheck && !P2ButtonConfigResetCheck)
            {
                if (p1ButtonConfigDuplicateCheck)
                {
                    // true accepts the swap, using the pair stored by ButtonConfigDuplicateStart.
                    p1Controller.InputRemapDuplicateEnd(true, 
                        buttonConfigDuplicateP1Input, buttonConfigDuplicateP2Input, 
                        buttonConfigDuplicateP1Index, buttonConfigDuplicateP2Index);
                }
                else if(P1ButtonConfigResetCheck)
                {
                    // Confirms the conflicting reset that ButtonConfigResetInputsStart asked
                    // about.
                    p1Controller.ResetInputs(1);
                }
                else
                {
                    // "Reset" resets this player's bindings and redraws, "Back" closes the config,
                    // and any other row starts a remap named after that row.
                    switch (P1ButtonConfig.transform.GetChild(0).GetChild(p1ButtonConfigIndex).name)
                    {
                        case "Reset":
                            p1Controller.ResetInputs(0);
                            ButtonConfigUpdateInputs(1);
                            ButtonConfigUpdate(1);
                            break;
                        case "Back":
                            ButtonConfig(playerNum, false);
                            break;
                        default:
                            ButtonConfigChangeOn(1, P1ButtonConfig.transform.GetChild(0).GetChild(p1ButtonConfigIndex).name);
                            break;   
                    }
                }
            }
        }
        else
        {
            if(!p1ButtonConfigDuplicateCheck && !P1ButtonConfigResetCheck)
            {
                if (p2ButtonConfigDuplicateCheck)
                {
                    p2Controller.InputRemapDuplicateEnd(true, 
                        buttonConfigDuplicateP1Input, buttonConfigDuplicateP2Input, 
                        buttonConfigDuplicateP1Index, buttonConfigDuplicateP2Index);
                }
                else if(P2ButtonConfigResetCheck)
                {
                    p2Controller.ResetInputs(1);
                }
                else
                {
                    switch (P2ButtonConfig.transform.GetChild(0).GetChild(p2ButtonConfigIndex).name)
                    {
                        case "Reset":
                            p2Controller.ResetInputs(0);
                            ButtonConfigUpdateInputs(2);
                            ButtonConfigUpdate(2);
                            break;
                        case "Back":
                            ButtonConfig(playerNum, false);
                            break;
                        default:
                            ButtonConfigChangeOn(2, P2ButtonConfig.transform.GetChild(0).GetChild(p2ButtonConfigIndex).name);
                            break;   
                    }
                }
            }
        }
    }
    

    /// <summary>
    /// Backs out in the config panel, blocked while the other player has a prompt open. A duplicate
    /// prompt rejects the swap, a reset prompt closes, and otherwise config closes.
    /// </summary>
    public void ButtonConfigCancel(int playerNum)
    {
        if (playerNum == 1)
        {
            if(!p2ButtonConfigDuplicateCheck && !P2ButtonConfigResetCheck)
            {
                // false rejects the swap, passing the same stored actions and indices that submit
                // would use.
                if (p1ButtonConfigDuplicateCheck)
                {
                    p1Controller.InputRemapDuplicateEnd(false, 
                        buttonConfigDuplicateP1Input, buttonConfigDuplicateP2Input, 
                        buttonConfigDuplicateP1Index, buttonConfigDuplicateP2Index);
                }
                else if(P1ButtonConfigResetCheck)
                {
                    ButtonConfigResetInputsEnd(1);
                }
                else
                {
                    ButtonConfig(1, false);
                }
            }
        }
        else
        {
            if(!p1ButtonConfigDuplicateCheck && !P1ButtonConfigResetCheck)
            {
                if (p2ButtonConfigDuplicateCheck)
                {
                    p2Controller.InputRemapDuplicateEnd(false, 
                        buttonConfigDuplicateP1Input, buttonConfigDuplicateP2Input, 
                        buttonConfigDuplicateP1Index, buttonConfigDuplicateP2Index);
                }
                else if(P2ButtonConfigResetCheck)
                {
                    ButtonConfigResetInputsEnd(2);
                }
                else
                {
                    ButtonConfig(2, false);
                }
            }
        }
    }

    #endregion
    
    #region Controller

    /// <summary>
    /// Routes stick input by priority: the return menu (opener only, vertical only), then button
    /// config, roster, colour, stage list, and finally the training forward. Roster and config play
    /// the navigate sound on every call, even when the cursor does not move.
    /// </summary>
    public void ControllerNavigate(int playerNum, float x = 0, float y = 0)
    {
        if (playerNum == 1)
        {
            if (returnMenu)
            {
                // Only vertical input moves the two-button return menu. Horizontal input and the
                // other player are ignored.
                if (returnMenuPlayer == 1 && y != 0)
                {
                    ReturnMenuNavigate();
                    audioMenu.PlaySFX("Navigate");
                }
            }
            else if (p1ButtonConfigActive)
            {
                ButtonConfigNavigate(1, x, y);
                audioMenu.PlaySFX("Navigate");
            }
            else if (p1Phase == 0)
            {
                CharacterSelectButtonNav(playerNum, x, y);
                audioMenu.PlaySFX("Navigate");
            }
            else if (p1Phase == 1)
            {
                // Colour uses only x, and ColorSelectUpdate plays its own sound only when x
                // truncates to a nonzero step.
                ColorSelectUpdate(playerNum, x);
            }
            else if (stageSelect)
            {
                // The stage list uses only y. Both players can scroll it once they have passed
                // their roster and colour phases.
                StageSelectUpdate((int)y);
            }
            else if (p1Phase == 2 && trainingSelect)
            {
                // Training: a ready player 1 steers player 2's selection through the same routing.
                ControllerNavigate(2, x, y);
            }
        }
        else // Player 2
        {
            // Player 2 has no training forward, so in versus each side moves only its own
            // selection.
            if (returnMenu)
            {
                if (returnMenuPlayer == 2 && y != 0)
                {
                    ReturnMenuNavigate();
                    audioMenu.PlaySFX("Navigate");
                }
            }
            else if (p2ButtonConfigActive)
            {
                ButtonConfigNavigate(2, x, y);
                audioMenu.PlaySFX("Navigate");
            }
            else if (p2Phase == 0)
            {
                CharacterSelectButtonNav(playerNum, x, y);
                audioMenu.PlaySFX("Navigate");
            }
            else if (p2Phase == 1)
            {
                ColorSelectUpdate(playerNum, x);
            }
            else if (stageSelect)
            {
                StageSelectUpdate((int)y);
            }
        }
    }

    /// <summary>
    /// Handles confirm. The whole method is ignored during a page flip or its fade. An unjoined
    /// player's confirm only joins them. After that, the phase decides between choosing a roster
    /// button, readying, or confirming the stage.
    /// </summary>
    public void ControllerSubmit(int playerNum)
    {   
        if (!isInPageflip && !isInPageflipFade)
        {
        if (playerNum == 1)
        {
            if (returnMenu)
            {
                if (returnMenuPlayer == 1)
                {
                    ReturnMenuButton(returnMenuIndex);
                    audioMenu.PlaySFX("Confirm");
                }
            }
            else
            {
                // Joining runs LayoutUpdate, which puts the cursor on button 0 in phase 0. The
                // same press does not also select that button.
                if (p1Active == false)
                {
                    p1Active = true;
                    LayoutUpdate();
                    UIAnimator.SetBool("P1Active", p1Active);
                    audioMenu.PlaySFX("Confirm");
                }
                else if (p1ButtonConfigActive)
                {
                    ButtonConfigSubmit(1);
                    audioMenu.PlaySFX("Confirm");
                }
                else
                {
                    if (p1Phase == 0)
                    {
                        // Confirming on the random button skips colour select: it picks a
                        // character and colour and readies the player at once.
                        if (p1CurrentButton == currentRandomButton)
                        {
                            print("P1 random");
                            // The "random" trigger fires on player 1's portraits through
                            // CharacterSelectButtonAnimUpdate(1).
                            p1CurrentButton = 0;
                            CharacterSelectButtonAnimUpdate(1);
                            // P1's random pick always lands on roster index 0. The colour is one
                            // of the character's colours, 1 to the last, as P2's is.
                            p1Color = Random.Range(1, colorsPerCharacter[p1CurrentButton]+1);
                            // On a clash with player 2 on the same character, player 1 takes one
                            // colour lower, or 2 if that would be 0. Example: player 2 on colour
                            // 1, roll 1, gives 0, which becomes 2. Random.Range with int bounds
                            // excludes the maximum, hence the + 1.
                            if (p2Color == p1Color && p1CurrentButton == p2CurrentButton) {
                                p1Color = p2Color - 1;
                                if (p1Color <= 0) {
                                    p1Color = 2;
                                }
                            }
                            // Direction 0 reapplies the wrap and clash rules and rewrites the
                            // colour texts and images, all without a sound.
                            ColorSelectUpdate(1);
                            PlayerReady(true, 1);
                            audioMenu.PlaySFX("Confirm");
                        }
                        else {
                            // An unselectable button returns before any sound or state change.
                            if (!rosterButtonsSelectable[p1CurrentButton])
                            {
                                return;
                            }

                            ColorSelect(true, playerNum);
                            audioMenu.PlaySFX("Confirm");
                        }
                    }
                    else if (p1Phase == 1)
                    {
                        // Readying from colour select may start the page flip if player 2 is also
                        // ready.
                        PlayerReady(true, playerNum);
                        audioMenu.PlaySFX("Confirm");
                    }
                    else if (stageSelect)
                    {
                        // Confirming the stage from a ready player starts the scene change and
                        // stops the timer.
                        StageSelectConfirm();
                        audioMenu.PlaySFX("Confirm");
                    }
                    else if (p1Phase == 2 && trainingSelect)
                    {
                        // Training: a ready player 1's confirm is handled as player 2's.
                        ControllerSubmit(2);
                    }
                }
            }
        }
        else // Player 2
        {
            if (returnMenu)
            {
                if (returnMenuPlayer == 2)
                {
                    ReturnMenuButton(returnMenuIndex);
                    audioMenu.PlaySFX("Confirm");
                }
            }
            else
            {
                if (p2Active == false)
                {
                    p2Active = true;
                    LayoutUpdate();
                    UIAnimator.SetBool("P2Active", p2Active);
                    audioMenu.PlaySFX("Confirm");
                }
                else if (p2ButtonConfigActive)
                {
                    print("doo doo");
                    ButtonConfigSubmit(2);
                    audioMenu.PlaySFX("Confirm");
                }
                else
                {
                    if (p2Phase == 0)
                    {
                        if (p2CurrentButton == currentRandomButton)
                        {
                            print("P2 random");
                            // Player 2's random pick lands on roster index 5, or on 0 when index 5
                            // is itself the random button.
                            p2CurrentButton = 5;
                            if (p2CurrentButton == currentRandomButton) {
                                p2CurrentButton = 0;
                            }
                            CharacterSelectButtonAnimUpdate(2);
                            p2Color = Random.Range(1, colorsPerCharacter[p2CurrentButton]+1);
                            // Same clash rule as player 1's random pick, applied against player
                            // 1's colour.
                            if (p2Color == p1Color && p1CurrentButton == p2CurrentButton) {
                                p2Color = p1Color - 1;
                                if (p2Color <= 0) {
                                    p2Color = 2;
                                }
                            }
                            ColorSelectUpdate(2);
                            PlayerReady(true, 2);
                            audioMenu.PlaySFX("Confirm");
                        }
                        else {
                            if (!rosterButtonsSelectable[p2CurrentButton])
                            {
                                return;
                            }

                            ColorSelect(true, playerNum);
                            audioMenu.PlaySFX("Confirm");
                        }
                    }
                    else if (p2Phase == 1)
                    {
                        PlayerReady(true, playerNum);
                        audioMenu.PlaySFX("Confirm");
                    }
                    else if (stageSelect)
                    {
                        StageSelectConfirm();
                        audioMenu.PlaySFX("Confirm");
                    }
                    else if (returnMenu)
                    {
                        if (returnMenuPlayer == 2)
                        {
                            ReturnMenuButton(returnMenuIndex);
                            audioMenu.PlaySFX("Confirm");
                        }
                    }
                }
            }
        }
        }
    }

    /// <summary>
    /// Handles back. Nothing happens once the timer has expired or during a page flip. Order of
    /// checks: close the return menu, close the stage list, leave button config, leave colour
    /// select, unready, and from the roster open the return menu.
    /// </summary>
    public void ControllerCancel(int playerNum)
    {
        // Blocking all cancels after the forced ready keeps the auto-filled picks until the stage
        // is confirmed.
        if (!timerExpired)  
        {
            if (!isInPageflip && !isInPageflipFade)
            {
            if (playerNum == 1)
            {
                if (returnMenu)
                {
                    if (returnMenuPlayer == 1)
                    {
                        ReturnMenu(false, 1);
                        audioMenu.PlaySFX("Cancel");
                    }
                }
                else
                {
                    if (stageSelect)
                    {
                        // Records who closed the stage list, so StageSelect unreadies that player
                        // once page flip 4 reaches fade-in in Update.
                        stageSelectClosePlayer = 1;
                        pageflipScript.PlayAnimation("", 4);
                        isInPageflip = true;
                        audioMenu.PlaySFX("Cancel");
                    }
                    else if (p1ButtonConfigActive)
                    {
                        ButtonConfigCancel(1);
                        audioMenu.PlaySFX("Cancel");
                    }
                    else if (p1Phase == 1)
                    {
                        ColorSelect(false, playerNum);
                        audioMenu.PlaySFX("Cancel");
                    }
                    else if (p1Phase == 2)
                    {
                        // Training: while player 2 is past the roster, player 1's cancel backs
                        // player 2 out first. Only when player 2 is back at phase 0 does player 1
                        // unready.
                        if (trainingSelect && p2Phase > 0)
                        {
                            ControllerCancel(2);
                        }
                        else
                        {
                            PlayerReady(false, playerNum);
                            audioMenu.PlaySFX("Cancel");
                        }
                    }
                    else if(p1Phase == 0 && !returnMenu)
                    {
                        // Cancelling on the roster opens the return menu owned by this player.
                        // Only this player can navigate or confirm it.
                        ReturnMenu(true, 1);
                        audioMenu.PlaySFX("Cancel");
                    }
                }
            }
            else // Player 2
            {
                if (returnMenu)
                {
                    if (returnMenuPlayer == 2)
                    {
                        ReturnMenu(false, 2);
                        audioMenu.PlaySFX("Cancel");
                    }
                }
                else
                {
                    if (stageSelect)
                    {
                        stageSelectClosePlayer = 2;
                        isInPageflip = true;
                        pageflipScript.PlayAnimation("", 4);
                        audioMenu.PlaySFX("Cancel");
                    }
                    else if (p2ButtonConfigActive)
                    {
                        ButtonConfigCancel(2);
                        audioMenu.PlaySFX("Cancel");
                    }
                    else if (p2Phase == 1)
                    {
                        ColorSelect(false, playerNum);
                        audioMenu.PlaySFX("Cancel");
                    }
                    else if (p2Phase == 2)
                    {
                        PlayerReady(false, playerNum);
                        audioMenu.PlaySFX("Cancel");
                    }
                    else if (p2Phase == 0 && !returnMenu)
                    {
                        ReturnMenu(true, 2);
                        audioMenu.PlaySFX("Cancel");
                    }
                }
            }
            }
        }
    }

    /// <summary>
    /// Handles start. An unjoined player joins, the stage list is confirmed at once if open, and
    /// otherwise the button config is toggled for this player unless a duplicate prompt is open.
    /// </summary>
    public void ControllerStart(int playerNum)
    {
        if (playerNum == 1)
        {
            if (!p1Active)
            {
                p1Active = true;
                LayoutUpdate();
                UIAnimator.SetBool("P1Active", p1Active);
            }
            else if (stageSelect) {
                    // Start confirms the highlighted stage directly, as submit does, even from the
                    // player who did not open the list.
                    StageSelectConfirm();
            }
            else if (!p1ButtonConfigDuplicateCheck)
            {
                // Both branches call ButtonConfig, which hands the toggle to the button config
                // manager found in Start.
                if (!p1ButtonConfigActive)
                {
                    ButtonConfig(playerNum, true);
                }
                else if(p1ButtonConfigActive)
                {
                    ButtonConfig(playerNum, false);
                }
                else if (p1Phase == 2 && trainingSelect)
                {
                    ControllerStart(2);
                }
            }
        }
        else if (playerNum == 2)
        {
            if (!p2Active)
            {
                p2Active = true;
                LayoutUpdate();
                UIAnimator.SetBool("P2Active", p2Active);
            }
            else if (stageSelect) {
                StageSelectConfirm();
            }
            else if (!p2ButtonConfigDuplicateCheck)
            {
                
                    if (!p2ButtonConfigActive)
                    {
                        ButtonConfig(playerNum, true);
                    }
                    else if (p2ButtonConfigActive)
                    {
                        ButtonConfig(playerNum, false);
                    }
            }
        }
    }

    /// <summary>
    /// Handles select. On the roster it toggles the help panel. In colour select it toggles the
    /// GameManager's easy mode flag for that player and redraws the panel so the fill symbol
    /// updates.
    /// </summary>
    public void ControllerSelect(int playerNum)
    {
        if (playerNum == 1)
        {
            if (p1Phase == 0)
            {
                HelpMenu(playerNum, !p1HelpOpen);
            }
            else if (p1Phase == 1)
            {
                // Player 1 hears confirm when the option turns on and cancel when it turns off.
                gm.p1IncreasedMaxBuffer = !gm.p1IncreasedMaxBuffer;
                if (gm.p1IncreasedMaxBuffer)
                {
                    audioMenu.PlaySFX("Confirm");
                }
                else
                {
                    audioMenu.PlaySFX("Cancel");
                }
                PlayerUIToggles(1, true);
            }
            else if (p1Phase == 2 && trainingSelect)
            {
                ControllerSelect(2);
            }
        }
        else if (playerNum == 2)
        {
            if (p2Phase == 0)
            {
                HelpMenu(playerNum, !p2HelpOpen);
            }
            else if (p2Phase == 1)
            {
                // Player 2's toggle plays no sound but redraws the panel the same way.
                gm.p2IncreasedMaxBuffer = !gm.p2IncreasedMaxBuffer;
                PlayerUIToggles(2, true);
            }
        }
    }

    #endregion
    
    #endregion
}
