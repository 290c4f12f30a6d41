// Fighter tests: Nora (P1) and Deirdre (P2) in a battle (FighterTestKit), played through the
// Controller's On* messages; hitboxes are turned on where clips would, and contacts, launches and
// landings are made as physics would (Touch, Air).
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static FighterTestKit;

/// <summary>
/// Base for every test class below. xUnit builds a new instance for each test, so these fields, and
/// the scene and asset copy that EngineTest sets up, belong to one test only. Each test calls Start
/// once before it sends any input.
/// </summary>
public abstract class FighterTest : EngineTest
{
    /// <summary>
    /// A test may create gm before calling Start to change GameManager settings, such as starting
    /// meter or training mode, before the battle is built. Start keeps that gm.
    /// </summary>
    protected GameManager gm;
    protected BattleManager bm;
    protected Nora nora;
    /// <summary>
    /// Null when Start is given a p2 other than Deirdre, because P2 is cast with `as`. P1 is cast
    /// directly to Nora, so that cast would throw for any other P1.
    /// </summary>
    protected Deirdre deirdre;

    /// <summary>
    /// configure runs on each of the three fighter prefabs before they spawn, after scene has run
    /// on the BattleManager. p2 names the second fighter; ProjectileTests passes "Nora" to get two
    /// Noras.
    /// </summary>
    protected void Start(System.Action<_Character> configure = null, string p2 = "Deirdre", System.Action<BattleManager> scene = null)
    {
        // `??=` keeps a GameManager that the test already made. Without it, settings such as
        // p1Meter or trainingSelect would be lost.
        gm ??= NewGameManager();
        (gm.p1Character, gm.p2Character) = ("Nora", p2);
        // Fight returns only once both fighters are controllable, with no intro. Input sent right
        // after Start therefore takes effect on the next Step.
        bm = Fight(gm, configure, scene);
        (nora, deirdre) = ((Nora)bm.P1, bm.P2 as Deirdre);
    }

    /// <summary>Nora's fireball leaves her hand 5 frames in.</summary>
    protected static void Creation(_Character c)
    {
        // Passed to Start as configure, so it runs on every prefab but only changes Noras. The
        // Fireball helper in ProjectileTests steps exactly these 5 frames before it looks for the
        // projectile.
        if (c is Nora n) n.fireballCreationFrame = 5;
    }

    /// <summary>
    /// The Controller that the prefab helper puts on each fighter root. Tests call its On* handlers
    /// directly, so no input device or action map is involved.
    /// </summary>
    protected static Controller Pad(_Character c) => c.GetComponent<Controller>();
    /// <summary>
    /// The movement value stays in effect until the next Hold, which is why tests end a phase with
    /// Hold(c, 0). Positive x is rightward on screen, so tests use a fighter's localScale.x to mean
    /// toward or away from the opponent.
    /// </summary>
    protected static void Hold(_Character c, float x, float y = 0) => Pad(c).OnMovement(new InputValue(new Vector2(x, y)));
    protected static void Step(int frames = 1) => PlayerLoop.RunFrames(frames);
    /// <summary>
    /// Teleports to height y at the same x with z set to 0. In these tests y 3 stands for airborne
    /// and y 0 for landed; the flight and landing that physics would produce are made this way.
    /// </summary>
    protected static void Air(_Character c, float y) => c.transform.position = new Vector3(c.transform.position.x, y, 0);

    /// <summary>
    /// Each character sends one button message, in string order, within the same frame. "AB" and
    /// "BC" grab, "FD" bursts, "AF" fires the super. Characters other than A, B, C, F, D and P are
    /// ignored.
    /// </summary>
    protected static void Press(_Character c, string buttons)
    {
        foreach (char b in buttons)
        {
            if (b == 'A') Pad(c).OnAttackA();
            if (b == 'B') Pad(c).OnAttackB();
            if (b == 'C') Pad(c).OnAttackC();
            if (b == 'F') Pad(c).OnFunction();
            if (b == 'D') Pad(c).OnDash();
            if (b == 'P') Pad(c).OnParry();
        }
    }

    /// <summary>A hitbox on the attacker, turned on as the attack's clip would, touching the defender.</summary>
    protected static T Hit<T>(_Character attacker, _Character defender, System.Action<T> configure = null) where T : Hitbox, new()
    {
        // The hitbox is created inactive under child 3 and configured there. It is only switched
        // on after configure has run.
        var hb = AddHitbox(attacker, configure);
        hb.gameObject.SetActive(true);
        // SendMessage is synchronous, so HP, stun, effects and meter change before the next
        // statement. That is why most asserts follow Hit with no Step.
        Touch(hb, defender);
        return hb;
    }
}

/// <summary>
/// Walking, crouching, jumping, dashing and rolling, with the velocities and state flags each one
/// sets frame by frame.
/// </summary>
public class FighterMovementTests : FighterTest
{
    [Fact]
    public void WalkCrouchJumpAirJumpAndLandingSetVelocityAndState()
    {
        Start();
        Assert.Empty(errors);
        Hold(nora, 1);
        Step();
        // Forward walk speed is 7 units per second on x after one frame of holding right.
        Assert.Equal(7, nora._rigidbody.velocity.x);

        // Down-forward crouches. The crouch squat stops horizontal movement, so velocity.x drops
        // to 0 even with x held.
        Hold(nora, 1, -1);
        Step();
        Assert.True(nora.isCrouching && nora.isInCrouchSquat && !nora.canMove);
        Assert.Equal(0, nora._rigidbody.velocity.x);
        Hold(nora, 0);
        Step();
        Assert.True(!nora.isCrouching && nora.canMove);

        // Up starts a jump squat. The squat has ended 3 frames later, and the jump has set mass 10
        // and a vertical velocity of 9500 / 600, about 15.833.
        Hold(nora, 0, 1);
        Step();
        Assert.True(nora.isInJumpSquat);
        Step(3);
        Assert.False(nora.isInJumpSquat);
        Assert.Equal(10, nora._rigidbody.mass);
        Assert.Equal(9500 / 600f, nora._rigidbody.velocity.y, 3);
        Assert.NotNull(GameObject.Find("JumpingDust(Clone)"));

        // Air at y 3 keeps her airborne for 6 frames, which opens JA. OnJump then makes an air
        // jump: x keeps the held 7, the one air action is spent (0 left), and y is 9500 / 600 - 1,
        // about 14.833.
        Hold(nora, 1);
        Air(nora, 3);
        Step(6);
        Assert.True(nora.canUseJA);
        Pad(nora).OnJump();
        Assert.Equal((7f, 0), (nora._rigidbody.velocity.x, nora.currentAirActions));
        Assert.Equal(-1 + 9500 / 600f, nora._rigidbody.velocity.y, 3);
        Assert.NotNull(GameObject.Find("AirJumpDust(Clone)"));

        // Landing at x 5 puts her on the far side of Deirdre. One frame starts jump recovery and
        // the next turns both fighters around: Nora to -1, Deirdre to 1. They stay that way until
        // recovery ends 2 frames later.
        nora.transform.position = new Vector3(5, 0, 0);
        Step();
        Assert.True(nora.isInJumpRecovery);
        Step();
        Assert.Equal((-1f, 1f), (nora.transform.localScale.x, deirdre.transform.localScale.x));
        Step(2);
        Assert.Equal((-1f, 1f), (nora.transform.localScale.x, deirdre.transform.localScale.x));
        Assert.True(!nora.isInJumpRecovery && nora.canJump);
    }

