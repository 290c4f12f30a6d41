/*
 * Drives the CharacterSelect scene through the players' Controller callbacks (OnSubmit, OnCancel,
 * OnNavigate, OnStart, OnSelect) and simulated key presses, then checks CharacterSelectManager
 * state, ButtonConfigManagerCS sprites and bindings, and what GameManager carries into the next
 * scene. Each test calls Arrive, may change inspector values on csm, then calls Begin, so anything
 * set in between is in place before the frame that Begin runs. Turn and direct Play calls put the
 * Pageflip, Blackout and panel animators into named states, and a frame is then run so the manager
 * can react. Each test ends by asserting that no errors were logged.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CharacterSelectTests : EngineTest
{
    GameManager gm;
    CharacterSelectScene scene;
    CharacterSelectManager csm => scene.csm;

    /// <summary>Arrives from the main menu with both players on the keyboard (device 0).</summary>
    void Arrive(bool training = false)
    {
        // The scene objects are built only after the load and one frame, so csm fields can still
        // be changed before Begin runs the next frame.
        gm = NewGameManager();
        gm.trainingSelect = training;
        gm.SetFirstControllerIndex();
        gm.LoadNewScene("CharacterSelect");
        PlayerLoop.RunFrame();
        scene = new CharacterSelectScene(Actions(), Actions());
    }

    void Begin()
    {
        PlayerLoop.RunFrame();
        // Build index 3 is CharacterSelect.
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }

    /// <summary>Both players join, then the opening page flip ends.</summary>
    void JoinBoth()
    {
        // Each player's first confirm joins them; the Pageflip is then put in its pageflip state.
        scene.p1.OnSubmit();
        scene.p2.OnSubmit();
        Turn("pageflip");
    }

    void Turn(string pageflipState)
    {
        scene.Pageflip.Play(pageflipState);
        PlayerLoop.RunFrame();
    }

    /// <summary>
    /// Positive y moves up and positive x moves right in the menus driven here.
    /// </summary>
    static InputValue Stick(float x, float y) => new InputValue(new Vector2(x, y));

    /// <summary>The player opens their config panel, its fade-in plays, and they pick Attack A (up past Back, Reset and B).</summary>
    void RemapAttackA(Controller player, Animator panel)
    {
        player.OnStart();
        panel.Play("Button Config");
        PlayerLoop.RunFrame();
        for (int i = 0; i < 3; i++) player.OnNavigate(Stick(0, 1));
        player.OnSubmit();
    }

    [Fact]
    public void VersusBothPickFighterAndColourReadyThenConfirmAStageAndVersusLoads()
    {
        Arrive(); Begin();
        Turn("pageflip");                     // The opening flip ends before either player joins.
        scene.p1.OnSubmit();
        PlayerLoop.RunFrame();
        // From Nora at button 0, one step right lands on Deirdre.
        scene.p1.OnNavigate(Stick(1, 0));
        scene.p1.OnSubmit();
        scene.p2.OnSubmit();                  // P2 joins while P1 picks Deirdre's colour.
        scene.p1.OnSubmit();
        Assert.Equal((2, 1), (csm.p1Phase, csm.p1Color));

        scene.p2.OnNavigate(Stick(1, 0));
        scene.p2.OnSubmit();
        Assert.Equal(2, csm.p2Color);         // Deirdre in Default is P1's: refused.
        // From colour 2, one step left would reach 1, which P1 holds, so it wraps round to 3,
        // Deirdre's last colour.
        scene.p2.OnNavigate(Stick(-1, 0));
        Assert.Equal(3, csm.p2Color);         // Stepping back onto Default skips it.
        scene.p2.OnSubmit();

        // With both players ready, the manager starts the page flip itself within 60 frames; the
        // fade-in and flip states then bring up stage select.
        Assert.True(PlayerLoop.RunUntil(() => csm.isInPageflip, 60));
        Turn("pageflipFadeIn");
        Turn("pageflip");
        Assert.True(csm.stageSelect);
        for (int i = 0; i < 4; i++) scene.p1.OnNavigate(Stick(0, -1));   // The fourth step scrolls the board a row.
        // Stage five is at index 5 of the description list, while the battle stage index checked
        // below is 4.
        Assert.Equal("Stage five", csm.stageSelectDescriptionText.text);
        scene.p1.OnSubmit();
        Turn("pageflipFadeIn");

        // Both players chose Deirdre, with colours 1 and 3; versus loads at build index 4 with the
        // intro on.
        Assert.Equal(("Deirdre", 1, "Deirdre", 3, 4), (gm.p1Character, gm.p1Color, gm.p2Character, gm.p2Color, gm.battleStageIndex));
        Assert.True(gm.canIntro);
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }

    [Fact]
    public void TrainingPlayerOnePicksForBothAndBattleLoadsDirectly()
    {
        Arrive(training: true); Begin();
        scene.p1.OnSubmit();
        Turn("pageflip");
        // Two confirms pick Nora and then her colour, which readies P1.
        scene.p1.OnSubmit();
        scene.p1.OnSubmit();
        scene.p1.OnSubmit();                  // Once ready, P1's confirm joins P2 and P1 stays ready.
        Assert.Equal((2, 0, 0), (csm.p1Phase, csm.p2Phase, csm.p2CurrentButton));
        scene.p1.OnNavigate(Stick(1, 0));     // Now P1 moves P2's cursor and picks for P2.
        scene.p1.OnSubmit();
        scene.p1.OnSubmit();
        Assert.Equal(2, csm.p2Phase);

        Assert.True(PlayerLoop.RunUntil(() => csm.isInPageflip, 60));
        Turn("pageflipFadeIn");
        Turn("pageflip");
        // P1 confirms the first stage, Random, which gives battle index 0. The Blackout ending
        // then loads build index 5 with both intro and KO off.
        scene.p1.OnSubmit();
        scene.Blackout.Play("Blackout_Done");
        PlayerLoop.RunFrame();

        Assert.Equal(("Nora", "Deirdre", 0), (gm.p1Character, gm.p2Character, gm.battleStageIndex));
        Assert.False(gm.canIntro || gm.canKO);
        Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }

    [Fact]
    public void CancelOpensTheReturnMenuOnItsOwnButtonsAndSelectTogglesHelp()
    {
        Arrive(); Begin(); JoinBoth();
        // ReturnMenu is UI child 8, with Quit at 0 and Cancel at 1.
        var returnMenu = scene.ui.GetChild(8);
        scene.p1.OnCancel();
        Assert.True(csm.returnMenu);
        Assert.Same(returnMenu.GetChild(0).gameObject, EventSystem.current.currentSelectedGameObject);
        scene.p2.OnCancel();                  // Only the player who opened it closes it.
        scene.p1.OnNavigate(Stick(0, -1));
        Assert.Same(returnMenu.GetChild(1).gameObject, EventSystem.current.currentSelectedGameObject);
        scene.p1.OnCancel();
        Assert.False(csm.returnMenu);

        // One step right reaches Deirdre, so help shows her description and her difficulty 3 as
        // 3/5.
        scene.p1.OnNavigate(Stick(1, 0));
        scene.p1.OnSelect();
        Assert.True(csm.P1HelpGO.activeSelf);
        Assert.Equal(("Deirdre's moves", "3/5"), (csm.P1HelpDescription.text, csm.P1HelpDifficulty.text));
        scene.p1.OnSelect();
        Assert.False(csm.P1HelpGO.activeSelf);

        // Cancel reopens the menu on Quit, and confirming it flips back to build index 2.
        scene.p1.OnCancel();
        scene.p1.OnSubmit();
        Turn("pageflipFadeIn");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }

    [Fact]
    public void StartOpensTheConfigPanelAndARemapIsSavedWhenItCloses()
    {
        Arrive(); Begin(); JoinBoth();
        var bcm = scene.bcm;
        // This reads ConfigMessages (UI child 9), P1's prompts at child 0: Confirm is row 0 and
        // Config is row 2, each with its Image on child 1.
        var confirmPrompt = scene.ui.GetChild(9).GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>();
        // 'J' - 64 is 10, the icon for P1's confirm key.
        Assert.Same(csm.configMessageKeyboardIcons['J' - 64], confirmPrompt.sprite);
        var configPrompt = scene.ui.GetChild(9).GetChild(0).GetChild(2).GetChild(1).GetComponent<Image>();
        Assert.Same(csm.configMessageKeyboardIcons[0], configPrompt.sprite);     // Escape is no single letter.

        scene.p1.OnStart();
        bcm.leftSideParentAnimator.Play("Button Config");
        PlayerLoop.RunFrame();
        Assert.True(bcm.leftSideGO.activeSelf && scene.p1.isInButtonConfig);
        // leftSideButtons[6] is AttackA, the seventh row that has a button.
        Assert.Same(bcm.keyboardSprites['J' - 64], bcm.leftSideButtons[6].sprite);
        Assert.Same(bcm.keyboardArrowkeysSprites[0], bcm.rightSideButtons[0].sprite);   // P2's up arrow, by its short name.

        for (int i = 0; i < 3; i++) scene.p1.OnNavigate(Stick(0, 1));   // Back wraps up to Reset, then B, then A.
        scene.p1.OnSubmit();
        // Pressing X while the row is waiting for a key rebinds Attack A and swaps its icon
        // straight away.
        InputSystem.Press(new ButtonControl("<Keyboard>/x"));
        Assert.Same(bcm.keyboardSprites['X' - 64], bcm.leftSideButtons[6].sprite);

        // Start closes the panel; the saved controls are checked after the Fade Out 2 state has
        // run.
        scene.p1.OnStart();
        Assert.False(scene.p1.isInButtonConfig);
        bcm.leftSideParentAnimator.Play("Fade Out 2");
        PlayerLoop.RunFrame();
        Assert.Equal("<Keyboard>/x", gm.keyboard1Controls[7].path);
        Assert.Equal("<Keyboard>/x", File.ReadAllLines(Path.Combine(assets, "Controls.txt"))[9]);
        Assert.Same(gm.keyboard1Controls, gm.p1Controls);
        Assert.True(gm.useP1Controls && gm.useP2Controls);
        Assert.Empty(errors);
    }

    [Fact]
    public void RandomReadiesOnNoraAtOnceALockedFighterIsRefusedAndCancelStepsBack()
    {
        Arrive();
        // Deirdre is locked before Begin, so the manager starts with the locked roster.
        csm.rosterButtonsSelectable = new[] { true, false, true };
        Begin(); JoinBoth();
        // Confirming on the locked Deirdre leaves P2 in phase 0.
        scene.p2.OnNavigate(Stick(1, 0));
        scene.p2.OnSubmit();
        Assert.Equal(0, csm.p2Phase);

        scene.p1.OnNavigate(Stick(-1, 0));    // Wraps round to random.
        // Random readies P1 at once: the cursor goes back to Nora (button 0), the phase jumps to
        // 2, and the colour falls in 1 to 4, her four colours.
        scene.p1.OnSubmit();
        Assert.Equal((0, 2, "Nora"), (csm.p1CurrentButton, csm.p1Phase, csm.P1UINameText.text));
        Assert.InRange(csm.p1Color, 1, 4);
        // Each cancel steps back one phase; the second cancel also resets the colour to 1.
        scene.p1.OnCancel();
        Assert.Equal(1, csm.p1Phase);
        scene.p1.OnCancel();
        Assert.Equal((0, 1), (csm.p1Phase, csm.p1Color));
        Assert.Empty(errors);
    }

    [Fact]
    public void ClosingStageSelectUnreadiesOnlyThePlayerWhoCancelled()
    {
        Arrive(); Begin(); JoinBoth();
        // Two confirms from each player ready both, which starts the page flip.
        foreach (var player in new[] { scene.p1, scene.p1, scene.p2, scene.p2 }) player.OnSubmit();
        Assert.True(PlayerLoop.RunUntil(() => csm.isInPageflip, 60));
        Turn("pageflipFadeIn");
        Turn("pageflip");
        // P2 cancels on stage select; after the flip back, only P2 drops to phase 1 and P1 stays
        // ready.
        scene.p2.OnCancel();
        Turn("pageflipFadeIn");
        Assert.Equal((false, 2, 1), (csm.stageSelect, csm.p1Phase, csm.p2Phase));
        Assert.Empty(errors);
    }

    [Fact]
    public void WhenTheTimerRunsOutBothAreReadiedInDifferentColoursAndTheStageIsConfirmedAfterTheGrace()
    {
        Arrive();
        // A timerMax of 1, with the timer turned on before Begin, lets it expire within 60 frames.
        csm.timerIsOn = true;
        csm.timerMax = 1;
        Begin(); JoinBoth();
        Assert.True(PlayerLoop.RunUntil(() => csm.timerExpired, 60));
        // Both players are readied on Nora, the fighter under their cursors, and P2 is moved off
        // P1's colour 1 onto 2.
        Assert.Equal((2, 2, 1, 2), (csm.p1Phase, csm.p2Phase, csm.p1Color, csm.p2Color));
        scene.p1.OnCancel();                  // No backing out during the grace period.
        Assert.Equal(2, csm.p1Phase);

        Assert.True(PlayerLoop.RunUntil(() => csm.isInPageflip, 60));
        Turn("pageflipFadeIn");
        Turn("pageflip");
        // The stage run-out fills in the characters within 600 frames.
        Assert.True(PlayerLoop.RunUntil(() => gm.p1Character != "", 600));
        scene.Pageflip.SetBool("turn", false);    // The animator takes the trigger as the page starts to turn.
        PlayerLoop.RunFrame();
        Assert.False(scene.Pageflip.GetBool("turn"));   // The run-out confirms the stage once.
        Assert.Equal(("Nora", 1, "Nora", 2, 0), (gm.p1Character, gm.p1Color, gm.p2Character, gm.p2Color, gm.battleStageIndex));
        Turn("pageflipFadeIn");
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }

    [Fact]
    public void RemapClashesSwapWithinAPlayerAndAskBeforeTakingTheOtherPlayersKey()
    {
        Arrive(); Begin(); JoinBoth();
        RemapAttackA(scene.p1, scene.bcm.leftSideParentAnimator);
        InputSystem.Press(new ButtonControl("<Keyboard>/k"));       // P1's own Attack B takes the old key.
        Assert.Equal(("<Keyboard>/k", "<Keyboard>/j"), (scene.p1.attackA.bindings[0].effectivePath, scene.p1.attackB.bindings[0].effectivePath));

        // A second confirm reopens Attack A for a new key.
        scene.p1.OnSubmit();
        InputSystem.Press(new ButtonControl("<Keyboard>/numpad1")); // P2's Attack A.
        Assert.Equal("Already taken by other player's AttackA. Switch it?", scene.bcm.leftSideMessageTexts[0].text);
        // One step up and then confirm accepts the switch, so the two players' Attack A keys
        // trade.
        scene.p1.OnNavigate(Stick(0, 1));
        scene.p1.OnSubmit();
        Assert.Equal(("<Keyboard>/numpad1", "<Keyboard>/k"), (scene.p1.attackA.bindings[0].effectivePath, scene.p2.attackA.bindings[0].effectivePath));

        RemapAttackA(scene.p2, scene.bcm.rightSideParentAnimator);
        InputSystem.Press(new ButtonControl("<Keyboard>/i"));       // P1's Parry: No gives P2's Attack A its key back.
        Assert.Equal("Already taken by other player's Parry. Switch it?", scene.bcm.rightSideMessageTexts[0].text);
        scene.p2.OnSubmit();
        Assert.Equal(("<Keyboard>/k", "<Keyboard>/i"), (scene.p2.attackA.bindings[0].effectivePath, scene.p1.parry.bindings[0].effectivePath));
        Assert.Empty(errors);
    }

    [Fact]
    public void AGamepadPlayerGetsTheGamepadSchemeAndPromptsAndTheKeyboardPlayerTakesItsKeysUnasked()
    {
        // The gamepad is added before Arrive so that SetFirstControllerIndex can find it.
        InputSystem.AddDevice(new Gamepad("Gamepad"));
        Arrive();
        gm.p1ControllerIndex = gm.firstControllerIndex;
        gm.UpdatePlayerInputs(1, null, 1, true);
        Begin();
        var input = scene.p1.GetComponent<PlayerInput>();
        // P1 is on the gamepad scheme with controllerType 1 and is paired to the first controller.
        Assert.Equal(("P1 Gamepad", 1), (input.currentControlScheme, scene.p1.controllerType));
        Assert.Same(InputSystem.devices[gm.firstControllerIndex], input.user.pairedDevices[0]);
        // P1's four prompts show gamepad icons in the row order Confirm, Cancel, Config, Help.
        var prompts = scene.ui.GetChild(9).GetChild(0);
        int[] icons = { 0, 1, 17, 16 };       // Button South, Button East, Start, Select.
        for (int i = 0; i < icons.Length; i++)
            Assert.Same(csm.configMessageGamepadIcons[icons[i]], prompts.GetChild(i).GetChild(1).GetComponent<Image>().sprite);

        JoinBoth();
        RemapAttackA(scene.p2, scene.bcm.rightSideParentAnimator);
        InputSystem.Press(new ButtonControl("<Keyboard>/x"));       // A free key stands.
        scene.p2.OnSubmit();
        InputSystem.Press(new ButtonControl("<Keyboard>/j"));       // Keyboard 1's Attack A, left by P1, takes P2's old key.
        // No duplicate box opens, and the two Attack A keys trade at once.
        Assert.False(scene.bcm.rightSideDuplicateOptionGO.activeSelf);
        Assert.Equal(("<Keyboard>/j", "<Keyboard>/x"), (scene.p2.attackA.bindings[0].effectivePath, scene.p1.attackA.bindings[0].effectivePath));
        Assert.Empty(errors);
    }
}
