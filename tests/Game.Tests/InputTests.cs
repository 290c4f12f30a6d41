using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using Xunit;

/// <summary>
/// One Controller is pointed at each screen in turn through currentScreen. The same up-right
/// navigate must then change only that screen's manager.
/// </summary>
public class ControllerRoutingTests : EngineTest
{
    [Fact]
    public void MessagesReachTheScreensManagerTheFighterInBattleAndButtonConfigFirst()
    {
        // No frame runs: the managers hold only what the routed calls touch, as their scenes would.
        var scene = new GameObject("Scene");
        // Four child sources, each with its own mixer group, are parented under the AudioMenu
        // before Setup runs on a fresh GameManager.
        var audio = new GameObject("AudioMenu").AddComponent<AudioMenu>();
        for (int i = 0; i < 4; i++)
        {
            var source = new GameObject("Source").AddComponent<AudioSource>();
            source.outputAudioMixerGroup = new AudioMixerGroup { audioMixer = new AudioMixer() };
            source.transform.SetParent(audio.transform);
        }
        audio.Setup(NewGameManager());
        new GameObject("EventSystem").AddComponent<EventSystem>();

        // The title animation starts as running, so the assertion after the first navigate shows
        // that the call cleared it.
        var tsm = scene.AddComponent<TitleScreenManager>();
        tsm.isInTitleAnimation = true;
        tsm.titleAnimationAnimator = scene.AddComponent<Animator>();
        tsm.buttonPressPrompt = new GameObject("Prompt");
        tsm.audioMenu = audio;
        var mmm = scene.AddComponent<MainMenuManager>();
        // Menu 4 is the state in which the routed navigate sets exitMenuTrue.
        mmm.currentMenu = 4;
        mmm.mainAnimator = tsm.titleAnimationAnimator;
        mmm.audioMenu = audio;
        var csm = scene.AddComponent<CharacterSelectManager>();
        // Player 1 owns an open return menu with two buttons, so up-right moves returnMenuIndex to
        // 1.
        csm.returnMenu = true;
        csm.returnMenuPlayer = 1;
        csm.returnMenuButtons = new[] { new GameObject("Quit"), new GameObject("Cancel") };
        csm.audioMenu = audio;
        var bm = scene.AddComponent<BattleManager>();
        // Item select starts on card 1 of three; up-right takes it to 2, the last card.
        bm.isInItemSelect = true;
        bm.itemSelectP1Index = 1;
        bm.itemSelectP1Cards = Enumerable.Range(0, 3).Select(i => new GameObject("Card")).ToArray();
        foreach (var card in bm.itemSelectP1Cards) card.transform.SetParent(scene.transform);
        bm.itemSelectP1CardBorders = bm.itemSelectP1Cards.Select(c => c.AddComponent<Animator>()).ToArray();
        var rm = scene.AddComponent<ResultsManager>();
        rm.optionsOpen = true;
        // The results options borrow the card border animators, so no second set of animators is
        // needed.
        rm.optionAnimators = bm.itemSelectP1CardBorders;
        rm.audioMenu = audio;
        var bcm = scene.AddComponent<ButtonConfigManager>();
        // Player 1's duplicate prompt is open with Yes and No cursors, ready for the button-config
        // check further down.
        bcm.p1DuplicateCheck = true;
        bcm.leftSideDuplicateOptionCursors = new[] { new GameObject("Yes"), new GameObject("No") };
        var fighter = new GameObject("Fighter").AddComponent<_Character>();

        var c = new GameObject("Player").AddComponent<Controller>();
        c.playerNum = 1;
        (c.tsm, c.mmm, c.csm, c.bm, c.rm, c.bcm, c.characterScript) = (tsm, mmm, csm, bm, rm, bcm, fighter);
        var upRight = new InputValue(new Vector2(1, 1));

        c.currentScreen = "Title Screen";
        c.OnNavigate(upRight);
        Assert.False(tsm.isInTitleAnimation);
        c.currentScreen = "Main Menu";
        c.OnNavigate(upRight);
        Assert.True(mmm.exitMenuTrue);
        c.currentScreen = "Character Select";
        c.OnNavigate(upRight);
        Assert.Equal(1, csm.returnMenuIndex);
        c.currentScreen = "Results";
        c.OnNavigate(upRight);
        Assert.Equal(2, rm.p1Option);
        c.currentScreen = "Battle";
        c.OnNavigate(upRight);
        Assert.Equal(2, bm.itemSelectP1Index);

        // Movement (-1, 1) should reach the fighter as xAxis -1 and yAxis 1, and attack A should
        // set its buffer to 5.
        c.OnMovement(new InputValue(new Vector2(-1, 1)));
        c.OnAttackA();
        c.OnPause();
        Assert.Equal((-1, 1, 5, true), (fighter.xAxis, fighter.yAxis, fighter.attackAInputBuffer, fighter.isPausing));
        // Even with isInGameEnd set, isPausing is still true after the second pause.
        c.isInGameEnd = true;
        c.OnPause();
        Assert.True(fighter.isPausing);

        // The screen is still "Battle", yet the navigate goes to the button config. Item select
        // stays at 2, so button config takes precedence over the battle.
        c.isInButtonConfig = true;
        c.OnNavigate(upRight);
        Assert.True(bcm.p1DuplicateOption);
        Assert.Equal(2, bm.itemSelectP1Index);

        // An inactive controller changes nothing: the prompt choice stays put and attack B's
        // buffer stays at 0.
        c.isActive = false;
        c.OnNavigate(upRight);
        c.OnAttackB();
        Assert.True(bcm.p1DuplicateOption);
        Assert.Equal(0, fighter.attackBInputBuffer);
        Assert.Empty(errors);
    }
}