    /// <summary>
    /// Checks ground forward dash and back dash timing, then an air dash.
    /// </summary>
    [Fact]
    public void ForwardBackAndAirDashesMoveForTheirFrames()
    {
        Start();
        Pad(nora).OnDash();
        Step();
        Assert.True(nora.isDashing && !nora.canMove);
        // A dash spends 5 stamina, from 100 to 95, on its first frame.
        Assert.Equal(95, nora.currentST);
        Step(3);
        // By frame 4 the dash moves at 12 on x and has spawned the Dust effect. It is still
        // dashing at frame 12 and finished by frame 14.
        Assert.Equal(new Vector2(12, 0), nora._rigidbody.velocity);
        Assert.NotNull(GameObject.Find("Dust(Clone)"));
        Step(8);
        Assert.True(nora.isDashing);
        Step(2);
        Assert.True(!nora.isDashing && nora.canMove && nora.canJump);

        // Deirdre stands on the right facing left, so holding +1 is backward and the dash is a
        // back dash at 11. Dashing ends by frame 18, followed by a recovery that is over 6 frames
        // later.
        Hold(deirdre, 1);
        Pad(deirdre).OnDash();
        Step(4);
        Assert.Equal(new Vector2(11, 0), deirdre._rigidbody.velocity);
        Step(14);
        Assert.True(deirdre.isInDashRecovery && !deirdre.isDashing);
        Step(6);
        Assert.True(!deirdre.isInDashRecovery && deirdre.canMove);

        // The air dash zeroes gravityScale, uses her only air action and spawns Gust instead of
        // Dust.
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
        // With forward dash off and running on, dash while holding forward starts a run instead.
        // The run moves at 13 from the second frame.
        Start(c => (c.canForwardDash, c.canRun, c.canUseRoll) = (false, true, true));
        Hold(nora, 1);
        Pad(nora).OnDash();
        Step();
        Assert.True(nora.isRunning);
        Step();
        Assert.Equal(13, nora._rigidbody.velocity.x);
        // Down plus dash during the run turns it into a roll at 3 on x. Moving her to x 5, past
        // Deirdre, mid-roll shows that the roll ends crouching and turned to face the opponent
        // (-1) after 60 frames.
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
}

/// <summary>
/// Normal attacks and the hit-cancel windows that a connecting hit opens.
/// </summary>
public class FighterAttackTests : FighterTest
{
    [Fact]
    public void AttackButtonsStartTheirAttacksStandingCrouchingAndJumping()
    {
        Start();
        // Each entry holds the button, the posture (-1 crouch, 2 airborne via Air, 0 standing) and
        // the expected attack name. The prefab helper sets every total...Frames field to 20. The
        // test expects frame data 19 one frame after the press and -1 after 20 more.
        foreach (var (buttons, y, name) in new[] { ("A", 0, "5A"), ("B", 0, "5B"), ("C", 0, "5C"), ("A", -1, "2A"), ("B", -1, "2B"), ("C", -1, "2C"),
            ("A", 2, "JA"), ("B", 2, "JB"), ("C", 2, "JC") })
        {
            // x stays 0 so that no direction turns a normal into a special. Airborne entries hold
            // neutral and are lifted with Air instead.
            Hold(deirdre, 0, y == -1 ? -1 : 0);
            if (y == 2) Air(deirdre, 3);
            Step(6);
            Press(deirdre, buttons);
            Step();
            Assert.Equal((name, 19), (deirdre.currentAttackName, deirdre.currentFrameData));
            // While an attack runs, its animator bool is set and parry, burst and a new 5A are all
            // locked.
            Assert.True(deirdre._animator.GetBool(name) && !deirdre.canParry && !deirdre.canBurst && !deirdre.canUse5A);
            Assert.Equal(y == -1, deirdre.isCrouching);
            // Lands the fighter before the 20-frame wait so that the next entry starts grounded.
            Air(deirdre, 0);
            Step(20);
            Assert.Equal(-1, deirdre.currentFrameData);
        }
        Assert.Empty(errors);
    }

    [Fact]
    public void AHitDealsProratedDamageHitStunHitStopKnockbackAndMeterThenOpensTheCancelInto5AA()
    {
        Start();
        Press(nora, "A");
        Step(6);
        int noraSuper = nora.currentSuper, deirdreSuper = deirdre.currentSuper;
        // Worked numbers: 100 damage at full scale gives 1000 → 900. The hit stops time (timeScale
        // 0) for 7 frames, pushes Deirdre at hKnockback 3, gives the attacker 10 meter and the
        // defender 1, and stores combo 1 with proration 0.8.
        var hb = Hit<Hitbox>(nora, deirdre, h => (h.damage, h.proration, h.hKnockback, h.canHitCancel) = (100, 0.8f, 3, true));
        Assert.Equal((900, 18, 0f, 7), (deirdre.currentHP, deirdre.hitStunLeft, Time.timeScale, bm.hitStopDuration));
        Assert.True(deirdre.isInHitStun && !deirdre.isControllable);
        Assert.Equal(new Vector2(3, 0), deirdre._rigidbody.velocity);
        Assert.Equal((noraSuper + 10, deirdreSuper + 1), (nora.currentSuper, deirdre.currentSuper));
        Assert.Equal((1, 0.8f), (nora.currentCombo, nora.currentComboProration));
        Assert.NotNull(GameObject.Find("HitEffect(Clone)"));

        // A second touch of the same hitbox is prorated: 100 × 0.8 = 80, so 900 → 820. Hit stun
        // goes from 18 to 17 and the combo to 2.
        Touch(hb, deirdre);
        Assert.Equal((820, 17, 2), (deirdre.currentHP, deirdre.hitStunLeft, nora.currentCombo));
        // Touching the attacker's own hurtbox does nothing: Nora stays at 1000 and the combo stays
        // 2.
        Touch(hb, nora);
        Assert.Equal((1000, 2), (nora.currentHP, nora.currentCombo));

        // Eight frames clear the 7-frame hit stop. The cancel window then allows 5AA and 6B but
        // not 5C, and A now starts 5AA.
        Step(8);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(nora.canUse5AA && nora.canUse6B && !nora.canUse5C);
        Press(nora, "A");
        Step();
        Assert.Equal("5AA", nora.currentAttackName);
        Assert.Empty(errors);
    }

