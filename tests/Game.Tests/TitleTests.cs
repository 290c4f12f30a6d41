/*
 * Runs the title screen built by TitleScene against a fresh GameManager, steering it through the
 * players' Controller handlers and checking animator parameters, active objects and the loaded
 * scene. Scene changes wait for the blackout animator to reach Blackout_Done, which the tests
 * force with Play. Loads and the quit request are therefore checked only after that state and one
 * more frame.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests : EngineTest
{
    [Fact]
    public void TitleAnimationCountsDownThenShowsThePrompt()
    {
        NewGameManager();
        var tsm = TitleScene.Build(10);

        // With 10 frames, the animation is still running after 9 and the prompt appears on the
        // 10th.
        PlayerLoop.RunFrames(9);
        Assert.False(tsm.buttonPressPrompt.activeSelf);
        Assert.True(tsm.titleAnimation.activeSelf);
        Assert.True(tsm.titleAnimationAnimator.GetBool("isInTitleAnimation"));

        PlayerLoop.RunFrame();
        Assert.True(tsm.buttonPressPrompt.activeSelf);
        Assert.False(tsm.titleAnimationAnimator.GetBool("isInTitleAnimation"));
        // No gamepad is connected, so the gamepad player is removed and the keyboard players take their schemes.
        Assert.Null(GameObject.Find("PController"));
        Assert.Equal("P2", TitleScene.Find(2).GetComponent<PlayerInput>().currentControlScheme);
        Assert.Empty(errors);
    }

    [Fact]
    public void PressCutsTheAnimationShortThenFadesOutToTheMainMenu()
    {
        NewGameManager();
        var tsm = TitleScene.Build(600);
        PlayerLoop.RunFrame();

        // During the 600-frame animation, the first press only skips to the prompt; the second,
        // from the other player, starts the blackout.
        TitleScene.Find(1).OnSubmit();
        Assert.True(tsm.buttonPressPrompt.activeSelf);
        Assert.False(tsm.isInBlackout);

        TitleScene.Find(2).OnStart();
        Assert.True(tsm.isInBlackout);
        Assert.True(tsm.blackoutAnimator.GetBool("Start"));
        Assert.Equal("Confirm", tsm.audioMenu.transform.GetChild(2).GetComponent<AudioSource>().clipsPlayed[0].name);
        PlayerLoop.RunFrames(5);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        tsm.blackoutAnimator.Play("Blackout_Done");
        PlayerLoop.RunFrame();
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.False(Application.quitRequested);
        Assert.Empty(errors);
    }

    [Fact]
    public void CancelOpensTheExitPromptWhereYesQuits()
    {
        NewGameManager();
        var tsm = TitleScene.Build(1);
        PlayerLoop.RunFrame();
        var player = TitleScene.Find(1);

        player.OnCancel();
        Assert.True(tsm.exitMenuGO.activeSelf);
        player.OnNavigate(new InputValue(new Vector2(-1, 0)));
        // The menu opens on No. Horizontal input toggles between the buttons in either direction,
        // so left moves to Yes (phase 1) and right moves back to No.
        Assert.Equal((0, 1), (tsm.exitMenuNoButton.GetInteger("phase"), tsm.exitMenuYesButton.GetInteger("phase")));
        player.OnNavigate(new InputValue(new Vector2(1, 0)));
        Assert.Equal((1, 0), (tsm.exitMenuNoButton.GetInteger("phase"), tsm.exitMenuYesButton.GetInteger("phase")));

        // No closes the prompt; opening it again starts on No.
        player.OnSubmit();
        Assert.False(tsm.exitMenuGO.activeSelf);
        Assert.False(tsm.isInBlackout);
        player.OnCancel();
        Assert.False(tsm.exitMenuTrue);

        // From No after reopening, right toggles to Yes, so this Submit quits.
        player.OnNavigate(new InputValue(new Vector2(1, 0)));
        player.OnSubmit();
        tsm.blackoutAnimator.Play("Blackout_Done");
        PlayerLoop.RunFrame();
        Assert.True(Application.quitRequested);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }
}