/// <summary>
/// Bindings are changed on live actions, saved through the GameManager, and then loaded into a
/// fresh manager and fresh players.
/// </summary>
public class SavedControlsTests : EngineTest
{
    /// <summary>Two players joined as character select joins them, each with its own copy of the actions.</summary>
    static (Controller, Controller) Players(int p2ControllerType)
    {
        var players = new Controller[2];
        var actions = new[] { Actions(), Actions() };
        for (int i = 0; i < 2; i++)
        {
            var go = new GameObject("Player");
            go.AddComponent<PlayerInput>().actions = actions[i];
            players[i] = go.AddComponent<Controller>();
            players[i].playerNum = i + 1;
            // Player 1 always gets type 0. Player 2 gets p2ControllerType, because i is 1 for
            // player 2.
            players[i].controllerType = i * p2ControllerType;
            // Both input lists start with nine empty slots before InputActionsSetup runs.
            players[i].P1Inputs = new List<InputAction>(new InputAction[9]);
            players[i].P2Inputs = new List<InputAction>(new InputAction[9]);
        }
        // Each player is set up with both action assets. Player 1 uses scheme 0, and player 2 uses
        // the requested controller type.
        foreach (var p in players) p.InputActionsSetup(p.playerNum, actions[0], 0, actions[1], p2ControllerType);
        return (players[0], players[1]);
    }

    /// <summary>The GameManager as the splash leaves it, with player 2 on the first gamepad.</summary>
    static GameManager PadGameManager()
    {
        // The controls file is read, and then player 2 is put on the first controller index that
        // the manager finds.
        var gm = NewGameManager();
        gm.ReadPlayerControls();
        gm.SetFirstControllerIndex();
        gm.p2ControllerIndex = gm.firstControllerIndex;
        return gm;
    }