    /// <summary>
    /// Runs the same sequence with each fighter as attacker in turn, so both facing directions are
    /// covered.
    /// </summary>
    [Fact]
    public void AnAntiAirHitOpensItsCancelWindowForBothFighters()
    {
        Start();
        foreach (var (attacker, defender) in new (_Character, _Character)[] { (nora, deirdre), (deirdre, nora) })
        {
            // Holding the attacker's own localScale.x means holding toward the opponent. Forward
            // plus A gives AntiAir rather than 5A.
            Hold(attacker, attacker.transform.localScale.x);
            Press(attacker, "A");
            Step(6);
            Assert.Equal("AntiAir", attacker.currentAttackName);
            Hit<Hitbox>(attacker, defender, h => h.canHitCancel = true);
            Step(8);
            Assert.True(attacker.canUse5C && attacker.canUseOverhead && attacker.canUseLauncher);
            // `attacker is Deirdre ||` skips the Shoryu and Tatsu flags, which are only checked on
            // Nora.
            Assert.True(attacker is Deirdre || nora.canUseShoryu && nora.canUseTatsu);
            Hold(attacker, 0);
            // Releasing and waiting 40 frames lets the hit stun and the attack end before the
            // roles swap.
            Step(40);
        }
    }
}

/// <summary>
/// Nora's specials, fireball cancels and the cooldowns that lock her air attacks.
/// </summary>
public class NoraTests : FighterTest
{
    [Fact]
    public void SpecialsStartOnTheirInputsAndSpendTheirMP()
    {
        Start(Creation);
        // Entries are (x, y, buttons, attack, MP cost). Nora is on the left facing right, so x 1
        // is forward and -1 back. y -1 crouches and y -2 holds down while airborne.
        foreach (var (x, y, buttons, name, cost) in new[] { (1, 0, "C", "Overhead", 0), (1, 0, "A", "AntiAir", 0), (-1, 0, "C", "Fireball", 0),
            (0, 0, "F", "Launcher", 10), (1, 0, "F", "Tatsu", 50), (-1, 0, "F", "FlipKick", 50), (0, -2, "C", "J2C", 30), (0, -1, "F", "Shoryu", 80) })
        {
            // MP is reset to 100 before each entry, so the expected value is simply 100 minus the
            // cost.
            nora.currentMP = 100;
            Hold(nora, x, y < 0 ? -1 : 0);
            if (y == -2) Air(nora, 3);
            Press(nora, buttons);
            Step();
            Assert.Equal((name, 100 - cost), (nora.currentAttackName, nora.currentMP));
            Hold(nora, 0);
            if (name == "FlipKick") { Air(nora, 3); Step(); } // the kick leaves the ground
            Air(nora, 0);
            // Landing and 25 frames end each special before the next entry.
            Step(25);
        }
        Assert.Empty(errors);
    }

    [Fact]
    public void AFireballCancelsIntoTatsuButNotFlipKick()
    {
        Start(Creation);
        Hold(nora, -1);
        Press(nora, "C");
        // Eleven frames into back-plus-C, the fireball opens Tatsu but not FlipKick.
        Step(11);
        Assert.True(nora.canUseTatsu && !nora.canUseFlipKick);
        // Back plus F is the FlipKick input. Since FlipKick is closed, the fireball carries on and
        // no MP is spent.
        Press(nora, "F");
        Step();
        Assert.Equal(("Fireball", 100), (nora.currentAttackName, nora.currentMP));
        Hold(nora, 1);
        Step(4);
        Press(nora, "F");
        Step();
        // Forward plus F is Tatsu, which cancels the fireball and costs 50 MP.
        Assert.Equal(("Tatsu", 50), (nora.currentAttackName, nora.currentMP));
    }

    [Fact]
    public void AShoryuThatEndsInTheAirLocksHerAttacksUntilSheLands()
    {
        Start();
        Hold(nora, 0, -1);
        Press(nora, "F");
        Step();
        Hold(nora, 0);
        Air(nora, 3);
        // By frame 22 the Shoryu is over (empty attack name), but while she is still in the air 5A
        // and Shoryu stay locked. Both reopen within 4 frames of landing.
        Step(21);
        Assert.True(nora.currentAttackName == "" && !nora.canUse5A && !nora.canUseShoryu);
        Air(nora, 0);
        Step(4);
        Assert.True(nora.canUse5A && nora.canUseShoryu);
    }

    [Fact]
    public void AJumpLocksHerAirAttacksUntilTheAirCooldownEnds()
    {
        Start();
        Hold(nora, 0, 1);
        // After 4 frames of holding up she has left the ground, yet JA, J2C and both fireballs are
        // still locked.
        Step(4);
        Assert.True(!nora.canUseJA && !nora.canUseJ2C && !nora.canUseFireball && !nora.canUseSuperFireball);
        Hold(nora, 0);
        Air(nora, 3);
        // Five airborne frames later the air cooldown has ended and all four are open.
        Step(5);
        Assert.True(nora.canUseJA && nora.canUseJ2C && nora.canUseFireball && nora.canUseSuperFireball);
    }
}

/// <summary>
/// Standing, crouching and air blocks, hits that get past a block, guard break and guard range.
/// </summary>
public class BlockingTests : FighterTest
{
    /// <summary>
    /// Every blocked or unblocked hit in these tests uses 100 damage and 10 chip. It pushes a
    /// blocking defender at 2, or an airborne one at 3 across and 1 up.
    /// </summary>
    static void Attack(Hitbox h, AttackType type) => (h.attackType, h.damage, h.chipDamage, h.hKnockbackBlocked, h.hKnockbackAir, h.vKnockbackAir) = (type, 100, 10, 2, 3, 1);

