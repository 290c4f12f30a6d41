/*
 * Runs one battle scene from start to exit. Start finds the GameManager and collects UI objects by
 * their fixed child positions, turns on the chosen stage and calls BlackoutReverse, which spawns
 * both characters, wires their input and starts a fade-in. Update then drives everything frame by
 * frame: the round clock, hitstop, parry and super freezes made by setting Time.timeScale and
 * counting frames, pause-menu fades, and transitions that wait on named animator states. A round
 * ends through KOCheck or the clock reaching zero, then RoundOverUpdate records the win and calls
 * Blackout, which loads another scene, opens item selection, or destroys the characters so Update
 * can respawn them through BlackoutReverse. Controller callbacks dispatch on pauseScreenPhase (0
 * main, 1 moves, 2 buttons, 3 sound, 4 quit) or on item selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using Cinemachine;

public class BattleManager : MonoBehaviour
{
    private Animator _animator;
    /// <summary>
    /// Shared settings and match state, found by object name in Start; round counts, round wins,
    /// volumes, controller indexes and character choices are all read from or written to it.
    /// </summary>
    private GameManager gm;

    /// <summary>
    /// Raw lines of the movelist text file last loaded by PauseScreen1CharacterInfo; only used
    /// while parsing.
    /// </summary>
    private string[] readWriteLines;

    /// <summary>
    /// isInBlackoutReverse is true from BlackoutReverse until Update sees the fade-in animation
    /// finish, and it holds the round clock still. canIntro is copied from the GameManager and
    /// chooses between the intro sequence and instant control.
    /// </summary>
    public bool isInBlackoutReverse, canIntro;
    /// <summary>
    /// Set to true only when the round 1 intro starts; Blackout copies it back into canIntro, so
    /// later rounds run RoundStart only if round 1 ran its intro.
    /// </summary>
    private bool canIntroDefault;
    /// <summary>
    /// True while RoundStart shows the round and fight graphics; it stops TimerUpdate from running.
    /// </summary>
    public bool isInIntro;

    /// <summary>
    /// Round-end state flags read every frame by RoundOverUpdate. canKO gates KOCheck, so it is
    /// cleared as soon as a KO is found and set again when the next round's respawn begins.
    /// </summary>
    public bool isPaused,
        canKO, isInRoundOver,
        isInKO, isInPerfect,
        isInDoubleKO, isInWinPose,
        isKOInWinPose, isInTimeOver,
        isInGameEnd, isInBlackout;

    /// <summary>
    /// canItemSelect comes from the GameManager and lets Blackout open card selection between
    /// rounds. When allItemsSelected is true, Start gives both players every item name and empties
    /// their card pools.
    /// </summary>
    public bool canItemSelect,
        allItemsSelected, isInItemSelect;

    [Header("Audio")]
    public AudioMenu audioMenu;

    /// <summary>
    /// Seconds left in the round, shown rounded up; set to gm.roundTimerMax in Start and again in
    /// every Blackout.
    /// </summary>
    [Header("Timer")]
    public float timerCurrent;
    /// <summary>
    /// Only while this is true does Update call TimerUpdate; it is off for the infinite clock used
    /// by a roundTimerMax of -1 or training.
    /// </summary>
    public bool timerIsOn;

    [Header("Game Objects")]
    public GameObject player1GO;
    /// <summary>
    /// Player objects and components, filled in by FindPlayers after each spawn; they point to new
    /// objects every round because the old characters are destroyed.
    /// </summary>
    public _Character P1;
    public Controller p1Controller;
    public PlayerInput p1PlayerInput;
    public GameObject player2GO;
    public _Character P2;
    public Controller p2Controller;
    public PlayerInput p2PlayerInput;
    public GameObject UI, UI2, timerTextBox;
    public BattleTimer timerTextScript;
    public Text timerText;
    public Pageflip pageflip;
    public Animator pageflipAnimator;
    /// <summary>
    /// Full-screen texture taken by Screenshot; Blackout hands it to the page-flip effect when the
    /// battle is left.
    /// </summary>
    public Texture2D currentCapture;

    [Header("Camera")]
    public BattleCamera bc;

    [Header("Backgrounds")]
    public Transform stagesTransform;

    [Header("DialogueBoxes")]
    public DialogueBox[] dialogueBoxes;
    /// <summary>
    /// Set by DialogueBoxOpen and cleared by DialogueBoxClose; a box whose flag is set is skipped
    /// when a new message is placed.
    /// </summary>
    public bool[] dialogueBoxesUsed;

    /// <summary>
    /// Frames of frozen time left; Update counts it down each frame and sets Time.timeScale back to
    /// 1 when it reaches zero.
    /// </summary>
    [Header("Hitstop")]
    public int hitStopDuration;

    //Pause screen stuff ot
    [Header("Pause Screen")]
    public GameObject pauseScreen;
    /// <summary>
    /// The character whose player opened the pause menu; it decides which bookmark, movelist and
    /// controls are used.
    /// </summary>
    public _Character pauseScreenPlayer;
    /// <summary>
    /// pauseScreenPhase selects which panel receives input: 0 main buttons, 1 movelist, 2 button
    /// config, 3 sound, 4 quit. The fade counter runs first; when it ends the bookmark opens.
    /// </summary>
    public int pauseScreenPhase, pauseScreenFadeTimeMax, pauseScreenFadeTimeLeft;

    //Main menu of pause scren
    [Header("Pause Screen Main Menu")]
    public GameObject pauseScreen0;
    /// <summary>
    /// Held at -1 while the bookmark animates in, which makes ControllerPauseNav and
    /// ControllerSubmit ignore the main buttons until Update sets it to 0.
    /// </summary>
    public int pauseScreen0Index;
    public Animator pauseScreen0Animator;
    public GameObject[] pauseScreen0Buttons;
    public Text pauseScreen0Description;
    public GameObject pauseScreenBookmarkP1, pauseScreenBookmarkP2;
    /// <summary>
    /// Frames between the bookmark opening and its first button being selected; counted only after
    /// the fade counter has run out.
    /// </summary>
    public int pauseScreenBookmarkTimeMax, pauseScreenBookmarkTimeLeft;

    //Command list
    [Header("Pause Screen Command List")]
    public GameObject pauseScreen1;
    /// <summary>
    /// pauseScreen1Index is the highlighted box on screen and pauseScreen1Row is how far the list
    /// has scrolled, so the selected move is always Index + Row.
    /// </summary>
    public int pauseScreen1Index, pauseScreen1Row;
    /// <summary>
    /// True shows the pausing player's own movelist, false the opponent's; ControllerSelect toggles
    /// it.
    /// </summary>
    public bool pauseScreen1Character;
    /// <summary>
    /// Parallel lists, one entry per move at the same index, refilled from a text file each time a
    /// movelist is loaded.
    /// </summary>
    public List<string> pauseScreen1Moves;
    public List<CommandListMoveTypes> pauseScreen1MoveTypes;
    public List<int> pauseScreen1MoveCostsMP, pauseScreen1MoveCostsST, pauseScreen1MoveCostsSuper;
    public List<string> pauseScreen1MoveInputs, pauseScreen1MoveCaptions;
    public Text pauseScreen1Name;
    public GameObject[] pauseScreen1Boxes;
    public GameObject pauseScreen1UpSymbol, pauseScreen1DownSymbol;
    public Text pauseScreen1Footer1, pauseScreen1Footer2;
    public GameObject pauseScreenSticky;
    public Text pauseScreenStickyName, pauseScreenStickyCost, pauseScreenStickyCaption;
    public Animator pauseScreenStickyGif;

    //Button config
    [Header("Pause Screen Button Settings")]
    public ButtonConfigManager bcm;
    public GameObject pauseScreen2;
    public bool pauseScreen2P1Active;
    /// <summary>
    /// Binding scheme for P1: 0 for keyboard, 1 for gamepad, set in FindPlayers and used to index
    /// bindings when labels are built.
    /// </summary>
    public int pauseScreen2P1SchemeType;
    public GameObject pauseScreen2P1Buttons;
    /// <summary>
    /// Highlighted row in P1's button list; -1 means the list is hidden, and PauseScreen2Update
    /// turns -1 into row 0 when the list is opened.
    /// </summary>
    public int pauseScreen2P1Index;
    public GameObject pauseScreen2P1ButtonsOff;
    /// <summary>
    /// True while P1 is waiting to press the new button for a remap; it stops that player's list
    /// from closing and blocks further submits.
    /// </summary>
    public bool pauseScreen2P1ChangeOn;
    public GameObject pauseScreen2P1ButtonChange;
    public Text pauseScreen2P1ButtonChangeText;
    /// <summary>
    /// While a duplicate or reset prompt is open for either player, ControllerPauseNav ignores
    /// movement in phase 2 and Submit or Cancel answer the prompt.
    /// </summary>
    public bool pauseScreen2P1DuplicateCheck, pauseScreen2P1ResetCheck;
    public bool pauseScreen2P2Active;
    public int pauseScreen2P2SchemeType;
    public GameObject pauseScreen2P2Buttons;
    public int pauseScreen2P2Index;
    public GameObject pauseScreen2P2ButtonsOff;
    public bool pauseScreen2P2ChangeOn;
    public GameObject pauseScreen2P2ButtonChange;
    public Text pauseScreen2P2ButtonChangeText;
    public bool pauseScreen2P2DuplicateCheck, pauseScreen2P2ResetCheck;
    /// <summary>
    /// The clashing actions and their binding indexes stored by
    /// PauseScreen2ButtonChangeDuplicateStart and passed back to InputRemapDuplicateEnd when the
    /// prompt is answered.
    /// </summary>
    public InputAction pauseScreen2DuplicateP1Input, pauseScreen2DuplicateP2Input;
    public int pauseScreen2DuplicateP1Index, pauseScreen2DuplicateP2Index;
    /// <summary>
    /// The opponent row animator highlighted while a duplicate prompt is open.
    /// </summary>
    private Animator pauseScreen2DuplicateAnimator;

    //Change sound settings
    [Header("Pause Screen Sound Settings")]
    public GameObject pauseScreen3;
    /// <summary>
    /// Row on the sound panel: 0 to 2 are the master, music and effects sliders, 3 resets all to
    /// 100 and 4 goes back.
    /// </summary>
    public int pauseScreen3Index;
    /// <summary>
    /// True while a slider row is in adjust mode, where left and right change its volume instead of
    /// up and down moving rows.
    /// </summary>
    public bool pauseScreen3ButtonSelected;
    public Slider pauseScreen3MasterVolumeSlider; public Text pauseScreen3MasterVolumeText1, pauseScreen3MasterVolumeText2;
    public Slider pauseScreen3MusicVolumeSlider; public Text pauseScreen3MusicVolumeText1, pauseScreen3MusicVolumeText2;
    public Slider pauseScreen3SoundsVolumeSlider; public Text pauseScreen3SoundsVolumeText1, pauseScreen3SoundsVolumeText2;
    public Animator[] pauseScreen3Animators;

    //Quit
    [Header("Pause Screen Quit")]
    public GameObject pauseScreen4;
    /// <summary>
    /// 0 is the confirm-quit choice and 1 the cancel choice, as PauseScreen4Button reads it.
    /// </summary>
    public int pauseScreen4Index;
    public Animator[] pauseScreen4Animators;

    [Header("Intro")]
    public GameObject UIBlackoutReverse;
    public Animator UIBlackoutReverseAnimator;
    public GameObject UIBlackoutReverse2;
    public Animator UIBlackoutReverseAnimator2;
    /// <summary>
    /// Value returned by the first character's DoIntro and passed to the second, so the two intros
    /// are timed against each other.
    /// </summary>
    public int introDialogueDelay;
    public GameObject readyGraphic;
    public Animator readyAnimator;
    /// <summary>
    /// These durations are passed to WaitForSeconds, so they are in scaled seconds and stall while
    /// Time.timeScale is 0.
    /// </summary>
    public float readyGraphicFrames;
    public GameObject roundGraphic;
    public Text[] roundGraphicText;
    public Animator roundAnimator;
    public float roundGraphicFrames;
    public GameObject fightGraphic;
    public Animator fightAnimator;
    public float fightGraphicFrames;
    public GameObject P1UIRoundWinGraphics, P2UIRoundWinGraphics;

    //Prefabs
    public GameObject noraPrefab, deirdrePrefab, noraTrainingPrefab;

    //Spawn points
    public GameObject spawnPoints;

    [Header("Battle")]
    //Effects
    //Parry effect
    public Animator parryAnimator;
    /// <summary>
    /// parryTimeLeft counts frames of parry freeze; when it equals parryTimePerfectLighten, Update
    /// removes both tints before the freeze itself ends.
    /// </summary>
    public int parryTimeLeft, parryTimePerfectLighten;

    //Special effect
    [Space(10)]
    public Animator specialAnimator;

    //Super flash
    [Space(10)]
    public Animator superAnimator;

    //Properties for super freeze
    public PlayerNumber superUser;
    /// <summary>
    /// Frames left in a super freeze; after reaching 0 it runs the release step once in Update and
    /// drops to -1, where it rests until the next SuperFreeze.
    /// </summary>
    public int superFreezeTimeLeft;
    /// <summary>
    /// When either flag is true at the end of a super freeze, that character's StartSuper is called
    /// again as time resumes.
    /// </summary>
    public bool p1SuperCheck, p2SuperCheck;


    [Header("Round End")]
    //KO properties
    public GameObject KOGraphic;
    public Animator KOAnimator;
    /// <summary>
    /// Set to 60 and counted down during the KO phase, but the phase ends when the KO and perfect
    /// animations leave their states, not when this reaches zero.
    /// </summary>
    public float KOFramesLeft;

    //Time Over properties
    public GameObject timeOverGraphic;
    public Animator timeOverAnimator;
    /// <summary>
    /// Frames the time-over graphic shows before RoundOverUpdate picks a winner by health.
    /// </summary>
    public int timeOverDuration;

    //Perfect KO properties
    public GameObject perfectGraphic;
    public Animator perfectAnimator;
    /// <summary>
    /// Set to true for both players at each respawn and cleared for the player passed to
    /// BeginHitStop; if either is still true at a single KO, the KO is shown as perfect.
    /// </summary>
    public bool p1PerfectCheck, p2PerfectCheck;

    //Double KO properties
    public GameObject doubleKOGraphic;
    public Animator doubleKOAnimator;
    /// <summary>
    /// Frames the double KO graphic stays up before Blackout.
    /// </summary>
    public float doubleKODuration;

    //KO win pose properties
    public int losingPlayerCount;
    /// <summary>
    /// Set by KOLoseAnimationOver when a losing character's animation has finished.
    /// </summary>
    public bool p1LosePoseOver, p2LosePoseOver;
    /// <summary>
    /// Frames of win pose after a KO or time-over that does not end the match; reaching zero calls
    /// Blackout.
    /// </summary>
    public int KOWinPoseDuration;
    public GameObject UIBlackout;
    public Animator UIBlackoutAnimator;
    public GameObject UIBlackout2;
    public Animator UIBlackoutAnimator2;
    /// <summary>
    /// Set when the player confirms quitting; Blackout and the blackout branch in Update then head
    /// to the main menu instead of another round.
    /// </summary>
    public bool exitTrigger;
    /// <summary>
    /// Letter code passed to gm.RoundEnd: D for a double KO, C for chip damage, S for a super, P
    /// for perfect, and W filled in by RoundwinGraphicsUpdate when nothing else was set.
    /// </summary>
    public string winType;

    [Header("Game End")]
    //GameEnd properties
    public GameObject gameEndGraphic;
    public Text[] gameEndGraphicText;
    /// <summary>
    /// Frames the game end graphic stays up during the final win pose; postGameEndGraphicFrames
    /// adds a wait after the screenshot is taken.
    /// </summary>
    public int gameEndGraphicTimeMax, gameEndGraphicTimeLeft;
    public int postGameEndGraphicFramesMax, postGameEndGraphicFramesLeft;

    [Header("Item Select")]
    public bool itemSelectTrigger;
    public bool itemSelectP1Confirm;
    /// <summary>
    /// Card position each player is on: 0, 1 or 2, or -1 when that player has chosen no card.
    /// </summary>
    public int itemSelectP1Index;
    public bool itemSelectP2Confirm;
    public int itemSelectP2Index;
    private int cardIndex;
    /// <summary>
    /// Frames to wait after any confirm or cancel before both confirmations are checked and
    /// selection ends.
    /// </summary>
    int itemSelectConfirmTimerMax = 20;
    int itemSelectConfirmTimerLeft;
    /// <summary>
    /// True once ItemSelect(false) has run, so Update stops the item timers while the fade-out
    /// still plays.
    /// </summary>
    bool itemSelectOver;
    public bool itemSelectTimerOn;
    /// <summary>
    /// Seconds shown on the card screen; Update takes 1/55 off per frame, so one shown second lasts
    /// 55 frames.
    /// </summary>
    public float itemSelectTimerMax, itemSelectTimerLeft;
    public Text itemSelectTimerText;
    public GameObject[] itemSelectP1Cards;
    public Image[] itemSelectP1CardImages;
    public Animator[] itemSelectP1CardBorders;
    public GameObject itemSelectP1None;
    public Animator itemSelectP1NoneEffect;
    public GameObject[] itemSelectP2Cards;
    public Image[] itemSelectP2CardImages;
    public Animator[] itemSelectP2CardBorders;
    public GameObject itemSelectP2None;
    public Animator itemSelectP2NoneEffect;
    /// <summary>
    /// One sprite per item; an item id indexes both this list and itemSelectNames.
    /// </summary>
    public List<Sprite> itemSelectCardImages;
    public Sprite itemSelectCardEmpty;
    public List<string> itemSelectNames;
    /// <summary>
    /// Names of items each player has taken so far; passed to ItemBuffs every time the character is
    /// spawned.
    /// </summary>
    public List<string> itemSelectP1Items, itemSelectP2Items;
    /// <summary>
    /// Options holds the item ids still in each player's pool; CurrentCards holds the three ids
    /// dealt this round, with -1 for an empty slot.
    /// </summary>
    public List<int> itemSelectP1Options, itemSelectP1CurrentCards,
                        itemSelectP2Options, itemSelectP2CurrentCards;

    //Game Start
    void Start()
    {
        // The scene must hold an object named GameManager; every later setting depends on it.
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();

        //Check if intro
        canIntro = gm.canIntro;
        //Check if ko
        canKO = gm.canKO;

        canItemSelect = gm.canItemSelect;

        //Cameras

        //Find main camera
        bc = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BattleCamera>();

        //Bgs.
        stagesTransform = GameObject.FindGameObjectWithTag("Stages").transform;

        //UI ot
        UI = GameObject.Find("UI");
        UI2 = GameObject.Find("UI2");
        // UI2 children are reached by fixed position, so reordering the UI2 hierarchy changes
        // which object each field gets.
        UIBlackout = UI2.transform.GetChild(12).gameObject;
        UIBlackoutAnimator = UIBlackout.GetComponent<Animator>();
        UIBlackoutReverse = UI2.transform.GetChild(13).gameObject;
        UIBlackoutReverseAnimator = UIBlackoutReverse.GetComponent<Animator>();
        UIBlackout2 = UI2.transform.GetChild(14).gameObject;
        UIBlackoutAnimator2 = UIBlackout2.GetComponent<Animator>();
        UIBlackoutReverse2 = UI2.transform.GetChild(15).gameObject;
        UIBlackoutReverseAnimator2 = UIBlackoutReverse2.GetComponent<Animator>();
        timerTextBox = UI.transform.GetChild(0).GetChild(0).gameObject;
        timerTextScript = UI.transform.GetChild(0).GetComponent<BattleTimer>();
        timerText = timerTextBox.GetComponent<Text>();
        // Starts the clock at the GameManager's round length; a value of -1 is later shown as the
        // infinite symbol and never counted.
        timerCurrent = gm.roundTimerMax;
        // The clock stays hidden until the intro or BlackoutReverse shows it.
        timerTextBox.SetActive(false);

        pageflip = UI2.transform.GetChild(16).GetComponent<Pageflip>();
        pageflipAnimator = pageflip.gameObject.GetComponent<Animator>();
        pageflip.PlayAnimation("");

        // The audio component sits on this object's fourth child and needs the GameManager for its
        // volume values.
        audioMenu = transform.GetChild(3).GetComponent<AudioMenu>();
        audioMenu.Setup(gm);

        //Activate stage
        for (int i = 0; i < stagesTransform.childCount; i++)
        {
            // Only the child at gm.battleStageIndex stays active; with index 2 and four stages,
            // child 2 is on and children 0, 1 and 3 are off.
            if (i == gm.battleStageIndex)
            {
                stagesTransform.GetChild(i).gameObject.SetActive(true);
            } else
            {
                stagesTransform.GetChild(i).gameObject.SetActive(false);
            }
        }

        spawnPoints = GameObject.Find("SpawnPoints");

        P1UIRoundWinGraphics = UI.transform.GetChild(1).GetChild(6).gameObject;
        P2UIRoundWinGraphics = UI.transform.GetChild(2).GetChild(6).gameObject;
        // Needs P1UIRoundWinGraphics and P2UIRoundWinGraphics, which are assigned just above, and
        // the GameManager's win lists from earlier rounds.
        RoundWinGraphicsStart();

        //Intro properties
        readyGraphic = UI2.transform.GetChild(3).gameObject;
        readyAnimator = readyGraphic.GetComponent<Animator>();
        roundGraphic = UI2.transform.GetChild(4).gameObject;
        // Every child of the round graphic gets the same text in RoundStart.
        roundGraphicText = new Text[roundGraphic.transform.childCount];
        for (int i = 0; i < roundGraphicText.Length; i++)
        {
            roundGraphicText[i] = roundGraphic.transform.GetChild(i).GetComponent<Text>();
        }
        roundAnimator = roundGraphic.GetComponent<Animator>();
        fightGraphic = UI2.transform.GetChild(5).gameObject;
        fightAnimator = fightGraphic.GetComponent<Animator>();

        //KO properties
        KOGraphic = UI2.transform.GetChild(6).gameObject;
        KOAnimator = KOGraphic.GetComponent<Animator>();

        //Time over properties
        timeOverGraphic = UI2.transform.GetChild(7).gameObject;
        timeOverAnimator = timeOverGraphic.GetComponent<Animator>();

        //Perfect KO properties
        perfectGraphic = UI2.transform.GetChild(8).gameObject;
        perfectAnimator = perfectGraphic.GetComponent<Animator>();

        //GameEnd properties
        gameEndGraphic = UI2.transform.GetChild(9).gameObject;
        gameEndGraphicText = new Text[gameEndGraphic.transform.childCount];
        for (int i = 0; i < gameEndGraphic.transform.childCount; i++)
        {
            gameEndGraphicText[i] = gameEndGraphic.transform.GetChild(i).GetComponent<Text>();
        }
        gameEndGraphic.SetActive(false);

        //Double KO properties
        doubleKOGraphic = UI2.transform.GetChild(10).gameObject;
        doubleKOAnimator = doubleKOGraphic.GetComponent<Animator>();
        doubleKOGraphic.SetActive(false);

        //Dialogue boxes
        dialogueBoxes = new DialogueBox[3];
        for (int i = 0; i < 3; i++)
        {
            dialogueBoxes[i] = UI2.transform.GetChild(11).GetChild(i).GetComponent<DialogueBox>();
        }
        // All boxes start free.
        dialogueBoxesUsed = new bool[3];

        //Pause Menu properties
        //Bookmarks
        pauseScreen = UI2.transform.GetChild(2).gameObject;
        pauseScreenBookmarkP1 = pauseScreen.transform.GetChild(0).gameObject;
        pauseScreenBookmarkP2 = pauseScreen.transform.GetChild(1).gameObject;
        // The game starts unpaused with the whole pause screen and both bookmarks hidden.
        isPaused = false;
        pauseScreen.SetActive(false);
        pauseScreenBookmarkP1.SetActive(false);
        pauseScreenBookmarkP2.SetActive(false);

        //Command list
        pauseScreen1 = pauseScreen.transform.GetChild(2).gameObject;
        pauseScreen1Name = pauseScreen1.transform.GetChild(1).gameObject.GetComponent<Text>();
        // Boxes are reused as the list scrolls; their count sets how many moves fit on screen.
        pauseScreen1Boxes = new GameObject[pauseScreen1.transform.GetChild(2).childCount];
        for (int i = 0; i < pauseScreen1Boxes.Length; i++)
        {
            pauseScreen1Boxes[i] = pauseScreen1.transform.GetChild(2).GetChild(i).gameObject;
        }
        pauseScreen1UpSymbol = pauseScreen1.transform.GetChild(3).gameObject;
        pauseScreen1DownSymbol = pauseScreen1.transform.GetChild(4).gameObject;
        pauseScreenSticky = pauseScreen1.transform.GetChild(5).gameObject;
        pauseScreenStickyName = pauseScreenSticky.transform.GetChild(0).GetComponent<Text>();
        pauseScreenStickyCost = pauseScreenSticky.transform.GetChild(1).GetComponent<Text>();
        pauseScreenStickyCaption = pauseScreenSticky.transform.GetChild(2).GetComponent<Text>();
        pauseScreenStickyGif = pauseScreenSticky.transform.GetChild(3).GetComponent<Animator>();
        pauseScreen1Footer1 = pauseScreen1.transform.GetChild(6).GetComponent<Text>();
        // The second footer text is a child of the first and gets the same string in
        // PauseScreen1CharacterInfo.
        pauseScreen1Footer2 = pauseScreen1Footer1.transform.GetChild(0).GetComponent<Text>();

        //Button config
        bcm = pauseScreen.transform.GetChild(6).GetComponent<ButtonConfigManager>();
        // The button config manager gets this object and the GameManager before any menu can open
        // it.
        bcm.BattleScreenSetup(gm, this);

        // Button config lists for both players sit side by side, each with an off panel and a
        // change prompt.
        pauseScreen2 = pauseScreen.transform.GetChild(3).gameObject;
        pauseScreen2P1Buttons = pauseScreen2.transform.GetChild(2).gameObject;
        pauseScreen2P2Buttons = pauseScreen2.transform.GetChild(3).gameObject;
        pauseScreen2P1ButtonsOff = pauseScreen2.transform.GetChild(4).gameObject;
        pauseScreen2P2ButtonsOff = pauseScreen2.transform.GetChild(5).gameObject;
        pauseScreen2P1ButtonChange = pauseScreen2.transform.GetChild(6).gameObject;
        pauseScreen2P1ButtonChangeText = pauseScreen2P1ButtonChange.transform.GetChild(0).GetComponent<Text>();
        pauseScreen2P2ButtonChange = pauseScreen2.transform.GetChild(7).gameObject;
        pauseScreen2P2ButtonChangeText = pauseScreen2P2ButtonChange.transform.GetChild(0).GetComponent<Text>();

        //Volume control
        pauseScreen3 = pauseScreen.transform.GetChild(4).gameObject;
        pauseScreen3MasterVolumeSlider = pauseScreen3.transform.GetChild(1).GetChild(1).GetComponent<Slider>();
        pauseScreen3MasterVolumeText1 = pauseScreen3.transform.GetChild(1).GetChild(2).GetComponent<Text>();
        pauseScreen3MasterVolumeText2 = pauseScreen3.transform.GetChild(1).GetChild(2).GetChild(0).GetComponent<Text>();
        pauseScreen3MusicVolumeSlider = pauseScreen3.transform.GetChild(2).GetChild(1).GetComponent<Slider>();
        pauseScreen3MusicVolumeText1 = pauseScreen3.transform.GetChild(2).GetChild(2).GetComponent<Text>();
        pauseScreen3MusicVolumeText2 = pauseScreen3.transform.GetChild(2).GetChild(2).GetChild(0).GetComponent<Text>();
        pauseScreen3SoundsVolumeSlider = pauseScreen3.transform.GetChild(3).GetChild(1).GetComponent<Slider>();
        pauseScreen3SoundsVolumeText1 = pauseScreen3.transform.GetChild(3).GetChild(2).GetComponent<Text>();
        pauseScreen3SoundsVolumeText2 = pauseScreen3.transform.GetChild(3).GetChild(2).GetChild(0).GetComponent<Text>();
        // The array size comes from the child count minus one, but five entries are filled by
        // hand, so the sound panel needs at least six children: three sliders take child 3 of
        // their row, the other two rows child 2.
        pauseScreen3Animators = new Animator[pauseScreen3.transform.childCount - 1];
        pauseScreen3Animators[0] = pauseScreen3.transform.GetChild(1).GetChild(3).GetComponent<Animator>();
        pauseScreen3Animators[1] = pauseScreen3.transform.GetChild(2).GetChild(3).GetComponent<Animator>();
        pauseScreen3Animators[2] = pauseScreen3.transform.GetChild(3).GetChild(3).GetComponent<Animator>();
        pauseScreen3Animators[3] = pauseScreen3.transform.GetChild(4).GetChild(2).GetComponent<Animator>();
        pauseScreen3Animators[4] = pauseScreen3.transform.GetChild(5).GetChild(2).GetComponent<Animator>();
        pauseScreen3.SetActive(false);

        //Quit
        pauseScreen4 = pauseScreen.transform.GetChild(5).gameObject;
        // Two choices on the quit panel: index 0 and index 1 as PauseScreen4Update and
        // PauseScreen4Button read them.
        pauseScreen4Animators = new Animator[2];
        pauseScreen4Animators[0] = pauseScreen4.transform.GetChild(1).GetChild(1).GetComponent<Animator>();
        pauseScreen4Animators[1] = pauseScreen4.transform.GetChild(2).GetChild(1).GetComponent<Animator>();
        pauseScreen4.SetActive(false);

        //Effects
        //Parry
        parryAnimator = GameObject.Find("ParryEffects").GetComponent<Animator>();

        //Special
        specialAnimator = GameObject.Find("SpecialEffect").transform.GetChild(0).
            GetComponent<Animator>();

        //Super
        superAnimator = GameObject.Find("SuperEffects").transform.GetChild(0).GetComponent<Animator>();

        // Each item id from 0 up is added to both players' pools; with four card images both pools
        // gain 0, 1, 2 and 3, appended to anything set in the inspector.
        for (int i = 0; i < itemSelectCardImages.Count; i++)
        {
            itemSelectP1Options.Add(i);
            itemSelectP2Options.Add(i);
        }

        itemSelectTimerText = UIBlackout2.transform.GetChild(1).GetComponent<Text>();
        // Both card arrays are filled in one loop that runs over P1's card count, so the P2 card
        // parent needs at least as many children as P1's.
        itemSelectP1Cards = new GameObject[UIBlackout2.transform.GetChild(2).childCount];
        itemSelectP1CardImages = new Image[itemSelectP1Cards.Length];
        itemSelectP1CardBorders = new Animator[itemSelectP1Cards.Length];
        itemSelectP2Cards = new GameObject[UIBlackout2.transform.GetChild(3).childCount];
        itemSelectP2CardImages = new Image[itemSelectP2Cards.Length];
        itemSelectP2CardBorders = new Animator[itemSelectP2Cards.Length];
        for (int i = 0; i < itemSelectP1Cards.Length; i ++)
        {
            itemSelectP1Cards[i] = UIBlackout2.transform.GetChild(2).GetChild(i).gameObject;
            itemSelectP1CardImages[i] = itemSelectP1Cards[i].GetComponent<Image>();
            itemSelectP1CardBorders[i] = 
                itemSelectP1Cards[i].transform.GetChild(0).GetComponent<Animator>();
            itemSelectP2Cards[i] = UIBlackout2.transform.GetChild(3).GetChild(i).gameObject;
            itemSelectP2CardImages[i] = itemSelectP2Cards[i].GetComponent<Image>();
            itemSelectP2CardBorders[i] =
                itemSelectP2Cards[i].transform.GetChild(0).GetComponent<Animator>();
        }
        itemSelectP1None = UIBlackout2.transform.GetChild(4).GetChild(1).gameObject;
        itemSelectP1NoneEffect = UIBlackout2.transform.GetChild(4).GetChild(0).GetComponent<Animator>();
        itemSelectP2None = UIBlackout2.transform.GetChild(5).GetChild(1).gameObject;
        itemSelectP2NoneEffect = UIBlackout2.transform.GetChild(5).GetChild(0).GetComponent<Animator>();

        // Both item lists are set to the same itemSelectNames instance, and the pools are emptied
        // so Blackout never opens card selection.
        if (allItemsSelected)
        {
            itemSelectP1Items = itemSelectNames;
            itemSelectP1Options = new List<int>();
            itemSelectP2Items = itemSelectNames;
            itemSelectP2Options = new List<int>();
        }

        // Spawns the characters and starts the first fade-in; Update takes over when that
        // animation ends.
        BlackoutReverse();
    }

    // Update is called once per frame
    void Update()
    {
        // The clock runs only once fading, intro and pause are all over; hitstop and parry freezes
        // do not stop it, because they only change Time.timeScale.
        if (timerIsOn && !isInBlackoutReverse && !isInIntro &&
            !isPaused)
        {
            TimerUpdate();
        }

        //Hitstop
        if (hitStopDuration > 0)
        {
            // Update still runs while Time.timeScale is 0, so this counts rendered frames;
            // BeginHitStop with 5 restores normal time on the fifth Update after it.
            hitStopDuration--;
            if (hitStopDuration <= 0)
            {
                Time.timeScale = 1f;
            }
        }

        //Pause screen stuff
        if (pauseScreenFadeTimeLeft > 0)
        {
            // When the fade ends, the bookmark opens with no button highlighted and the bookmark
            // counter starts.
            pauseScreenFadeTimeLeft --;
            if (pauseScreenFadeTimeLeft == 0)
            {
                pauseScreen.GetComponent<Animator>().SetTrigger("EndFade");
                pauseScreen0.SetActive(true);
                pauseScreenBookmarkTimeLeft = pauseScreenBookmarkTimeMax;
                pauseScreen0Animator.SetInteger("currentButton", -1);
                pauseScreen0Animator.SetTrigger("Open");
            }
        }

       else if (pauseScreenBookmarkTimeLeft > 0)
        {
            // Runs only once the fade counter is at zero, because it is the else branch of the
            // fade check.
            print(pauseScreenBookmarkTimeLeft);
            pauseScreenBookmarkTimeLeft--;
            if (pauseScreenBookmarkTimeLeft == 0)
            {
                // Selecting the first button and calling ControllerPauseNav with no movement sets
                // the description text without playing the navigate sound.
                pauseScreen0Index = 0;
                pauseScreen0Animator.SetInteger("currentButton", 0);
                EventSystem.current.SetSelectedGameObject(pauseScreen0Buttons[pauseScreen0Index]);
                ControllerPauseNav(0, 0, 0);
            }
        }

        //Parry freeze
        if (parryTimeLeft > 0)
        {
            // Perfect parries last 12 frames and normal ones 6; with parryTimePerfectLighten at 6,
            // tints clear six frames into a perfect parry and time resumes after twelve.
            parryTimeLeft--;
            if (parryTimeLeft == parryTimePerfectLighten)
            {
                P1.ParryTintChange(false);
                P2.ParryTintChange(false);
            }
            // Only the false flag matters when turning the freeze off; the player argument is not
            // used on that path.
            if (parryTimeLeft <= 0)
            {
                ParryFreeze(PlayerNumber.P1, false);
            }
        }

        //Super freeze
        if (superFreezeTimeLeft > 0)
        {
            // With a length of 30, the counter reaches 0 after 30 frames, the release branch runs
            // on frame 31 and leaves the counter at -1.
            superFreezeTimeLeft--;
        } else if (superFreezeTimeLeft == 0)
        {
            // Dropping to -1 first keeps this release block from running again on the next frame.
            superFreezeTimeLeft--;
            Time.timeScale = 1f;
            P1.canUseSuper = true;
            P2.canUseSuper = true;
            if (p1SuperCheck)
            {
                P1.StartSuper();
            }
            if (p2SuperCheck)
            {
                P2.StartSuper();
            }
        }


        //UI
        if (isInBlackoutReverse && (gm.currentRoundNum == 1 ?
            !UIBlackoutReverseAnimator.GetCurrentAnimatorStateInfo(0).IsName("BlackoutReverse") :
            UIBlackoutReverseAnimator2.GetCurrentAnimatorStateInfo(0).IsName("BattleFadeOut_Done")))
        {
            // Round 1 waits for the first reverse animator to leave its BlackoutReverse state;
            // later rounds wait for the second one to reach BattleFadeOut_Done. After this block
            // gm.mostRecentWin is reset, which Intro has already read because StartCoroutine runs
            // Intro's first step before returning.
            isInBlackoutReverse = false;
            if (canIntro)
            {
                // Round 1 runs the full intro, other rounds only the round and fight graphics.
                if (gm.currentRoundNum == 1)
                {
                    canIntroDefault = true;
                    StartCoroutine(Intro());
                }
                else {
                    StartCoroutine(RoundStart());
                }
                // The clock display gets the current time before the round begins.
                timerTextScript.Setup(timerCurrent);
            }
            else {
                // Without an intro, regeneration and control start at once.
                P1.canRegenST = true;
                P1.canRegenMP = true;
                P2.canRegenST = true;
                P2.canRegenMP = true;
                P1.isControllable = true;
                P2.isControllable = true;
                timerTextScript.Setup(timerCurrent);
            }
            //Mostrecentwin
            gm.mostRecentWin = 0;
        }
        else if (isInBlackout &&
            (pageflipAnimator.GetCurrentAnimatorStateInfo(0).IsName(
            "pageflipBlank") ||
            UIBlackoutAnimator2.GetCurrentAnimatorStateInfo(0).IsName(
            "BattleFadeIn_Done") ||
            UIBlackoutAnimator2.GetCurrentAnimatorStateInfo(0).IsName(
            "BattleFadeIn_ItemMenu_1")))
        {
            // Order matters: quitting wins over game end, which wins over item selection;
            // everything else starts the next round.
            if (exitTrigger)
            {
                // Meter values are set before the main menu scene loads.
                gm.PlayerMeterUpdate(100, 100);
                gm.LoadNewScene("MainMenu");
            }
            else if (isInGameEnd)
            {
                // The match is over and the results scene follows.
                gm.LoadNewScene("Results");
            }
            //round over blackout others
            else if (itemSelectTrigger)
            {
                // Time is restored because a KO or freeze may have left it at 0; the characters
                // are hidden but not yet destroyed at this point.
                Time.timeScale = 1f;
                isInBlackout = false;
                itemSelectTrigger = false;
                ItemSelect();
            }
           else
            {
                // The characters were destroyed in Blackout, so BlackoutReverse spawns new ones
                // for the next round.
                Time.timeScale = 1f;
                P1.ResetHealthBarShine();
                P2.ResetHealthBarShine();
                isInBlackout = false;
                // KOs are possible again once the new round is being set up.
                canKO = true;
                UIBlackout.SetActive(false);
                UIBlackout2.SetActive(false);
                timerTextBox.SetActive(false);
                BlackoutReverse();
            }
        }
        else if (isInItemSelect &&
            UIBlackoutAnimator2.GetCurrentAnimatorStateInfo(0).IsName(
            "BattleFadeIn_Done"))
        {
            // Reached after ItemSelect(false) fires the itemMenuOver trigger and the second
            // blackout animator reaches BattleFadeIn_Done; the old characters were destroyed in
            // ItemSelect.
            isInItemSelect = false;
            P1.ResetHealthBarShine();
            P2.ResetHealthBarShine();
            canKO = true;
            UIBlackout2.SetActive(false);
            timerTextBox.SetActive(false);
            // Respawns both characters with any newly chosen items applied through ItemBuffs.
            BlackoutReverse();
        }

        //Round Over
        if (isInRoundOver)
        {
            // Runs the round-end counters every frame; KOCheck and TimerUpdate start the round-end
            // state.
            RoundOverUpdate();
        }

        //ItemSelect
        if (isInItemSelect && !itemSelectOver)
        {
            //Time
            if (itemSelectTimerOn)
            {
                // With itemSelectTimerMax at 10, the display reaches 0 after 550 frames;
                // Mathf.Ceil keeps showing 10 until the first full 55 frames pass.
                itemSelectTimerLeft -= (1f/55f);
                itemSelectTimerText.text = Mathf.Ceil(itemSelectTimerLeft).ToString();
                // The timeout is held back while a confirm countdown is still running.
                if (itemSelectTimerLeft <= 0 && itemSelectConfirmTimerLeft == 0)
                {
                    ItemSelect(false);
                }
            }

            // A confirm or cancel restarts this 20-frame countdown, and selection ends only if
            // both players are confirmed when it runs out.
            if (itemSelectConfirmTimerLeft > 0)
            {
                itemSelectConfirmTimerLeft--;
                if (itemSelectConfirmTimerLeft == 0)
                {
                    if (itemSelectP1Confirm && itemSelectP2Confirm)
                    {
                        ItemSelect(false);
                    }
                }
            }
        }
    }

    //Timer Stuff
    void TimerUpdate()
    {
        // The clock drops a fixed 0.02 per Update call rather than by frame time, so it loses one
        // whole unit every 50 frames.
        timerCurrent -= 0.02f;
        // Rounded up for display: from 99.00, one frame gives 98.98 and still shows 99; after 50
        // frames it shows 98.
        timerText.text = Mathf.Ceil(timerCurrent).ToString();
        timerTextScript.UpdateAnimator(timerCurrent);

        // Below 10 the low-time animation is switched on.
        if (timerCurrent <= 10)
        {
            timerTextBox.GetComponent<Animator>().SetBool("isLowTimer", true);
            // Time over is only raised if no KO or double KO has already begun.
            if (timerCurrent <= 0 && !isInDoubleKO && !isInKO && !isInPerfect)
            {
                timerIsOn = false;
                timerTextBox.SetActive(false);
                isInTimeOver = true;
                isInRoundOver = true;
                timeOverGraphic.SetActive(true);
                // The time-over graphic stays up for 60 Update frames while game time is frozen.
                timeOverDuration = 60;
                Time.timeScale = 0f;
            }
        }
    }

    //Pause
    public void BeginHitStop(PlayerNumber playerNumber, int hitStop)
    {
        // The player passed here loses their perfect flag for this round.
        if (playerNumber == PlayerNumber.P1)
        {
            p1PerfectCheck = false;
        }
        else
        {
            p2PerfectCheck = false;
        }
        // A second call while one hitstop is running replaces the remaining frames rather than
        // adding to them.
        Time.timeScale = 0f;
        hitStopDuration = hitStop;
    }

    //PAUSE STUFFFF

    public void Pause(PlayerNumber playerNum = PlayerNumber.P1)
    {
        // Each call flips between paused and unpaused; the clock text is hidden while the menu is
        // up.
        isPaused = !isPaused;
        pauseScreen.SetActive(isPaused);
        // Sub-panels are closed on both opening and closing so the menu always starts at the main
        // bookmark.
        timerTextBox.SetActive(!isPaused);
        pauseScreen1.SetActive(false);
        pauseScreen2.SetActive(false);
        // Both characters lose control while paused and get it back on resume.
        P1.isControllable = !isPaused;
        P2.isControllable = !isPaused;
        if (isPaused)
        {
            // The screenshot waits for the end of the frame, which still happens while time is
            // frozen, so the last gameplay frame is kept for a later page flip.
            StartCoroutine(Screenshot());
            Time.timeScale = 0f;
            // Only the pausing player's input switches to a menu map; each player has their own
            // bookmark and description text.
            if (playerNum == PlayerNumber.P1)
            {
                pauseScreenPlayer = P1;
                p1PlayerInput.SwitchCurrentActionMap("Menu");
                pauseScreen0 = pauseScreenBookmarkP1;
                pauseScreen0Animator = pauseScreenBookmarkP1.GetComponent<Animator>();
                pauseScreen0Description = pauseScreenBookmarkP1.transform.GetChild(2).GetComponent<Text>();
            }
            else
            {
                pauseScreenPlayer = P2;
                p2PlayerInput.SwitchCurrentActionMap("Menu2");
                pauseScreen0 = pauseScreenBookmarkP2;
                pauseScreen0Animator = pauseScreenBookmarkP2.GetComponent<Animator>();
                pauseScreen0Description = pauseScreenBookmarkP2.transform.GetChild(2).GetComponent<Text>();
            }
            // Main buttons are read from the chosen bookmark's second child every time the menu
            // opens.
            pauseScreen0Buttons = new GameObject[pauseScreen0.transform.GetChild(1).childCount];
            for (int i = 0; i < pauseScreen0.transform.GetChild(1).childCount; i++)
            {
                pauseScreen0Buttons[i] = pauseScreen0.transform.GetChild(1).GetChild(i).gameObject;
            }
            // -1 blocks navigation until the fade and bookmark counters finish.
            pauseScreen0Index = -1;
            pauseScreen.GetComponent<Animator>().SetTrigger("FadeIn");
            // Update counts this fade down before opening the bookmark.
            pauseScreenFadeTimeLeft = pauseScreenFadeTimeMax;
        }
        else {
            // Both players return to their gameplay maps whoever paused.
            Time.timeScale = 1f;
            p1PlayerInput.SwitchCurrentActionMap("Gameplay");
            p2PlayerInput.SwitchCurrentActionMap("Gameplay2");
            pauseScreen0Index = -1;
            pauseScreen0.SetActive(false);
        }
    }

    /// <summary>
    /// Sends stick input to the panel named by pauseScreenPhase. On the main buttons y is
    /// subtracted, so pushing up moves toward index 0, and the index wraps: with five buttons,
    /// pushing up from 0 gives -1 and lands on 4. The navigate sound plays only when y moved the
    /// cursor there.
    /// </summary>
    public void ControllerPauseNav(int playerNum, float x = 0, float y = 0)
    {
        //pauseScreen0
        if (pauseScreenPhase == 0 && pauseScreen0Index >= 0)
        {
            // Ignored until the bookmark counter has set the index to 0.
            pauseScreen0Index -= (int)y;
            if (pauseScreen0Index < 0)
            {
                pauseScreen0Index = pauseScreen0Buttons.Length - 1;
            } else if (pauseScreen0Index >= pauseScreen0Buttons.Length)
            {
                pauseScreen0Index = 0;
            }
            // The EventSystem selection follows the index so ControllerSubmit can invoke the right
            // button.
            EventSystem.current.SetSelectedGameObject(pauseScreen0Buttons[pauseScreen0Index]);
            switch (pauseScreen0Index)
            {
                case 0:
                    pauseScreen0Description.text = "Resume the game";
                    break;
                case 1:
                    pauseScreen0Description.text = "Check your movelist";
                    break;
                case 2:
                    pauseScreen0Description.text = "Change your controller settings";
                    break;
                case 3:
                    pauseScreen0Description.text = "Change your sound settings";
                    break;
                case 4:
                    pauseScreen0Description.text = "Go back to the main menu";
                    break;
                default:
                    pauseScreen0Description.text = "";
                    break;
            }
            // A call with no vertical movement only refreshes the description.
            if (y != 0)
            {
                audioMenu.PlaySFX("Navigate");
            }
        }
        //pauseScreen1
        else if (pauseScreenPhase == 1)
        {
            // The movelist only responds to vertical input.
            if (y != 0)
            {
                PauseScreen1Update(x, y);
                audioMenu.PlaySFX("Navigate");
            }
        }
        //pauseScreen2
        else if (pauseScreenPhase == 2 &&
            !pauseScreen2P1DuplicateCheck && !pauseScreen2P2DuplicateCheck &&
        !pauseScreen2P1ResetCheck && !pauseScreen2P2ResetCheck)
        {
            // Movement in the button config is ignored while any duplicate or reset prompt is
            // open.
            PauseScreen2Navigate(playerNum, x, y);
            audioMenu.PlaySFX("Navigate");
        }
        //pauseScreen3
        else if (pauseScreenPhase == 3)
        {
            PauseScreen3Update(x, y);
            audioMenu.PlaySFX("Navigate");
        }
        //pauseScreen4
        else if (pauseScreenPhase == 4)
        {
            // The quit panel toggles between its two choices on any y value.
            PauseScreen4Update(y);
            // The sound is played only when there was no horizontal input.
            if (x == 0)
            {
                audioMenu.PlaySFX("Navigate");
            }
        }
    }

    /// <summary>
    /// Maps a main-menu button index to its panel; index 0 resumes by toggling Pause.
    /// </summary>
    public void PauseScreenButton(int i)
    {
        // Indexes 4 and 5 both open the quit panel.
        switch (i)
        {
            case 0:
                Pause();
                break;

            case 1:
                PauseScreen1(true);
                break;

            case 2:
                PauseScreen2(true);
                break;

            case 3:
                PauseScreen3();
                break;

            case 4:
                PauseScreen4();
                break;

            case 5:
                PauseScreen4();
                break;

            default: break;
        }
    }

    //Command List
    public void PauseScreen1(bool onOrOff)
    {
        // Opening always starts on the pausing player's own movelist.
        pauseScreen1.SetActive(onOrOff);
        if (onOrOff)
        {
            pauseScreenPhase = 1;
            // Loading the movelist also resets scroll and selection.
            pauseScreen1Character = true;
            PauseScreen1CharacterInfo(pauseScreenPlayer.name);
            PauseScreen1Update();
            EventSystem.current.SetSelectedGameObject(pauseScreen1Boxes[0]);
        } else
        {
            // Closing hands selection back to the main button that opened the panel.
            pauseScreenPhase = 0;
            EventSystem.current.SetSelectedGameObject(pauseScreen0Buttons[pauseScreen0Index]);
        }
    }

    /// <summary>
    /// Rebuilds the footer and reloads the move lists for one character. Moves come from a text
    /// file in streaming assets named after the character, split on the platform newline, so the
    /// file's line endings must match it.
    /// </summary>
    public void PauseScreen1CharacterInfo(string characterName)
    {
        pauseScreen1Index = 0;
        pauseScreen1Row = 0;
        pauseScreen1Name.text = characterName;
        // The footer names the button bound to Select for this player's scheme, and the name of
        // the list that pressing it switches to.
        if (pauseScreenPlayer.playerNumber == PlayerNumber.P1)
        {
            pauseScreen1Footer1.text = "Press " + InputControlPath.ToHumanReadableString(
                p1PlayerInput.actions["Select"].bindings[pauseScreen2P1SchemeType].effectivePath,
                InputControlPath.HumanReadableStringOptions.OmitDevice) + " to see ";
            pauseScreen1Footer2.text = "Press " + InputControlPath.ToHumanReadableString(
                p1PlayerInput.actions["Select"].bindings[pauseScreen2P1SchemeType].effectivePath,
                InputControlPath.HumanReadableStringOptions.OmitDevice) + " to see ";
            // When the own list is showing, the footer points to the opponent's list, and the
            // reverse.
            if (pauseScreen1Character)
            {
                pauseScreen1Footer1.text += pauseScreenPlayer.otherPlayer.name + "'s movelist";
                pauseScreen1Footer2.text += pauseScreenPlayer.otherPlayer.name + "'s movelist";
            } else
            {
                pauseScreen1Footer1.text += pauseScreenPlayer.name + "'s movelist";
                pauseScreen1Footer2.text += pauseScreenPlayer.name + "'s movelist";
            }
        } else
        {
            pauseScreen1Footer1.text = "Press " + InputControlPath.ToHumanReadableString(
                p2PlayerInput.actions["Select"].bindings[pauseScreen2P2SchemeType].effectivePath,
                InputControlPath.HumanReadableStringOptions.OmitDevice) + " to see ";
            pauseScreen1Footer2.text = "Press " + InputControlPath.ToHumanReadableString(
                p2PlayerInput.actions["Select"].bindings[pauseScreen2P2SchemeType].effectivePath,
                InputControlPath.HumanReadableStringOptions.OmitDevice) + " to see ";
            if (pauseScreen1Character)
            {
                pauseScreen1Footer1.text += pauseScreenPlayer.otherPlayer.name + "'s movelist";
                pauseScreen1Footer2.text += pauseScreenPlayer.otherPlayer.name + "'s movelist";
            }
            else
            {
                pauseScreen1Footer1.text += pauseScreenPlayer.name + "'s movelist";
                pauseScreen1Footer2.text += pauseScreenPlayer.name + "'s movelist";
            }
        }
        // All parallel lists are rebuilt from scratch on every load.
        pauseScreen1Moves = new List<string>();
        pauseScreen1MoveTypes = new List<CommandListMoveTypes>();
        pauseScreen1MoveCostsMP = new List<int>();
        pauseScreen1MoveCostsST = new List<int>();
        pauseScreen1MoveCostsSuper = new List<int>();
        pauseScreen1MoveInputs = new List<string>();
        pauseScreen1MoveCaptions = new List<string>();
        // A missing file or unreadable text stops this method with an exception before the lists
        // are filled.
        readWriteLines = System.IO.File.ReadAllText(Application.streamingAssetsPath + "/PauseScreenDemo_" + 
            characterName + ".txt").Split(System.Environment.NewLine);
        for (int i = 0; i < (readWriteLines.Length - 9) / 8; i++)
        {
            // Per move, offsets 0 to 6 hold name, type, MP cost, ST cost, super cost, input and
            // caption; offset 7 is not read. A type that is not a CommandListMoveTypes name, or a
            // cost that is not an integer, throws.
            pauseScreen1Moves.Add(readWriteLines[10 + (8 * i)]);
            pauseScreen1MoveTypes.Add(System.Enum.Parse<CommandListMoveTypes>(readWriteLines[11 + (8 * i)]));
            pauseScreen1MoveCostsMP.Add(int.Parse(readWriteLines[12 + (8 * i)]));
            pauseScreen1MoveCostsST.Add(int.Parse(readWriteLines[13 + (8 * i)]));
            pauseScreen1MoveCostsSuper.Add(int.Parse(readWriteLines[14 + (8 * i)]));
            pauseScreen1MoveInputs.Add(readWriteLines[15 + (8 * i)]);
            pauseScreen1MoveCaptions.Add(readWriteLines[16 + (8 * i)]);
        }
        // The animated preview is switched to the character by a trigger of the same name.
        pauseScreenStickyGif.SetTrigger(characterName);
        PauseScreen1Update();
    }

    public void PauseScreen1MovelistUpdate(string characterName)
    {

    }

    /// <summary>
    /// Moves the movelist cursor and redraws the visible boxes. The cursor stays one box away from
    /// either edge while more moves remain beyond it: with 5 boxes and 8 moves at row 0 and index
    /// 3, pressing down makes the index 4, the last box, so it is put back to 3 and the row becomes
    /// 1.
    /// </summary>
    public void PauseScreen1Update(float x = 0, float y = 0)
    {
        // Subtracting y makes up move toward the top of the list.
        pauseScreen1Index -= (int)y;

        //Scrolling
        if (pauseScreen1Index < 0)
        {
            // Going above the first move wraps to the last: if all moves fit, the cursor lands on
            // the last move; otherwise the list scrolls so the last move fills the bottom box.
            if (pauseScreen1Boxes.Length > pauseScreen1Moves.Count)
            {
                pauseScreen1Index = pauseScreen1Moves.Count - 1;
            } else
            {
                pauseScreen1Row = pauseScreen1Moves.Count - pauseScreen1Boxes.Length;
                pauseScreen1Index = pauseScreen1Boxes.Length - 1;
            }
            
        }
        else if (pauseScreen1Index == 0 && pauseScreen1Row > 0)
        {
            // At the top box with moves hidden above, the list scrolls up and the cursor stays on
            // the second box.
            pauseScreen1Index = 1;
            pauseScreen1Row--;
            print("Scroll up");
        }
        else if (pauseScreen1Index == pauseScreen1Boxes.Length - 1 
            && pauseScreen1Index + pauseScreen1Row < pauseScreen1Moves.Count - 1)
        {
            // At the bottom box with moves still below, the list scrolls down and the cursor stays
            // on the second-to-last box.
            print("Scroll down");
            pauseScreen1Index--;
            pauseScreen1Row++;
        }
        else if (pauseScreen1Index + pauseScreen1Row >= pauseScreen1Moves.Count)
        {
            // Going past the last move wraps back to the top of the list.
            pauseScreen1Index = 0;
            pauseScreen1Row = 0;
        }
        // The up arrow shows whenever the list is scrolled.
        pauseScreen1UpSymbol.SetActive(pauseScreen1Row > 0);
        // The down arrow shows only when moves remain below the last visible box.
        pauseScreen1DownSymbol.SetActive(pauseScreen1Moves.Count >= pauseScreen1Boxes.Length && pauseScreen1Boxes.Length + pauseScreen1Row < pauseScreen1Moves.Count);

        // Boxes past the number of moves are hidden, so short lists leave empty slots.
        for (int i = 0; i < pauseScreen1Boxes.Length; i ++)
        {
            if (i >= pauseScreen1Moves.Count)
            {
                pauseScreen1Boxes[i].SetActive(false);
            } else
            {
                pauseScreen1Boxes[i].SetActive(true);
                // Each box shows the move at its position plus the scroll offset.
                pauseScreen1Boxes[i].transform.GetChild(1).gameObject.GetComponent<Text>().text =
                    pauseScreen1Moves[i + pauseScreen1Row];
                pauseScreen1Boxes[i].transform.GetChild(2).gameObject.GetComponent<Text>().text =
                    pauseScreen1MoveInputs[i + pauseScreen1Row];
                // The box style is set by a trigger named after the move type.
                switch (pauseScreen1MoveTypes[i + pauseScreen1Row])
                {
                    case CommandListMoveTypes.UniversalAttack:
                        pauseScreen1Boxes[i].transform.GetChild(0).GetComponent<Animator>().
                            SetTrigger("universalAttack");
                        break;
                    case CommandListMoveTypes.CommandNormal:
                        pauseScreen1Boxes[i].transform.GetChild(0).GetComponent<Animator>().
                            SetTrigger("commandNormal");
                        break;
                    case CommandListMoveTypes.SpecialMove:
                        pauseScreen1Boxes[i].transform.GetChild(0).GetComponent<Animator>().
                            SetTrigger("specialMove");
                        break;
                    case CommandListMoveTypes.Super:
                        pauseScreen1Boxes[i].transform.GetChild(0).GetComponent<Animator>().
                            SetTrigger("super");
                        break;
                }
                // Only the box at the cursor is drawn as selected.
                pauseScreen1Boxes[i].transform.GetChild(0).GetComponent<Animator>().SetBool("selected", (i == pauseScreen1Index));
            }
        }

        //Sticky
        pauseScreenStickyName.text = pauseScreen1Moves[pauseScreen1Index + pauseScreen1Row];
        // The side panel shows the selected move's name, MP cost and caption, and tells the
        // preview which move index to play.
        pauseScreenStickyCost.text = "Requires: " + pauseScreen1MoveCostsMP[pauseScreen1Index + pauseScreen1Row] + "MP";
        pauseScreenStickyCaption.text = pauseScreen1MoveCaptions[pauseScreen1Index + pauseScreen1Row];
        pauseScreenStickyGif.SetInteger("moveIndex", pauseScreen1Index + pauseScreen1Row);

        // EventSystem selection follows the cursor box.
        EventSystem.current.SetSelectedGameObject(pauseScreen1Boxes[pauseScreen1Index]);
    }

    //Change sound settings
    public void PauseScreen3(bool onOrOff = true)
    {
        // Opening starts on the first slider.
        pauseScreen3.SetActive(onOrOff);
        if (onOrOff)
        {
            pauseScreenPhase = 3;
            // The index is reset to row 0 every time the panel opens.
            pauseScreen3Index = 0;
            PauseScreen3Update();
        }
        else {
            pauseScreenPhase = 0;
            EventSystem.current.SetSelectedGameObject(pauseScreen0Buttons[pauseScreen0Index]);
        }
    }
    /// <summary>
    /// Outside adjust mode, y moves between the five rows with wrapping; in adjust mode, x changes
    /// the selected volume in steps of 10. After either, all three sliders and labels are redrawn
    /// from the GameManager values.
    /// </summary>
    public void PauseScreen3Update(float x = 0, float y = 0)
    {
        // Adjust mode is entered and left through PauseScreen3Button.
        if (!pauseScreen3ButtonSelected)
        {
            if (y != 0)
            {
                // Subtracting y makes up move toward row 0; from row 4, moving down wraps to 0,
                // and from row 0, up wraps to 4.
                pauseScreen3Index -= (int)y;
                if (pauseScreen3Index > pauseScreen3Animators.Length - 1)
                {
                    pauseScreen3Index = 0;
                }
                else if (pauseScreen3Index == -1)
                {
                    pauseScreen3Index = pauseScreen3Animators.Length - 1;
                }
            }
            // Selects the child at the row number as the EventSystem target.
            EventSystem.current.SetSelectedGameObject(pauseScreen3.transform.GetChild(pauseScreen3Index).gameObject);
            // All rows go to phase 0, then the current one to phase 1 as the highlight.
            for (int i = 0; i < pauseScreen3Animators.Length; i++)
            {
                pauseScreen3Animators[i].SetInteger("phase", 0);
            }
            pauseScreen3Animators[pauseScreen3Index].SetInteger("phase", 1);
        }
        else {
            // Volumes wrap rather than clamp: 100 plus 10 goes to 0, and 0 minus 10 goes to 100.
            switch (pauseScreen3Index)
            {
                case 0:
                    // x is cast to int, so only whole stick values move the volume.
                    gm.masterVolume += (int)x * 10;
                    if (gm.masterVolume > 100)
                    {
                        gm.masterVolume = 0;
                    } else if (gm.masterVolume < 0)
                    {
                        gm.masterVolume = 100;
                    }
                    audioMenu.VolumeUpdate("Master");
                    break;

                case 1:
                    gm.musicVolume += (int)x * 10;
                    if (gm.musicVolume > 100)
                    {
                        gm.musicVolume = 0;
                    }
                    else if (gm.musicVolume < 0)
                    {
                        gm.musicVolume = 100;
                    }
                    audioMenu.VolumeUpdate("Music");
                    break;

                case 2:
                    gm.soundEffectVolume += (int)x * 10;
                    if (gm.soundEffectVolume > 100)
                    {
                        gm.soundEffectVolume = 0;
                    }
                    else if (gm.soundEffectVolume < 0)
                    {
                        gm.soundEffectVolume = 100;
                    }
                    audioMenu.VolumeUpdate("SoundEffects");
                    break;
            }
        }

        // Both labels of a slider show the same percentage; the second turns yellow at 100.
        pauseScreen3MasterVolumeSlider.value = gm.masterVolume;
        pauseScreen3MasterVolumeText1.text = gm.masterVolume.ToString() + "%";
        pauseScreen3MasterVolumeText2.text = gm.masterVolume.ToString() + "%";

        // Full volume is marked by the colour of the second label.
        if (gm.masterVolume == 100)
        {
            pauseScreen3MasterVolumeText2.color = Color.yellow;
        }
        else
        {
            pauseScreen3MasterVolumeText2.color = Color.white;
        }

        pauseScreen3MusicVolumeSlider.value = gm.musicVolume;
        pauseScreen3MusicVolumeText1.text = gm.musicVolume.ToString() + "%";
        pauseScreen3MusicVolumeText2.text = gm.musicVolume.ToString() + "%";

        if (gm.musicVolume == 100)
        {
            pauseScreen3MusicVolumeText2.color = Color.yellow;
        }
        else
        {
            pauseScreen3MusicVolumeText2.color = Color.white;
        }

        pauseScreen3SoundsVolumeSlider.value = gm.soundEffectVolume;
        pauseScreen3SoundsVolumeText1.text = gm.soundEffectVolume.ToString() + "%";
        pauseScreen3SoundsVolumeText2.text = gm.soundEffectVolume.ToString() + "%";

        if (gm.soundEffectVolume == 100)
        {
            pauseScreen3SoundsVolumeText2.color = Color.yellow;
        }
        else
        {
            pauseScreen3SoundsVolumeText2.color = Color.white;
        }
    }
    /// <summary>
    /// On rows 3 and 4 a press acts at once; on a slider row it enters adjust mode, and the next
    /// press leaves it and writes the settings through the GameManager.
    /// </summary>
    public void PauseScreen3Button()
    {
        if (!pauseScreen3ButtonSelected)
        {
            switch (pauseScreen3Index)
            {
                // Row 3 sets all three volumes to 100 and redraws.
                case (3):
                    gm.masterVolume = 100;
                    gm.musicVolume = 100;
                    gm.soundEffectVolume = 100;
                    PauseScreen3Update();
                    break;

                // Row 4 closes the panel.
                case (4):
                    PauseScreen3(false);
                    break;

                // Phase 2 marks the slider as being adjusted.
                default:
                    pauseScreen3Animators[pauseScreen3Index].SetInteger("phase", 2);
                    pauseScreen3ButtonSelected = true;
                    break;
            }
            // Redraws the highlight and labels after any of the three cases.
            PauseScreen3Update();
        } else
        {
            // Leaving adjust mode drops the highlight back to phase 1 and saves.
            pauseScreen3ButtonSelected = false;
            pauseScreen3Animators[pauseScreen3Index].SetInteger("phase", 1);
            // Only this path writes the settings, so values change in memory while adjusting and
            // are saved when the slider is released.
            gm.WriteGameSettings();
        }
    }

    //Quit
    public void PauseScreen4(bool onOrOff = true)
    {
        // The quit panel replaces the bookmark while it is open.
        pauseScreen4.SetActive(onOrOff);
        // The bookmark is hidden while the quit panel is open and shown again on close.
        pauseScreen0.SetActive(!onOrOff);
        if (onOrOff)
        {
            pauseScreenPhase = 4;
            PauseScreen4Update();
        }
        else {
            pauseScreenPhase = 0;
            EventSystem.current.SetSelectedGameObject(pauseScreen0Buttons[pauseScreen0Index]);
        }
    }

    /// <summary>
    /// Keeps the index at 0 or 1 and highlights that choice.
    /// </summary>
    public void PauseScreen4Update(float y = 0)
    {
        // Unlike the other panels, y is added here; with two choices any move toggles: 0 + 1 gives
        // 1, 1 + 1 gives 2 which becomes 0, and 0 - 1 gives -1 which becomes 1.
        pauseScreen4Index += (int)y;
        // 0 and 2 both mean the first choice, anything else the second.
        if (pauseScreen4Index == 0 || pauseScreen4Index == 2)
        {
            pauseScreen4Animators[0].SetInteger("phase", 1);
            pauseScreen4Animators[1].SetInteger("phase", 0);
            pauseScreen4Index = 0;
        }
        else
        {
            pauseScreen4Animators[0].SetInteger("phase", 0);
            pauseScreen4Animators[1].SetInteger("phase", 1);
            pauseScreen4Index = 1;
        }
    }

    /// <summary>
    /// Index 1 backs out; index 0 resets the match state in the GameManager and leaves the battle.
    /// </summary>
    public void PauseScreen4Button()
    {
        if (pauseScreen4Index == 1)
        {
            PauseScreen4(false);
        }
        else
        {
            // Round number and both win lists are cleared before leaving so a new match starts
            // fresh.
            gm.currentRoundNum = 1;
            gm.p1RoundWins = new List<string>();
            gm.p2RoundWins = new List<string>();

            // Blackout sees exitTrigger and runs the page flip; Update then loads the main menu
            // when it finishes.
            exitTrigger = true;
            // Blackout uses currentCapture, taken when the pause menu opened.
            Blackout();
        }
    }

    //Pageflip
    //Get a screenshot incase we quit
    public IEnumerator Screenshot()
    {
        // ReadPixels needs the frame to be fully rendered, so the capture waits for the end of the
        // frame.
        yield return new WaitForEndOfFrame();
        if (currentCapture != null)
        {
            // The previous capture is destroyed so a new texture does not leave the old one in
            // memory.
            Destroy(currentCapture);
        }
        // The texture matches the current screen size, with no mipmaps.
        currentCapture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // Copies the whole screen into the texture; Apply then uploads it so it can be drawn.
        currentCapture.ReadPixels(new Rect(0,0, Screen.width, Screen.height), 0, 0, false);
        currentCapture.Apply();
    }

    //Controller stuff
    //Bring up button config
    public void PauseScreen2(bool onOrOff)
    {
        // The button config manager is told whether P1 opened the menu.
        bcm.ButtonConfig(onOrOff, pauseScreenPlayer == P1);
        if (onOrOff)
        {
           pauseScreenPhase = 2;
        }
        else {
            // On close, the player who did not pause goes back to their gameplay map; the pausing
            // player keeps the menu map until Pause resumes the game.
            pauseScreenPhase = 0;
            // P1 pausing means P2 goes back to Gameplay2, and the reverse.
            if (pauseScreenPlayer == P1)
            {
                p2PlayerInput.SwitchCurrentActionMap("Gameplay2");
            }
            else {
                p1PlayerInput.SwitchCurrentActionMap("Gameplay");
            }
        }
    }
    /// <summary>
    /// Only the player who opened the pause menu can close button config and resume in one step.
    /// </summary>
    public void PauseScreen2Unpause(int playerNum)//GM
    {
        // playerNum 1 or 2 is matched against the pausing character.
        if ((playerNum == 1 && P1 == pauseScreenPlayer) ||
            (playerNum == 2 && P2 == pauseScreenPlayer))
        {
            PauseScreen2(false);
            Pause();
        }
    }

    /// <summary>
    /// Syncs each player's button list to their active flag: an active list is shown with its
    /// highlighted row in phase 1, an inactive one is hidden and its index reset to -1. The off
    /// panel shows for whichever player is inactive.
    /// </summary>
    public void PauseScreen2Update()
    {
        if (pauseScreen2P1Active)
        {
            // Opening a list starts the cursor on row 0.
            if (pauseScreen2P1Index == -1)
            {
                pauseScreen2P1Buttons.SetActive(true);
                pauseScreen2P1Index = 0;
            }
            // Only the row at the index gets phase 1; every other row gets phase 0.
            for (int i = 0; i < pauseScreen2P1Buttons.transform.childCount; i++)
            {
                if (i == pauseScreen2P1Index)
                {
                    pauseScreen2P1Buttons.transform.GetChild(i).GetComponent<Animator>().SetInteger("phase", 1);
                }
                else {
                    pauseScreen2P1Buttons.transform.GetChild(i).GetComponent<Animator>().SetInteger("phase", 0);
                }
            }
        }
        else if (!pauseScreen2P1Active && pauseScreen2P1Index != -1)
        {
            // The last highlighted row is coloured black before the list is hidden.
            pauseScreen2P1Buttons.transform.GetChild(pauseScreen2P1Index).GetComponent<Image>().color = Color.black;
            pauseScreen2P1Buttons.SetActive(false);
            pauseScreen2P1Index = -1;
        }
        if (pauseScreen2P2Active)
        {
            if (pauseScreen2P2Index == -1)
            {
                pauseScreen2P2Buttons.SetActive(true);
                pauseScreen2P2Index = 0;
            }
            for (int i = 0; i < pauseScreen2P2Buttons.transform.childCount; i++)
            {
                if (i == pauseScreen2P2Index)
                {
                    pauseScreen2P2Buttons.transform.GetChild(i).GetComponent<Animator>().SetInteger("phase", 1);
                }
                else {
                    pauseScreen2P2Buttons.transform.GetChild(i).GetComponent<Animator>().SetInteger("phase", 0);
                }
            }
        }
        else if (!pauseScreen2P2Active && pauseScreen2P2Index != -1)
        {
            pauseScreen2P2Buttons.transform.GetChild(pauseScreen2P2Index).GetComponent<Image>().color = Color.black;
            pauseScreen2P2Buttons.SetActive(false);
            pauseScreen2P2Index = -1;
        }
        // Each player's off panel is the reverse of their active flag.
        pauseScreen2P1ButtonsOff.SetActive(!pauseScreen2P1Active);
        pauseScreen2P2ButtonsOff.SetActive(!pauseScreen2P2Active);
    }

    //Controller
    public void PauseScreen2UpdateButtonInputs(int playerNum)
    {
        // Fills the labels of rows 1 to 11 with the current bindings of one player's scheme.
        // Movement has five binding entries per scheme, the composite at 0 and its four parts at 1
        // to 4, so scheme 1 reads entries 6 to 9; other actions have one binding per scheme.
        if (playerNum == 1)
        {
            // Rows 1 to 4 show the four parts of the movement composite.
            pauseScreen2P1Buttons.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.movement.bindings[1 + (pauseScreen2P1SchemeType * 5)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P1Buttons.transform.GetChild(2).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.movement.bindings[2 + (pauseScreen2P1SchemeType * 5)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P1Buttons.transform.GetChild(3).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.movement.bindings[3 + (pauseScreen2P1SchemeType * 5)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P1Buttons.transform.GetChild(4).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.movement.bindings[4 + (pauseScreen2P1SchemeType * 5)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            // Rows 5 to 11 show the seven single-binding actions, in the same row order used by
            // PauseScreen2ButtonChangeDuplicateStart.
            pauseScreen2P1Buttons.transform.GetChild(5).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.attackA.bindings[pauseScreen2P1SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P1Buttons.transform.GetChild(6).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.attackB.bindings[pauseScreen2P1SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P1Buttons.transform.GetChild(7).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.attackC.bindings[pauseScreen2P1SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P1Buttons.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.function.bindings[pauseScreen2P1SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P1Buttons.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.dash.bindings[pauseScreen2P1SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P1Buttons.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.parry.bindings[pauseScreen2P1SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P1Buttons.transform.GetChild(11).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p1Controller.pause.bindings[pauseScreen2P1SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        }
        else
        {
            pauseScreen2P2Buttons.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.movement.bindings[1 + (pauseScreen2P2SchemeType * 5)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P2Buttons.transform.GetChild(2).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.movement.bindings[2 + (pauseScreen2P2SchemeType * 5)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P2Buttons.transform.GetChild(3).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.movement.bindings[3 + (pauseScreen2P2SchemeType * 5)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P2Buttons.transform.GetChild(4).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.movement.bindings[4 + (pauseScreen2P2SchemeType * 5)].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P2Buttons.transform.GetChild(5).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.attackA.bindings[pauseScreen2P2SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P2Buttons.transform.GetChild(6).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.attackB.bindings[pauseScreen2P2SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P2Buttons.transform.GetChild(7).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.attackC.bindings[pauseScreen2P2SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P2Buttons.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.function.bindings[pauseScreen2P2SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P2Buttons.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.dash.bindings[pauseScreen2P2SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P2Buttons.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.parry.bindings[pauseScreen2P2SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
            pauseScreen2P2Buttons.transform.GetChild(11).GetChild(1).GetChild(0).GetComponent<Text>().text =
                    InputControlPath.ToHumanReadableString(p2Controller.pause.bindings[pauseScreen2P2SchemeType].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        }
    }

    /// <summary>
    /// Moves one player's button config cursor: right jumps to the last row, left to the first, and
    /// y moves with wrapping. With 13 rows, pushing up on row 0 gives -1 and lands on row 12.
    /// </summary>
    public void PauseScreen2Navigate(int playerNum, float x = 0, float y = 0)//GM
    {
        if (playerNum == 1)
        {
            // Horizontal input is checked first, so a diagonal press acts as a jump.
            if (x > 0)
            {
                pauseScreen2P1Index = pauseScreen2P1Buttons.transform.childCount - 1;
            }
            else if (x < 0)
            {
                pauseScreen2P1Index = 0;
            }
            else if (y != 0)
            {
                // Subtracting y makes up move toward row 0.
                pauseScreen2P1Index -= (int)y;
                if (pauseScreen2P1Index < 0)
                {
                    pauseScreen2P1Index = pauseScreen2P1Buttons.transform.childCount - 1;
                }
                else if (pauseScreen2P1Index >= pauseScreen2P1Buttons.transform.childCount)
                {
                    pauseScreen2P1Index = 0;
                }
            }
        }
        else {
            if (x > 0)
            {
                pauseScreen2P2Index = pauseScreen2P2Buttons.transform.childCount - 1;
            }
            else if (x < 0)
            {
                pauseScreen2P2Index = 0;
            }
            else if (y != 0)
            {
                pauseScreen2P2Index -= (int)y;
                if (pauseScreen2P2Index < 0)
                {
                    pauseScreen2P2Index = pauseScreen2P2Buttons.transform.childCount - 1;
                }
                else if (pauseScreen2P2Index >= pauseScreen2P2Buttons.transform.childCount)
                {
                    pauseScreen2P2Index = 0;
                }
            }
        }
        PauseScreen2Update();
        audioMenu.PlaySFX("Navigate");
    }

    /// <summary>
    /// Acts on the highlighted row by its object name: Reset and Back are special, and any other
    /// name starts a remap of the action with that name.
    /// </summary>
    public void PauseScreen2Submit(int playerNum)
    {
        if (playerNum == 1)
        {
            // Row object names must match what the controller's remap accepts.
            switch (pauseScreen2P1Buttons.transform.GetChild(pauseScreen2P1Index).name)
            {
                case "Reset":
                    p1Controller.ResetInputs();
                    PauseScreen2UpdateButtonInputs(1);
                    break;
                case "Back":
                    PauseScreen2Close(1);
                    break;

                // The row's name is passed straight to the remap.
                default:
                    PauseScreen2ButtonChangeOn(1, 
                        pauseScreen2P1Buttons.transform.GetChild(pauseScreen2P1Index).name);
                    break;
            }
        }
        if (playerNum == 2)
        {
            switch (pauseScreen2P2Buttons.transform.GetChild(pauseScreen2P2Index).name)
            {
                case "Reset":
                    p2Controller.ResetInputs();
                    PauseScreen2UpdateButtonInputs(2);
                    break;
                case "Back":
                    PauseScreen2Close(2);
                    break;

                default:
                    PauseScreen2ButtonChangeOn(2,
                        pauseScreen2P2Buttons.transform.GetChild(pauseScreen2P2Index).name);
                    break;
            }
        }
        audioMenu.PlaySFX("Confirm");
    }

    /// <summary>
    /// Turns one player's list off unless they are waiting for a new button, then closes the whole
    /// panel only once both lists are off.
    /// </summary>
    public void PauseScreen2Close(int playerNum)
    {
        // A player mid-remap keeps their list active.
        if (playerNum == 1 && !pauseScreen2P1ChangeOn)
        {
            pauseScreen2P1Active = false;
        }
        else if (playerNum == 2 && !pauseScreen2P2ChangeOn)
        {
            pauseScreen2P2Active = false;
        }
        // If the other player's list is still open, only the display is refreshed.
        if (!pauseScreen2P1Active && !pauseScreen2P2Active)
        {
            PauseScreen2(false);
        }
        else
        {
            PauseScreen2Update();
        }
        audioMenu.PlaySFX("Cancel");
    }

    /// <summary>
    /// Shows the prompt, marks the player as waiting for a new button and starts the remap on their
    /// controller; PauseScreen2ButtonChangeOff ends this state.
    /// </summary>
    public void PauseScreen2ButtonChangeOn(int playerNum, string inputName)
    {
        if (playerNum == 1)
        {
            pauseScreen2P1ButtonChangeText.text = "Select the button you would like to map " +
                pauseScreen2P1Buttons.transform.GetChild(pauseScreen2P1Index).name + " to";
            pauseScreen2P1ButtonChange.SetActive(true);
            pauseScreen2P1ChangeOn = true;
            // The input name comes from the row name chosen in PauseScreen2Submit.
            p1Controller.InputRemap(inputName);
        }
        else {
            pauseScreen2P2ButtonChangeText.text = "Select the button you would like to map " +
                pauseScreen2P2Buttons.transform.GetChild(pauseScreen2P2Index).name + " to";
            pauseScreen2P2ButtonChange.SetActive(true);
            pauseScreen2P2ChangeOn = true;
            p2Controller.InputRemap(inputName);
        }
    }

    /// <summary>
    /// Opens a prompt when a new binding clashes with the other player's. Both actions and binding
    /// indexes are stored for ControllerSubmit or ControllerCancel to pass back, and the clashing
    /// row in the other player's list is highlighted with phase 2.
    /// </summary>
    public void PauseScreen2ButtonChangeDuplicateStart(int playerNum, InputAction inputActionP1, InputAction inputActionP2,
        int compositeBindingIndexP1, int compositeBindingIndexP2)
    {

        // Kept until the prompt is answered through InputRemapDuplicateEnd.
        pauseScreen2DuplicateP1Input = inputActionP1;
        pauseScreen2DuplicateP2Input = inputActionP2;
        pauseScreen2DuplicateP1Index = compositeBindingIndexP1;
        pauseScreen2DuplicateP2Index = compositeBindingIndexP2;
        print(playerNum.ToString() + inputActionP2);
        if (playerNum == 1)
        {
            switch (inputActionP2.name)
            {
                case "Movement":
                    // For movement, the composite part index is also the row number, since rows 1
                    // to 4 show parts 1 to 4.
                    pauseScreen2DuplicateAnimator = pauseScreen2P2Buttons.transform.GetChild(compositeBindingIndexP2).GetComponent<Animator>();
                    break;

                // Single-binding actions map to fixed rows 5 to 11, matching
                // PauseScreen2UpdateButtonInputs.
                case "AttackA":
                    pauseScreen2DuplicateAnimator = pauseScreen2P2Buttons.transform.GetChild(5).GetComponent<Animator>();
                    break;

                case "AttackB":
                    pauseScreen2DuplicateAnimator = pauseScreen2P2Buttons.transform.GetChild(6).GetComponent<Animator>();
                    break;

                case "AttackC":
                    pauseScreen2DuplicateAnimator = pauseScreen2P2Buttons.transform.GetChild(7).GetComponent<Animator>();
                    break;

                case "Function":
                    pauseScreen2DuplicateAnimator = pauseScreen2P2Buttons.transform.GetChild(8).GetComponent<Animator>();
                    break;

                case "Dash":
                    pauseScreen2DuplicateAnimator = pauseScreen2P2Buttons.transform.GetChild(9).GetComponent<Animator>();
                    break;

                case "Parry":
                    pauseScreen2DuplicateAnimator = pauseScreen2P2Buttons.transform.GetChild(10).GetComponent<Animator>();
                    break;

                case "Pause":
                    pauseScreen2DuplicateAnimator = pauseScreen2P2Buttons.transform.GetChild(11).GetComponent<Animator>();
                    break;

                default:
                    print("?");
                    break;
            }
            // Phase 2 marks the other player's clashing row while the prompt is up.
            pauseScreen2DuplicateAnimator.SetInteger("phase", 2);

            pauseScreen2P1ButtonChangeText.text = "Already taken by other player's " +
                inputActionP2.name + ". Switch it?";
            // This flag blocks navigation and makes the next Submit or Cancel answer the prompt.
            pauseScreen2P1DuplicateCheck = true;
        }
        else {
            // P2's clash is looked up in P1's list with the same row mapping.
            switch (inputActionP1.name)
            {
                case "Movement":
                    pauseScreen2DuplicateAnimator = pauseScreen2P1Buttons.transform.GetChild(compositeBindingIndexP1).GetComponent<Animator>();
                    break;

                case "AttackA":
                    pauseScreen2DuplicateAnimator = pauseScreen2P1Buttons.transform.GetChild(5).GetComponent<Animator>();
                    break;

                case "AttackB":
                    pauseScreen2DuplicateAnimator = pauseScreen2P1Buttons.transform.GetChild(6).GetComponent<Animator>();
                    break;

                case "AttackC":
                    pauseScreen2DuplicateAnimator = pauseScreen2P1Buttons.transform.GetChild(7).GetComponent<Animator>();
                    break;

                case "Function":
                    pauseScreen2DuplicateAnimator = pauseScreen2P1Buttons.transform.GetChild(8).GetComponent<Animator>();
                    break;

                case "Dash":
                    pauseScreen2DuplicateAnimator = pauseScreen2P1Buttons.transform.GetChild(9).GetComponent<Animator>();
                    break;

                case "Parry":
                    pauseScreen2DuplicateAnimator = pauseScreen2P1Buttons.transform.GetChild(10).GetComponent<Animator>();
                    break;

                case "Pause":
                    pauseScreen2DuplicateAnimator = pauseScreen2P1Buttons.transform.GetChild(11).GetComponent<Animator>();
                    break;

                default:
                    print("?");
                    break;
            }
            pauseScreen2DuplicateAnimator.SetInteger("phase", 2);

            pauseScreen2P2ButtonChangeText.text = "Already taken by other player's " +
                inputActionP1.name + ". Switch it?";
            pauseScreen2P2DuplicateCheck = true;
        }
    }

    /// <summary>
    /// Closes one player's prompt and clears their remap and duplicate flags. Both players' labels
    /// are refreshed because a swap can change the other player's bindings too.
    /// </summary>
    public void PauseScreen2ButtonChangeOff(int playerNum)
    {
        if (playerNum == 1)
        {
            pauseScreen2P1ButtonChange.SetActive(false);
            pauseScreen2P1Buttons.SetActive(true);
            pauseScreen2P1ChangeOn = false;
            pauseScreen2P1DuplicateCheck = false;
        }
        else
        {
            pauseScreen2P2ButtonChange.SetActive(false);
            pauseScreen2P2Buttons.SetActive(true);
            pauseScreen2P2ChangeOn = false;
            pauseScreen2P2DuplicateCheck = false;
        }
        // Labels for both players are redrawn after any remap.
        PauseScreen2UpdateButtonInputs(1);
        PauseScreen2UpdateButtonInputs(2);
        PauseScreen2Update();
    }

    /// <summary>
    /// Opens the reset confirmation for one player; while the flag is set, Submit confirms the
    /// reset and Cancel or Start closes the prompt.
    /// </summary>
    public void PauseScreen2ResetInputsStart(int playerNum)
    {
        if (playerNum == 1)
        {
            pauseScreen2P1ButtonChangeText.text = "Conflicts with opponent's buttons. Change anyway?";
            pauseScreen2P1ButtonChange.SetActive(true);
            // The reset flag blocks navigation like the duplicate flag.
            pauseScreen2P1ResetCheck = true;
        } else
        {
            pauseScreen2P2ButtonChangeText.text = "Conflicts with opponent's buttons. Change anyway?";
            pauseScreen2P2ButtonChange.SetActive(true);
            pauseScreen2P2ResetCheck = true;
        }
    }

    /// <summary>
    /// Closes the reset prompt and redraws both players' labels, since a reset may also change the
    /// opponent's bindings.
    /// </summary>
    public void PauseScreen2ResetInputsEnd(int playerNum)
    {
        if (playerNum == 1)
        {
            pauseScreen2P1ButtonChange.SetActive(false);
            pauseScreen2P1ResetCheck = false;
        }
        else
        {
            pauseScreen2P2ButtonChange.SetActive(false);
            pauseScreen2P2ResetCheck = false;
        }
        // Both players are redrawn for the same reason as after a remap.
        PauseScreen2UpdateButtonInputs(1);
        PauseScreen2UpdateButtonInputs(2);
        PauseScreen2Update();
    }

    //Main game
    //Spawns the players
    void SpawnCharacter(int playerNum, string name)
    {
        // The prefab is picked by character name, with a training version for one name when
        // training is selected.
        GameObject characterPrefab = null;

        // A name not listed here leaves the prefab null.
        switch (name)
        {
            case "Nora":
                if (gm.trainingSelect)
                {
                    characterPrefab = noraTrainingPrefab;
                } else
                {
                    characterPrefab = noraPrefab;
                } break;

            case "Deirdre":
                characterPrefab = deirdrePrefab;
                break;
        }

        // The device index comes from the GameManager for each player.
        int controllerIndex;
        if (playerNum == 1)
        {
            controllerIndex = gm.p1ControllerIndex;
        } else
        {
            controllerIndex = gm.p2ControllerIndex;
        }

        // Instantiates the prefab paired with the device at that index in InputSystem.devices,
        // using playerNum as the player index and P1 as the starting scheme; FindPlayers switches
        // to the right scheme afterwards.
        PlayerInput spawnedCharacter = PlayerInput.Instantiate(
            characterPrefab, playerNum, "P1", -1, InputSystem.devices[
                controllerIndex]);

        if (playerNum == 1)
        {
            // Sets the player number, applies items taken in earlier card selections and sets the
            // chosen colour.
            spawnedCharacter.GetComponent<_Character>().playerNumber = PlayerNumber.P1;
            spawnedCharacter.GetComponent<_Character>().ItemBuffs(itemSelectP1Items);
            spawnedCharacter.GetComponent<_CharacterColors>().Setup(gm.p1Color);
        }
        else
        {
            spawnedCharacter.GetComponent<_Character>().playerNumber = PlayerNumber.P2;
            // P2 is mirrored on the x axis so it faces the other way.
            spawnedCharacter.GetComponent<Transform>().localScale = new Vector3(-1f, 1f, 1f);
            spawnedCharacter.GetComponent<_Character>().ItemBuffs(itemSelectP2Items);
            spawnedCharacter.GetComponent<_CharacterColors>().Setup(gm.p2Color);
        }
        // Spawn point child 0 is for P1 and child 1 for P2.
        spawnedCharacter.transform.position = spawnPoints.transform.GetChild(playerNum - 1).GetComponent<Transform>().position;
    }

    /// <summary>
    /// Sets a portrait animator's colour, character and alive state for one player.
    /// </summary>
    public void CharacterPortraitSetup(PlayerNumber playerNum, Animator animator)
    {
        //Character
        if (playerNum == PlayerNumber.P1)
        {
            // GameManager colours start at 1 and the animator's at 0, so colour 1 becomes 0.
            animator.SetInteger("color", gm.p1Color - 1);
        }
        else
        {
            animator.SetInteger("color", gm.p2Color - 1);
        }
        // The character value is always 0 here.
        animator.SetInteger("character", 0);
        //Alive or dead

        animator.SetBool("dead", false);
    }

    /// <summary>
    /// Finds both spawned characters by the Player tag and links them to this manager. Each one
    /// takes its carried super meter, control scheme, action map and binding scheme; then the two
    /// are linked as opponents and both controllers get both players' action sets.
    /// </summary>
    void FindPlayers()
    {
        //Setting controller indexes
        gm.SetFirstControllerIndex();

        //Set controllers
        string currentSchemeName;

        // Expects exactly two Player-tagged objects, one for each player number.
        foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
        {
            // The scheme name is overwritten in each branch below, so this first value is not the
            // one used.
            currentSchemeName = "P" + player.GetComponent<_Character>().playerNumber;
         
            if (player.GetComponent<_Character>().playerNumber == PlayerNumber.P1)
            {
                player1GO = player;
                P1 = player.GetComponent<_Character>();
                // The carried meter is moved into the character and the GameManager's copy is
                // zeroed, so it is only given once.
                P1.currentSuper = gm.p1Meter;
                gm.p1Meter = 0;
                P1.increasedMaxBuffer = gm.p1IncreasedMaxBuffer;
                p1Controller = player.GetComponent<Controller>();
                p1PlayerInput = player.GetComponent<PlayerInput>();
                // Devices at or above firstControllerIndex use the gamepad scheme: with
                // firstControllerIndex 2 and a device index of 3, the scheme is P1 Gamepad.
                currentSchemeName = "P1";
                if (gm.p1ControllerIndex >= gm.firstControllerIndex)
                {
                    currentSchemeName += " Gamepad";
                }
                // The scheme is switched and paired with the player's device, then the gameplay
                // map is set.
                p1PlayerInput.SwitchCurrentControlScheme(currentSchemeName, InputSystem.devices[gm.p1ControllerIndex]);
                p1PlayerInput.SwitchCurrentActionMap("Gameplay");

                // Keyboard maps to binding scheme 0 and gamepad to 1; these index the bindings in
                // every label and footer.
                if (gm.p1ControllerType == ControllerType.Keyboard)
                {
                    pauseScreen2P1SchemeType = 0;
                }
                else if (gm.p1ControllerType == ControllerType.Gamepad)
                {
                    pauseScreen2P1SchemeType = 1;
                }

                // The controller learns its binding scheme, the screen, this manager and its
                // character.
                p1Controller.controllerType = pauseScreen2P1SchemeType;
                p1Controller.currentScreen = "Battle";
                p1Controller.bm = this;
                p1Controller.characterScript = P1;
            }
            else
            {
                player2GO = player;
                P2 = player.GetComponent<_Character>();
                P2.increasedMaxBuffer = gm.p2IncreasedMaxBuffer;
                P2.currentSuper = gm.p2Meter;
                gm.p2Meter = 0;
                p2Controller = player.GetComponent<Controller>();
                p2PlayerInput = player.GetComponent<PlayerInput>();
                currentSchemeName = "P2";
                if (gm.p2ControllerIndex >= gm.firstControllerIndex)
                {
                    currentSchemeName += " Gamepad";
                }
                p2PlayerInput.SwitchCurrentControlScheme(currentSchemeName, InputSystem.devices[gm.p2ControllerIndex]);
                p2PlayerInput.SwitchCurrentActionMap("Gameplay2");

                if (gm.p2ControllerType == ControllerType.Keyboard)
                {
                    pauseScreen2P2SchemeType = 0;
                }
                else if (gm.p2ControllerType == ControllerType.Gamepad)
                {
                    pauseScreen2P2SchemeType = 1;
                }

                // A P2 device other than index 0 is removed from P1's input user so the two
                // players do not share it.
                if (gm.p2ControllerIndex != 0)
                {
                    InputUser user = p1PlayerInput.user;
                    user.UnpairDevice(InputSystem.devices[gm.p2ControllerIndex]);
                }

                p2Controller.playerNum = 2;
                p2Controller.controllerType = pauseScreen2P2SchemeType;
                p2Controller.currentScreen = "Battle";
                p2Controller.bm = this;
                p2Controller.characterScript = P2;
            }
        }
        
        // Each character refers to the other and its transform.
        P1.otherPlayer = P2;
        P1.otherPlayerTransform = P2.GetComponent<Transform>();
        P2.otherPlayer = P1;
        P2.otherPlayerTransform = P1.GetComponent<Transform>();
        //Set control paths
        p1Controller.InputActionsSetup(1, p1PlayerInput.actions, pauseScreen2P1SchemeType, p2PlayerInput.actions, pauseScreen2P2SchemeType);
        // Both controllers get both players' action sets and schemes.
        p2Controller.InputActionsSetup(2, p1PlayerInput.actions, pauseScreen2P1SchemeType, p2PlayerInput.actions, pauseScreen2P2SchemeType);
        
        // Saved control layouts are applied only when the GameManager says to use them.
        if (gm.useP1Controls)
        {
            p1Controller.UpdatePlayerControls(gm.p1Controls);
        }
        if (gm.useP2Controls)
        {
            p2Controller.UpdatePlayerControls(gm.p2Controls);
        }
    }

    //For game end/round win
    void RoundWinGraphicsStart()
    {
        //Set the gameobject #'s to active
        for (int i = 0; i < gm.roundsToWin; i ++)
        {
            // One icon per round needed to win is shown for each player; with roundsToWin 2, icons
            // 0 and 1 are on.
            P1UIRoundWinGraphics.transform.GetChild(i).transform.gameObject.SetActive(true);
            P2UIRoundWinGraphics.transform.GetChild(i).transform.gameObject.SetActive(true);
        }

        //If gm.p1RoundWins.Count > 0... set the animator triggers accordingly
        for (int i = 0; i < gm.p1RoundWins.Count; i ++)
        {
            // Wins from earlier rounds are replayed on the icons, each with its stored string as
            // the trigger name.
            P1UIRoundWinGraphics.transform.GetChild(i).GetComponent<Animator>().SetTrigger(gm.p1RoundWins[i]);
        }

        for (int i = 0; i < gm.p2RoundWins.Count; i++)
        {
            P2UIRoundWinGraphics.transform.GetChild(i).GetComponent<Animator>().SetTrigger(gm.p2RoundWins[i]);
        }
    }

    /// <summary>
    /// Records a round win for one player with the GameManager, then plays the newest win icon with
    /// its stored string.
    /// </summary>
    void RoundwinGraphicsUpdate(int playerNum)
    {
        // A round with no special win type counts as an ordinary W.
        if (winType == "")
        {
            winType = "W";
        }

        if (playerNum == 1)
        {
            // Both branches pass both players' current super meter, so the GameManager gets the
            // values carried into the next round.
            gm.RoundEnd(playerNum, P1.currentSuper, P2.currentSuper, winType);
            // The icon index is the count of wins minus one, the win just added.
            P1UIRoundWinGraphics.transform.GetChild(gm.p1RoundWins.Count - 1).GetComponent<Animator>().SetTrigger
                (gm.p1RoundWins[gm.p1RoundWins.Count - 1]);
        } else
        {
            gm.RoundEnd(playerNum, P1.currentSuper, P2.currentSuper, winType);
            P2UIRoundWinGraphics.transform.GetChild(gm.p2RoundWins.Count - 1).GetComponent<Animator>().SetTrigger
                (gm.p2RoundWins[gm.p2RoundWins.Count - 1]);
        }
    }

    //Intro and round start routines
    void BlackoutReverse()
    {
        // A character is spawned only when the GameManager has a name for that player.
        if (gm.p1Character != "")
        {
            SpawnCharacter(1, gm.p1Character);
        }
        if (gm.p2Character != "")
        {
            SpawnCharacter(2, gm.p2Character);
        }
        
        // FindPlayers must run after spawning, since it searches for the new objects by tag.
        FindPlayers();
        // The camera is given both players and whether this is round 1.
        bc.Setup(player1GO, player2GO, gm.currentRoundNum == 1);

        // Blackout turns camera tracking off; it is turned on again here.
        bc.isTrackingPlayers = true;
        // Round 1 uses the first reverse fade and later rounds the second, matching the states
        // Update waits on.
        if (gm.currentRoundNum == 1)
        {
            UIBlackoutReverse.SetActive(true);
            UIBlackoutReverseAnimator.SetTrigger("Start");
        }
        else
        {
            UIBlackoutReverse2.SetActive(true);
            UIBlackoutReverseAnimator2.SetTrigger("Start");
        }
        // Update clears this once the fade animation finishes and then starts the intro or the
        // round.
        isInBlackoutReverse = true;

        //Set spawn position and orientation
        P1.transform.position = spawnPoints.transform.GetChild(0).GetComponent<Transform>().position;
        // Players are placed at their spawn points and turned toward each other.
        P1.DirectionCheck(false);

        P2.transform.position = spawnPoints.transform.GetChild(1).GetComponent<Transform>().position;
        P2.DirectionCheck(false);

        // Nobody can move until RoundStart or Update hands control back.
        P1.isControllable = false;
        P2.isControllable = false;

        // Both perfect flags start each round true; BeginHitStop clears them.
        p1PerfectCheck = true;
        p2PerfectCheck = true;
        // Each round's win type starts empty, an ordinary win, until a KO check names it.
        winType = "";

        // Without an intro the clock is shown right away.
        if (!canIntro)
        {
            // A roundTimerMax of -1 or training mode shows the infinite symbol and keeps the clock
            // off.
            if (gm.roundTimerMax == -1 || gm.trainingSelect)
            {
                timerIsOn = false;
                timerText.text = "∞";
            }
            else
            {
                timerIsOn = true;
                timerText.text = timerCurrent.ToString();
            }
            timerTextBox.SetActive(true);
        }
    }

    /// <summary>
    /// Runs the round 1 intro, character intros and dialogue alongside RoundStart. Its waits match
    /// RoundStart's round and fight durations, so walls come back and the clock shows as RoundStart
    /// ends. Only phase 0 does anything.
    /// </summary>
    IEnumerator Intro(int phase = 0)
    {
        // Every other phase just returns after one frame.
        if (phase == 0)
        {
            //Turn off walls
            bc.WallsToggle(false);
            //Setup intro dialogue and phase
            if (gm.mostRecentWin == 2)
            {
                // If P2 won most recently it starts its intro first and P1 follows after the
                // returned delay; otherwise P1 leads.
                introDialogueDelay = P2.DoIntro(gm.mostRecentWin);
                P1.DoIntro(gm.mostRecentWin, introDialogueDelay);
            }
            else {
                introDialogueDelay = P1.DoIntro(gm.mostRecentWin);
                P2.DoIntro(gm.mostRecentWin, introDialogueDelay);
            }
            // The ready graphic shows first while the clock stays hidden.
            readyGraphic.SetActive(true);
            roundGraphic.SetActive(false);
            timerTextBox.SetActive(false);
            // Waits are in scaled seconds, so a freeze during the intro delays them.
            yield return new WaitForSeconds(readyGraphicFrames);
            // RoundStart runs from here on at the same time as the rest of this coroutine.
            StartCoroutine(RoundStart());

            // The dialogue box closes itself after the given duration.
            DialogueBoxOpen(40, "Get ready...");

            // Matches the wait between the round and fight graphics in RoundStart.
            yield return new WaitForSeconds(roundGraphicFrames);
            DialogueBoxOpen(60, "HAVE AT THEE!");
            yield return new WaitForSeconds(fightGraphicFrames);
            // Walls are turned back on after the fight graphic wait.
            bc.WallsToggle(true);
            timerTextBox.SetActive(true);
        }
        yield return null;
    }

    /// <summary>
    /// Shows the round and fight graphics with both players locked, then gives control,
    /// regeneration and the clock.
    /// </summary>
    IEnumerator RoundStart()
    {
        //Round text
        for (int i = 0; i < roundGraphicText.Length; i++)
        {
            // Every round label gets the current round number.
            roundGraphicText[i].text = "Round " + gm.currentRoundNum;
        }
        //round graphic
        isInIntro = true;
        // Players are locked while the graphics play.
        P1.isControllable = false;
        P2.isControllable = false;
        // The ready graphic from Intro is hidden when the round graphic appears.
        readyGraphic.SetActive(false);
        roundGraphic.SetActive(true);
        // Scaled-seconds waits, same as in Intro.
        yield return new WaitForSeconds(roundGraphicFrames);
        roundGraphic.SetActive(false);
        fightGraphic.SetActive(true);
        yield return new WaitForSeconds(fightGraphicFrames);
        // Clearing isInIntro lets Update start the clock.
        isInIntro = false;
        fightGraphic.SetActive(false);
        timerTextBox.SetActive(true);
        // Control and regeneration begin together for both players.
        P1.isControllable = true;
        P1.canRegenST = true;
        P1.canRegenMP = true;
        P2.isControllable = true;
        P2.canRegenST = true;
        P2.canRegenMP = true;

        // Same infinite-clock rule as in BlackoutReverse.
        if (gm.roundTimerMax == -1 || gm.trainingSelect)
        {
            timerIsOn = false;
            timerText.text = "∞";
        }
        else
        {
            timerIsOn = true;
            timerText.text = timerCurrent.ToString();
        }
    }

    //Parry freeze
    public void ParryFreeze(PlayerNumber playerNumber, bool onOrOff, 
        bool isPerfectParry = false)
    {
        print(isPerfectParry);
        // Turning on freezes time and plays the parry effect; turning off restores time and ends
        // it.
        if (onOrOff)
        {
            // Time stops; Update counts parryTimeLeft in frames.
            Time.timeScale = 0f;
            if (!isPerfectParry)
            {
                // Normal parries freeze for 6 frames.
                parryTimeLeft = 6;
            } else
            {
                // Perfect parries freeze for 12 frames and tint the other player.
                parryTimeLeft = 12;
                // P1 parrying tints P2, and P2 parrying tints P1.
                if (playerNumber == PlayerNumber.P1)
                {
                    P2.ParryTintChange(true);
                } else
                {
                    P1.ParryTintChange(true);
                }
            }
            // The effect is told whether the parry was perfect.
            parryAnimator.SetBool("parryConnected", true);
            parryAnimator.SetBool("perfect", isPerfectParry);
        } else
        {
            // Also reached from Update when the parry counter runs out.
            Time.timeScale = 1f;
            parryAnimator.SetBool("parryConnected", false);
        }
    }

    //Dark background for special attacks
    public void SpecialDarkenBG()
    {
        // Plays the darkening effect.
        specialAnimator.SetTrigger("Darken");
    }

    //Super Freeze
    public void SuperFreeze(PlayerNumber user, int superFreezeLength)
    {
        // Plays the super effect and freezes time for a number of frames.
        superAnimator.SetTrigger("Darken");
        // Nobody can start another super until Update ends the freeze.
        P1.canUseSuper = false;
        P2.canUseSuper = false;
        //Start animation/vfx on the super
        if (user == PlayerNumber.P1)
        {
            // The user's super starts before time stops.
            P1.StartSuper();
        }
        else {
            P2.StartSuper();
        }
        // Update counts this down in frames and then restores time and super use.
        superFreezeTimeLeft = superFreezeLength;
        // Time stays frozen until the counter runs out.
        Time.timeScale = 0f;
    }

    //Stop is in guard range effects
    public void EndIsInGuardRange(PlayerNumber otherPlayer)
    {
        // Clears the guard range flag on the player opposite the one passed in.
        if (otherPlayer == PlayerNumber.P1)
        {
            P2.isInGuardRange = false;
        } else
        {
            P1.isInGuardRange = false;
        }
    }

    //Dialogue box creation
    public void DialogueBoxOpen(int duration = 0, string text = "")
    {
        //First box
        if (!dialogueBoxesUsed[0])
        {
            // The first free box of three takes the message; if all three are in use the message
            // is dropped.
            dialogueBoxes[0].Setup(duration, text, this);
            dialogueBoxesUsed[0] = true;
        }

        //Second
        else if (!dialogueBoxesUsed[1])
        {
            dialogueBoxes[1].Setup(duration, text, this);
            dialogueBoxesUsed[1] = true;
        }

        //Third
        else if (!dialogueBoxesUsed[2])
        {
            dialogueBoxes[2].Setup(duration, text, this);
            dialogueBoxesUsed[2] = true;
        }
    }

    //Dialogue box close
    public void DialogueBoxClose(int index)
    {
        // Takes a 1-based index: closing box 2 frees dialogueBoxesUsed[1].
        dialogueBoxesUsed[index - 1] = false;
    }

    //Routines for round over

    //ko check
    public IEnumerator KOCheck(bool isSuper, bool isChipDamage)
    {
        // Once canKO is false, calls made later in the same round do nothing.
        if (canKO)
        {
            // A 0.05 scaled-second wait lets health settle first; during hitstop the wait only
            // ends after time resumes.
            yield return new WaitForSeconds(0.05f);
            //If both are KO'd?
            print("P1:\t" + P1.currentHP + "P2:\t" + P2.currentHP);
            // Both controllers are marked before the KO checks, whether or not a KO is found.
            p1Controller.isInGameEnd = true;
            p2Controller.isInGameEnd = true;
            // Both KO'd makes a double KO with win type D.
            if (P1.isKOd && P2.isKOd)
            {
                print("Double KO");
                // canKO is cleared so another call cannot start a second round end.
                canKO = false;
                winType = "D";
                RoundOverUpdate(true, true);
            }
            else if (P1.currentHP == 0 || P2.currentHP == 0)
            {
                //Only one is killed
                canKO = false;
                // Chip damage wins over super when both are true, so the type is C.
                if (isChipDamage)
                {
                    winType = "C";
                }
                else if (isSuper)
                {
                    winType = "S";
                }
                // Starts the single-KO round end.
                RoundOverUpdate(true);
            }
        }
        yield return null;
    }

    /// <summary>
    /// Records that a losing character's animation has ended.
    /// </summary>
    public void KOLoseAnimationOver(PlayerNumber playerNum)
    {
        if (playerNum == PlayerNumber.P1)
        {
            p1LosePoseOver = true;
        }
        else {
            p2LosePoseOver = true;
        }
    }

    //Roundoverupdate
    public void RoundOverUpdate(bool begin = false, bool isDoubleKO = false)
    {
        // Starts a round end when begin is true, then runs the per-frame round-end steps: KO
        // ending, win pose, double KO and time over. KOCheck starts it and Update calls it each
        // frame while isInRoundOver is set.
        if (begin)
        {
            //Set bool we are in round over
            isInRoundOver = true;
            // The clock stops as soon as a round end begins.
            timerIsOn = false;
            if (isDoubleKO)
            {
                //In double ko stuff
                print("Double KO");
                // A double KO shows its graphic for 60 frames, then ends the round with no winner.
                isInDoubleKO = true;
                doubleKOGraphic.SetActive(true);
                // Counted down in the double KO block below.
                doubleKODuration = 60;
            }
            else {
                //Set timer in animator
                print("KO");
                // Both players are locked and cannot take damage during the KO.
                P1.isControllable = false;
                P1.canTakeDamage = false;
                P2.isControllable = false;
                P2.canTakeDamage = false;
                // If either player never started a hitstop this round, the KO shows as perfect
                // with win type P.
                if (p1PerfectCheck || p2PerfectCheck)
                {
                    perfectGraphic.SetActive(true);
                    isInPerfect = true;
                    winType = "P";
                } else
                {
                    KOGraphic.SetActive(true);
                    isInKO = true;
                }
                // Time is frozen for the KO graphic.
                KOFramesLeft = 60;
                // Update keeps running, so the KO animations must not depend on scaled time to
                // finish.
                Time.timeScale = 0f;
            }
        }

        //    Check if KO animation is over
        if (isInKO || isInPerfect)
        {
            // The end of this phase is decided by animator states, not by this counter.
            KOFramesLeft--;
            print(KOFramesLeft);
            // The phase ends only when neither the KO nor the perfect animation is still playing.
            if (!KOAnimator.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).
                IsName("KOScreenAnimation"))
            {
                if (!perfectAnimator.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).
                IsName("PerfectScreenAnimation"))
            {
                // Both flags are cleared together so this block runs once.
                isInKO = false;
                    isInPerfect = false;

                print("KO phase 2");
                //Set the characters to their victory animation
                if (P1.currentHP > 0)
                {
                    //KO'd actions
                    P1.isControllable = true;

                    // The survivor is the player with health left; it gets control back and a win
                    // pose.
                    P1.KOWinPoseTrigger = true;

                    //RoundwinGraphics
                    RoundwinGraphicsUpdate(1);
                    // Reaching roundsToWin ends the match with the game end graphic; otherwise a
                    // 30-frame win pose follows.
                    if (gm.p1RoundWins.Count == gm.roundsToWin)
                    {
                        //In here
                        gm.GameEnd(1);
                        isInGameEnd = true;
                        gameEndGraphicTimeLeft = gameEndGraphicTimeMax;
                        // If both characters share a name, the text uses the player number
                        // instead.
                        if (P1.name == P2.name)
                        {
                            UpdateGameOverGraphicText("Player 1\nWins");
                        } else
                        {
                            UpdateGameOverGraphicText(P1.name + "\nWins");
                        }
                    }
                    else {
                        //Other stuff
                        KOWinPoseDuration = 30;
                    }
                }
                // P2 is checked the same way.
                if (P2.currentHP > 0)
                {
                    //Do P2 actions
          
                    P2.isControllable = true;

                    P2.KOWinPoseTrigger = true;

                    
                    //RoundwinGraphics
                    RoundwinGraphicsUpdate(2);
                    if (gm.p2RoundWins.Count == gm.roundsToWin)
                    {
                        //In here
                        gm.GameEnd(2);
                        isInGameEnd = true;
                        gameEndGraphicTimeLeft = gameEndGraphicTimeMax;
                        if (P1.name == P2.name)
                        {
                            UpdateGameOverGraphicText("Player 2\nWins");
                        }
                        else
                        {
                            UpdateGameOverGraphicText(P2.name + "\nWins");
                        }
                    }
                    else {
                        //Other stuff
                        KOWinPoseDuration = 30;
                    }
                }
                // Time resumes and both KO graphics are hidden.
                Time.timeScale = 1f;
                KOGraphic.SetActive(false);
                    perfectGraphic.SetActive(false);
                }
                }
        }

        //If in win pose... execute
        if (isInWinPose)
        {
            //We are at game end
            if (isInGameEnd)
            {
                //Display game end graphic and wait time
                if (gameEndGraphicTimeLeft > 0)
                {
                    // While the game end counter runs the graphic stays on.
                    gameEndGraphic.SetActive(true);
                    gameEndGraphicTimeLeft--;
                }
                //Wait more time then screenshot 
                else if (postGameEndGraphicFramesLeft > 0)
                {
                    // Counts down the frames set after the screenshot; at 0 the win pose ends and
                    // Blackout starts the page flip.
                    postGameEndGraphicFramesLeft--;
                    if (postGameEndGraphicFramesLeft == 0)
                    {
                        isInWinPose = false;
                        Blackout();
                    }
                }
                //Reset
                else
                {
                    // Runs once when both counters are 0: with postGameEndGraphicFramesMax at 3,
                    // the post counter is set to 3, the screenshot is taken, and Blackout follows
                    // three frames later.
                    postGameEndGraphicFramesLeft = postGameEndGraphicFramesMax;
                    gameEndGraphic.SetActive(false);
                    // The screenshot taken here is what Blackout hands to the page flip.
                    StartCoroutine(Screenshot());
                }
                    
            } else
            {
                // Ordinary round: the win pose lasts KOWinPoseDuration frames.
                KOWinPoseDuration--;
                if(KOWinPoseDuration == 0)
                {
                    isInWinPose = false;
                    Blackout();
                }
            }
        }

        //If in double ko...
        if (isInDoubleKO)
        {
            // The double KO graphic is hidden after 60 frames.
            doubleKODuration--;
            if (doubleKODuration == 0)
            {
                doubleKOGraphic.SetActive(false);
                isInDoubleKO = false;
                // Blackout runs before the GameManager records the round as 0, meaning no winner.
                Blackout();
                gm.RoundEnd(0, P1.currentSuper, P2.currentSuper, "");
            }
        }

        //If in time over
        if (isInTimeOver)
        {
            // Counts down the 60 frames set in TimerUpdate.
            timeOverDuration--;
            //Activated letters
            if (timeOverDuration == 0)
            {
                //Time over
                timeOverGraphic.SetActive(false);
                //Set player win based on highest hp. If tie...
                //P1 wins
                if (P1.currentHP > P2.currentHP)
                {
                    // Higher health wins time over, with the same win and game end steps as a KO.
                    P1.isControllable = true;

                    P1.KOWinPoseTrigger = true;

                    RoundwinGraphicsUpdate(1);
                    if (gm.p1RoundWins.Count == gm.roundsToWin)
                    {
                        //In here
                        gm.GameEnd(1);
                        isInGameEnd = true;
                        gameEndGraphicTimeLeft = gameEndGraphicTimeMax;
                        if (P1.name == P2.name)
                        {
                            UpdateGameOverGraphicText("Player 1\nWins");
                        }
                        else
                        {
                            UpdateGameOverGraphicText(P1.name + "\nWins");
                        }
                    }
                    else {
                        //Other stuff
                        KOWinPoseDuration = 30;
                        P1.KOWinPoseTrigger = true;
                    }

                    // The clock box is shown again with the winner's label.
                    timerTextBox.SetActive(true);
                    // The text replaces the time with P1.
                    timerText.text = "P1";
                }
                else if (P2.currentHP > P1.currentHP)
                {
                    P2.isControllable = true;

                    P2.KOWinPoseTrigger = true;

                    RoundwinGraphicsUpdate(2);
                    if (gm.p2RoundWins.Count == gm.roundsToWin)
                    {
                        //In here
                        gm.GameEnd(2);
                        isInGameEnd = true;
                        gameEndGraphicTimeLeft = gameEndGraphicTimeMax;
                        if (P1.name == P2.name)
                        {
                            UpdateGameOverGraphicText("Player 2\nWins");
                        }
                        else
                        {
                            UpdateGameOverGraphicText(P2.name + "\nWins");
                        }
                    }
                    else {
                        //Other stuff
                        KOWinPoseDuration = 30;
                        P2.KOWinPoseTrigger = true;
                    }

                    timerTextBox.SetActive(true);
                    timerText.text = "P2";
                } else
                {
                    // Equal health ends the round with no winner.
                    Blackout();
                    gm.RoundEnd(0, P1.currentSuper, P2.currentSuper, "");
                }
                // Time over is done and time resumes.
                isInTimeOver = false;
                Time.timeScale = 1f;
            }
        } 
    }

    /// <summary>
    /// Every child text of the game end graphic shows the same string.
    /// </summary>
    void UpdateGameOverGraphicText(string newText)
    {
        for (int i = 0; i < gameEndGraphicText.Length; i ++)
        {
            gameEndGraphicText[i].text = newText;
        }
    }

    /// <summary>
    /// Ends a round or the battle. Quitting or game end plays the page flip with the last
    /// screenshot; otherwise the fade-out runs. Then it resets the clock and either opens card
    /// selection with the characters hidden or destroys them, and frees the camera.
    /// </summary>
    void Blackout()
    {
        // Brings back the intro choice made in round 1.
        canIntro = canIntroDefault;

        // The clock is hidden during every transition.
        timerTextBox.SetActive(false);
        //Check if we're ending

        if (isInGameEnd || exitTrigger)
        {
            // Quitting wins over game end; each plays its own page flip variant.
            if (exitTrigger)
            {
                pageflip.UpdateImage(currentCapture);
                pageflip.PlayAnimation("Battle", 0);
            } else if (isInGameEnd)
            {
                pageflip.UpdateImage(currentCapture);
                // Page flip variant 1 is used for game end.
                pageflip.PlayAnimation("Battle", 1);
            }
        } else
        {
            // Ordinary rounds use the second fade animator, which Update watches.
            UIBlackout2.SetActive(true);
            UIBlackoutAnimator2.SetTrigger("Start");
        }
        
        // The clock is reset for the next round.
        timerCurrent = gm.roundTimerMax;
        // Update waits on the animations while this is set.
        isInBlackout = true;

        //Check if item select
        if (!isInGameEnd && canItemSelect && 
            (itemSelectP1Options.Count > 0 || itemSelectP2Options.Count > 0) &&
            !exitTrigger)
        {
            // Card selection opens only between rounds, when allowed, not when quitting, and only
            // if at least one player still has cards in their pool.
            itemSelectTrigger = true;
            UIBlackoutAnimator2.SetBool("itemMenuActive", true);
            // Cards are dealt now so they are ready when the menu appears.
            ItemSelectCardSetup();
            if (!itemSelectTimerOn)
            {
                itemSelectTimerText.text = "";
            }
            // Characters are hidden, not destroyed; ItemSelect(false) destroys them later.
            P1.BecomeInvisible();
            P2.BecomeInvisible();
        }
        else
        {
            // With no card selection, the characters are destroyed and BlackoutReverse spawns new
            // ones.
            Destroy(P1.gameObject);
            Destroy(P2.gameObject);
        }

        //Turn off camera tracking
        if (!isInGameEnd)
        {
            // After game end the camera keeps its place; otherwise it goes back to its default.
            bc.DefaultPosition();
        }
        
        // Camera tracking stays off until BlackoutReverse.
        bc.isTrackingPlayers = false;
    }

    void GameEnd()
    {
        gameEndGraphicTimeLeft = gameEndGraphicTimeMax;
    }

    /// <summary>
    /// Deals three cards to each player and sets the starting formation. Each card is drawn at
    /// random from the player's pool and removed from it, so no id repeats in a hand.
    /// </summary>
    void ItemSelectCardSetup()
    {
        // Both cursors start on formation 1, where card 2 is the active one.
        itemSelectP1Index = 1;
        itemSelectP2Index = 1;
        // Redraws both formations before dealing.
        ItemSelectFormationUpdate(1);
        ItemSelectFormationUpdate(2);

        // Slots are filled from 2 down to 0, so a short pool fills the highlighted slot first: a
        // pool of two fills slots 2 and 1 and leaves slot 0 empty.
        itemSelectP1CurrentCards = new List<int> { 0, 0, 0 };
        for (int i = 2; i >= 0; i --)
        {
            if (itemSelectP1Options.Count >= 1)
            {
                // Random.Range with int bounds never returns the upper bound, so the pick is a
                // valid pool index.
                cardIndex = Random.Range(0, itemSelectP1Options.Count);
                itemSelectP1CardImages[i].sprite = itemSelectCardImages[itemSelectP1Options[cardIndex]];
                itemSelectP1CardImages[i].color = new Color(1, 1, 1, 1);
                itemSelectP1CurrentCards[i] = itemSelectP1Options[cardIndex];
                // The drawn id leaves the pool until ItemSelect(false) puts unused ones back.
                itemSelectP1Options.RemoveAt(cardIndex);
            } else
            {
                // An empty slot gets the empty sprite, a dim black colour at alpha 155/255, and id
                // -1.
                itemSelectP1CardImages[i].sprite = itemSelectCardEmpty;
                itemSelectP1CardImages[i].color = new Color(0, 0, 0, 155f / 255f);
                itemSelectP1CurrentCards[i] = -1;
            }
        }
        // P2 is dealt the same way from their own pool.
        itemSelectP2CurrentCards = new List<int> { 0, 0, 0 };
        for (int i = 2; i >= 0; i --)
        {
            if (itemSelectP2Options.Count >= 1)
            {
                cardIndex = Random.Range(0, itemSelectP2Options.Count);
                itemSelectP2CardImages[i].sprite = itemSelectCardImages[itemSelectP2Options[cardIndex]];
                itemSelectP2CardImages[i].color = new Color(1, 1, 1, 1);
                itemSelectP2CurrentCards[i] = itemSelectP2Options[cardIndex];
                itemSelectP2Options.RemoveAt(cardIndex);
            }
            else
            {
                itemSelectP2CardImages[i].sprite = itemSelectCardEmpty;
                itemSelectP2CardImages[i].color = new Color(0, 0, 0, 155f / 255f);
                itemSelectP2CurrentCards[i] = -1;
            }
        }
    }

    void ItemSelect(bool onOrOff = true)
    {
        // Once the picks are made, the item timers stop; isInItemSelect stays on until the fade ends.
        itemSelectOver = !onOrOff;
        // On: starts selection. Off: applies each player's pick, puts the other dealt cards back
        // in the pool, destroys the hidden characters and ends the menu.
        if (onOrOff)
        {
            // Set only here; Update clears it when the fade-out ends.
            isInItemSelect = onOrOff;
            if (itemSelectTimerOn)
            {
                // The timer restarts every time selection opens.
                itemSelectTimerLeft = itemSelectTimerMax;
                itemSelectTimerText.text = itemSelectTimerMax.ToString();
            }
            // Both players switch to menu maps for the cards; the gameplay maps come back when the
            // characters are spawned again.
            p1PlayerInput.SwitchCurrentActionMap("Menu");
            p2PlayerInput.SwitchCurrentActionMap("Menu2");
            // Card 2 is active to match the starting cursor of 1.
            itemSelectP1CardBorders[2].SetBool("Active", true);
            itemSelectP2CardBorders[2].SetBool("Active", true);
        }
        //If off...
        else
        {
            //Set items based on p1
            if (itemSelectP1Index >= 0)
            {
                // Cursor 1 means card 2 and cursor 2 means card 1, matching the borders in
                // ItemSelectFormationUpdate; cursor 0 means card 0.
                int currentIndex = itemSelectP1Index;
                if (itemSelectP1Index == 1)
                {
                    currentIndex = 2;
                } else if (itemSelectP1Index == 2)
                {
                    currentIndex = 1;
                }
                // An empty slot with id -1 grants nothing.
                if (itemSelectP1CurrentCards[currentIndex] >= 0)
                {
                    itemSelectP1Items.Add(itemSelectNames[itemSelectP1CurrentCards[currentIndex]]);
                    // The taken card is removed from the hand so it is not put back in the pool.
                    itemSelectP1CurrentCards.RemoveAt(currentIndex);
                }
            }
            // Every remaining real card goes back into the pool for later rounds; a player with
            // cursor -1 returns all three.
            for (int i = 0; i < itemSelectP1CurrentCards.Count; i ++)
            {
                if (itemSelectP1CurrentCards[i] >= 0)
                {
                    itemSelectP1Options.Add(itemSelectP1CurrentCards[i]);
                }
            }

            //Set items based on p2
            if (itemSelectP2Index >= 0)
            {
                // P2's pick uses the same cursor-to-card mapping.
                int currentIndex = itemSelectP2Index;
                if (itemSelectP2Index == 1)
                {
                    currentIndex = 2;
                }
                else if (itemSelectP2Index == 2)
                {
                    currentIndex = 1;
                }
                if (itemSelectP2CurrentCards[currentIndex] >= 0)
                {
                    itemSelectP2Items.Add(itemSelectNames[itemSelectP2CurrentCards[currentIndex]]);
                    itemSelectP2CurrentCards.RemoveAt(currentIndex);
                }
            }
            // P2's unused cards return to P2's pool.
            for (int i = 0; i < itemSelectP2CurrentCards.Count; i++)
            {
                if (itemSelectP2CurrentCards[i] >= 0)
                {
                    itemSelectP2Options.Add(itemSelectP2CurrentCards[i]);
                }
            }

            //Reset phase2
            itemSelectP1Confirm = false;
            // Confirmations and cursors are reset for the next selection.
            itemSelectP2Confirm = false;
            itemSelectP1Index = 1;
            itemSelectP2Index = 1;

            //Destroy the old ones
            Destroy(P1.gameObject);
            // The hidden characters are destroyed here; BlackoutReverse creates new ones with the
            // added items.
            Destroy(P2.gameObject);

            // All borders are cleared for the next selection.
            itemSelectP1CardBorders[0].SetBool("Active", false);
            itemSelectP1CardBorders[1].SetBool("Active", false);
            itemSelectP1CardBorders[2].SetBool("Active", false);
            itemSelectP1CardBorders[0].SetBool("Selected", false);
            itemSelectP1CardBorders[1].SetBool("Selected", false);
            itemSelectP1CardBorders[2].SetBool("Selected", false);
            itemSelectP2CardBorders[0].SetBool("Active", false);
            itemSelectP2CardBorders[1].SetBool("Active", false);
            itemSelectP2CardBorders[2].SetBool("Active", false);
            itemSelectP2CardBorders[0].SetBool("Selected", false);
            itemSelectP2CardBorders[1].SetBool("Selected", false);
            itemSelectP2CardBorders[2].SetBool("Selected", false);
            // This trigger plays the fade that Update waits on before respawning.
            UIBlackoutAnimator2.SetTrigger("itemMenuOver");
        }
    }

    /// <summary>
    /// Moves one player's card cursor through formations 0 to 2 with wrapping and reorders the
    /// cards. A later sibling is drawn on top, so the active card is placed last: formation 1 puts
    /// card 2 on top, formation 2 card 1, formation 0 card 0.
    /// </summary>
    public void ItemSelectFormationUpdate(int playerNum, int direction = 0)
    {
        if (playerNum == 1)
        {
            // P1 adds the direction; from 2, a move right gives 3 which wraps to 0.
            itemSelectP1Index = itemSelectP1Index + direction;
            // Going below 0 wraps to 2.
            if (itemSelectP1Index < 0)
            {
                itemSelectP1Index = 2;
            } else if (itemSelectP1Index == 3)
            {
                itemSelectP1Index = 0;
            }
            // In formation 1 the cards keep their order and card 2 is drawn last.
            if (itemSelectP1Index == 1)
            {
                // Sibling indexes set the draw order of the three cards.
                itemSelectP1Cards[0].transform.SetSiblingIndex(0);
                itemSelectP1Cards[1].transform.SetSiblingIndex(1);
                itemSelectP1Cards[2].transform.SetSiblingIndex(2);
            } else if (itemSelectP1Index == 2)
            {
                itemSelectP1Cards[0].transform.SetSiblingIndex(0);
                itemSelectP1Cards[1].transform.SetSiblingIndex(2);
                itemSelectP1Cards[2].transform.SetSiblingIndex(1);
            } else
            {
                itemSelectP1Cards[0].transform.SetSiblingIndex(2);
                itemSelectP1Cards[1].transform.SetSiblingIndex(0);
                itemSelectP1Cards[2].transform.SetSiblingIndex(1);
            }
            // The active border matches the card on top for each formation.
            itemSelectP1CardBorders[0].SetBool("Active", (itemSelectP1Index == 0));
            itemSelectP1CardBorders[1].SetBool("Active", (itemSelectP1Index == 2));
            itemSelectP1CardBorders[2].SetBool("Active", (itemSelectP1Index == 1));
        }
        else
        {
            // P2 subtracts the direction, so the same stick direction turns P2's cards the other
            // way.
            itemSelectP2Index = itemSelectP2Index - direction;
            if (itemSelectP2Index < 0)
            {
                itemSelectP2Index = 2;
            }
            else if (itemSelectP2Index == 3)
            {
                itemSelectP2Index = 0;
            }
            if (itemSelectP2Index == 1)
            {
                itemSelectP2Cards[0].transform.SetSiblingIndex(0);
                itemSelectP2Cards[1].transform.SetSiblingIndex(1);
                itemSelectP2Cards[2].transform.SetSiblingIndex(2);
            }
            else if (itemSelectP2Index == 2)
            {
                itemSelectP2Cards[0].transform.SetSiblingIndex(0);
                itemSelectP2Cards[1].transform.SetSiblingIndex(2);
                itemSelectP2Cards[2].transform.SetSiblingIndex(1);
            }
            else
            {
                itemSelectP2Cards[0].transform.SetSiblingIndex(2);
                itemSelectP2Cards[1].transform.SetSiblingIndex(0);
                itemSelectP2Cards[2].transform.SetSiblingIndex(1);
            }
            itemSelectP2CardBorders[0].SetBool("Active", (itemSelectP2Index == 0));
            itemSelectP2CardBorders[1].SetBool("Active", (itemSelectP2Index == 2));
            itemSelectP2CardBorders[2].SetBool("Active", (itemSelectP2Index == 1));
        }
    }

    /// <summary>
    /// Sets or clears one player's confirmation, marks the card at their cursor as selected, and
    /// restarts the confirm countdown.
    /// </summary>
    public void ItemSelectConfirm(int playerNum, bool confirm = true, bool allFalse = false)
    {
        if (playerNum == 1)
        {
            // Selected shows only on the card matching the cursor, and only when confirming.
            itemSelectP1Confirm = confirm;
            itemSelectP1CardBorders[0].SetBool("Selected", (itemSelectP1Index == 0 && confirm));
            itemSelectP1CardBorders[1].SetBool("Selected", (itemSelectP1Index == 2 && confirm));
            itemSelectP1CardBorders[2].SetBool("Selected", (itemSelectP1Index == 1 && confirm));
            // Each call, confirm or not, restarts the 20-frame countdown.
            itemSelectConfirmTimerLeft = itemSelectConfirmTimerMax;
        } else
        {
            itemSelectP2Confirm = confirm;
            itemSelectP2CardBorders[0].SetBool("Selected", (itemSelectP2Index == 0 && confirm));
            itemSelectP2CardBorders[1].SetBool("Selected", (itemSelectP2Index == 2 && confirm));
            itemSelectP2CardBorders[2].SetBool("Selected", (itemSelectP2Index == 1 && confirm));
            itemSelectConfirmTimerLeft = itemSelectConfirmTimerMax;
        }
    }

    //Use during item select others
    public void ControllerNavigate(int playerNum, float x = 0, float y = 0)
    {
        print("x: " + x + "\ty: " + y);
        // Paused input goes to the pause menu; during card selection only x moves the cursor.
        if (isPaused)
        {
            ControllerPauseNav(playerNum, x, y);
        } else if (isInItemSelect)
        {
            // A confirmed player cannot move their cursor.
            if ((playerNum == 1 && !itemSelectP1Confirm) ||
                (playerNum == 2 && !itemSelectP2Confirm))
            {
                ItemSelectFormationUpdate(playerNum, (int)x);
            }
        }
    }

    /// <summary>
    /// Confirms a card during selection; otherwise acts on the current pause panel, answering an
    /// open prompt before anything else in button config.
    /// </summary>
    public void ControllerSubmit(int playerNum)
    {
        //Item select
        if (isInItemSelect)
        {
            // Card selection takes priority over the pause menu.
            ItemSelectConfirm(playerNum);
        }
        else
        {
            //Controls page in pause menu
            if (pauseScreenPhase == 2)
            {
                // An open duplicate prompt is accepted with true.
                if (playerNum == 1 && pauseScreen2P1DuplicateCheck)
                {
                    p1Controller.InputRemapDuplicateEnd(true, pauseScreen2DuplicateP1Input, pauseScreen2DuplicateP2Input,
                    pauseScreen2DuplicateP1Index, pauseScreen2DuplicateP2Index);
                }
                else if (playerNum == 2 && pauseScreen2P2DuplicateCheck)
                {
                    p2Controller.InputRemapDuplicateEnd(true, pauseScreen2DuplicateP1Input, pauseScreen2DuplicateP2Input,
                    pauseScreen2DuplicateP1Index, pauseScreen2DuplicateP2Index);
                }
                else if (playerNum == 1 && pauseScreen2P1ResetCheck)
                {
                    // An open reset prompt is accepted.
                    p1Controller.ResetInputs(1);
                }
                else if (playerNum == 2 && pauseScreen2P2ResetCheck)
                {
                    p2Controller.ResetInputs(1);
                }
                else if (!pauseScreen2P1DuplicateCheck && !pauseScreen2P2DuplicateCheck &&
                    !pauseScreen2P1ResetCheck && !pauseScreen2P2ResetCheck)
                {
                    // The first press from a player whose list is off opens it; the -1 index makes
                    // PauseScreen2Update start on row 0.
                    if (playerNum == 1 && !pauseScreen2P1Active)
                    {
                        // The list is shown and its labels are filled in.
                        pauseScreen2P1Active = true;
                        // -1 makes PauseScreen2Update open the list on row 0.
                        pauseScreen2P1Index = -1;
                        PauseScreen2UpdateButtonInputs(1);
                        PauseScreen2Update();
                    }
                    else if (playerNum == 2 && !pauseScreen2P2Active)
                    {
                        pauseScreen2P2Active = true;
                        pauseScreen2P2Index = -1;
                        PauseScreen2UpdateButtonInputs(2);
                        PauseScreen2Update();
                    }
                    else if (!pauseScreen2P1ChangeOn && !pauseScreen2P2ChangeOn)
                    {
                        // With neither player waiting for a new button, the press acts on the
                        // highlighted row.
                        PauseScreen2Submit(playerNum);
                    }
                    else
                    {
                        // A press while someone is mid-remap does nothing and plays no sound.
                        return;
                    }
                }
                // The confirm sound plays for every other button config case.
                audioMenu.PlaySFX("Confirm");
            }
            
            //Sound settings
            else if (pauseScreenPhase == 3)
            {
                // Enters or leaves adjust mode or acts on the reset and back rows.
                PauseScreen3Button();
                audioMenu.PlaySFX("Confirm");
            }
            
            //Quit game
            else if (pauseScreenPhase == 4)
            {
                // Confirms or cancels quitting.
                PauseScreen4Button();
                audioMenu.PlaySFX("Confirm");
            } else if (pauseScreenPhase != 1 && pauseScreen0Index >= 0)
            {
                //Evenet system button press
                EventSystem.current.currentSelectedGameObject.GetComponent<Button>().onClick.Invoke();
                // This sound follows the selected main button's onClick; that branch runs only
                // after the bookmark counter has set pauseScreen0Index to 0 or more, and the
                // selected object must have a Button.
                audioMenu.PlaySFX("Confirm");
            }
        }
    }

    /// <summary>
    /// Goes back one step: during card selection it unconfirms or toggles no card, in the pause
    /// menu it closes the current panel or prompt.
    /// </summary>
    public void ControllerCancel(int playerNum)
    {
        // Card selection is handled before the pause menu.
        if (isInItemSelect)
        {
            // A player confirmed on a real card just unconfirms.
            if ((playerNum == 1 && itemSelectP1Confirm && itemSelectP1Index != - 1) ||
                (playerNum == 2 && itemSelectP2Confirm && itemSelectP2Index != - 1))
            {
                ItemSelectConfirm(playerNum, false);
            }
            else if (playerNum == 1)
            {
                // An unconfirmed player picks no card: cursor -1, confirmed, and the countdown
                // restarts.
                if (!itemSelectP1Confirm)
                {
                    // -1 makes ItemSelect(false) return all three cards to the pool.
                    itemSelectP1Index = -1;
                    itemSelectP1Confirm = true;
                    itemSelectConfirmTimerLeft = itemSelectConfirmTimerMax;
                    itemSelectP1NoneEffect.SetTrigger("Start");
                    itemSelectP1CardBorders[0].SetBool("Active", false);
                    itemSelectP1CardBorders[1].SetBool("Active", false);
                    itemSelectP1CardBorders[2].SetBool("Active", false);
                }
                else
                {
                    // A second cancel after picking no card returns to formation 1, unconfirmed.
                    itemSelectP1Index = 1;
                    itemSelectP1Confirm = false;
                    ItemSelectFormationUpdate(1);
                }
                // The no-card marker follows the confirmation flag.
                itemSelectP1None.SetActive(itemSelectP1Confirm);
            }
            else if (playerNum == 2)
            {
                if (!itemSelectP2Confirm)
                {
                    itemSelectP2Index = -1;
                    itemSelectP2Confirm = true;
                    itemSelectConfirmTimerLeft = itemSelectConfirmTimerMax;
                    itemSelectP2NoneEffect.SetTrigger("Start");
                    itemSelectP2CardBorders[0].SetBool("Active", false);
                    itemSelectP2CardBorders[1].SetBool("Active", false);
                    itemSelectP2CardBorders[2].SetBool("Active", false);
                } else
                {
                    itemSelectP2Index = 1;
                    itemSelectP2Confirm = false;
                    ItemSelectFormationUpdate(2);
                }
                itemSelectP2None.SetActive(itemSelectP2Confirm);
            }
        } else
        {
            // On the main buttons Cancel toggles Pause.
            if (pauseScreenPhase == 0)
            {
                Pause();
                audioMenu.PlaySFX("Cancel");
            }
            else if (pauseScreenPhase == 1)
            {
                PauseScreen1(false);
                audioMenu.PlaySFX("Cancel");
            }
            else if (pauseScreenPhase == 2)
            {
                // Duplicate prompts are rejected with false; reset prompts just close.
                if (playerNum == 1 && pauseScreen2P1DuplicateCheck)
                {
                    p1Controller.InputRemapDuplicateEnd(false, pauseScreen2DuplicateP1Input, pauseScreen2DuplicateP2Input,
                        pauseScreen2DuplicateP1Index, pauseScreen2DuplicateP2Index);
                }
                else if (playerNum == 2 && pauseScreen2P2DuplicateCheck)
                {
                    p2Controller.InputRemapDuplicateEnd(false, pauseScreen2DuplicateP1Input, pauseScreen2DuplicateP2Input, 
                        pauseScreen2DuplicateP1Index, pauseScreen2DuplicateP2Index);
                }
                else if (playerNum == 1 && pauseScreen2P1ResetCheck)
                {
                    // The reset prompt closes without resetting.
                    PauseScreen2ResetInputsEnd(1);
                }
                else if (playerNum == 2 && pauseScreen2P2ResetCheck)
                {
                    PauseScreen2ResetInputsEnd(2);
                }
                else if (!pauseScreen2P1DuplicateCheck && !pauseScreen2P2DuplicateCheck &&
                    !pauseScreen2P1ResetCheck && !pauseScreen2P2ResetCheck)
                {
                    // With no prompt open, a player's active list is closed; the whole panel
                    // closes once both are off.
                    if ((playerNum == 1 && pauseScreen2P1Active)
                        || (playerNum == 2 && pauseScreen2P2Active))
                    {
                        print(playerNum);
                        PauseScreen2Close(playerNum);
                    }
                }
                audioMenu.PlaySFX("Cancel");
            }
            else if (pauseScreenPhase == 3)
            {
                // Outside adjust mode Cancel closes the panel; inside it, only adjust mode ends.
                if (!pauseScreen3ButtonSelected)
                {
                    PauseScreen3(false);
                } else
                {
                    // The row goes back to normal highlight without saving.
                    pauseScreen3ButtonSelected = false;
                    pauseScreen3Animators[pauseScreen3Index].SetInteger("phase", 1);
                }
                audioMenu.PlaySFX("Cancel");
            }
            else if (pauseScreenPhase == 4)
            {
                PauseScreen4(false);
                audioMenu.PlaySFX("Cancel");
            }
        }
    }

    /// <summary>
    /// Start resumes play from the main buttons and from the movelist, button config and sound
    /// panels; it does nothing on the quit panel.
    /// </summary>
    public void ControllerStart(int playerNum)
    {
        // On the main buttons Start toggles Pause.
        if (pauseScreenPhase == 0)
        {
            Pause();
        }
        else if (pauseScreenPhase == 1)
        {
            // The movelist is closed before resuming.
            PauseScreen1(false);
            Pause();

        }
        else if (pauseScreenPhase == 2)
        {
            // With a prompt open, Start only answers it the way Cancel does, and play does not
            // resume.
            if (playerNum == 1 && pauseScreen2P1DuplicateCheck)
            {
                p1Controller.InputRemapDuplicateEnd(false, pauseScreen2DuplicateP1Input, pauseScreen2DuplicateP2Input,
                pauseScreen2DuplicateP1Index, pauseScreen2DuplicateP2Index);
            }
            else if (playerNum == 2 && pauseScreen2P2DuplicateCheck)
            {
                p2Controller.InputRemapDuplicateEnd(false, pauseScreen2DuplicateP1Input, pauseScreen2DuplicateP2Input,
                pauseScreen2DuplicateP1Index, pauseScreen2DuplicateP2Index);
            }
            else if (playerNum == 1 && pauseScreen2P1ResetCheck)
            {
                PauseScreen2ResetInputsEnd(1);
            }
            else if (playerNum == 2 && pauseScreen2P2ResetCheck)
            {
                PauseScreen2ResetInputsEnd(2);
            }
            else if (!pauseScreen2P1DuplicateCheck && !pauseScreen2P2DuplicateCheck &&
                !pauseScreen2P1ResetCheck && !pauseScreen2P2ResetCheck &&
                ((playerNum == 1 && pauseScreen2P1Active) || (playerNum == 2 && pauseScreen2P2Active)))
            {
                print(playerNum);
                // Closing and resuming only happens when the player's list is active and no prompt
                // is open.
                PauseScreen2Close(playerNum);
                Pause();
            }
        } else if (pauseScreenPhase == 3)
        {

            // Adjust mode is left without saving before resuming.
            PauseScreen3(false);
            pauseScreen3ButtonSelected = false;
            pauseScreen3Animators[pauseScreen3Index].SetInteger("phase", 1);
            Pause();
        }
    }

    /// <summary>
    /// In the movelist, switches between the pausing player's moves and the opponent's.
    /// </summary>
    public void ControllerSelect(int playerNum)
    {
        if (pauseScreenPhase == 1)
        {
            // Flipping the flag first keeps the footer in PauseScreen1CharacterInfo naming the
            // list the next press will show.
            pauseScreen1Character = !pauseScreen1Character;
            if (pauseScreen1Character)
            {
                PauseScreen1CharacterInfo(pauseScreenPlayer.name);
            }
            else
            {
                PauseScreen1CharacterInfo(pauseScreenPlayer.otherPlayer.name);
            }
        }
    }
}