    [Fact]
    public void ChangedBindingsAreSavedInTheirDeviceBlocksAndComeBackOnLoad()
    {
        // The gamepad is added before PadGameManager runs, so the controller index lookup happens
        // with a pad present.
        InputSystem.AddDevice(new Gamepad("Gamepad"));
        var gm = PadGameManager();
        var (p1, p2) = Players(1);
        // Movement binding 1, keyboard attack A and player 2's gamepad attack A (binding 1) each
        // get a new path.
        p1.movement.ApplyBindingOverride(1, "<Keyboard>/t");
        p1.attackA.ApplyBindingOverride(0, "<Keyboard>/x");
        p2.attackA.ApplyBindingOverride(1, "<Gamepad>/rightTrigger");

        // Saved as closing character select's button config saves.
        gm.UpdateControllerInputs(p1.P1Inputs, p2.P2Inputs);
        gm.UpdatePlayerInputs(1, p1.P1Inputs, 0);
        gm.UpdatePlayerInputs(2, p2.P2Inputs, 1);
        var lines = File.ReadAllLines(Path.Combine(assets, "Controls.txt"));
        Assert.Equal(("<Keyboard>/t", "<Keyboard>/w", "<Keyboard>/x"), (lines[2], lines[6], lines[9]));
        // Keyboard 2's attack A, at 15 + 7, keeps numpad1. Gamepad 1's, at 28 + 7, takes the
        // trigger, while gamepad 2's, at 41 + 7, keeps buttonWest.
        Assert.Equal("<Keyboard>/numpad1", lines[15 + 7]);
        Assert.Equal("<Gamepad>/rightTrigger", lines[28 + 7]);
        Assert.Equal("<Gamepad>/buttonWest", lines[41 + 7]);
        // Player 2's controls are the gamepad 1 block object itself, not a copy.
        Assert.Same(gm.gamepad1Controls, gm.p2Controls);
        Assert.Equal(ControllerType.Gamepad, gm.p2ControllerType);

        // Loaded at the next start: the splash reads the file, versus picks each player's block and
        // the battle puts it on the actions. Jump takes the saved up.
        var next = PadGameManager();
        // A null list with the last flag set makes each player's block come from the file that was
        // just written.
        next.UpdatePlayerInputs(1, null, 0, true);
        next.UpdatePlayerInputs(2, null, 1, true);
        var (q1, q2) = Players(1);
        q1.UpdatePlayerControls(next.p1Controls);
        q2.UpdatePlayerControls(next.p2Controls);
        Assert.Equal("<Keyboard>/t", q1.movement.bindings[1].effectivePath);
        Assert.Equal("<Keyboard>/t", q1.jump.bindings[0].effectivePath);
        Assert.Equal("<Keyboard>/x", q1.attackA.bindings[0].effectivePath);
        // Attack B was never overridden, so it keeps k from the defaults.
        Assert.Equal("<Keyboard>/k", q1.attackB.bindings[0].effectivePath);
        Assert.Equal("<Gamepad>/rightTrigger", q2.attackA.bindings[1].effectivePath);
        // Player 2's keyboard binding comes from keyboard 2's block, so it keeps numpad1 while its
        // gamepad binding takes the trigger.
        Assert.Equal("<Keyboard>/numpad1", q2.attackA.bindings[0].effectivePath);
        Assert.Empty(errors);
    }
}

/// <summary>
/// Drives the main-menu button config through a built scene. players[0] and players[1] are the two
/// keyboards; any gamepads follow them.
/// </summary>
public class ButtonConfigMMTests : EngineTest
{
    static readonly InputValue Up = new InputValue(new Vector2(0, 1)), Down = new InputValue(new Vector2(0, -1));

    /// <summary>
    /// Sends a press to the input system for a control built from the given path.
    /// </summary>
    static void Press(string path) => InputSystem.Press(new ButtonControl(path));

    /// <summary>Moves the cursor down (or up, for a negative count) as many rows.</summary>
    static void Rows(Controller c, int rows)
    {
        // A positive count sends Down that many times and a negative count sends Up, so -6 moves
        // six rows up.
        for (int i = 0; i < System.Math.Abs(rows); i++) c.OnNavigate(rows > 0 ? Down : Up);
    }

    /// <summary>Opens the button config, picks keyboard 1 and starts remapping row 7, attack A.</summary>
    ButtonConfigMMScene RemappingAttackA()
    {
        var s = new ButtonConfigMMScene(Actions());
        s.Open();
        // The first submit picks the list entry under the cursor, keyboard 1. Seven rows down then
        // lands on attack A, and the second submit starts listening for a key.
        s.players[0].OnSubmit();
        Rows(s.players[0], 7);
        s.players[0].OnSubmit();
        return s;
    }

    string[] SavedLines() => File.ReadAllLines(Path.Combine(assets, "Controls.txt"));