    [Fact]
    public void HoldingAwayAtTheRightHeightBlocksFromEitherSideAndIsPushedAway()
    {
        Start();
        foreach (var (attacker, defender) in new (_Character, _Character)[] { (nora, deirdre), (deirdre, nora) })
        {
            // The attacker faces the defender, so the attacker's localScale.x is the direction
            // away from it for the defender. The starting HP, stamina and meter are kept to check
            // four blocks' worth of cost at the end.
            int away = (int)attacker.transform.localScale.x, hp = defender.currentHP, st = defender.currentST, meter = attacker.currentSuper;
            // Covers a mid blocked standing, a low crouching, a high standing and a mid in the air
            // at y 3.
            foreach (var (type, y) in new[] { (AttackType.Mid, 0), (AttackType.Low, -1), (AttackType.High, 0), (AttackType.Mid, 3) })
            {
                // Only the low entry holds down. The air entry holds neutral on y and is lifted by
                // Air.
                Hold(defender, away, y < 0 ? y : 0);
                Step(4);
                if (y > 0) { Air(defender, y); Step(); }
                Hit<Hitbox>(attacker, defender, h => Attack(h, type));
                Assert.True(defender.isInBlockStun && !defender.isControllable && !defender.isInHitStun, type + " from " + attacker.name);
                Assert.Equal((11, y < 0), (defender.blockStunLeft, defender.isCrouching));
                // Block push is hKnockbackBlocked (2) in the away direction.
                Assert.Equal(new Vector2(2 * away, 0), defender._rigidbody.velocity);
                // The block effect takes the defender's facing.
                Assert.Equal(defender.transform.localScale.x, GameObject.Find("BlockEffect(Clone)").transform.localScale.x);
                Step(12);
                Assert.True(defender.isControllable);
            }
            // Worked numbers for four blocks: chip 4 × 10 = 40 HP, 4 × 5 = 20 stamina, and 4 × 5 =
            // 20 meter to the attacker. No combo is counted.
            Assert.Equal((hp - 40, st - 20, meter + 20), (defender.currentHP, defender.currentST, attacker.currentSuper));
            Assert.Equal(0, attacker.currentCombo);
            Hold(defender, 0);
        }
        Assert.Empty(errors);
    }

    [Fact]
    public void WrongHeightUnblockableAndAttacksInProgressAreHit()
    {
        Start();
        // Entries are: a low against a standing block, a high against a crouching one, an
        // unblockable, and a mid that lands while Deirdre is in her own 5B.
        foreach (var (type, y, attacking) in new[] { (AttackType.Low, 0, false), (AttackType.High, -1, false), (AttackType.Unblockable, 0, false), (AttackType.Mid, 0, true) })
        {
            // Holding +1 is away from Nora for Deirdre, so every entry would block if height and
            // state allowed it.
            Hold(deirdre, 1, y);
            Step(4);
            if (attacking) { Press(deirdre, "B"); Step(); }
            Hit<Hitbox>(nora, deirdre, h => Attack(h, type));
            Assert.True(deirdre.isInHitStun && !deirdre.isInBlockStun, type.ToString());
            // The Mixup effect appears only for the wrong-height low and high. The 40-frame wait
            // outlasts the 10-frame effect, so no earlier clone is still found.
            Assert.Equal(type != AttackType.Mid && type != AttackType.Unblockable, GameObject.Find("Mixup(Clone)") != null);
            Hold(deirdre, 0);
            Step(40);
        }
        // Four unblocked hits at 100 each: 1000 → 600.
        Assert.Equal(600, deirdre.currentHP);
    }

    [Fact]
    public void BlockingWithTheLastStaminaBreaksTheGuardWhichEndsWithHalfStamina()
    {
        Start();
        // At 5 stamina one block costs the last 5, so the hit becomes a guard break instead of
        // block stun.
        deirdre.currentST = 5;
        Hold(deirdre, 1);
        Step();
        Hit<Hitbox>(nora, deirdre, h => Attack(h, AttackType.Mid));
        Assert.True(deirdre.isInGuardbreak && !deirdre.isInBlockStun && !deirdre.canMove);
        // Chip 10 still applies: 1000 → 990.
        Assert.Equal((990, 0), (deirdre.currentHP, deirdre.currentST));
        Assert.NotNull(GameObject.Find("GuardbreakEffect(Clone)"));
        // The guard break holds for 88 more frames and ends on the 89th, leaving 50 stamina.
        Step(88);
        Assert.True(deirdre.isInGuardbreak);
        Step();
        Assert.True(!deirdre.isInGuardbreak && deirdre.canMove);
        Assert.Equal(50, deirdre.currentST);
    }

    [Fact]
    public void InTheOpponentsGuardRangeHoldingAwayStandsStillToBlock()
    {
        Start();
        // A plain GuardRange (not a projectile's) on Nora. It is built inactive, configured, then
        // activated.
        var range = BattleScene.N(nora.gameObject, "GuardRange", false);
        range.AddComponent<GuardRange>();
        range.SetActive(true);
        Touch(range.transform, nora);
        Touch(range.transform, deirdre);
        // Contact with the owner's own hurtbox is ignored; only Deirdre enters the range.
        Assert.True(deirdre.isInGuardRange && !nora.isInGuardRange);
        Hold(deirdre, 1);
        Step();
        // Inside the range, holding away stands still to block instead of walking back.
        Assert.Equal(new Vector2(0, 0), deirdre._rigidbody.velocity);
        // Once the range is left, the same hold walks back at 7.
        range.SendMessage("OnTriggerExit2D", Hurtbox(deirdre));
        Step();
        Assert.Equal(new Vector2(7, 0), deirdre._rigidbody.velocity);
    }
}

public class ParryAndGrabTests : FighterTest
{
    [Fact]
    public void AParryFreezesTheFightAndOnlyAPerfectOneInTheFirstFramesRefundsStamina()
    {
        Start();
        // perfect parries on the press frame; the other case waits 4 frames before the hit.
        // Stamina is reset to 50 each round.
        foreach (var perfect in new[] { true, false })
        {
            deirdre.currentST = 50;
            Press(deirdre, "P");
            Assert.True(deirdre.isParrying);
            if (!perfect) Step(4);
            Hit<Hitbox>(nora, deirdre, h => h.damage = 100);
            // A parried hit deals no damage, ends the parry state and freezes time.
            Assert.True(deirdre.parryConnected && !deirdre.isParrying && !deirdre.isInHitStun);
            Assert.Equal((1000, perfect ? 60 : 50, 0f), (deirdre.currentHP, deirdre.currentST, Time.timeScale));
            // Perfect: +10 stamina (60), 7 frames connected and a 12-frame freeze. Late: no
            // refund, 10 frames and a 6-frame freeze. Only a perfect parry turns the attacker's
            // sprite green channel to 0.
            Assert.Equal((perfect ? 7 : 10, perfect ? 12 : 6), (deirdre.parryTimeConnectedLeft, bm.parryTimeLeft));
            Assert.Equal(perfect, nora.GetComponent<SpriteRenderer>().color.g == 0);
            // Steps exactly the remaining freeze. Time is then back to 1, and the parry is usable
            // again within 30 frames.
            Step(bm.parryTimeLeft);
            Assert.Equal(1f, Time.timeScale);
            Step(30);
            Assert.True(deirdre.canParry && !deirdre.parryConnected);
        }
    }

