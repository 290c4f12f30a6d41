using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static FighterTestKit;

public abstract class FighterTest : EngineTest
{
    protected BattleManager bm;
    protected Nora nora;
    protected Deirdre deirdre;

    protected void Start(System.Action<_Character> configure = null)
    {
        bm = Fight(NewGameManager(), configure);
        (nora, deirdre) = ((Nora)bm.P1, (Deirdre)bm.P2);
    }

    protected static Controller Pad(_Character c) => c.GetComponent<Controller>();
    protected static void Hold(_Character c, float x, float y = 0) => Pad(c).OnMovement(new InputValue(new Vector2(x, y)));
    protected static void Step(int frames = 1) => PlayerLoop.RunFrames(frames);
}

public class FighterMovementTests : FighterTest
{
    [Fact]
    public void WalkCrouchJumpAirJumpAndLandingSetVelocityAndState()
    {
        Start();
        Assert.Empty(errors);
        Hold(nora, 1);
        Step();
        Assert.Equal(7, nora._rigidbody.velocity.x);

        Hold(nora, 1, -1);
        Step();
        Assert.True(nora.isCrouching && nora.isInCrouchSquat && !nora.canMove);
        Assert.Equal(0, nora._rigidbody.velocity.x);
        Hold(nora, 0);
        Step();
        Assert.True(!nora.isCrouching && nora.canMove);

        Hold(nora, 0, 1);
        Step();
        Assert.True(nora.isInJumpSquat);
        Step(3);
        Assert.False(nora.isInJumpSquat);
        Assert.Equal(10, nora._rigidbody.mass);
        Assert.Equal(9500 / 600f, nora._rigidbody.velocity.y, 3);
        Assert.NotNull(GameObject.Find("JumpingDust(Clone)"));

        Hold(nora, 1);
        Air(nora, 3);
        Step(6);
        Assert.True(nora.canUseJA && nora.canUseJ2C);
        Pad(nora).OnJump();
        Assert.Equal((7f, 0), (nora._rigidbody.velocity.x, nora.currentAirActions));
        Assert.Equal(-1 + 9500 / 600f, nora._rigidbody.velocity.y, 3);
        Assert.NotNull(GameObject.Find("AirJumpDust(Clone)"));

        nora.transform.position = new Vector3(5, 0, 0);
        Step();
        Assert.True(nora.isInJumpRecovery);
        Step();
        Assert.Equal((-1f, 1f), (nora.transform.localScale.x, deirdre.transform.localScale.x));
        Step(2);
        Assert.Equal((-1f, 1f), (nora.transform.localScale.x, deirdre.transform.localScale.x));
        Assert.True(!nora.isInJumpRecovery && nora.canJump);
    }

    [Fact]
    public void ForwardBackAndAirDashesAndTheRollMoveForTheirFrames()
    {
        Start();
        Pad(nora).OnDash();
        Step();
        Assert.True(nora.isDashing && !nora.canMove);
        Assert.Equal(95, nora.currentST);
        Step(3);
        Assert.Equal(new Vector2(12, 0), nora._rigidbody.velocity);
        Assert.NotNull(GameObject.Find("Dust(Clone)"));
        Step(8);
        Assert.True(nora.isDashing);
        Step(2);
        Assert.True(!nora.isDashing && nora.canMove && nora.canJump);

        Hold(deirdre, 1);
        Pad(deirdre).OnDash();
        Step(4);
        Assert.Equal(new Vector2(11, 0), deirdre._rigidbody.velocity);
        Step(14);
        Assert.True(deirdre.isInDashRecovery && !deirdre.isDashing);
        Step(6);
        Assert.True(!deirdre.isInDashRecovery && deirdre.canMove);

        Air(nora, 3);
        Step(6);
        Pad(nora).OnDash();
        Step(4);
        Assert.Equal((new Vector2(12, 0), 0f, 0), (nora._rigidbody.velocity, nora._rigidbody.gravityScale, nora.currentAirActions));
        Assert.NotNull(GameObject.Find("Gust(Clone)"));
    }

    [Fact]
    public void DownAndDashRollsAFighterThatRunsAndEndsInACrouchFacingTheOpponent()
    {
        Start(c => (c.canForwardDash, c.canRun, c.canUseRoll) = (false, true, true));
        Hold(nora, 1);
        Pad(nora).OnDash();
        Step();
        Assert.True(nora.isRunning);
        Step();
        Assert.Equal(13, nora._rigidbody.velocity.x);
        Hold(nora, 0, -1);
        Pad(nora).OnDash();
        Step();
        Assert.True(nora.isRolling && !nora.isRunning);
        Step();
        Assert.Equal(new Vector2(3, 0), nora._rigidbody.velocity);
        nora.transform.position = new Vector3(5, 0, 0);
        Step(59);
        Assert.True(!nora.isRolling && nora.isCrouching);
        Assert.Equal(-1, nora.transform.localScale.x);
    }

    protected static void Air(_Character c, float y) => c.transform.position = new Vector3(c.transform.position.x, y, 0);
}