    [Fact]
    public void OpensOnTheControllerListAndTheChosenGamepadAloneDrivesIt()
    {
        var s = new ButtonConfigMMScene(Actions(), gamepads: 1);
        s.mmm.ButtonConfigOpen();
        // The opening call reaches the main-menu labels, which wait for the list.
        Assert.True(s.bcm.controllerTextGOs[3].activeSelf);
        s.bcm.animator.Play("Button Config MM");
        // A single frame after the animation starts is enough for the list to show, with three
        // labels for two keyboards and one pad.
        PlayerLoop.RunFrame();
        Assert.True(s.bcm.isInControllerSelect);
        Assert.False(s.bcm.leftSideGO.activeSelf);
        Assert.Equal(new[] { true, true, true, false, false, false }, s.bcm.controllerTextGOs.Select(g => g.activeSelf));

        var pad = s.players[2];
        // Keyboard 1 moves the list cursor to row 2, but it is the pad's submit that claims the
        // config. After that, only the pad moves the rows.
        Rows(s.players[0], 2);
        Assert.True(s.bcm.controllerCursors[2].activeSelf);
        pad.OnSubmit();
        Assert.False(s.bcm.isInControllerSelect);
        Assert.True(s.bcm.leftSideGO.activeSelf);
        Assert.Equal(new[] { false, false, true, false, false, false }, s.bcm.controllerTextGOs.Select(g => g.activeSelf));
        Assert.Same(pad, s.bcm.p1Controller);
        // Choosing a pad sets scheme type 1, and the pad's binding 1 shows its default,
        // buttonWest.
        Assert.Equal(1, s.bcm.p1SchemeType);
        Assert.Equal("<Gamepad>/buttonWest", pad.attackA.bindings[1].effectivePath);

        Rows(s.players[0], 1);
        Assert.Equal(0, s.bcm.p1Index);
        Rows(pad, 1);
        Assert.Equal(1, s.bcm.p1Index);
        Assert.Empty(errors);
    }

    [Fact]
    public void RemapShowsTheNewKeySavesOnBackAndCancelCloses()
    {
        var s = RemappingAttackA();
        var p1 = s.players[0];
        // Letter sprites are indexed by character code minus 64, so J is 74 - 64 = 10 and X is 24.
        // Index 0 is used for keys without a letter sprite.
        Assert.Same(s.keyboardSprites['J' - 64], s.bcm.leftSideButtons[6].sprite);
        Assert.Equal("Select a button for AttackA.", s.bcm.leftSideMessageTexts[0].text);
        Assert.Same(s.keyboardSprites[0], s.bcm.leftSideButtons[4].sprite);      // Dash's "Space": no letter sprite.
        // A mouse click is not taken as the new binding, so change mode stays on.
        Press("<Mouse>/leftButton");
        Assert.True(s.bcm.p1ChangeOn);
        Press("<Keyboard>/1");
        Assert.Same(s.keyboardSprites[0], s.bcm.leftSideButtons[6].sprite);
        p1.OnSubmit();
        Press("<Keyboard>/x");
        Assert.False(s.bcm.p1ChangeOn);
        Assert.Same(s.keyboardSprites['X' - 64], s.bcm.leftSideButtons[6].sprite);
        Assert.Equal("Select an input to change.", s.bcm.leftSideMessageTexts[0].text);

        Rows(p1, 6);
        p1.OnSubmit();
        Assert.True(s.bcm.isInControllerSelect);
        Assert.Equal("<Keyboard>/x", SavedLines()[2 + 7]);
        Assert.Equal("<Keyboard>/x", s.gm.keyboard1Controls[7].path);

        p1.OnCancel();
        // Cancel starts the fade-out. Playing the fade and running one frame returns the main menu
        // to menu 3 and takes the controller out of button config.
        s.bcm.animator.Play("Fade Out 2");
        PlayerLoop.RunFrame();
        Assert.Equal(3, s.mmm.currentMenu);
        Assert.False(p1.isInButtonConfig);
        Assert.Empty(errors);
    }

    [Fact]
    public void WithinOnePlayerUpTakesJumpAlongAndAHeldKeySwapsAtOnce()
    {
        var s = RemappingAttackA();
        var p1 = s.players[0];
        // k belongs to attack B on the same keyboard, so the two keys swap without a prompt.
        Press("<Keyboard>/k");
        Assert.False(s.bcm.leftSideDuplicateOptionGO.activeSelf);
        Assert.Equal(("<Keyboard>/k", "<Keyboard>/j"), (p1.attackA.bindings[0].effectivePath, p1.attackB.bindings[0].effectivePath));

        // Six rows up from row 7 lands on row 1, movement's up binding, and jump's key changes
        // along with it.
        Rows(p1, -6);
        Assert.Equal(1, s.bcm.p1Index);
        p1.OnSubmit();
        Press("<Keyboard>/t");
        Assert.Equal(("<Keyboard>/t", "<Keyboard>/t"), (p1.movement.bindings[1].effectivePath, p1.jump.bindings[0].effectivePath));
        Assert.False(s.bcm.p1ChangeOn);

        Rows(p1, 1);
        p1.OnSubmit();
        // a belongs to left, so down and left swap inside Movement. Five rows down then brings the
        // cursor back to attack A on row 7.
        Press("<Keyboard>/a");                  // Left's key: down and left swap inside Movement.
        Assert.Equal(("<Keyboard>/a", "<Keyboard>/s"), (p1.movement.bindings[2].effectivePath, p1.movement.bindings[3].effectivePath));
        Rows(p1, 5);
        p1.OnSubmit();
        Press("<Keyboard>/x");                  // A free key: the swap's index is not read again.
        Assert.Equal("<Keyboard>/x", p1.attackA.bindings[0].effectivePath);
        Assert.False(s.bcm.p1ChangeOn);
        Assert.Empty(errors);
    }