    [Fact]
    public void TwoButtonsGrabAndTheHeldDirectionPicksTheThrowOnEitherSide()
    {
        Start();
        foreach (var (grabber, grabbed) in new (_Character, _Character)[] { (nora, deirdre), (deirdre, nora) })
        {
            int facing = (int)grabber.transform.localScale.x, hp = grabbed.currentHP;
            // Child 4 holds the throw positions: 0 forward and 1 backward, each with a Position
            // child. They are placed 1.5 units in front of and behind the grabber.
            grabber.transform.GetChild(4).GetChild(0).GetChild(0).localPosition = new Vector3(1.5f, 0, 0);
            grabber.transform.GetChild(4).GetChild(1).GetChild(0).localPosition = new Vector3(-1.5f, 0, 0);
            // The grabbed fighter holds a crouching block away from the grabber. The grab connects
            // anyway.
            Hold(grabbed, facing, -1);
            foreach (var (x, throwName) in new[] { (-1, "BackwardThrow"), (1, "ForwardThrow") })
            {
                Press(grabber, "AB");
                Step();
                Assert.Equal("Grab", grabber.currentAttackName);
                Hit<Hitbox>(grabber, grabbed, h => h.attackType = AttackType.Grab);
                Assert.True(grabbed.isBeingGrabbed && !grabbed.isControllable && grabber.grabConnected);
                // x * facing turns -1 into backward and 1 into forward whichever way the grabber
                // faces. The throw is chosen 5 frames later.
                Hold(grabber, x * facing);
                Step(5);
                Assert.Equal(throwName, grabber.currentAttackName);
                Step();
                // Worked number: the grabbed fighter is moved to grabber x + 1.5 × x × facing, for
                // example 1.5 units behind a right-facing grabber on a backward throw.
                Assert.Equal(grabber.transform.position.x + 1.5f * x * facing, grabbed.transform.position.x, 4);
                Hit<HitboxThrow>(grabber, grabbed, h => (h.damage, h.isFinalHit, h.attackType) = (100, true, AttackType.Unblockable));
                Assert.True(!grabbed.isBeingGrabbed && grabbed.isInHitStun);
                Hold(grabber, 0);
                Step(60);
            }
            // Two throws of 100 each on this side: HP minus 200.
            Assert.Equal(hp - 200, grabbed.currentHP);
            Hold(grabbed, 0);
            Step(4);
        }
        Assert.Empty(errors);
    }

    [Fact]
    public void TheGrabbedFighterTechsWithTwoButtonsInTheWindow()
    {
        Start();
        Press(nora, "BC");
        Step();
        Hit<Hitbox>(nora, deirdre, h => h.attackType = AttackType.Grab);
        // The tech comes 2 frames after the grab connects, with a two-button press of A and C.
        Step(2);
        Press(deirdre, "AC");
        Step();
        Assert.True(!deirdre.isBeingGrabbed && deirdre.grabTechCooldownLeft > 0);
        Assert.Equal(0, deirdre.grabTechTimeLeft);
        Step(10);
        Assert.True(deirdre.isControllable && nora.isControllable);
        // A tech takes no damage and clears the grabber's attack: frame data -1 and an empty name.
        Assert.Equal((1000, -1, ""), (deirdre.currentHP, nora.currentFrameData, nora.currentAttackName));
    }
}

public class ProjectileTests : FighterTest
{
    /// <summary>
    /// Back plus C, then the 5 frames that Creation sets. Each fireball hitbox is tagged Projectile
    /// and is a child of the projectile root, so the parent is the fireball itself.
    /// </summary>
    static GameObject Fireball(Nora n)
    {
        Hold(n, -n.transform.localScale.x);
        Press(n, "C");
        Step(5);
        Hold(n, 0);
        return GameObject.FindGameObjectsWithTag("Projectile").Last().transform.parent.gameObject;
    }

    [Fact]
    public void TheFireballWaitsThenFliesUntilItExpiresOrHits()
    {
        Start(Creation);
        var fireball = Fireball(nora);
        // The fireball spawns at x -1.5 facing right and marks Nora's fireball as on screen.
        Assert.Equal((-1.5f, 1f), (fireball.transform.position.x, fireball.transform.localScale.x));
        Assert.True(nora.fireballOnScreen);
        Step();
        // For its animation0Duration of 2 frames it stays still with Phase2 set, then moves at its
        // speed of 10.
        Assert.Equal(new Vector2(0, 0), fireball.GetComponent<Rigidbody2D>().velocity);
        Assert.True(fireball.GetComponent<Animator>().GetBool("Phase2"));
        Step();
        Assert.Equal(new Vector2(10, 0), fireball.GetComponent<Rigidbody2D>().velocity);
        // maxDuration is 5. The test expects the fireball alive after 300 stepped frames and gone,
        // with the flag cleared, 3 frames later.
        Step(298);
        Assert.True(nora.fireballOnScreen);
        Step(3);
        Assert.True(GameObject.Find("Fireball(Clone)") == null && !nora.fireballOnScreen);

        fireball = Fireball(nora);
        // A hit on Deirdre deals 100 (1000 → 900), and the fireball is destroyed on the next
        // frame.
        Touch(fireball.transform.GetChild(0), deirdre);
        Assert.True(deirdre.isInHitStun);
        Assert.Equal(900, deirdre.currentHP);
        Step();
        Assert.True(GameObject.Find("Fireball(Clone)") == null && !nora.fireballOnScreen);
        Assert.Empty(errors);
    }

