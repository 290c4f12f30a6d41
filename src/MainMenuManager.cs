/*
 * Runs the main menu scene: it spawns a PlayerInput for each of two keyboard players and one per
 * extra input device, and hands each Controller a reference to this manager and to the
 * button-config manager. Input reaches ControllerNavigate, ControllerSubmit and ControllerCancel,
 * which route it by currentMenu (0 main, 1 versus controller check, 3 settings, 4 exit prompt, 5
 * button config) and ignore it while a page flip plays. Menu changes start in BeginPageTurn, but
 * Update swaps the visible panels only when the flip animator reaches its fade-in state. Settings
 * values and controller choices are stored on the shared GameManager, which also loads the next
 * scene. Start must build every UI reference from the canvas child order before input arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// Found by object name in Start; every setting, controller choice and scene load made by this
    /// menu goes through it.
    /// </summary>
    private GameManager gm;

    /// <summary>
    /// Set by BeginPageTurn and VSControllerCheckConfirm; stays true until Update sees the flip
    /// animator in "pageflipFadeIn", swaps the panels and hands over to isInPageFlipFade.
    /// </summary>
    public bool isInPageFlip;
    /// <summary>
    /// Set after a panel swap and at Start, cleared once the flip animator reaches "pageflip".
    /// While this or isInPageFlip is true, the three Controller* input handlers do nothing.
    /// </summary>
    public bool isInPageFlipFade;
    /// <summary>
    /// Values used here: 0 main, 1 versus controller check, 3 settings, 4 exit prompt, 5 button
    /// config. It changes as soon as a page turn starts, before the panels are swapped.
    /// </summary>
    public int currentMenu;

    [Space(10)]
    public GameObject playerPrefab;
    public int playerNumController;
    /// <summary>
    /// Number of gamepad PlayerInputs added after the two keyboard ones. It doubles as the offset
    /// of the next device to bind, counted from gm.firstControllerIndex, and UpdateControllers
    /// stops adding at 5.
    /// </summary>
    public int currentControllerCount;
    /// <summary>
    /// Index 0 is the P1 keyboard input, index 1 the P2 keyboard input, then gamepads in the order
    /// AddController created them.
    /// </summary>
    public List<PlayerInput> playerInputs = new List<PlayerInput>();

    public Pageflip pageflip;
    public Animator pageflipAnimator;
    public bool isInBlackoutReverse;
    public GameObject blackout;
    public Animator blackoutAnimator;
    public bool isInBlackout;
    /// <summary>
    /// Empty means a page flip only swaps menu panels; a non-empty name makes the next flip
    /// fade-in, or the blackout finishing, load that scene.
    /// </summary>
    public string nextScene;

    [Space(10)]
    public AudioMenu audioMenu;

    [Header("Canvas")]
    public GameObject canvas;

    [Header("Main Menu")]
    public GameObject main;
    public Animator mainAnimator;
    /// <summary>
    /// Set outside this class; mainIndexCurrent wraps inside 0 to mainIndexCount - 1 and is passed
    /// to the main animator as "index".
    /// </summary>
    public int mainIndexCount;
    public int mainIndexCurrent;
    /// <summary>
    /// Which of the two exit-prompt options is highlighted. ExitMenu resets it to false on both
    /// open and close, so a submit right after opening closes the prompt instead of quitting.
    /// </summary>
    public bool exitMenuTrue;

    [Header("VS Controller Check")]
    public GameObject vsControllerCheck;
    /// <summary>
    /// Index 0 is the "no input chosen" marker for the slot; index n is the marker for the input
    /// whose playerNum is n.
    /// </summary>
    public GameObject[] vsControllerCheckP1Options;
    public GameObject[] vsControllerCheckP2Options;
    public GameObject[] vsControllerCheckJotNotes;
    /// <summary>
    /// Row for playerNum n sits at n - 1. Child 0 of a row is shown while that input holds a slot,
    /// child 1 while it is free.
    /// </summary>
    public GameObject[] vsControllerCheckList;
    /// <summary>
    /// playerNum of the input holding the P1 slot, or 0 when the slot is empty;
    /// vsControllerCheckP2Index works the same for P2.
    /// </summary>
    public int vsControllerCheckP1Index;
    public int vsControllerCheckP2Index;

    [Header("Settings")]
    public GameObject settingsGO;
    public Animator settingsAnimator;
    /// <summary>
    /// Settings screen shown and receiving input: 0 is the hub, 1 the volume rows, 2 the match
    /// rules (round count, round timer, items).
    /// </summary>
    public int settingsMenuIndex;
    public int settingsButtonIndex;
    /// <summary>
    /// When true, horizontal input changes the value of the highlighted row instead of moving the
    /// highlight; submit or cancel clears it and saves.
    /// </summary>
    public bool settingsButtonSelected;
    public bool settingsButtonConfig;
    /// <summary>
    /// An index into settingsRoundCountOptions rather than a round count: 1 selects the value 2.
    /// </summary>
    private int settingsRoundCountDefault;
    public int settingsRoundCountIndex;
    /// <summary>
    /// Also an index: 4 selects 99 from settingsRoundTimerOptions.
    /// </summary>
    private int settingsRoundTimerDefault;
    public int settingsRoundTimerIndex;
    public bool settingsItemsOn;

    [Space(10)]
    public GameObject settingsScreen0;
    /// <summary>
    /// Rows below this index form the vertical list; this index and the rows after it form a bottom
    /// row reached with left/right. The button at this index returns to the main menu, the next one
    /// restores all defaults, the one after opens an external page.
    /// </summary>
    public int settingsMenu0BackButtonIndex;
    public GameObject[] settingsScreen0UnderlinesLeft;

    [Space(10)]
    public ButtonConfigManagerMM bcm;

    [Space(10)]
    public GameObject settingsScreen1;
    /// <summary>
    /// Same layout rule as on screen 0: rows before this index are the four volume rows, the back
    /// button is here and the next button restores sound defaults.
    /// </summary>
    public int settingsMenu1BackButtonIndex;
    public GameObject[] settingsScreen1UnderlinesLeft;
    public GameObject[] settingsScreen1UnderlinesRight;

    public GameObject[] settingsScreen1VolumeNumberMaster;
    public GameObject[] settingsScreen1VolumeNumberMusic;
    public GameObject[] settingsScreen1VolumeNumberSFX;
    public GameObject[] settingsScreen1VolumeNumberVoice;

    public GameObject[] settingsScreen1VolumeFillMaster;
    public GameObject[] settingsScreen1VolumeFillMusic;
    public GameObject[] settingsScreen1VolumeFillSFX;
    public GameObject[] settingsScreen1VolumeFillVoice;

    [Space(10)]
    public GameObject settingsScreen2;
    /// <summary>
    /// Rows before this index are round count, round timer and items; the back button is here and
    /// the next button restores game defaults.
    /// </summary>
    public int settingsMenu2BackButtonIndex;
    public GameObject[] settingsScreen2UnderlinesLeft;
    public GameObject[] settingsScreen2UnderlinesRightRoundCount;
    public GameObject[] settingsScreen2UnderlinesRightRoundCount2;
    public GameObject[] settingsScreen2UnderlinesRightRoundTimer;
    public GameObject[] settingsScreen2UnderlinesRightRoundTimer2;
    public GameObject[] settingsScreen2UnderlinesRightItems;
    public GameObject[] settingsScreen2UnderlinesRightItems2;


    [Space(10)]
    private List<int> settingsRoundCountOptions = new List<int>() {1, 2, 3, 4, 5, 6, 7};
    /// <summary>
    /// Looked up with IndexOf in Settings, so gm.roundTimerMax is expected to be one of these
    /// values.
    /// </summary>
    private List<int> settingsRoundTimerOptions = new List<int>() {30, 45, 60, 75, 99, -1};

    void Start()
    {
        // The scene needs an object named "GameManager" with that component, or every later gm
        // access fails.
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        playerNumController = gm.mainMenuController;

        // The AudioMenu is expected on the first child of this object, and needs the GameManager
        // before any sound is played.
        audioMenu = transform.GetChild(0).GetComponent<AudioMenu>();
        audioMenu.Setup(gm);
        
        // Both keyboard players are bound to the first input device and told apart by control
        // scheme ("P1" or "P2") and, for P2, by the "Menu2" action map.
        PlayerInput p1Input = PlayerInput.Instantiate(playerPrefab, 1, "P1", -1, InputSystem.devices[0]);
        p1Input.SwitchCurrentControlScheme("P1", InputSystem.devices[0]);
        p1Input.GetComponent<Controller>().currentScreen = "Main Menu";
        p1Input.GetComponent<Controller>().mmm = this;
        playerInputs.Add(p1Input);
        PlayerInput p2Input = PlayerInput.Instantiate(playerPrefab, 2, "P2", -1, InputSystem.devices[0]);
        // Only P2 gets its playerNum set here; the VS check relies on keyboard players being 1 and
        // 2 and gamepads starting at 3.
        p2Input.GetComponent<Controller>().playerNum = 2;
        p2Input.SwitchCurrentControlScheme("P2", InputSystem.devices[0]);
        p2Input.SwitchCurrentActionMap("Menu2");
        p2Input.GetComponent<Controller>().currentScreen = "Main Menu";
        p2Input.GetComponent<Controller>().mmm = this;
        playerInputs.Add(p2Input);

        // Reset before the first scan so gamepad binding starts at gm.firstControllerIndex.
        currentControllerCount = 0;

        // Gamepads found here are created before bcm is known; the loop further down hands them
        // bcm.
        UpdateControllers();

        // The code relies on the canvas child order: 0 main, 1 versus check, 2 settings, 5
        // blackout, 6 page flip. Reordering these children breaks every lookup below.
        canvas = GameObject.Find("MainMenuCanvas");

        main = canvas.transform.GetChild(0).gameObject;
        mainAnimator = main.GetComponent<Animator>();
        main.SetActive(true);

        vsControllerCheck = canvas.transform.GetChild(1).gameObject;
        // Versus-check children are 0 P1 markers, 1 P2 markers, 2 notes, 3 controller rows. The
        // loop is sized by the P1 group, so the P2 group must have at least as many children.
        vsControllerCheckP1Options = new GameObject[vsControllerCheck.transform.GetChild(0).childCount];
        vsControllerCheckP2Options = new GameObject[vsControllerCheck.transform.GetChild(1).childCount];
        for (int i = 0; i < vsControllerCheck.transform.GetChild(0).childCount; i++)
        {
            vsControllerCheckP1Options[i] = vsControllerCheck.transform.GetChild(0).GetChild(i).gameObject;
            vsControllerCheckP2Options[i] = vsControllerCheck.transform.GetChild(1).GetChild(i).gameObject;
        }
        vsControllerCheckJotNotes = new GameObject[vsControllerCheck.transform.GetChild(2).childCount];
        for (int i = 0; i < vsControllerCheck.transform.GetChild(2).childCount; i++)
        {
            vsControllerCheckJotNotes[i] = vsControllerCheck.transform.GetChild(2).GetChild(i).gameObject;
        }
        vsControllerCheckList = new GameObject[vsControllerCheck.transform.GetChild(3).childCount];
        for (int i = 0; i < vsControllerCheck.transform.GetChild(3).childCount; i++)
        {
            vsControllerCheckList[i] = vsControllerCheck.transform.GetChild(3).GetChild(i).gameObject;
        }
        // References are collected while the panel is active, then it is hidden until a page flip
        // opens it.
        vsControllerCheck.SetActive(false);

        // Settings children are 0 hub screen, 1 button config, 2 volume screen, 3 rules screen, so
        // settingsScreen1 is child 2, not child 1.
        settingsGO = canvas.transform.GetChild(2).gameObject;
        settingsAnimator = settingsGO.GetComponent<Animator>();

        // Indices into the option lists, not raw values; see the list fields.
        settingsRoundCountDefault = 1;
        settingsRoundTimerDefault = 4;

        settingsScreen0 = settingsGO.transform.GetChild(0).gameObject;
        settingsScreen0UnderlinesLeft = new GameObject[settingsGO.transform.GetChild(0).GetChild(0).childCount];
        for (int i = 0; i < settingsScreen0UnderlinesLeft.Length; i++)
        {
            settingsScreen0UnderlinesLeft[i] = settingsGO.transform.GetChild(0).GetChild(0).GetChild(i).gameObject;
        }

        settingsScreen1 = settingsGO.transform.GetChild(2).gameObject;
        settingsScreen1UnderlinesLeft = new GameObject[settingsGO.transform.GetChild(2).GetChild(0).childCount];
        for (int i = 0; i < settingsScreen1UnderlinesLeft.Length; i++)
        {
            settingsScreen1UnderlinesLeft[i] = settingsGO.transform.GetChild(2).GetChild(0).GetChild(i).gameObject;
        }
        settingsScreen1UnderlinesRight = new GameObject[settingsGO.transform.GetChild(2).GetChild(1).childCount];
        for (int i = 0; i < settingsScreen1UnderlinesRight.Length; i++)
        {
            settingsScreen1UnderlinesRight[i] = settingsGO.transform.GetChild(2).GetChild(1).GetChild(i).gameObject;
        }

        // Child 2 of the volume screen holds four groups of number labels (master, music, SFX,
        // voice). All four arrays take the master group's length, so the other groups need at
        // least as many children.
        settingsScreen1VolumeNumberMaster = new GameObject[settingsScreen1.transform.GetChild(2).GetChild(0).childCount];
        settingsScreen1VolumeNumberMusic = new GameObject[settingsScreen1VolumeNumberMaster.Length];
        settingsScreen1VolumeNumberSFX = new GameObject[settingsScreen1VolumeNumberMaster.Length];
        settingsScreen1VolumeNumberVoice = new GameObject[settingsScreen1VolumeNumberMaster.Length];
        for (int i = 0; i < settingsScreen1VolumeNumberMaster.Length; i++)
        {
            settingsScreen1VolumeNumberMaster[i] = settingsScreen1.transform.GetChild(2).GetChild(0).GetChild(i).gameObject;
            settingsScreen1VolumeNumberMusic[i] = settingsScreen1.transform.GetChild(2).GetChild(1).GetChild(i).gameObject;
            settingsScreen1VolumeNumberSFX[i] = settingsScreen1.transform.GetChild(2).GetChild(2).GetChild(i).gameObject;
            settingsScreen1VolumeNumberVoice[i] = settingsScreen1.transform.GetChild(2).GetChild(3).GetChild(i).gameObject;
        }

        // Child 3 holds the matching four groups of fill segments, sized from the master group in
        // the same way.
        settingsScreen1VolumeFillMaster = new GameObject[settingsScreen1.transform.GetChild(3).GetChild(0).childCount];
        settingsScreen1VolumeFillMusic = new GameObject[settingsScreen1VolumeFillMaster.Length];
        settingsScreen1VolumeFillSFX = new GameObject[settingsScreen1VolumeFillMaster.Length];
        settingsScreen1VolumeFillVoice = new GameObject[settingsScreen1VolumeFillMaster.Length];
        for (int i = 0; i < settingsScreen1VolumeFillMaster.Length; i++)
        {
            settingsScreen1VolumeFillMaster[i] = settingsScreen1.transform.GetChild(3).GetChild(0).GetChild(i).gameObject;
            settingsScreen1VolumeFillMusic[i] = settingsScreen1.transform.GetChild(3).GetChild(1).GetChild(i).gameObject;
            settingsScreen1VolumeFillSFX[i] = settingsScreen1.transform.GetChild(3).GetChild(2).GetChild(i).gameObject;
            settingsScreen1VolumeFillVoice[i] = settingsScreen1.transform.GetChild(3).GetChild(3).GetChild(i).gameObject;
        }

        settingsScreen2 = settingsGO.transform.GetChild(3).gameObject;
        settingsScreen2UnderlinesLeft = new GameObject[settingsScreen2.transform.GetChild(0).childCount];
        for (int i = 0; i < settingsScreen2UnderlinesLeft.Length; i++)
        {
            settingsScreen2UnderlinesLeft[i] = settingsScreen2.transform.GetChild(0).GetChild(i).gameObject;
        }

        // Child 1 of the rules screen holds underlines always synced to the stored value; child 2
        // holds the parallel set shown only while a row is being edited. Each pair is sized from
        // the child 1 group.
        settingsScreen2UnderlinesRightRoundCount = new GameObject[settingsScreen2.transform.GetChild(1).GetChild(0).childCount];
        settingsScreen2UnderlinesRightRoundCount2 = new GameObject[settingsScreen2UnderlinesRightRoundCount.Length];
        for (int i = 0; i < settingsScreen2UnderlinesRightRoundCount.Length; i++)
        {
            settingsScreen2UnderlinesRightRoundCount[i] = settingsScreen2.transform.GetChild(1).GetChild(0).GetChild(i).gameObject;
            settingsScreen2UnderlinesRightRoundCount2[i] = settingsScreen2.transform.GetChild(2).GetChild(0).GetChild(i).gameObject;
        }

        settingsScreen2UnderlinesRightRoundTimer = new GameObject[settingsScreen2.transform.GetChild(1).GetChild(1).childCount];
        settingsScreen2UnderlinesRightRoundTimer2 = new GameObject[settingsScreen2UnderlinesRightRoundTimer.Length];
        for (int i = 0; i < settingsScreen2UnderlinesRightRoundTimer.Length; i++)
        {
            settingsScreen2UnderlinesRightRoundTimer[i] = settingsScreen2.transform.GetChild(1).GetChild(1).GetChild(i).gameObject;
            settingsScreen2UnderlinesRightRoundTimer2[i] = settingsScreen2.transform.GetChild(2).GetChild(1).GetChild(i).gameObject;
        }

        settingsScreen2UnderlinesRightItems = new GameObject[settingsScreen2.transform.GetChild(1).GetChild(2).childCount];
        settingsScreen2UnderlinesRightItems2 = new GameObject[settingsScreen2UnderlinesRightItems.Length];
        for (int i = 0; i < settingsScreen2UnderlinesRightItems.Length; i++)
        {
            settingsScreen2UnderlinesRightItems[i] = settingsScreen2.transform.GetChild(1).GetChild(2).GetChild(i).gameObject;
            settingsScreen2UnderlinesRightItems2[i] = settingsScreen2.transform.GetChild(2).GetChild(2).GetChild(i).gameObject;
        }

        // Runs while settingsMenuIndex is 0, so this refreshes the hub underlines with row 0
        // highlighted before the panel is hidden.
        SettingsUpdate();
        settingsGO.SetActive(false);

        bcm = settingsGO.transform.GetChild(1).GetComponent<ButtonConfigManagerMM>();
        bcm.MainMenuScreenSetup(gm, this);
        p1Input.GetComponent<Controller>().bcm = bcm;
        p2Input.GetComponent<Controller>().bcm = bcm;
        // Gamepads added by the earlier UpdateControllers call were created before bcm existed;
        // this loop covers them as well as the two keyboard inputs.
        for (int i = 0; i < playerInputs.Count; i++)
        {
            playerInputs[i].GetComponent<Controller>().bcm = bcm;
        }

        // The blackout starts active so the scene opens covered; BlackoutBegin restarts it with
        // the "Start" trigger when leaving.
        blackout = canvas.transform.GetChild(5).gameObject;
        blackoutAnimator = blackout.GetComponent<Animator>();
        blackout.SetActive(true);
        
        pageflip = canvas.transform.GetChild(6).GetComponent<Pageflip>();
        pageflipAnimator = pageflip.gameObject.GetComponent<Animator>();
        // Starts the opening flip; isInPageFlipFade keeps input blocked until the animator reaches
        // "pageflip".
        pageflip.PlayAnimation("", 1);
        isInPageFlipFade = true;

        // Called with no direction only to push the starting index to the main animator.
        UpdateMainButtons();
    }

    // Update is called once per frame
    void Update()
    {
        // Two-stage handshake with the flip animator: panels change only once the fade-in state is
        // playing, so the swap is hidden behind the page.
        if (isInPageFlip)
        {
            if (pageflipAnimator.GetCurrentAnimatorStateInfo(0).IsName("pageflipFadeIn"))
            {
                // Training start and versus confirm set nextScene before flipping; every other
                // flip just changes panels.
                if (nextScene != "")
                {
                    gm.LoadNewScene(nextScene);
                }
                else
                {
                    if (currentMenu == 0)
                    {
                        // Returning to the main menu hides both the versus check and the settings
                        // panels, whichever one was open.
                        VSControllerCheck(false);
                        Settings(false);
                    }
                    else if (currentMenu == 1)
                    {
                        VSControllerCheck(true);
                    }
                    else if (currentMenu == 3)
                    {
                        // Only entering the hub needs Settings(true), which shows the panel and
                        // reloads values from the GameManager; moving between settings screens
                        // only toggles the screen objects below.
                        if (settingsMenuIndex == 0)
                        {
                            Settings(true);
                        }
                        settingsButtonIndex = 0;
                        // The settings animator follows the screen index so its layout matches the
                        // screen turned to.
                        settingsAnimator.SetInteger("screenIndex", settingsMenuIndex);
                        settingsScreen0.SetActive(settingsMenuIndex == 0);
                        settingsScreen1.SetActive(settingsMenuIndex == 1);
                        settingsScreen2.SetActive(settingsMenuIndex == 2);
                        // Redraws the newly shown screen with no movement, after
                        // settingsButtonIndex was reset to 0.
                        SettingsUpdate();
                    }
                }
                // Clearing the flag here makes the swap run once per flip; the fade flag then
                // holds input until the flip finishes.
                isInPageFlip = false;
                isInPageFlipFade = true;
            }
        }
        if (isInPageFlipFade)
        {
            if (pageflipAnimator.GetCurrentAnimatorStateInfo(0).IsName("pageflip"))
            {
                print("isInPageFlip = false");
                isInPageFlipFade = false;
            }
        }
        // BlackoutBegin sets the scene name before this flag, so the load only happens once that
        // animator reaches "Blackout_Done".
        if (isInBlackout)
        {
            if (blackoutAnimator.GetCurrentAnimatorStateInfo(0).IsName("Blackout_Done"))
            {
                gm.LoadNewScene(nextScene);
            }
        }
        // Polled every frame so devices connected while the menu is open get their own
        // PlayerInput.
        UpdateControllers();
    }

    private void UpdateControllers()
    {
        // The loop variable only counts iterations; AddController works out the device index from
        // currentControllerCount. Example: firstControllerIndex 2, count 0, 4 devices: two passes
        // add devices 2 and 3, and the next frame the loop starts at 4 and does nothing. Past 5
        // gamepads the loop runs but adds nothing.
        for (int i = gm.firstControllerIndex + currentControllerCount; i < InputSystem.devices.Count; i++)
        {
            if (currentControllerCount < 5)
            {
                AddController();
            }
        }
    }

    private void AddController()
    {
        // Example with firstControllerIndex 2 and count 0: player index 2, scheme "P3 Gamepad",
        // device 2; after the increment playerNum becomes 3. MainMenuButton and
        // VSControllerCheckConfirm reverse this with firstControllerIndex + (playerNum - 3).
        PlayerInput newController = PlayerInput.Instantiate(playerPrefab, gm.firstControllerIndex + currentControllerCount, "P" + (3 + currentControllerCount) + " Gamepad", -1, InputSystem.devices[gm.firstControllerIndex + currentControllerCount]);
        currentControllerCount++;
        newController.GetComponent<Controller>().playerNum = currentControllerCount + 2;
        newController.GetComponent<Controller>().controllerType = 1;
        newController.GetComponent<Controller>().currentScreen = "Main Menu";
        newController.GetComponent<Controller>().mmm = this;
        // bcm is still null if this runs during Start's first scan; Start fills it in afterwards.
        newController.GetComponent<Controller>().bcm = bcm;
        playerInputs.Add(newController);
        
        // Refreshes whichever screen lists controllers so the new device appears at once.
        if (currentMenu == 1)
        {
            VSControllerCheckControllersDisplay();
        }
        else if (currentMenu == 5)
        {
            bcm.ControllerTextsUpdate();
            // A gamepad joining while button config is open is put straight into the same config
            // state as the others.
            newController.GetComponent<Controller>().isInButtonConfig = true;
        }
    }

    /// <summary>
    /// newMenu defaults to 0, so BeginPageTurn(-1) heads back to the main menu. Direction 1 plays
    /// flip animation 3 and any other value plays 4; Update does the panel swap later.
    /// </summary>
    private void BeginPageTurn(int direction, int newMenu = 0)
    {
        isInPageFlip = true;
        currentMenu = newMenu;
        if (direction == 1)
        {
            pageflip.PlayAnimation("", 3);
        }
        else
        {
            pageflip.PlayAnimation("", 4);
        }
    }

    /// <summary>
    /// The name must be stored before isInBlackout is set, because Update loads nextScene as soon
    /// as the blackout animator is done.
    /// </summary>
    private void BlackoutBegin(string nextSceneName)
    {
        nextScene = nextSceneName;
        blackout.SetActive(true);
        isInBlackout = true;
        blackoutAnimator.SetTrigger("Start");
    }

    /// <summary>
    /// The wrap handles steps of -1, 0 or 1. Example with mainIndexCount 6: from 5 a step of +1
    /// gives 6, which wraps to 0; from 0 a step of -1 gives -1, which wraps to 5.
    /// </summary>
    private void UpdateMainButtons(int direction = 0)
    {
        mainIndexCurrent += direction;
        if (mainIndexCurrent > mainIndexCount - 1)
        {
            mainIndexCurrent = 0;
        }
        else if (mainIndexCurrent == -1)
        {
            mainIndexCurrent = mainIndexCount - 1;
        }
        mainAnimator.SetInteger("index", mainIndexCurrent);
    }

    /// <summary>
    /// buttonIndex is the main-menu row; 5 is not a visible row and is used by ControllerCancel to
    /// go back to the title screen.
    /// </summary>
    public void MainMenuButton(int buttonIndex, int playerNum)
    {
        switch (buttonIndex)
        {
            //start versus
            case 0:
                audioMenu.PlaySFX("Confirm");
                // Opens the versus controller check; nothing is assigned to GameManager until both
                // slots are filled and confirmed.
                BeginPageTurn(1, 1);
                break;
            //start training
            case 1:
                gm.trainingSelect = true;

                audioMenu.PlaySFX("Confirm");
                nextScene = "CharacterSelect";

                // playerNum 3 and up is a gamepad from AddController. Example:
                // firstControllerIndex 2 and playerNum 4 give device index 3. Players 1 and 2 map
                // to keyboard index 0.
                if (playerNum >= 3)
                {
                    print("P1 using controller");
                    gm.p1ControllerIndex = gm.firstControllerIndex + (playerNum - 3);
                    gm.UpdatePlayerInputs(1, null, 1, true); 
                }
                else
                {
                    print("P1 using keyboard");
                    gm.p1ControllerIndex = 0;
                    gm.UpdatePlayerInputs(1, null, 0, true); 
                }
                // nextScene is already set, so Update loads CharacterSelect when this flip reaches
                // fade-in instead of swapping panels.
                BeginPageTurn(1, 0);
                break;
            //wiki
            case 2:
                // Opens an external web page and stays on the menu.
                Application.OpenURL("https://game-wiki.example/Queenslayer/QueenslayerWiki/");
                audioMenu.PlaySFX("Confirm");
                break;
            //settings
            case 3:
                audioMenu.PlaySFX("Confirm");
                BeginPageTurn(1, 3);
                break;
            //exit game
            case 4:
                // The exit prompt opens through the main animator, without a page turn.
                ExitMenu(true);
                audioMenu.PlaySFX("Confirm");
                break;
            //cancel
            case 5:
                audioMenu.PlaySFX("Confirm");
                // Leaving to the title screen goes through the blackout instead of a page flip.
                BlackoutBegin("TitleScreen");
                break;
            default:
                print(buttonIndex);
                break;
        }
    }

    /// <summary>
    /// Turning the check off clears both slot assignments, putting the "no input" markers back and
    /// marking the rows free, so the next visit starts empty.
    /// </summary>
    private void VSControllerCheck(bool onOrOff)
    {
        main.SetActive(!onOrOff);
        vsControllerCheck.SetActive(onOrOff);

        if (onOrOff)
        {
            VSControllerCheckControllersDisplay();
        }
        else
        {
            if (vsControllerCheckP1Index != 0)
            {
                vsControllerCheckP1Options[0].SetActive(true);
                vsControllerCheckP1Options[vsControllerCheckP1Index].SetActive(false);
                // Rows are indexed by playerNum - 1, the same rule VSControllerCheckUpdate uses
                // when a slot is claimed.
                vsControllerCheckList[vsControllerCheckP1Index - 1].transform.GetChild(0).gameObject.SetActive(false);
                vsControllerCheckList[vsControllerCheckP1Index - 1].transform.GetChild(1).gameObject.SetActive(true);
                vsControllerCheckP1Index = 0;
            }
            if (vsControllerCheckP2Index != 0)
            {
                vsControllerCheckP2Options[0].SetActive(true);
                vsControllerCheckP2Options[vsControllerCheckP2Index].SetActive(false);
                vsControllerCheckList[vsControllerCheckP2Index - 1].transform.GetChild(0).gameObject.SetActive(false);
                vsControllerCheckList[vsControllerCheckP2Index - 1].transform.GetChild(1).gameObject.SetActive(true);
                vsControllerCheckP2Index = 0;
            }
        }
    }

    private void VSControllerCheckControllersDisplay()
    {
        // One note and one row are shown per entry in InputSystem.devices. Example: with 3 devices
        // and 5 rows, rows 0 to 2 are shown and 3 and 4 hidden.
        for (int i = 0; i < vsControllerCheckJotNotes.Length; i++)
        {
            vsControllerCheckJotNotes[i].SetActive(i < InputSystem.devices.Count);
        }
        for (int i = 0; i < vsControllerCheckList.Length; i++)
        {
            vsControllerCheckList[i].SetActive(i < InputSystem.devices.Count);
        }
    }

    /// <summary>
    /// Left (negative direction) claims the P1 slot or leaves the P2 slot; right (positive) leaves
    /// P1 or claims P2, so one input holds at most one slot. Direction 0 does nothing.
    /// </summary>
    private void VSControllerCheckUpdate(int playerNum, int direction = 0)
    {
        // Keyboard player 1 may press right only when it holds P1, to leave it; it can never claim
        // P2. The next guard likewise keeps keyboard player 2 out of the P1 slot.
        if (direction > 0 && playerNum == 1 && vsControllerCheckP1Index != playerNum)
        {
            return;
        }
        if (direction < 0 && playerNum == 2 && vsControllerCheckP2Index != playerNum)
        {
            return;
        }

        if (direction < 0)
        {
            // Example: both slots empty and gamepad 3 presses left: P1Index becomes 3, marker 3
            // replaces marker 0 and row 2 shows as taken. Pressing right then releases it, and a
            // second right claims P2.
            if (vsControllerCheckP1Index == 0 && vsControllerCheckP2Index != playerNum)
            {
                vsControllerCheckP1Index = playerNum;
                vsControllerCheckP1Options[0].SetActive(false);
                vsControllerCheckP1Options[playerNum].SetActive(true);
                vsControllerCheckList[playerNum - 1].transform.GetChild(0).gameObject.SetActive(true);
                vsControllerCheckList[playerNum - 1].transform.GetChild(1).gameObject.SetActive(false);
                audioMenu.PlaySFX("Navigate");
            }
            else if (vsControllerCheckP2Index == playerNum)
            {
                vsControllerCheckP2Index = 0;
                vsControllerCheckP2Options[0].SetActive(true);
                vsControllerCheckP2Options[playerNum].SetActive(false);
                vsControllerCheckList[playerNum - 1].transform.GetChild(0).gameObject.SetActive(false);
                vsControllerCheckList[playerNum - 1].transform.GetChild(1).gameObject.SetActive(true);
                audioMenu.PlaySFX("Navigate");
            }
        }
        else if (direction > 0)
        {
            if (vsControllerCheckP1Index == playerNum)
            {
                vsControllerCheckP1Index = 0;
                vsControllerCheckP1Options[0].SetActive(true);
                vsControllerCheckP1Options[playerNum].SetActive(false);
                vsControllerCheckList[playerNum - 1].transform.GetChild(0).gameObject.SetActive(false);
                vsControllerCheckList[playerNum - 1].transform.GetChild(1).gameObject.SetActive(true);
                audioMenu.PlaySFX("Navigate");
            }
            else if (vsControllerCheckP2Index == 0 && vsControllerCheckP1Index != playerNum)
            {
                vsControllerCheckP2Index = playerNum;
                vsControllerCheckP2Options[0].SetActive(false);
                vsControllerCheckP2Options[playerNum].SetActive(true);
                vsControllerCheckList[playerNum - 1].transform.GetChild(0).gameObject.SetActive(true);
                vsControllerCheckList[playerNum - 1].transform.GetChild(1).gameObject.SetActive(false);
                audioMenu.PlaySFX("Navigate");
            }
        }
    }

    /// <summary>
    /// Only reached from ControllerSubmit when both slots are filled. A slot index of 3 or more
    /// maps back to its gamepad device; 1 or 2 means keyboard index 0.
    /// </summary>
    private void VSControllerCheckConfirm()
    {
        if (vsControllerCheckP1Index >= 3)
        {
            print("P1 using controller");
            gm.p1ControllerIndex = gm.firstControllerIndex + (vsControllerCheckP1Index - 3);
            gm.UpdatePlayerInputs(1, null, 1, true);
        }
        else
        {
            print("P1 using keyboard");
            gm.p1ControllerIndex = 0;
            gm.UpdatePlayerInputs(1, null, 0, true);
        }
        if (vsControllerCheckP2Index >= 3)
        {
            print("P2 using controller");
            gm.p2ControllerIndex = gm.firstControllerIndex + (vsControllerCheckP2Index - 3);
            gm.UpdatePlayerInputs(2, null, 1, true);
        }
        else
        {
            print("P2 using keyboard");
            gm.p2ControllerIndex = 0;
            gm.UpdatePlayerInputs(2, null, 0, true);
        }
        
        // With nextScene set and trainingSelect false, the flip started here makes Update load
        // character select for a versus match.
        nextScene = "CharacterSelect";
        gm.trainingSelect = false;
        pageflip.PlayAnimation("", 3);
        isInPageFlip = true;
    }

    /// <summary>
    /// Opening resets to the hub with row 0 highlighted and copies the current round count, timer
    /// and items setting from GameManager. Closing sets currentMenu and settingsMenuIndex back to 0
    /// and refreshes the main buttons.
    /// </summary>
    public void Settings(bool onOrOff)
    {
        main.SetActive(!onOrOff);
        settingsGO.SetActive(onOrOff);
        settingsButtonSelected = false;
        if (onOrOff)
        {
            settingsButtonIndex = 0;
            settingsScreen0.SetActive(true);
            settingsScreen1.SetActive(false);
            settingsScreen2.SetActive(false);


            // Round-count options are 1 to 7 at indices 0 to 6, so roundsToWin 3 gives index 2.
            settingsRoundCountIndex = gm.roundsToWin - 1;
            // IndexOf returns -1 when the stored timer is not one of the options; then no timer
            // underline matches.
            settingsRoundTimerIndex = settingsRoundTimerOptions.IndexOf(gm.roundTimerMax);
            settingsItemsOn = gm.canItemSelect;

            SettingsUpdate();
        }
        else
        {
            currentMenu = 0;
            settingsMenuIndex = 0;
            UpdateMainButtons();
        }
    }

    /// <summary>
    /// Sound defaults set all four volumes to 100 and push them to the AudioMenu. Game defaults set
    /// the indices and GameManager values together: index 1 gives 2 rounds, index 4 gives a 99
    /// timer, items on.
    /// </summary>
    public void SettingsDefault(bool soundSettings = true, bool gameSettings = true)
    {
        if (soundSettings)
        {
            gm.masterVolume = 100;
            gm.musicVolume = 100;
            gm.soundEffectVolume = 100;
            gm.voiceVolume = 100;
            audioMenu.VolumeUpdate();
        }

        if (gameSettings)
        {
            settingsRoundCountIndex = settingsRoundCountDefault;
            gm.roundsToWin = settingsRoundCountOptions[settingsRoundCountDefault];
            
            settingsRoundTimerIndex = settingsRoundTimerDefault;
            gm.roundTimerMax = settingsRoundTimerOptions[settingsRoundTimerDefault];

            settingsItemsOn = true;
            gm.canItemSelect = settingsItemsOn;
        }
        // Redraws the current screen so the reset values show at once.
        SettingsUpdate();
    }

    /// <summary>
    /// Routes input to the current screen. buttonDeselected is passed with zero movement by submit
    /// and cancel after leaving edit mode; on screen 2 it hides the editing underline of the row
    /// just left.
    /// </summary>
    public void SettingsUpdate(int directionX = 0, int directionY = 0, bool buttonDeselected = false)
    {
        switch (settingsMenuIndex)
        {
            case 0:
                SettingsScreen0Update(directionX, directionY);
                break;
            case 1:
                SettingsScreen1Update(directionX, directionY);
                break;
            case 2:
                SettingsScreen2Update(directionX, directionY);
                if (buttonDeselected)
                {
                    switch (settingsButtonIndex)
                    {
                        case 0:
                            settingsScreen2UnderlinesRightRoundCount2[settingsRoundCountIndex].SetActive(false);
                            break;
                        case 1:
                            settingsScreen2UnderlinesRightRoundTimer2[settingsRoundTimerIndex].SetActive(false);
                            break;
                        case 2:
                            settingsScreen2UnderlinesRightItems2[0].SetActive(false);
                            settingsScreen2UnderlinesRightItems2[1].SetActive(false);
                            break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Vertical input (positive means up) moves through the list and the bottom row; horizontal
    /// input only moves within the bottom row, from settingsMenu0BackButtonIndex to the last
    /// underline.
    /// </summary>
    public void SettingsScreen0Update(int directionX = 0, int directionY = 0)
    {
        if (directionY != 0)
        {
            // Example with the back index at 3: down from row 2 gives 3 and enters the bottom row
            // at the back button; up from 0 gives -1 and wraps to 3; up from 4 gives 3, which the
            // last branch turns into 2, the last list row.
            settingsButtonIndex -= directionY;
            if (settingsButtonIndex > settingsMenu0BackButtonIndex)
            {
                settingsButtonIndex = 0;
            }
            else if (settingsButtonIndex == -1)
            {
                settingsButtonIndex = settingsMenu0BackButtonIndex;
            }
            else if (
                (directionY > 0) &&
                (settingsButtonIndex >= settingsMenu0BackButtonIndex)) 
            {
                settingsButtonIndex = settingsMenu0BackButtonIndex - 1;
            }
            audioMenu.PlaySFX("Navigate");
        }

        if (directionX != 0 && (settingsButtonIndex >= settingsMenu0BackButtonIndex))
        {
            // Wraps within the bottom row. Example with back index 3 and 6 underlines: right from
            // 5 gives 6 and wraps to 3; left from 3 gives 2 and wraps to 5.
            settingsButtonIndex += directionX;
            if (settingsButtonIndex > settingsScreen0UnderlinesLeft.Length - 1)
            {
                settingsButtonIndex = settingsMenu0BackButtonIndex;
            }
            else if (settingsButtonIndex < settingsMenu0BackButtonIndex)
            {
                settingsButtonIndex = settingsScreen0UnderlinesLeft.Length - 1;
            }
            audioMenu.PlaySFX("Navigate");
        }




        // Every left underline is active except the highlighted row's.
        for (int i = 0; i < settingsScreen0UnderlinesLeft.Length; i++)
        {
            settingsScreen0UnderlinesLeft[i].SetActive(i != settingsButtonIndex);
        }
    }

    /// <summary>
    /// Same navigation rules as screen 0 while browsing. In edit mode rows 0 to 3 change master,
    /// music, SFX and voice volume in steps of 10.
    /// </summary>
    public void SettingsScreen1Update(int directionX = 0, int directionY = 0)
    {
        if (!settingsButtonSelected)
        {
            if (directionY != 0)
            {
                settingsButtonIndex -= directionY;
                if (settingsButtonIndex > settingsMenu1BackButtonIndex)
                {
                    settingsButtonIndex = 0;
                }
                else if (settingsButtonIndex == -1)
                {
                    settingsButtonIndex = settingsMenu1BackButtonIndex;
                }
                else if (
                    (directionY > 0) &&
                    (settingsButtonIndex >= settingsMenu1BackButtonIndex)) 
                {
                    settingsButtonIndex = settingsMenu1BackButtonIndex - 1;
                }
                audioMenu.PlaySFX("Navigate");
            }

            if (directionX != 0 && (settingsButtonIndex >= settingsMenu1BackButtonIndex))
            {
                settingsButtonIndex += directionX;
                if (settingsButtonIndex > settingsScreen1UnderlinesLeft.Length - 1)
                {
                    settingsButtonIndex = settingsMenu1BackButtonIndex;
                }
                else if (settingsButtonIndex < settingsMenu1BackButtonIndex)
                {
                    settingsButtonIndex = settingsScreen1UnderlinesLeft.Length - 1;
                }
                audioMenu.PlaySFX("Navigate");
            }
        }
        else
        {
            print("settingsButtonSelected");
            switch(settingsButtonIndex)
            {
                case 0:
                    // Volume wraps across 0 to 100. Example: 100 + 10 = 110 wraps to 0; 0 - 10 =
                    // -10 wraps to 100.
                    gm.masterVolume += directionX * 10;
                    if (gm.masterVolume > 100)
                    {
                        gm.masterVolume = 0;
                    }
                    else if (gm.masterVolume < 0)
                    {
                        gm.masterVolume = 100;
                    }
                    // The group name tells the AudioMenu which volume changed.
                    audioMenu.VolumeUpdate("Master");
                    break;
                case 1:
                    gm.musicVolume += directionX * 10;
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
                    gm.soundEffectVolume += directionX * 10;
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
                case 3:
                    gm.voiceVolume += directionX * 10;
                    if (gm.voiceVolume > 100)
                    {
                        gm.voiceVolume = 0;
                    }
                    else if (gm.voiceVolume < 0)
                    {
                        gm.voiceVolume = 100;
                    }
                    audioMenu.VolumeUpdate("Voices");
                    break;
            }
        }

        for (int i = 0; i < settingsScreen1UnderlinesLeft.Length; i++)
        {
            settingsScreen1UnderlinesLeft[i].SetActive(i != settingsButtonIndex);
        }

        // While browsing all right-hand underlines are shown; while editing, only the edited row's
        // is hidden.
        for (int i = 0; i < settingsScreen1UnderlinesRight.Length; i++)
        {
            if (settingsButtonSelected)
            {
                settingsScreen1UnderlinesRight[i].SetActive(i != settingsButtonIndex);
            }
            else
            {
                settingsScreen1UnderlinesRight[i].SetActive(true);
            }
        }

        // Label i shows when the volume equals (i + 1) * 10, so label 0 is 10 and the last one is
        // the highest value; at volume 0 no label is active.
        for (int i = 0; i < settingsScreen1VolumeNumberMaster.Length; i++)
        {
            settingsScreen1VolumeNumberMaster[i].SetActive(gm.masterVolume == (i + 1) * 10);
            settingsScreen1VolumeNumberMusic[i].SetActive(gm.musicVolume == (i + 1) * 10);
            settingsScreen1VolumeNumberSFX[i].SetActive(gm.soundEffectVolume == (i + 1) * 10);
            settingsScreen1VolumeNumberVoice[i].SetActive(gm.voiceVolume == (i + 1) * 10);
        }

        // Segment i shows when the volume is above i * 10. Example: volume 30 shows segments 0, 1
        // and 2.
        for (int i = 0; i < settingsScreen1VolumeFillMaster.Length; i++)
        {
            settingsScreen1VolumeFillMaster[i].SetActive(gm.masterVolume > i * 10);
            settingsScreen1VolumeFillMusic[i].SetActive(gm.musicVolume > i * 10);
            settingsScreen1VolumeFillSFX[i].SetActive(gm.soundEffectVolume > i * 10);
            settingsScreen1VolumeFillVoice[i].SetActive(gm.voiceVolume > i * 10);
        }
    }

    /// <summary>
    /// Same navigation rules as screen 0 while browsing. In edit mode row 0 changes the round
    /// count, row 1 the timer and row 2 the items toggle, writing to GameManager at every step.
    /// </summary>
    public void SettingsScreen2Update(int directionX = 0, int directionY = 0)
    {
        if (!settingsButtonSelected)
        {
            if (directionY != 0)
            {
                settingsButtonIndex -= directionY;
                if (settingsButtonIndex > settingsMenu2BackButtonIndex)
                {
                    settingsButtonIndex = 0;
                }
                else if (settingsButtonIndex == -1)
                {
                    settingsButtonIndex = settingsMenu2BackButtonIndex;
                }
                else if (
                    (directionY > 0) &&
                    (settingsButtonIndex >= settingsMenu2BackButtonIndex)) 
                {
                    settingsButtonIndex = settingsMenu2BackButtonIndex - 1;
                }
                audioMenu.PlaySFX("Navigate");
            }

            if (directionX != 0 && (settingsButtonIndex >= settingsMenu2BackButtonIndex))
            {
                settingsButtonIndex += directionX;
                if (settingsButtonIndex > settingsScreen2UnderlinesLeft.Length - 1)
                {
                    settingsButtonIndex = settingsMenu2BackButtonIndex;
                }
                else if (settingsButtonIndex < settingsMenu2BackButtonIndex)
                {
                    settingsButtonIndex = settingsScreen2UnderlinesLeft.Length - 1;
                }
                audioMenu.PlaySFX("Navigate");
            }
        }
        else
        {
            switch(settingsButtonIndex)
            {
                case 0:
                    // Wraps across the option list. Example: index 6 + 1 gives 7, which wraps to 0
                    // (1 round); 0 - 1 wraps to 6 (7 rounds).
                    settingsRoundCountIndex += directionX;

                    if (settingsRoundCountIndex >= settingsRoundCountOptions.Count)
                    {
                        settingsRoundCountIndex = 0;
                    }
                    else if (settingsRoundCountIndex < 0)
                    {
                        settingsRoundCountIndex = settingsRoundCountOptions.Count - 1;
                    }
                    gm.roundsToWin = settingsRoundCountOptions[settingsRoundCountIndex];

                    for (int j = 0; j < settingsScreen2UnderlinesRightRoundCount2.Length; j++)
                    {
                        // The editing underlines follow the index live; SettingsUpdate hides them
                        // when the row is deselected.
                        settingsScreen2UnderlinesRightRoundCount2[j].SetActive(settingsRoundCountIndex == j);
                    }
                    break;
                case 1:
                    // Same wrap over the six timer options: index 5 + 1 wraps to 0 (30).
                    settingsRoundTimerIndex += directionX;

                    if (settingsRoundTimerIndex >= settingsRoundTimerOptions.Count)
                    {
                        settingsRoundTimerIndex = 0;
                    }
                    else if (settingsRoundTimerIndex < 0)
                    {
                        settingsRoundTimerIndex = settingsRoundTimerOptions.Count - 1;
                    }
                    gm.roundTimerMax = settingsRoundTimerOptions[settingsRoundTimerIndex];

                    for (int j = 0; j < settingsScreen2UnderlinesRightRoundTimer2.Length; j++)
                    {
                        settingsScreen2UnderlinesRightRoundTimer2[j].SetActive(settingsRoundTimerIndex == j);
                    }
                    break;
                case 2:
                    // Any horizontal input toggles items, because there are only two states.
                    if (directionX != 0)
                    {
                        settingsItemsOn = !settingsItemsOn;
                        gm.canItemSelect = settingsItemsOn;
                    }

                    settingsScreen2UnderlinesRightItems2[0].SetActive(settingsItemsOn);
                    settingsScreen2UnderlinesRightItems2[1].SetActive(!settingsItemsOn);
                    break;
            }

            // Also fires on zero-movement calls in edit mode, such as the refresh SettingsButton
            // makes right after a row is selected.
            if (directionY == 0)
            {
                audioMenu.PlaySFX("Navigate");
            }
        }

        // Rows are redrawn whether or not anything changed, so this method doubles as a plain
        // refresh.
        for (int i = 0; i < settingsScreen2UnderlinesLeft.Length; i++)
        {
            settingsScreen2UnderlinesLeft[i].SetActive(i != settingsButtonIndex);
        }

        for (int i = 0; i < settingsScreen2UnderlinesRightRoundCount.Length; i++)
        {
            settingsScreen2UnderlinesRightRoundCount[i].SetActive(settingsRoundCountIndex == i);
        }

        for (int i = 0; i < settingsScreen2UnderlinesRightRoundTimer.Length; i++)
        {
            settingsScreen2UnderlinesRightRoundTimer[i].SetActive(settingsRoundTimerIndex == i);
        }

        settingsScreen2UnderlinesRightItems[0].SetActive(settingsItemsOn);
        settingsScreen2UnderlinesRightItems[1].SetActive(!settingsItemsOn);
    }

    /// <summary>
    /// On the hub, a list row other than 0 becomes the new settingsMenuIndex, so row 1 opens screen
    /// 1 and row 2 screen 2; the row order must match the screen numbers.
    /// </summary>
    public void SettingsButton(int buttonIndex)
    {
        switch(settingsMenuIndex)
        {
            //Screen 0
            case 0:
                if (buttonIndex == 0)
                {
                    ButtonConfigOpen();
                }
                else if (buttonIndex == settingsMenu0BackButtonIndex)
                {
                    // With no menu argument the flip returns to the main menu, and Update calls
                    // Settings(false) to close the panel.
                    BeginPageTurn(-1);
                }
                else if (buttonIndex == settingsMenu0BackButtonIndex + 1)
                {
                    SettingsDefault(true, true);
                }
                else if (buttonIndex == settingsMenu0BackButtonIndex + 2)
                {
                    Application.OpenURL("https://discord.gg/INVITE_CODE");
                }
                else
                {
                    // Turning to menu 3 with a non-zero settingsMenuIndex makes Update show that
                    // screen without re-running Settings(true).
                    settingsMenuIndex = buttonIndex;
                    BeginPageTurn(1, 3);
                }
                break;
            //Screen 1
            case 1:
                if (buttonIndex == settingsMenu1BackButtonIndex)
                {
                    settingsMenuIndex = 0;
                    BeginPageTurn(-1, 3);
                }
                else if (buttonIndex == settingsMenu1BackButtonIndex + 1)
                {
                    SettingsDefault(true, false);
                }
                else
                {
                    // Enter edit mode for the highlighted volume row; the redraw hides its right
                    // underline.
                    settingsButtonSelected = true;
                    SettingsUpdate();
                }
                break;
            //Screen 2
            case 2:
                if (buttonIndex == settingsMenu2BackButtonIndex)
                {
                    settingsMenuIndex = 0;
                    BeginPageTurn(-1, 3);
                }
                else if (buttonIndex == settingsMenu2BackButtonIndex + 1)
                {
                    // Only game settings reset here, leaving volumes alone.
                    SettingsDefault(false, true);
                }
                else
                {
                    settingsButtonSelected = true;
                    SettingsUpdate();
                }
                break;
        }
    }

    //Controls
    public void ButtonConfigOpen()
    {
        bcm.ButtonConfig(true, true);
        for (int i = 0; i < playerInputs.Count; i++)
        {
            playerInputs[i].GetComponent<Controller>().isInButtonConfig = true;
        }
        currentMenu = 5;
    }

    public void ButtonConfigClose()
    {
        bcm.ButtonConfig(false, true);
        for (int i = 0; i < playerInputs.Count; i++)
        {
            playerInputs[i].GetComponent<Controller>().isInButtonConfig = false;
        }
        currentMenu = 3;
    }

    //Exit Menu
    public void ExitMenu(bool onOrOff)
    {
        exitMenuTrue = false;
        mainAnimator.SetBool("exitMenuOpen", onOrOff);
        if (onOrOff)
        {
            currentMenu = 4;
        }
        else
        {
            currentMenu = 0;
        }
        ExitMenuUpdate();
    }

    /// <summary>
    /// Any horizontal input flips between the two options; called with 0 it only pushes the current
    /// state to the animator.
    /// </summary>
    public void ExitMenuUpdate(float directionX = 0)
    {
        if (directionX != 0)
        {
            exitMenuTrue = !exitMenuTrue;
            audioMenu.PlaySFX("Navigate");
        }
        
        mainAnimator.SetBool("exitMenuTrue", exitMenuTrue);
    }

    /// <summary>
    /// Axis values are cast to int, so only whole steps move anything. On the main menu y is
    /// negated, so up (y = 1) lowers the index, and the sound plays only for exactly 1 or -1.
    /// </summary>
    public void ControllerNavigate(int playerNum, float x = 0, float y = 0)
    {
        if (!isInPageFlip && !isInPageFlipFade)
        {
            if (currentMenu == 1)
            {
                VSControllerCheckUpdate(playerNum, (int)x);
            }
            else if (currentMenu == 3)
            {
                SettingsUpdate((int)x, (int)y);
            }
            else if (currentMenu == 4)
            {
                ExitMenuUpdate(x);
            }
            else if (currentMenu == 0)
            {
                UpdateMainButtons((int)y * -1);
                if (y == 1 || y == -1)
                {
                    audioMenu.PlaySFX("Navigate");
                }
            }
        }
    }

    public void ControllerSubmit(int playerNum)
    {
        if (!isInPageFlip && !isInPageFlipFade)
        {
            if (currentMenu == 1)
            {
                // Confirm works only when both versus slots are filled; otherwise submit does
                // nothing.
                if (vsControllerCheckP1Index != 0 && vsControllerCheckP2Index != 0)
                {
                    VSControllerCheckConfirm();
                    audioMenu.PlaySFX("Confirm");
                }
            }
            else if (currentMenu == 3)
            {
                if (!settingsButtonSelected)
                {
                    SettingsButton(settingsButtonIndex);
                    audioMenu.PlaySFX("Confirm");
                }
                else
                {
                    // Submit while editing leaves edit mode, hides the editing underline and saves
                    // the settings through GameManager; cancel does the same.
                    settingsButtonSelected = false;
                    SettingsUpdate(0, 0, true);
                    gm.WriteGameSettings();
                    audioMenu.PlaySFX("Confirm");
                }
            }
            else if (currentMenu == 4)
            {
                // Submit on the non-quit option closes the prompt; on the other it quits the
                // application.
                if (!exitMenuTrue)
                {
                    ExitMenu(false);
                    audioMenu.PlaySFX("Cancel");
                }
                else
                {
                    print("exit game");
                    Application.Quit();
                    audioMenu.PlaySFX("Confirm");
                }
            }
            else if (currentMenu == 0)
            {
                // playerNum is passed on so the training path can bind whichever input pressed
                // submit as P1.
                MainMenuButton(mainIndexCurrent, playerNum);
                audioMenu.PlaySFX("Confirm");
            }
        }
    }

    public void ControllerCancel(int playerNum)
    {
        if (!isInPageFlip && !isInPageFlipFade)
        {
            if (currentMenu == 1)
            {
                // Leaving the versus check flips back to the main menu; VSControllerCheck(false)
                // in Update then clears both slots.
                BeginPageTurn(-1, 0);
                audioMenu.PlaySFX("Cancel");
            }
            else if (currentMenu == 3)
            {
                if (settingsButtonSelected == false)
                {
                    // From screen 1 or 2, cancel returns to the hub; from the hub it returns to
                    // the main menu.
                    if (settingsMenuIndex > 0)
                    {
                        settingsMenuIndex = 0;
                        BeginPageTurn(-1, 3);
                        audioMenu.PlaySFX("Cancel");
                    }
                    else
                    {
                        BeginPageTurn(-1, 0);
                        audioMenu.PlaySFX("Cancel");
                    }
                }
                else
                {
                    settingsButtonSelected = false;
                    SettingsUpdate(0, 0, true);
                    gm.WriteGameSettings();
                    audioMenu.PlaySFX("Cancel");
                }
            }
            else if (currentMenu == 4)
            {
                ExitMenu(false);
                audioMenu.PlaySFX("Cancel");
            }
            else if (currentMenu == 0)
            {
                // Cancel on the main menu acts as the hidden button 5, which fades out to the
                // title screen.
                MainMenuButton(5, playerNum);
                audioMenu.PlaySFX("Cancel");
            }
        }
    }
}