    [Fact]
    public void WithPlayer2LeftOnAGamepadARemapStandsAndOnlyAClashingKeyMoves()
    {
        var s = RemappingAttackA();
        var (p1, p2) = (s.players[0], s.players[1]);
        // Player 2's block now comes from the gamepad. The keyboard 2 binding stays on player 2's
        // actions, so a clash with it is swapped without asking.
        s.gm.UpdatePlayerInputs(2, null, 1, true);  // As a versus with player 2 on a gamepad leaves it.
        Press("<Keyboard>/z");
        Assert.Equal(("<Keyboard>/z", "<Keyboard>/numpad1"), (p1.attackA.bindings[0].effectivePath, p2.attackA.bindings[0].effectivePath));
        p1.OnSubmit();
        Press("<Keyboard>/numpad1");
        Assert.False(s.bcm.leftSideDuplicateOptionGO.activeSelf);
        Assert.Equal(("<Keyboard>/numpad1", "<Keyboard>/z"), (p1.attackA.bindings[0].effectivePath, p2.attackA.bindings[0].effectivePath));
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(true, "<Keyboard>/numpad1", "<Keyboard>/j")]
    [InlineData(false, "<Keyboard>/j", "<Keyboard>/numpad1")]
    public void KeyHeldByTheOtherKeyboardAsksYesSwapsNoRestores(bool yes, string p1Key, string p2Key)
    {
        var s = RemappingAttackA();
        var (p1, p2) = (s.players[0], s.players[1]);
        // numpad1 is player 2's keyboard attack A, which opens the Yes/No prompt.
        Press("<Keyboard>/numpad1");
        Assert.True(s.bcm.leftSideDuplicateOptionGO.activeSelf);
        Assert.Equal("Already taken by other player's AttackA. Switch it?", s.bcm.leftSideMessageTexts[0].text);
        // Up moves the choice to Yes, which swaps the keys. Submitting without it answers No, and
        // attack A goes back to j.
        if (yes) p1.OnNavigate(Up);
        p1.OnSubmit();
        Assert.Equal((p1Key, p2Key), (p1.attackA.bindings[0].effectivePath, p2.attackA.bindings[0].effectivePath));
        Assert.False(s.bcm.leftSideDuplicateOptionGO.activeSelf);
        Assert.Equal("Select an input to change.", s.bcm.leftSideMessageTexts[0].text);
        Assert.Empty(errors);
    }

    [Fact]
    public void ResetBringsBackTheAssetDefaults()
    {
        var s = RemappingAttackA();
        var p1 = s.players[0];
        Press("<Keyboard>/x");
        // Five rows below attack A is row 12. Submitting there resets attack A to the asset
        // default j and restores the J sprite.
        Rows(p1, 5);
        p1.OnSubmit();
        Assert.Equal("<Keyboard>/j", p1.attackA.bindings[0].effectivePath);
        Assert.Same(s.keyboardSprites['J' - 64], s.bcm.leftSideButtons[6].sprite);
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(true, "<Keyboard>/j", "<Keyboard>/numpad1")]
    [InlineData(false, "<Keyboard>/numpad1", "<Keyboard>/j")]
    public void ResetClashingWithTheOtherKeyboardAsksFirst(bool yes, string p1Key, string p2Key)
    {
        var s = RemappingAttackA();
        var (p1, p2) = (s.players[0], s.players[1]);
        // Yes to the swap leaves player 1 on numpad1 and player 2 on j. A reset would then put j
        // back on player 1, which clashes with player 2.
        Press("<Keyboard>/numpad1");
        p1.OnNavigate(Up);
        p1.OnSubmit();
        Rows(p1, 5);
        p1.OnSubmit();
        Assert.True(s.bcm.leftSideReset);
        Assert.Equal("Conflicts with opponent's buttons. Change anyway?", s.bcm.leftSideMessageTexts[0].text);
        // Yes lets the reset go ahead, swapping back to j and numpad1. No leaves both keys as they
        // were.
        if (yes) p1.OnNavigate(Up);
        p1.OnSubmit();
        Assert.False(s.bcm.leftSideReset);
        Assert.Equal((p1Key, p2Key), (p1.attackA.bindings[0].effectivePath, p2.attackA.bindings[0].effectivePath));
        Assert.Empty(errors);
    }