    [Fact]
    public void TwoProjectilesClashAndTheOneWithHPLeftFliesOn()
    {
        Start(Creation, "Nora");
        var p2 = (Nora)bm.P2;
        var mine = Fireball(nora);
        var theirs = Fireball(p2);
        // Nora's fireballs start with HP 1. Giving p2's 150 lets it survive a clash.
        theirs.GetComponent<Fireball>().HP = 150;
        // Set beforehand so that the test can check the clash clears it.
        p2.isInGuardRange = true;
        // Each hitbox is sent the other's collider, as physics would send both enter messages.
        mine.transform.GetChild(0).gameObject.SendMessage("OnTriggerEnter2D", theirs.transform.GetChild(0).GetComponent<Collider2D>());
        theirs.transform.GetChild(0).gameObject.SendMessage("OnTriggerEnter2D", mine.transform.GetChild(0).GetComponent<Collider2D>());
        Step();
        // The surviving fireball loses 100 HP in the clash: 150 → 50. The other is destroyed, and
        // only p2 still has a fireball on screen.
        Assert.Equal(50, theirs.GetComponent<Fireball>().HP);
        Assert.True(GameObject.Find("Fireball(Clone)") == theirs && p2.fireballOnScreen && !nora.fireballOnScreen);
        Assert.False(p2.isInGuardRange);
    }

    [Fact]
    public void TheSuperFreezesTheFightAndFiresABeamThatHitsWithoutBreaking()
    {
        Start();
        nora.currentSuper = 40;
        // With 40 meter, A plus F starts nothing and spends nothing.
        Press(nora, "AF");
        Step(6);
        Assert.Equal(("", 40), (nora.currentAttackName, nora.currentSuper));

        nora.currentSuper = 100;
        Press(nora, "AF");
        Step();
        // With 100 meter the super starts, spends 50, freezes time, darkens the scene, flashes
        // Nora's portrait and locks the super for both fighters.
        Assert.Equal(("SuperFireball", 50, 0f), (nora.currentAttackName, nora.currentSuper, Time.timeScale));
        Assert.True(bm.superAnimator.GetBool("Darken") && nora.superFlashAnimator.GetBool("Nora") && !nora.canUseSuper && !deirdre.canUseSuper);
        var beam = GameObject.Find("Superbeam(Clone)");
        Assert.Equal(new Vector3(9, 0.25f, -1), beam.transform.position);
        // The freeze lasts 13 frames, after which Nora's super is available again.
        Step(13);
        Assert.True(Time.timeScale == 1 && nora.canUseSuper);
        int meter = deirdre.currentSuper;
        // The beam has two SuperbeamHitbox children. Worked numbers: 100 from the first, then 100
        // × 0.9 = 90 from the second, so 1000 → 810. isSuper hits give Deirdre no meter.
        Touch(beam.transform.GetChild(0), deirdre);
        Touch(beam.transform.GetChild(1), deirdre);
        Step();
        Assert.Equal((810, meter), (deirdre.currentHP, deirdre.currentSuper));
        // The beam is not destroyed by hitting, and it is gone within 60 frames (maxDuration 60).
        Assert.Same(beam, GameObject.Find("Superbeam(Clone)"));
        Step(60);
        Assert.Null(GameObject.Find("Superbeam(Clone)"));
        Assert.Empty(errors);
    }
}

public class DeirdreAndBurstTests : FighterTest
{
    [Fact]
    public void Her2AHitInACornerComboPushesHerOutEachStep()
    {
        // Without hit cancels, her hit-cancel trigger stays set until the 2A ends.
        Start(c => c.canHitCancel = !(c is Deirdre));
        (nora.transform.position, deirdre.transform.position) = (new Vector3(-13, 0, 0), new Vector3(-12.5f, 0, 0));
        // Nora is in the left corner at -13 with Deirdre 0.5 away. Deirdre crouches before
        // pressing A, so the normal is 2A.
        Hold(deirdre, 0, -1);
        Step(4);
        Press(deirdre, "A");
        Step();
        Assert.Equal("2A", deirdre.currentAttackName);
        Hit<Hitbox>(deirdre, nora, h => h.canHitCancel = true);
        Step(8);
        // After the hit, 2A pushes her out of the corner at 2: x is -12.25 after 8 frames and
        // -11.5 three frames later.
        Assert.Equal(new Vector2(2, 0), deirdre._rigidbody.velocity);
        Assert.Equal(-12.25f, deirdre.transform.position.x);
        Step(3);
        Assert.Equal(-11.5f, deirdre.transform.position.x);
    }

    [Fact]
    public void A2StartedInAComboInTheLeftCornerPushesEitherFighterOut()
    {
        Start();
        foreach (var (jabber, other) in new (_Character, _Character)[] { (deirdre, nora), (nora, deirdre) })
        {
            (other.transform.position, jabber.transform.position) = (new Vector3(-13, 0, 0), new Vector3(-12.5f, 3, 0));
            Step(2);
            // Landing turns the jabber to face left (-1).
            Air(jabber, 0); // landing turns her to face the other
            Hold(jabber, 0, -1);
            Step(8);
            Hit<Hitbox>(jabber, other);
            Step(8);
            Press(jabber, "A");
            Step();
            // Started in a combo, 2A faces the corner (-1) but moves at +3, out of the corner.
            Assert.Equal(("2A", -1f, 3f), (jabber.currentAttackName, jabber.transform.localScale.x, jabber._rigidbody.velocity.x));
            Hold(jabber, 0);
            Step(60);
        }
    }

    [Fact]
    public void HerFunctionLaunchesAndTwoButtonsGrabThroughTheDefaultChecker()
    {
        Start();
        Press(deirdre, "F");
        Step();
        // Deirdre's neutral F is the Launcher, costing 10 MP, and it sets the special darken.
        Assert.Equal(("Launcher", 90), (deirdre.currentAttackName, deirdre.currentMP));
        Assert.True(bm.specialAnimator.GetBool("Darken"));
        Step(25);
        Press(deirdre, "BC");
        Step();
        Assert.Equal("Grab", deirdre.currentAttackName);
    }

