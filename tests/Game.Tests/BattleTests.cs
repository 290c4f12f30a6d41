/*
 * Plays battles through the stub frame loop and checks what the game does. BattleTest.Fight makes
 * a GameManager, lets an optional setup change it, builds the scene with BattleScene and runs
 * frames until the intro is over and both fighters have control. The tests then act as a hitbox or
 * a player would, calling Attacked through Hit or calling the controllers' input handlers. They
 * play the animator states the game waits on and count frames with RunFrame, RunFrames and
 * RunUntil, whose limits bound each wait. Most tests end by asserting that the inherited errors
 * list is still empty.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public abstract class BattleTest : EngineTest
{
    protected GameManager gm;
    protected BattleManager bm;

    /// <summary>Builds the battle scene and plays the intro until both fighters have control.</summary>
    protected void Fight(Action<GameManager> setup = null)
    {
        gm = NewGameManager();
        setup?.Invoke(gm);
        bm = BattleScene.Build(gm);
        // The && operators short-circuit, so P2 and the flags are read only once P1 exists; P1
        // stays null until BattleManager.Start spawns the fighters.
        Assert.True(PlayerLoop.RunUntil(() => bm.P1 != null && bm.P1.isControllable && bm.P2.isControllable && !bm.isInIntro, 600));
    }

    /// <summary>A mid hit from the other fighter, as a hitbox delivers it.</summary>
    protected static void Hit(_Character target, int damage, int hitStop = 5) =>
        target.Attacked(damage, 0, 1, 10, 10, 1, AttackType.Mid, 0, 0, 0, 0, 0, 0, 0, hitStop, false, false, false, null, null);

    /// <summary>The KO and Perfect clips play while their graphic shows; release ends them.</summary>
    protected void HoldKOGraphics()
    {
        bm.KOAnimator.Play("KOScreenAnimation");
        bm.perfectAnimator.Play("PerfectScreenAnimation");
    }

    protected void ReleaseKOGraphics()
    {
        bm.KOAnimator.Play("");
        bm.perfectAnimator.Play("");
    }

    protected static string TextAt(string root, params int[] path) =>
        path.Aggregate(GameObject.Find(root).transform, (t, i) => t.GetChild(i)).GetComponent<Text>().text;
}

public class BattleStartTests : BattleTest
{
    [Fact]
    public void StartSpawnsBothFightersAtTheSpawnPointsFacingEachOtherOnTheirOwnMaps()
    {
        // The scene is built without Fight, so the checks run right after the first frame, once
        // Start has spawned the fighters.
        gm = NewGameManager();
        gm.battleStageIndex = 1;
        bm = BattleScene.Build(gm);
        PlayerLoop.RunFrame();

        Assert.Empty(errors);
        Assert.IsType<Nora>(bm.P1);
        Assert.IsType<Deirdre>(bm.P2);
        Assert.Equal(new Vector3(-3, 0, 0), bm.P1.transform.position);
        Assert.Equal(new Vector3(3, 0, 0), bm.P2.transform.position);
        // P1 faces right with an x scale of 1, and P2 faces left with −1.
        Assert.Equal((1f, -1f), (bm.P1.transform.localScale.x, bm.P2.transform.localScale.x));
        Assert.Same(bm.P2, bm.P1.otherPlayer);
        Assert.Same(bm.P1.GetComponent<_CharacterColors>().playerMaterials[0], bm.P1.GetComponent<SpriteRenderer>().material);
        Assert.Same(bm.P2.GetComponent<_CharacterColors>().playerMaterials[1], bm.P2.GetComponent<SpriteRenderer>().material);
        Assert.Equal(("Gameplay", "P1"), (bm.p1PlayerInput.currentActionMap.name, bm.p1PlayerInput.currentControlScheme));
        Assert.Equal(("Gameplay2", "P2"), (bm.p2PlayerInput.currentActionMap.name, bm.p2PlayerInput.currentControlScheme));
        Assert.Equal(("Battle", 2), (bm.p2Controller.currentScreen, bm.p2Controller.playerNum));
        Assert.Same(bm.P2, bm.p2Controller.characterScript);
        Assert.Same(bm.p2PlayerInput.actions.actionMaps[1].actions[4], bm.p2Controller.attackA);
        Assert.Equal("Nora", TextAt("UI", 1, 0));
        Assert.Equal("Deirdre", TextAt("UI", 2, 0));
        // These read P1's HP text, then P2's ST and MP texts.
        Assert.Equal("1000", TextAt("UI", 1, 1, 0, 2));
        Assert.Equal("100", TextAt("UI", 2, 1, 1, 1));
        Assert.Equal("100", TextAt("UI", 2, 1, 2, 1));
        // battleStageIndex 1 leaves only stage child 1 active.
        Assert.Equal(new[] { false, true, false }, new[] { 0, 1, 2 }.Select(i => bm.stagesTransform.GetChild(i).gameObject.activeSelf));
    }

    [Fact]
    public void TrainingSelectSpawnsNorasTrainingPrefabWithAnEndlessTimer()
    {
        Fight(g => g.trainingSelect = true);
        Assert.True(bm.P1.isTraining);
        Assert.False(bm.P2.isTraining);
        Assert.False(bm.timerIsOn);
        Assert.Equal("∞", bm.timerText.text);
        Assert.Empty(errors);
    }
}

public class RoundTests : BattleTest
{
    [Fact]
    public void IntroShowsReadyRoundAndFightThenGivesControlAndTheTimerRuns()
    {
        gm = NewGameManager();
        bm = BattleScene.Build(gm);
        PlayerLoop.RunFrame();
        Assert.True(bm.readyGraphic.activeSelf);
        Assert.False(bm.P1.isControllable);
        Assert.True(PlayerLoop.RunUntil(() => bm.roundGraphic.activeSelf, 120));
        Assert.Equal("Round 1", bm.roundGraphicText[1].text);
        Assert.True(PlayerLoop.RunUntil(() => bm.fightGraphic.activeSelf, 120));
        // Control comes only after the Fight graphic, and that graphic is gone again by the time
        // P1 can move.
        Assert.False(bm.P2.isControllable);
        Assert.True(PlayerLoop.RunUntil(() => bm.P1.isControllable, 120));
        Assert.True(bm.P2.isControllable && bm.timerIsOn);
        Assert.False(bm.fightGraphic.activeSelf);

        PlayerLoop.RunFrames(60);
        // After sixty more frames the timer holds 97.8 s and shows 98; the animator's current is
        // that value divided by 99 / 25 = 3.96, about 24.70.
        Assert.Equal(97.8, bm.timerCurrent, 3);
        Assert.Equal("98", bm.timerText.text);
        Assert.Equal(97.8 / (99 / 25f), bm.timerTextScript.GetComponent<Animator>().GetFloat("current"), 3);
        Assert.Empty(errors);
    }

    [Fact]
    public void KOShowsTheGraphicRecordsTheWinAndTheNextRoundStartsWithFreshFighters()
    {
        Fight(g => g.canItemSelect = false);
        // P1 takes 100 damage before P2's KO, so P1's win is recorded as W, not as a Perfect.
        Hit(bm.P1, 100);
        PlayerLoop.RunFrames(20);
        HoldKOGraphics();
        Hit(bm.P2, 2000);
        Assert.True(PlayerLoop.RunUntil(() => bm.KOGraphic.activeSelf, 30));
        Assert.False(bm.perfectGraphic.activeSelf);
        // The KO stops the game clock: timeScale is 0 while the graphic shows.
        Assert.Equal(0, Time.timeScale);
        var oldP2 = bm.P2;
        ReleaseKOGraphics();
        Assert.True(PlayerLoop.RunUntil(() => gm.p1RoundWins.Count == 1, 30));
        Assert.Equal("W", gm.p1RoundWins[0]);
        Assert.Equal(2, gm.currentRoundNum);
        // The game holds in the blackout until its animator reaches BattleFadeIn_Done, which the
        // test plays; the fighters are then made anew.
        Assert.True(PlayerLoop.RunUntil(() => bm.isInBlackout, 200));
        bm.UIBlackoutAnimator2.Play("BattleFadeIn_Done");
        Assert.True(PlayerLoop.RunUntil(() => bm.P2 != oldP2, 30));
        PlayerLoop.RunFrames(30);
        Assert.True(bm.isInBlackoutReverse);
        Assert.False(bm.roundGraphic.activeSelf);
        bm.UIBlackoutReverseAnimator2.Play("BattleFadeOut_Done");
        Assert.True(PlayerLoop.RunUntil(() => bm.P1.isControllable, 300));
        Assert.Equal((1000, 1000), (bm.P1.currentHP, bm.P2.currentHP));
        // The new P2 stands at its spawn point again, at x 3.
        Assert.Equal(new Vector3(3, 0, 0), bm.P2.transform.position);
        Assert.Equal("Round 2", bm.roundGraphicText[0].text);
        Assert.Empty(errors);
    }

    [Fact]
    public void AKOWithNoDamageTakenIsAPerfectEvenAfterAComboAndOnlyForThatRound()
    {
        // Three round wins are needed, so this Perfect does not end the game and a second round
        // can be checked.
        Fight(g => (g.canItemSelect, g.roundsToWin) = (false, 3));
        HoldKOGraphics();
        // Three hits of 400 take P1's 1000 HP to zero on the third, and P2 is untouched, so P2's
        // win is a Perfect.
        for (int i = 0; i < 3; i++) { Hit(bm.P1, 400); PlayerLoop.RunFrames(5); }
        Assert.True(PlayerLoop.RunUntil(() => bm.isInRoundOver, 30));
        Assert.True(bm.perfectGraphic.activeSelf);
        Assert.False(bm.KOGraphic.activeSelf);
        ReleaseKOGraphics();
        Assert.True(PlayerLoop.RunUntil(() => gm.p2RoundWins.Count == 1, 30));
        Assert.Equal("P", gm.p2RoundWins[0]);

        // The next round's plain KO is an ordinary win.
        Assert.True(PlayerLoop.RunUntil(() => bm.isInBlackout, 200));
        bm.UIBlackoutAnimator2.Play("BattleFadeIn_Done");
        bm.UIBlackoutReverseAnimator2.Play("BattleFadeOut_Done");
        Assert.True(PlayerLoop.RunUntil(() => bm.P1.isControllable && !bm.isInIntro, 300));
        Hit(bm.P2, 100);
        PlayerLoop.RunFrames(20);
        Hit(bm.P1, 2000);
        Assert.True(PlayerLoop.RunUntil(() => gm.p2RoundWins.Count == 2, 60));
        Assert.Equal("W", gm.p2RoundWins[1]);
    }

    [Fact]
    public void DoubleKORecordsARoundWithNoWinnerAndTheNextRoundStillEndsOnTime()
    {
        Fight(g => (g.canItemSelect, g.roundTimerMax) = (false, 30));
        // Both fighters are KO'd in the same frame.
        Hit(bm.P1, 2000);
        Hit(bm.P2, 2000);
        Assert.True(PlayerLoop.RunUntil(() => bm.doubleKOGraphic.activeSelf, 30));
        Assert.True(PlayerLoop.RunUntil(() => gm.currentRoundNum == 2, 90));
        Assert.Empty(gm.p1RoundWins);
        Assert.Empty(gm.p2RoundWins);
        Assert.True(bm.isInBlackout);
        bm.UIBlackoutAnimator2.Play("BattleFadeIn_Done");
        bm.UIBlackoutReverseAnimator2.Play("BattleFadeOut_Done");
        // The second round has a 30 s timer, which is 1800 frames at 60 per second, and it must
        // end on its own within 2400 frames, intro included.
        Assert.True(PlayerLoop.RunUntil(() => gm.currentRoundNum == 3, 2400));
        Assert.Empty(errors);
    }

    /// <summary>
    /// P1 at 900 against P2 at 1000 gives the round to P2; equal HP gives it to no one.
    /// </summary>
    [Theory]
    [InlineData(900, 1000, 2)]
    [InlineData(1000, 1000, 0)]
    public void TimeOverGivesTheRoundToTheHigherHP(int p1HP, int p2HP, int winner)
    {
        Fight(g => g.canItemSelect = false);
        (bm.P1.currentHP, bm.P2.currentHP) = (p1HP, p2HP);
        // 0.01 s is less than one 1/60 s frame, so the next frame runs the timer out.
        bm.timerCurrent = 0.01f;
        PlayerLoop.RunFrame();
        Assert.True(bm.timeOverGraphic.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.True(PlayerLoop.RunUntil(() => gm.currentRoundNum == 2, 90));
        Assert.Equal(winner == 1 ? 1 : 0, gm.p1RoundWins.Count);
        Assert.Equal(winner == 2 ? 1 : 0, gm.p2RoundWins.Count);
        // The timer text names the winner as P1 or P2.
        if (winner != 0) Assert.Equal("P" + winner, bm.timerText.text);
        // timeScale, which is 0 during Time Over, is back to 1 once the next round starts.
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(errors);
    }

    [Fact]
    public void WinningTheLastRoundEndsTheGameAndLoadsResults()
    {
        // P1 already has one of the two round wins needed, so this KO wins the game.
        Fight(g => { g.canItemSelect = false; g.p1RoundWins = new() { "W" }; });
        Hit(bm.P1, 100);
        PlayerLoop.RunFrames(20);
        Hit(bm.P2, 2000);
        Assert.True(PlayerLoop.RunUntil(() => gm.p1GameWins == 1, 60));
        Assert.Equal(1, gm.mostRecentWin);
        Assert.Equal("Nora\nWins", bm.gameEndGraphicText[0].text);
        Assert.True(PlayerLoop.RunUntil(() => bm.isInBlackout, 300));
        // Once pageflipBlank plays, the game asks for the results scene, which the stub loads at
        // the end of that same frame.
        bm.pageflipAnimator.Play("pageflipBlank");
        PlayerLoop.RunFrame();
        Assert.Equal(6, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }
}

public class FreezeTests : BattleTest
{
    /// <summary>
    /// The test zeroes P2's currentBurst and expects it to rise by one in the frame each freeze
    /// ends, so this value counts the steps let through.
    /// </summary>
    int Steps() => bm.P2.currentBurst;

    [Fact]
    public void HitStopSuperFreezeAndParryFreezeStopThePhysicsStepsForTheirFrames()
    {
        Fight();
        bm.P2.currentBurst = 0;
        // With eight frames of hit stop, nothing changes over frames 1 to 8, and one step comes on
        // frame 9.
        Hit(bm.P2, 10, hitStop: 8);
        PlayerLoop.RunFrames(8);
        Assert.Equal(0, Steps());
        PlayerLoop.RunFrame();
        Assert.Equal(1, Steps());

        // A 12-frame super freeze leaves the count unchanged through 13 frames with a step on the
        // 14th, and P1 cannot use a super until then.
        bm.SuperFreeze(PlayerNumber.P2, 12);
        Assert.False(bm.P1.canUseSuper);
        PlayerLoop.RunFrames(13);
        Assert.Equal(1, Steps());
        PlayerLoop.RunFrame();
        Assert.Equal(2, Steps());
        Assert.True(bm.P1.canUseSuper);

        // A parried hit costs no HP and starts a parry freeze: the count is unchanged for 12
        // frames, then a step comes on the 13th, when parryConnected clears.
        bm.P1.ControllerParry();
        Hit(bm.P1, 100);
        Assert.Equal(1000, bm.P1.currentHP);
        Assert.True(bm.parryAnimator.GetBool("parryConnected"));
        PlayerLoop.RunFrames(12);
        Assert.Equal(2, Steps());
        PlayerLoop.RunFrame();
        Assert.Equal(3, Steps());
        Assert.False(bm.parryAnimator.GetBool("parryConnected"));
        Assert.Empty(errors);
    }
}

public class ItemSelectTests : BattleTest
{
    /// <summary>
    /// Item selection stays on here, so after this round the blackout leads to the item menu once
    /// its animator is set to BattleFadeIn_ItemMenu_1.
    /// </summary>
    void OpenItemSelect()
    {
        Fight();
        HoldKOGraphics();
        Hit(bm.P1, 100);
        PlayerLoop.RunFrames(20);
        Hit(bm.P2, 2000);
        Assert.True(PlayerLoop.RunUntil(() => bm.isInRoundOver, 30));
        ReleaseKOGraphics();
        Assert.True(PlayerLoop.RunUntil(() => bm.isInBlackout, 200));
        bm.UIBlackoutAnimator2.Play("BattleFadeIn_ItemMenu_1");
        PlayerLoop.RunFrame();
        Assert.True(bm.isInItemSelect);
    }

    /// <summary>
    /// Permanent items and single-use inputs are joined, so either kind counts as owned.
    /// </summary>
    string[] Owned(_Character c) => c.itemsUnlocked.Concat(c.singleUseItemInputs).ToArray();

    [Fact]
    public void BetweenRoundsEachPlayerPicksACardOrNoneAndTheNextFighterHasIt()
    {
        OpenItemSelect();
        // Each player is dealt three different cards.
        Assert.Equal(3, bm.itemSelectP1CurrentCards.Distinct().Count());
        Assert.Equal(3, bm.itemSelectP2CurrentCards.Distinct().Count());
        Assert.Equal(6, bm.itemSelectP1Options.Count);
        Assert.Equal(("Menu", "Menu2"), (bm.p1PlayerInput.currentActionMap.name, bm.p2PlayerInput.currentActionMap.name));
        Assert.Equal("10", bm.itemSelectTimerText.text);

        // After one step right P1's index is 2, and submitting there gives the item at card slot
        // 1, as the final Owned check confirms.
        bm.p1Controller.OnNavigate(new InputValue(new Vector2(1, 0)));
        Assert.Equal(2, bm.itemSelectP1Index);
        string chosen = bm.itemSelectNames[bm.itemSelectP1CurrentCards[1]];
        bm.p1Controller.OnSubmit();
        // Cancel picks None for P2.
        bm.p2Controller.OnCancel();
        Assert.True(bm.itemSelectP2None.activeSelf);
        PlayerLoop.RunFrames(20);
        Assert.Equal("10", bm.itemSelectTimerText.text);
        PlayerLoop.RunFrame();
        Assert.Equal(8, bm.itemSelectP1Options.Count);
        Assert.Equal(9, bm.itemSelectP2Options.Count);

        // The item menu gives way once both blackout animators reach their Done states.
        bm.UIBlackoutAnimator2.Play("BattleFadeIn_Done");
        bm.UIBlackoutReverseAnimator2.Play("BattleFadeOut_Done");
        Assert.True(PlayerLoop.RunUntil(() => bm.P1.isControllable && !bm.isInIntro, 300));
        Assert.Equal(new[] { chosen }, Owned(bm.P1));
        Assert.Empty(Owned(bm.P2));
        Assert.Empty(errors);
    }

    [Fact]
    public void WhenTheTimerRunsOutEachPlayerGetsTheMiddleCardOrTheNoneTheyChose()
    {
        OpenItemSelect();
        string p2 = bm.itemSelectNames[bm.itemSelectP2CurrentCards[2]];
        // P1 cancels to None, while P2 makes no choice and is given card slot 2 when the timer
        // runs out.
        bm.p1Controller.OnCancel();
        // After 275 frames the ten-second timer reads 5.
        PlayerLoop.RunFrames(275);
        Assert.Equal("5", bm.itemSelectTimerText.text);
        Assert.True(PlayerLoop.RunUntil(() => bm.itemSelectP2Options.Count == 8, 300));
        PlayerLoop.RunFrames(30);
        Assert.Equal((9, 8), (bm.itemSelectP1Options.Count, bm.itemSelectP2Options.Count));
        bm.UIBlackoutAnimator2.Play("BattleFadeIn_Done");
        bm.UIBlackoutReverseAnimator2.Play("BattleFadeOut_Done");
        Assert.True(PlayerLoop.RunUntil(() => bm.P1.isControllable && !bm.isInIntro, 300));
        Assert.Empty(Owned(bm.P1));
        Assert.Equal(new[] { p2 }, Owned(bm.P2));
        Assert.Empty(errors);
    }
}

public class PauseMenuTests : BattleTest
{
    /// <summary>
    /// This sends a stick direction for P1; (0, −1) is down.
    /// </summary>
    void Nav(float x, float y) => bm.p1Controller.OnNavigate(new InputValue(new Vector2(x, y)));

    /// <summary>Holds P1's pause until the menu opens, then moves down the bookmark to the page.</summary>
    void OpenPage(int page)
    {
        // Master volume starts at 100, so the sound page test can lower it to 90.
        Fight(g => g.masterVolume = 100);
        bm.p1Controller.OnPause();
        Assert.True(PlayerLoop.RunUntil(() => bm.isPaused, 30));
        Assert.Equal(0, Time.timeScale);
        Assert.False(bm.P2.isControllable);
        // Only the pausing player's input moves to a menu map.
        Assert.Equal(("Menu", "Gameplay2"), (bm.p1PlayerInput.currentActionMap.name, bm.p2PlayerInput.currentActionMap.name));
        Assert.True(PlayerLoop.RunUntil(() => bm.pauseScreen0Index == 0, 30));
        // Each down step moves one bookmark entry; by the phases the tests assert, pages 1 to 4
        // are the command list, button settings, sound and quit.
        for (int i = 0; i < page; i++) Nav(0, -1);
        if (page > 0) bm.p1Controller.OnSubmit();
    }

    [Fact]
    public void CommandListReadsTheMoveFileAndTogglesToTheOpponentsList()
    {
        OpenPage(1);
        Assert.Equal(1, bm.pauseScreenPhase);
        // Nora's move list has 22 moves, and Shoryu costs 80 MP.
        Assert.Equal(22, bm.pauseScreen1Moves.Count);
        Assert.Equal(("Nora", "5A"), (bm.pauseScreen1Name.text, bm.pauseScreenStickyName.text));
        Assert.Equal(80, bm.pauseScreen1MoveCostsMP[bm.pauseScreen1Moves.IndexOf("Shoryu")]);
        Assert.Equal("Press Tab to see Deirdre's movelist", bm.pauseScreen1Footer1.text);

        // Select switches to the opponent's list, and the footer then offers the way back.
        bm.p1Controller.OnSelect();
        Assert.Equal("Deirdre", bm.pauseScreen1Name.text);
        Assert.Equal(15, bm.pauseScreen1Moves.Count);
        Assert.DoesNotContain("Shoryu", bm.pauseScreen1Moves);
        Assert.Equal("Press Tab to see Nora's movelist", bm.pauseScreen1Footer1.text);

        // Cancel leaves the page, and Start then unpauses, gives back the gameplay maps and
        // returns control.
        bm.p1Controller.OnCancel();
        Assert.Equal(0, bm.pauseScreenPhase);
        bm.p1Controller.OnStart();
        Assert.False(bm.isPaused);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(("Gameplay", "Gameplay2"), (bm.p1PlayerInput.currentActionMap.name, bm.p2PlayerInput.currentActionMap.name));
        Assert.True(bm.P1.isControllable && bm.P2.isControllable);
        Assert.Empty(errors);
    }

    [Fact]
    public void ButtonSettingsRemapsAndResetsThroughTheBattleButtonConfig()
    {
        OpenPage(2);
        Assert.Equal(2, bm.pauseScreenPhase);
        // On this page P2's input is on Menu2 as well.
        Assert.Equal("Menu2", bm.p2PlayerInput.currentActionMap.name);
        // The config panel waits for its animator state before it takes input.
        bm.bcm.animator.Play("Button Config");
        PlayerLoop.RunFrame();
        for (int i = 0; i < 5; i++) Nav(0, -1);
        bm.p1Controller.OnSubmit();
        // Five steps down and a submit start a rebind of dash, and the next key pressed, z,
        // becomes its binding.
        InputSystem.Press(new ButtonControl("<Keyboard>/z"));
        Assert.Equal("<Keyboard>/z", bm.p1Controller.dash.bindings[0].effectivePath);

        // Seven more steps reach the row whose submit sets dash back to its default, space.
        for (int i = 0; i < 7; i++) Nav(0, -1);
        bm.p1Controller.OnSubmit();
        Assert.Equal("<Keyboard>/space", bm.p1Controller.dash.bindings[0].effectivePath);

        Nav(0, -1);
        // One more step and a submit leave; once the panel's fade-out state plays, the pause
        // screen is back at phase 0 and P2 at Gameplay2.
        bm.p1Controller.OnSubmit();
        bm.bcm.animator.Play("Fade Out 2");
        PlayerLoop.RunFrame();
        Assert.Equal(0, bm.pauseScreenPhase);
        Assert.Equal("Gameplay2", bm.p2PlayerInput.currentActionMap.name);
        Assert.False(bm.p1Controller.isInButtonConfig);
        Assert.Empty(errors);
    }

    [Fact]
    public void Player2sSubmitOnTheButtonSettingsPageReadsPlayer2sOwnRow()
    {
        OpenPage(2);
        // Dash is overridden to z first, so the final numpad0 shows that the binding changed
        // through player 2's own column.
        bm.p2Controller.dash.ApplyBindingOverride(0, "<Keyboard>/z");
        bm.ControllerSubmit(2);
        bm.PauseScreen2Navigate(2, 0, 1);
        // Player 1's column in another order, so the two columns differ at this row.
        bm.pauseScreen2P1Buttons.transform.GetChild(12).SetSiblingIndex(0);
        bm.ControllerSubmit(2);
        Assert.Equal("<Keyboard>/numpad0", bm.p2Controller.dash.bindings[0].effectivePath);
        Assert.Empty(errors);
    }

    [Fact]
    public void ChangingAVolumeUpdatesTheSourceAndSavesTheSettings()
    {
        OpenPage(3);
        // Submit enters the master volume row, and one step left lowers it by 10, from 100 to 90,
        // giving a source volume of 0.9 and the text 90%.
        bm.p1Controller.OnSubmit();
        Nav(-1, 0);
        Assert.Equal(90, gm.masterVolume);
        Assert.Equal(0.9f, bm.audioMenu.transform.GetChild(0).GetComponent<AudioSource>().volume);
        Assert.Equal("90%", bm.pauseScreen3MasterVolumeText1.text);
        // Submitting again saves; a fresh GameManager then reads 90 back from the saved settings.
        bm.p1Controller.OnSubmit();
        var read = NewGameManager();
        read.ReadGameSettings();
        Assert.Equal(90, read.masterVolume);
        Assert.Empty(errors);
    }

    [Fact]
    public void QuitLoadsTheMainMenuAtNormalSpeed()
    {
        OpenPage(4);
        Assert.Equal(4, bm.pauseScreenPhase);
        // Submit on Quit sets exitTrigger, and the load happens once pageflipBlank plays.
        bm.p1Controller.OnSubmit();
        Assert.True(bm.exitTrigger);
        bm.pageflipAnimator.Play("pageflipBlank");
        PlayerLoop.RunFrame();
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        // timeScale is 1 again, although the pause had set it to 0.
        Assert.Equal(1, Time.timeScale);
        // Quitting resets the round number to 1 and P1's meter to 100.
        Assert.Equal((1, 100), (gm.currentRoundNum, gm.p1Meter));
        Assert.Empty(errors);
    }
}

public class DialogueAndCameraTests : BattleTest
{
    [Fact]
    public void ADialogueBoxShowsItsTextForItsDurationThenClosesItself()
    {
        // With the intro off, the boxes can open at once, and they take the first two free slots.
        Fight(g => g.canIntro = false);
        bm.DialogueBoxOpen(30, "Hello");
        bm.DialogueBoxOpen(30, "Again");
        Assert.Equal(("Hello", "Again"), (bm.dialogueBoxes[0].text1.text, bm.dialogueBoxes[1].text2.text));
        var animator = bm.dialogueBoxes[0].GetComponent<Animator>();
        // A 30-frame box sets end on its 30th frame and not before.
        PlayerLoop.RunFrames(29);
        Assert.False(animator.GetBool("end"));
        PlayerLoop.RunFrame();
        Assert.True(animator.GetBool("end"));
        Assert.True(bm.dialogueBoxesUsed[0]);
        // Once its closing state plays, box 0 frees its slot, while box 1 is still in use.
        animator.Play("DialogueBox");
        PlayerLoop.RunFrame();
        Assert.Equal(new[] { false, true, false }, bm.dialogueBoxesUsed);
        Assert.Empty(errors);
    }

    [Fact]
    public void CameraFollowsTheMidpointZoomsWithTheDistanceAndTheWallsFollow()
    {
        Fight();
        var lens = GameObject.Find("Virtual Camera").GetComponent<Cinemachine.CinemachineVirtualCamera>();
        // With P1 at x −3 and P2 at 7 the fighters are 10 apart, so the midpoint is 2, the lens
        // size is 7, and the walls sit 12 either side of the midpoint, at −10 and 14.
        bm.P2.transform.position = new Vector3(7, 0, 0);
        PlayerLoop.RunFrame();
        Assert.Equal(7, lens.m_Lens.OrthographicSize, 3);
        Assert.Equal(2, bm.bc.midpoint.position.x, 3);
        Assert.Equal((-10f, 14f), (bm.bc.leftWallTransform.position.x, bm.bc.rightWallTransform.position.x));
        // At 2 apart the lens drops to its minimum of 4, and both walls are shown.
        bm.P2.transform.position = new Vector3(-1, 0, 0);
        PlayerLoop.RunFrame();
        Assert.Equal(4, lens.m_Lens.OrthographicSize, 3);
        Assert.True(bm.bc.leftWall.activeSelf && bm.bc.rightWall.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void AParallaxLayerFollowsTheCameraByItsFactor()
    {
        Fight();
        var layer = BattleScene.N(bm.stagesTransform.GetChild(0).gameObject, "Layer");
        layer.transform.position = new Vector3(1, 2, 0);
        var parallax = layer.AddComponent<Parallax>();
        (parallax.camera, parallax.parallaxEffect) = (bm.gameObject, 0.5f);
        // One frame runs first, while the camera is still where it was, so the later move is what
        // the layer follows.
        PlayerLoop.RunFrame();
        bm.transform.position = new Vector3(10, 0, 0);
        PlayerLoop.RunFrame();
        Assert.Equal(new Vector3(6, 2, 0), layer.transform.position);
    }
}