    [Fact]
    public void AGamepadChosenInTheListSavesIntoItsOwnBlock()
    {
        var s = new ButtonConfigMMScene(Actions(), gamepads: 2);
        // Player 1 is put on the first pad. Only the second pad is then remapped, and the first
        // pad's block must keep its default.
        s.gm.p1ControllerIndex = s.gm.firstControllerIndex;  // As a training started on gamepad 1 leaves it.
        s.Open();
        var pad2 = s.players[3];
        Rows(s.players[0], 3);
        pad2.OnSubmit();
        Rows(pad2, 7);
        pad2.OnSubmit();
        Press("<Gamepad>/rightTrigger");
        pad2.OnCancel();
        Assert.Equal(("<Gamepad>/buttonWest", "<Gamepad>/rightTrigger"), (SavedLines()[28 + 7], SavedLines()[41 + 7]));
        Assert.Empty(errors);
    }

    [Fact]
    public void SecondKeyboardEditsAndSavesItsOwnBlock()
    {
        var s = new ButtonConfigMMScene(Actions());
        s.Open();
        var (p1, p2) = (s.players[0], s.players[1]);
        Rows(p1, 1);
        // Keyboard 2's submit makes it the editing controller, so keyboard 1's navigate no longer
        // moves the rows.
        p2.OnSubmit();
        Assert.Same(p2, s.bcm.p1Controller);
        Rows(p1, 1);
        Assert.Equal(0, s.bcm.p1Index);
        Rows(p2, 7);
        Assert.Equal("<Keyboard>/numpad1", p2.attackA.bindings[0].effectivePath);
        p2.OnSubmit();
        Press("<Keyboard>/m");
        p2.OnCancel();
        Assert.True(s.bcm.isInControllerSelect);
        Assert.Equal(("<Keyboard>/j", "<Keyboard>/m"), (SavedLines()[2 + 7], SavedLines()[15 + 7]));
        Assert.Empty(errors);
    }
}

/// <summary>
/// Opens the button config from the battle pause menu and checks which gamepad label is marked for
/// player 2.
/// </summary>
public class BattleButtonConfigTests : BattleTest
{
    [Fact]
    public void OpensFromThePauseWithFourGamepadsAndMarksPlayer2sOnItsText()
    {
        for (int i = 0; i < 4; i++) InputSystem.AddDevice(new Gamepad("Gamepad"));
        // As the splash and a versus with player 2 on the fourth gamepad leave it.
        Fight(g => { g.SetFirstControllerIndex(); g.p2ControllerIndex = g.firstControllerIndex + 3; });
        bm.p1Controller.OnPause();
        // Frames are stepped until the pause is shown with its cursor on option 0, up to a limit
        // of 60 frames.
        Assert.True(PlayerLoop.RunUntil(() => bm.isPaused && bm.pauseScreen0Index == 0, 60));
        // Two rows down is pause option 2, and submitting there opens the button config.
        for (int i = 0; i < 2; i++) bm.p1Controller.OnNavigate(new InputValue(new Vector2(0, -1)));
        bm.p1Controller.OnSubmit();
        Assert.True(bm.p1Controller.isInButtonConfig);
        // The labels from index 2 on are the four pads. The nested marker is active on the fourth
        // alone, the pad player 2 is on.
        Assert.Equal(new[] { false, false, false, true }, bm.bcm.controllerTextGOs.Skip(2).Select(t => t.transform.GetChild(1).GetChild(1).gameObject.activeSelf));
        Assert.Empty(errors);
    }
}