    [Fact]
    public void FunctionAndDashWithAFullMeterBurstsTheOpponentAwayAndTheMeterRefills()
    {
        Start();
        // F plus D with a full meter bursts. The burst empties the meter to 1 and zeroes gravity.
        Press(nora, "FD");
        Step();
        Assert.True(nora.isInBurst && !nora.isControllable && !nora.isDashing);
        Assert.Equal((1, 0f), (nora.currentBurst, nora._rigidbody.gravityScale));
        var burst = GameObject.Find("Burst(Clone)");
        // The burst spawns at Nora's x (-3), one unit in front on z.
        Assert.Equal(new Vector3(-3, 0, -1), burst.transform.position);
        // Its hitbox ignores the owner and deals 50 to Deirdre (1000 → 950) with knockdown level
        // 1.
        Touch(burst.transform.GetChild(0), nora);
        Touch(burst.transform.GetChild(0), deirdre);
        Assert.Equal((1000, 950), (nora.currentHP, deirdre.currentHP));
        Assert.True(deirdre.knockdownLevel == 1 && deirdre.isInHitStun);
        Assert.NotNull(GameObject.Find("HitEffect(Clone)"));
        Step(40);
        Assert.Null(GameObject.Find("Burst(Clone)"));
        Assert.True(!nora.isInBurst && nora.isControllable);
        // With the meter not refilled, a second F plus D does nothing.
        Press(nora, "FD");
        Step();
        Assert.False(nora.isInBurst);
        // UI child 1 is P1's; its meter's slider reaches 3600 and sets Full once currentBurst
        // refills within 3600 frames.
        var meter = GameObject.Find("UI").transform.GetChild(1).GetChild(1).GetChild(3);
        Assert.True(PlayerLoop.RunUntil(() => nora.currentBurst == nora.maxBurst, 3600));
        Assert.True(meter.GetComponent<Animator>().GetBool("Full"));
        Assert.Equal(3600, meter.GetComponent<UnityEngine.UI.Slider>().value);
        Assert.Empty(errors);
    }
}

public class KnockdownAndWallTests : FighterTest
{
    [Fact]
    public void AKnockdownHitKnocksDownOnTheGroundOrOnLandingAndTheFighterGetsUp()
    {
        Start();
        // Level 2 knocks down at once, turns off the grounded solid collider and lasts 60 frames.
        Hit<Hitbox>(nora, deirdre, h => h.knockdownLevel = 2);
        Assert.True(deirdre.isInKnockdown && !deirdre.solidColliderGrounded.activeSelf);
        Assert.Equal(60, deirdre.knockdownTimeLeft);
        // Knockdown ends within 90 frames and is followed by a 12-frame get-up recovery, with the
        // collider back on.
        Assert.True(PlayerLoop.RunUntil(() => !deirdre.isInKnockdown, 90));
        Assert.True(deirdre.isInKnockdownRecovery && deirdre.solidColliderGrounded.activeSelf && !deirdre.canMove);
        Step(12);
        Assert.True(!deirdre.isInKnockdownRecovery && deirdre.canMove && deirdre.canUse5A);

        // Level 1 with upward knockback launches instead. Mass 10 is the same value a jump sets.
        Hit<Hitbox>(nora, deirdre, h => (h.knockdownLevel, h.vKnockbackAir, h.vKnockback) = (1, 10, 10));
        Assert.True(!deirdre.isInKnockdown && !deirdre.isControllable);
        Assert.Equal(10, deirdre._rigidbody.mass);
        Air(deirdre, 3);
        Step(10);
        // Landing after the launch knocks down for 30 frames and restores mass 1.
        Air(deirdre, 0);
        Step();
        Assert.True(deirdre.isInKnockdown);
        Assert.Equal((30f, 1f), (deirdre.knockdownTimeLeft, deirdre._rigidbody.mass));
    }

    [Fact]
    public void AWallBounceHitBouncesOffTheWallOnceAndAWallSplatHoldsTheFighterThere()
    {
        Start();
        var wall = new GameObject("Wall").AddComponent<WallBounceCollider>();
        (wall.wallBounceVelocityX, wall.wallBounceVelocityY) = (-10, 20);
        Hit<Hitbox>(nora, deirdre, h => (h.causesWallBounce, h.vKnockback) = (true, 5));
        wall.gameObject.SendMessage("OnTriggerStay2D", Hurtbox(deirdre));
        // The second stay message is ignored: the bounce count stays 1. The expected velocity (-1,
        // 2) is a tenth of the wall's (-10, 20).
        wall.gameObject.SendMessage("OnTriggerStay2D", Hurtbox(deirdre));
        Assert.Equal((1, 1f), (deirdre.currentWallBounceCount, deirdre.transform.localScale.x));
        Assert.Equal(new Vector2(-1, 2), deirdre._rigidbody.velocity);
        Step(40);
        // Forty frames later she faces -1, back toward Nora.
        Assert.Equal(-1, deirdre.transform.localScale.x);

        // A wall splat holds her at y 1 with no gravity and no velocity.
        Hit<Hitbox>(nora, deirdre, h => h.causesWallSplat = true);
        wall.gameObject.SendMessage("OnTriggerStay2D", Hurtbox(deirdre));
        Assert.True(deirdre.isInWallSplat);
        Assert.Equal((1f, 0f, 1), (deirdre.transform.position.y, deirdre._rigidbody.gravityScale, deirdre.currentWallSplatCount));
        Assert.Equal(new Vector2(0, 0), deirdre._rigidbody.velocity);
    }
}

public class MeterAndItemTests : FighterTest
{
    /// <summary>
    /// UI child 1 is P1's and child 2 is P2's, as the tests below use them. Child 1 of that holds
    /// the bars.
    /// </summary>
    static Transform Bars(int player) => GameObject.Find("UI").transform.GetChild(player).GetChild(1);

