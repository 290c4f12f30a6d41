/*
 * Drives a two-player scene built by SampleSceneObjects by calling the players' input handlers
 * directly, then checks rigidbody velocities, action maps, menu visibility and the event system's
 * selected button. Each test gets a fresh scene and one frame run in the constructor, so every
 * handler call starts unpaused with the UI hidden.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class SampleSceneTests : EngineTest
{
    readonly SampleSceneObjects s;

    public SampleSceneTests()
    {
        s = new SampleSceneObjects(Actions());
        // One frame lets the components start up before any handler is called; the first test
        // relies on it for the hidden UI and each player's gameplay map.
        PlayerLoop.RunFrame();
    }

    static InputValue Stick(float x, float y) => new InputValue(new Vector2(x, y));

    [Fact]
    public void EachPlayerMovesOnItsOwnMapKeepingVerticalVelocity()
    {
        Assert.Equal("Gameplay", s.Input(s.p1).currentActionMap.name);
        Assert.Equal("Gameplay2", s.Input(s.p2).currentActionMap.name);
        Assert.False(s.ui.activeSelf);
        var body = s.p1.GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(0, -3);

        s.p1.OnMovement(Stick(1, 0.5f));
        s.p2.OnMovement(Stick(-0.5f, 0));
        PlayerLoop.RunFrame();

        // Horizontal speed is stick x times 5 (1 gives 5, -0.5 gives -2.5), while the stick's y is
        // dropped and the body's existing -3 fall speed is kept.
        Assert.Equal(new Vector2(5, -3), body.velocity);
        Assert.Equal(new Vector2(-2.5f, 0), s.p2.GetComponent<Rigidbody2D>().velocity);
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(1, "Menu")]
    [InlineData(2, "Menu2")]
    public void PauseOpensThePausersMenuAndSwitchesTheOtherPlayerOff(int playerNum, string map)
    {
        var (pauser, other) = playerNum == 1 ? (s.p1, s.p2) : (s.p2, s.p1);
        pauser.OnPause();

        Assert.True(s.scene.isPaused);
        Assert.True(s.ui.activeSelf);
        Assert.Equal("Player " + playerNum + " Pause", s.scene.UITitle.text);
        Assert.Equal(map, s.Input(pauser).currentActionMap.name);
        Assert.True(s.Input(pauser).inputIsActive);
        Assert.False(s.Input(other).inputIsActive);
        Assert.Same(s.Button(0), s.Selected);

        pauser.OnPause();
        Assert.False(s.ui.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void NavigateStepsAlongARowOrJumpsARowAndIgnoresZero()
    {
        s.p1.OnPause();
        s.p1.OnNavigate(Stick(1, 0));
        Assert.Same(s.Button(1), s.Selected);
        s.p1.OnNavigate(Stick(0, 0));
        // A zero stick leaves the index at 1 instead of moving or resetting it.
        Assert.Equal(1, s.scene.currentButton);
        // With the default 3 columns, up adds a row, so button 1 becomes 4.
        s.p1.OnNavigate(Stick(0, 1));
        Assert.Same(s.Button(4), s.Selected);
        Assert.Empty(errors);
    }

    [Fact]
    public void NavigateWrapsPastEitherEndOfTheButtons()
    {
        s.p1.OnPause();
        s.p1.OnNavigate(Stick(-1, 0));
        Assert.Same(s.Button(5), s.Selected);
        s.p1.OnNavigate(Stick(1, 0));
        Assert.Same(s.Button(0), s.Selected);
        // Down from 0 subtracts a row of 3 and wraps within the 6 buttons, landing on 3.
        s.p1.OnNavigate(Stick(0, -1));
        Assert.Same(s.Button(3), s.Selected);
    }

    [Fact]
    public void CancelClosesTheMenuAndGivesBothPlayersTheirGameplayMaps()
    {
        s.p2.OnPause();
        s.p2.OnCancel();

        Assert.False(s.scene.isPaused);
        Assert.False(s.ui.activeSelf);
        Assert.True(s.Input(s.p1).inputIsActive && s.Input(s.p2).inputIsActive);
        Assert.Equal("Gameplay", s.Input(s.p1).currentActionMap.name);
        Assert.Equal("Gameplay2", s.Input(s.p2).currentActionMap.name);
        Assert.Empty(errors);
    }
}