    [Fact]
    public void StaminaAndMagicRegenerateAfterTheirCooldownsAndSuperMeterFillsItsBars()
    {
        // gm is made first so that p1Meter = 295 is used when the battle starts.
        gm = NewGameManager();
        gm.p1Meter = 295;
        Start();
        var superbar = GameObject.Find("UI2").transform.GetChild(0).GetChild(0);
        // Worked numbers: the super bar is five sliders of 100, so 295 reads 100, 100, 95, 0, 0
        // with "2" full bars.
        Assert.Equal(new[] { 100f, 100f, 95f, 0f, 0f }, Enumerable.Range(0, 5).Select(i => superbar.GetChild(0).GetChild(i).GetComponent<UnityEngine.UI.Slider>().value));
        Assert.Equal("2", superbar.GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
        Hit<Hitbox>(nora, deirdre, h => h.damage = 50);
        // A 50-damage hit gives 5 meter, 295 → 300. That shows "3" and turns on child 2.
        Assert.Equal((300, "3", true), (nora.currentSuper, superbar.GetChild(1).GetComponent<UnityEngine.UI.Text>().text, superbar.GetChild(2).gameObject.activeSelf));
        Step(60);

        Press(nora, "D");
        Press(deirdre, "F");
        Step();
        // The dash costs 5 stamina and Deirdre's Launcher 10 MP. Neither regenerates for the next
        // 50 frames.
        Assert.Equal((95, 90), (nora.currentST, deirdre.currentMP));
        Step(50);
        Assert.Equal((95, 90), (nora.currentST, deirdre.currentMP));
        Step(15);
        // By 15 frames later stamina is back to its full 100 and MP has climbed to 94, which P2's
        // MP text shows.
        Assert.Equal((100, 94), (nora.currentST, deirdre.currentMP));
        Assert.Equal("94", Bars(2).GetChild(2).GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void TheHPAfterfillWaitsThenDrainsBehindTheHPBar()
    {
        Start();
        var afterfill = Bars(2).GetChild(0).GetChild(0).GetComponent<BattleSceneAfterfill>();
        (afterfill.sliderChangeLagMax, afterfill.sliderDiminishRate) = (5, 30);
        Hit<Hitbox>(nora, deirdre, h => h.damage = 100);
        // The HP bar drops to 900 at once while the afterfill still shows 1000.
        Assert.Equal((900f, 1000f), (Bars(2).GetChild(0).GetComponent<UnityEngine.UI.Slider>().value, afterfill.slider.value));
        Step(5);
        Assert.Equal(1000, afterfill.slider.value);
        Step(4);
        // The afterfill holds 1000 for 5 frames and reaches 900 within 4 more.
        Assert.Equal((900f, 900), (afterfill.slider.value, afterfill.currentSliderValue));
    }

    [Fact]
    public void ParryWithAButtonDrinksThatSlotsPotionAndEmptiesItsIcon()
    {
        // Items are added before the fighters spawn: Crimson fills slot 0 and Azure slot 1, and
        // the slot icons show them.
        Start(scene: b => b.itemSelectP1Items.AddRange(new[] { "Crimson Potion", "Azure Potion" }));
        var icons = GameObject.Find("UI2").transform.GetChild(0).GetChild(0).GetChild(3);
        Assert.True(icons.GetChild(1).GetComponent<Animator>().GetBool("Azure Potion") && icons.GetChild(1).GetComponent<Animator>().GetBool("hasSingleUseItem"));
        Hit<Hitbox>(deirdre, nora, h => h.damage = 700);
        Step(40);
        Press(nora, "F");
        // 700 damage leaves 300 HP and the Launcher leaves 90 MP, so both potions have something
        // to restore.
        Step(25);
        Assert.Equal((300, 90), (nora.currentHP, nora.currentMP));
        Press(nora, "A");
        Press(nora, "P");
        // A then P in the same frame drinks slot 0: HP 300 → 800, attack "Item", no parry, and
        // slot 0's icon empties.
        Assert.Equal((800, "Item", false), (nora.currentHP, nora.currentAttackName, nora.isParrying));
        Assert.False(icons.GetChild(0).GetComponent<Animator>().GetBool("hasSingleUseItem"));
        Assert.NotNull(GameObject.Find("ItemUseEffect(Clone)"));
        // The item effect lasts 30 frames, present after 29 and gone on the 30th.
        Step(29);
        Assert.NotNull(GameObject.Find("ItemUseEffect(Clone)"));
        Step();
        Assert.Null(GameObject.Find("ItemUseEffect(Clone)"));
        Step();
        Press(nora, "B");
        Press(nora, "P");
        // B then P drinks slot 1's Azure Potion and brings MP to 100.
        Assert.Equal(100, nora.currentMP);
        Step(31);
        Press(nora, "A");
        Press(nora, "P");
        // Slot 0 is empty, so A then P starts nothing and HP stays 800.
        Assert.Equal(("", 800), (nora.currentAttackName, nora.currentHP));
        Assert.Empty(errors);
    }

    [Fact]
    public void InTrainingTheTrainingFightersHPRegenerates()
    {
        gm = NewGameManager();
        // trainingSelect gives P1 the training Nora prefab, which has isTraining set.
        gm.trainingSelect = true;
        Start();
        Assert.True(nora.isTraining);
        Hit<Hitbox>(deirdre, nora, h => h.damage = 100);
        Step(20);
        Assert.Equal(900, nora.currentHP);
        Step(10);
        // HP stays 900 for 20 frames, then regenerates, rising into 901–910 by frame 30.
        Assert.InRange(nora.currentHP, 901, 910);
    }
}

public class EffectTests : FighterTest
{
    [Fact]
    public void EffectsFaceTheRightWayAndDestroyThemselvesAfterTheirDurations()
    {
        Start();
        // The hit effect appears at x 4.5 facing 1, keeps the hitbox's 30° rotation, and lasts its
        // 10 frames.
        Hit<Hitbox>(nora, deirdre, h => h.rotation = 30);
        var hit = GameObject.Find("HitEffect(Clone)").transform;
        Assert.Equal((4.5f, 1f, 30f), (hit.position.x, hit.localScale.x, hit.eulerAngles.z));
        Step(10);
        Assert.NotNull(GameObject.Find("HitEffect(Clone)"));
        Step();
        Assert.Null(GameObject.Find("HitEffect(Clone)"));
        // Nora holds back for 30 frames so that Deirdre's mid is blocked.
        Hold(nora, -1);
        Step(30);
        Hit<Hitbox>(deirdre, nora, h => h.attackType = AttackType.Mid);
        var block = GameObject.Find("BlockEffect(Clone)").transform;
        // The block effect appears at x -2.75 facing Nora's way (1) and is gone after 10 frames.
        Assert.Equal((-2.75f, 1f), (block.position.x, block.localScale.x));
        Step(10);
        Assert.NotNull(GameObject.Find("BlockEffect(Clone)"));
        Step();
        Assert.Null(GameObject.Find("BlockEffect(Clone)"));

        // Back is still held, so D is a back dash. Its dust faces -1 and is gone within 40 frames.
        Press(nora, "D");
        Step(4);
        Assert.Equal(-1, GameObject.Find("Dust(Clone)").transform.localScale.x);
        Step(40);
        Assert.Null(GameObject.Find("Dust(Clone)"));
    }

    [Fact]
    public void TheShadowGrowsWhileCrouchingAndHidesWithItsFighter()
    {
        Start();
        var shadow = nora.transform.GetChild(0).GetComponent<Animator>();
        Step();
        Assert.Equal(0, shadow.GetInteger("ShadowSize"));
        Hold(nora, 0, -1);
        Step(2);
        // Two frames of crouching raise ShadowSize from 0 to 1.
        Assert.Equal(1, shadow.GetInteger("ShadowSize"));
        // BecomeInvisible sets alpha 0 on both the fighter's and the shadow's sprites.
        nora.BecomeInvisible();
        Assert.Equal(0, shadow.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(0, nora.GetComponent<SpriteRenderer>().color.a);
    }
}
