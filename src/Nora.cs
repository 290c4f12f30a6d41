/*
 * A fighting-game character built on _Character whose specials run frame by frame in FixedUpdate,
 * keyed on currentAttackName. Timings compare currentFrameData, which FrameCheck counts down,
 * against a move total minus an offset. InputChecker picks one move per call in a fixed priority.
 * Each move sets its attack properties, locks attacks through ToggleAttackUsability and spends MP,
 * and HitCancel reopens follow-ups after a connect. Shoryu and FlipKick keep attacks locked past
 * their last frame; landing, through JumpRecovery, or the flip kick's own states restore them via
 * shoryuLandCheck and flipKickEndCheck.
 */
using UnityEngine;
public class Nora : _Character
{
    [Header ("Nora")]
    public bool backThrowPositionCheck;

    public GameObject fireball;
    public GameObject superFireball;

    [Header ("Unique Inputs")]
    public bool canUse6B;

    public bool canUseJ2C;
    
    public bool canUseFireball;

    public bool canUseShoryu;
    public bool canUseTatsu;
    public bool canUseFlipKick;

    public bool canUseSuperFireball;


    [Header ("Unique Frame data")]
    public int total6BFrames;

    [Space (10f)] public int totalJ2CFrames;
    public int J2CDiveFrame;
    public int J2CXVelocity;
    public int J2CYVelocity;

    /// <summary>
    /// C2TimeLeft is loaded from C2TimeMax at the begin frame. It then counts down one per physics
    /// step while the dash runs at C2Speed.
    /// </summary>
    [Space (10f)] public int C2BeginFrame;
    public float C2Speed;
    public float C2TimeMax;
    public float C2TimeLeft;

    /// <summary>
    /// Set when a fireball is spawned. InputChecker refuses another Fireball while it is true.
    /// </summary>
    [Space (10f)] public bool fireballOnScreen = false;
    public int totalFireballFrames;
    public int fireballCreationFrame;

    [Space (10f)] public int totalShoryuFrames;
    public int shoryuJumpFrame;
    public int shoryuXVelocity;
    public int shoryuYVelocity;
    /// <summary>
    /// Set when the Shoryu's frames run out. JumpRecovery then restores default attack usability on
    /// landing and clears it.
    /// </summary>
    public bool shoryuLandCheck = false;

    [Space (10f)] public int totalTatsuFrames;
    public int tatsuBeginFrame;
    public float tatsuSpeed;
    public float tatsuTimeMax;
    public float tatsuTimeLeft;

    /// <summary>
    /// Flip kick phase, mirrored to the animator's FlipKickState: 0 launch, 1 connect pause, 2
    /// rebound without follow-up, 3 follow-up rise, 4 drop, 5 landing recovery. -1 is sent to the
    /// animator when the move ends.
    /// </summary>
    [Space (10f)] public int flipKickState;
    public int totalFlipKickFrames;
    public int flipKickJumpFrame;

    public int flipKickXVelocity0;
    public int flipKickYVelocity0;

    public int flipKickXVelocity2;
    public int flipKickYVelocity2;
    /// <summary>
    /// Stays true during the connect pause, so a still-set hitCancelTrigger cannot restart the
    /// pause.
    /// </summary>
    public bool flipKickConnectPause;
    public int flipKickConnectTimeMax;
    public int flipKickConnectTimeLeft;

    /// <summary>
    /// Set once the flip kick leaves the ground. It keeps the flip kick branch of FixedUpdate
    /// running after currentAttackName is cleared. It also keeps canParry false in FrameCheck, and
    /// it is the value DefendCheck returns when blocking.
    /// </summary>
    public bool flipKickEndCheck = false;

    /// <summary>
    /// Phase 3 rises at this velocity for flipkickState3TimeMax steps before phase 4 drops her.
    /// </summary>
    [Space (5f)] public int flipKickXVelocity3;
    public int flipKickYVelocity3;
    public int flipkickState3TimeMax;
    public int flipkickState3TimeLeft;


    /// <summary>
    /// Landing recovery for phase 5, counted down once per physics step.
    /// </summary>
    [Space (5f)] public int flipkickFollowUpRecoveryMax;
    public int flipkickFollowUpRecoveryLeft;


    [Space (10f)] public int totalSuperFireballFrames;
    public int superFireballCreationFrame;

    public override void FixedUpdate()
    {
        // The base step runs first, so the move logic below sees this step's grounded state and
        // frame count.
        base.FixedUpdate();

        //Nora's 5A
        if (currentAttackName == "5A")
        {
            // Opens the 5AA follow-up cancelable5AFrame frames into 5A and closes it again at
            // uncancelable5AFrame.
            if (currentFrameData == total5AFrames - cancelable5AFrame)
            {
                canUse5AA = true;
            }
            else if (currentFrameData == total5AFrames - uncancelable5AFrame)
            {
                canUse5AA = false;
            }
        }

        if (currentAttackName == "2A")
        {
            // While a 2A hit-cancel is pending in a combo near a corner, each step pushes her back
            // at 2 units per second and shifts her 0.25 units away from her facing.
            if (hitCancelTrigger && currentCombo > 0 && CornerCheck(2f))
            {
                print("A2 Corner check");
                _rigidbody.velocity = new Vector2(-2f * _transform.localScale.x, 0f);
                _transform.position = new Vector2(_transform.position.x - .25f * _transform.localScale.x, _transform.position.y);
            }
        }

        if (currentAttackName == "JA")
        {
            // Air normals end on touch-down: mass is restored for the ground and the attack is
            // cancelled instead of playing out its frames.
            if (isGrounded)
            {
                UpdateMass(true);
                CancelAttack();
            }
        }
        
        if (currentAttackName == "JB")
        {
            if (isGrounded)
            {
                UpdateMass(true);
                CancelAttack();
            }
        }

        if (currentAttackName == "2C")
        {
            // The dash timer loads at the begin frame. While it is positive, she moves flat at
            // C2Speed in her facing direction with no vertical speed.
            if (currentFrameData == total2CFrames - C2BeginFrame)
            {
                C2TimeLeft = C2TimeMax;
            }
            if (C2TimeLeft > 0)
            {
                _rigidbody.velocity = new Vector2(_transform.localScale.x * C2Speed, 0f);
                C2TimeLeft--;
            }
            else if (C2TimeLeft == 1 && rollBox.collisionCheck)
            {
                _transform.position = new Vector2(otherPlayerTransform.position.x - (_transform.localScale.x * 1f), _transform.position.y); 
            }
        }
        
        if (currentAttackName == "JC")
        {
            if (isGrounded)
            {
                UpdateMass(true);
                CancelAttack();
            }
        }

        if (currentAttackName == "J2C")
        {
            // At the dive frame the velocity is overwritten with the dive vector, scaled by facing
            // on x.
            if (currentFrameData == totalJ2CFrames - J2CDiveFrame)
            {
                _rigidbody.velocity = new Vector2(_transform.localScale.x * J2CXVelocity, J2CYVelocity);
            }

            if (isGrounded)
            {
                UpdateMass(true);
                CancelAttack();
            }
        }

        //Nora's fireball
        if (currentAttackName == "Fireball")
        {
            if (currentFrameData == totalFireballFrames - fireballCreationFrame)
            { 
                // The spawn x is 1.5 units ahead of her facing, since -1.5 × scale × -1 equals 1.5
                // × scale: facing right at x 3 gives 4.5, and facing left gives 1.5. The z value
                // of -1 places it in front.
                GameObject fireBallInstance = Instantiate(fireball, new Vector3(_transform.position.x + ((-1.5f * _transform.localScale.x) * -1), _transform.position.y, -1), Quaternion.identity);
                fireBallInstance.GetComponent<Fireball>().ChangeStats(playerNumber, bm, 0, (int)_transform.localScale.x, 0);
                fireballOnScreen = true;
            }
            else if (currentFrameData == totalFireballFrames - fireballCreationFrame - 5)
            {    
                canUseFireball = true;
                canUseShoryu = true;
                canUseTatsu = true;
                canUseFlipKick = false;
            }
        }

        //Nora's shoryu
        if (currentAttackName == "Shoryu")
        {
            if (currentFrameData == totalShoryuFrames - shoryuJumpFrame)
            { 
                print(playerNumber.ToString() + " do Shoryu");
                // Mass is multiplied by 10 for the jump; JumpRecovery sets it back to
                // originalMass. Resetting currentAirActions to 0 gives her a fresh count of air
                // actions.
                _rigidbody.mass*=10;
                _rigidbody.velocity = new Vector2(_transform.localScale.x * shoryuXVelocity, shoryuYVelocity);
                canMove = false;
                isCrouching = false;
                _animator.SetBool("isCrouching", false);
                currentAirActions = 0;
            }

            // While the hit-cancel window is open, J2C can cancel the rise. When the frames run
            // out, every attack is locked and shoryuLandCheck defers the unlock to landing, since
            // FrameCheck skips the unlock for Shoryu.
            if (hitCancelLeft > 0)
            {
                canUseJ2C = true;
            }
            else if (currentFrameData == 0)
            {
                _animator.SetBool("ShoryuActive", false);
                ToggleAttackUsability(false, false);
                shoryuLandCheck = true;
            }
        }


        //Nora's tatsu
        if (currentAttackName == "Tatsu")
        {
            //Sounds bad to say it this way but when it's X, Nora's facing Right
            if (tatsuTimeLeft > 0)
            {
                // Past 14.5 units from the centre in either direction she is held in place instead
                // of moved. The grounded solid collider is switched off each active step, and the
                // final step stops her and restores both gravity and the collider.
                if (_transform.position.x >= 14.5 || _transform.position.x <= -14.5)
                {
                    _rigidbody.velocity = new Vector2(0f, 0f);
                }
                else
                {
                    _rigidbody.velocity = new Vector2(_transform.localScale.x * tatsuSpeed, 0f);
                }
                tatsuTimeLeft--;
                print(tatsuTimeLeft);
                solidColliderGrounded.SetActive(false);
                if (tatsuTimeLeft == 0)
                {
                    _rigidbody.velocity = new Vector2(0f, 0f);
                    UpdateGravityScale(true);
                    solidColliderGrounded.SetActive(true);
                }
            }
            // This check comes after the movement block, so the timer loaded here first moves her
            // on the next physics step. Gravity stays off until the timer reaches zero.
            if (currentFrameData == totalTatsuFrames - tatsuBeginFrame)
            {
                tatsuTimeLeft = tatsuTimeMax;
                UpdateGravityScale(false);
            }
        }

        // The follow-up phases 3 to 5 run here and take priority over the FlipKick branch below,
        // which stops running once phase 3 begins.
        if (flipKickState >= 3)
        {
            if (flipKickState == 3)
            {
                // After the rise timer ends, she is sent straight down at 35 units per second.
                flipkickState3TimeLeft--;
                if (flipkickState3TimeLeft <= 0)
                {
                    _animator.SetInteger("FlipKickState", 4);
                    flipKickState = 4; 
                    _rigidbody.velocity = new Vector2(0f, 0f);
                    _rigidbody.velocity = new Vector2(0f, -35f);
                }
            }
            else if (flipKickState == 4)
            {
                // Phase 4 waits only for the ground. Landing starts the phase 5 recovery with
                // movement locked.
                if (isGrounded)
                {
                    _animator.SetInteger("FlipKickState", 5);
                    flipKickState = 5;
                    canMove = false;

                    flipkickFollowUpRecoveryLeft = flipkickFollowUpRecoveryMax;
                }
            }
            else if (flipKickState == 5)
            {
                // When recovery runs out, attacks return to defaults, jump, move and parry reopen,
                // and the flip kick state resets.
                flipkickFollowUpRecoveryLeft--;
                if (flipkickFollowUpRecoveryLeft <= 0)
                {
                    print("Flipkick follow up end");
                    ToggleAttackUsability(false, true);
                    
                    flipKickEndCheck = false;
                    canJump = true;
                    canMove = true;
                    canParry = true;
                    _animator.SetInteger("FlipKickState", -1);
                    flipKickState = 0;
                }
            }
        }
        else if (currentAttackName == "FlipKick" || flipKickEndCheck)
        {
            // Launch works like the Shoryu's, with ×10 mass and a velocity set by facing, and it
            // also blocks jumping.
            if (currentFrameData == totalFlipKickFrames - flipKickJumpFrame)
            { 
                print(playerNumber.ToString() + " do FlipKick");
                _rigidbody.mass*=10;
                _rigidbody.velocity = new Vector2(_transform.localScale.x * flipKickXVelocity0, flipKickYVelocity0);
                canMove = false;
                canJump = false;
                isCrouching = false;
                _animator.SetBool("isCrouching", false);
                currentAirActions = 0;
                flipKickState = 0;
            }

            // Once airborne in phase 0, attacks lock and flipKickEndCheck hands the ending to
            // landing or to the follow-up phases.
            if (!isGrounded && flipKickState == 0)
            {
                ToggleAttackUsability(false, false);
                flipKickEndCheck = true;
                canJump = false;
            }

            // On connect she snaps to 0.75 units on her own side of the opponent at a fixed height
            // of -1.25. Gravity is turned off for the pause, which lasts flipKickConnectTimeMax
            // steps.
            if (hitCancelTrigger && !flipKickConnectPause)
            {
                print(playerNumber.ToString() + " FlipKick connected");
                _animator.SetInteger("FlipKickState", 1);
                flipKickState = 1; 
                _transform.position = new Vector2(otherPlayerTransform.position.x - .75f * _transform.localScale.x, -1.25f);
                flipKickConnectPause = true;
                flipKickConnectTimeLeft = flipKickConnectTimeMax;
                UpdateGravityScale(false);
            }
            // When the pause ends, holding up starts the phase 3 follow-up. Any other input gives
            // the phase 2 rebound backwards, because of the -1 factor. Clearing hitCancelTrigger
            // keeps the connect block from firing again on the next step.
            if (flipKickConnectTimeLeft > 0)
            {
                flipKickConnectTimeLeft--;
                if (flipKickConnectTimeLeft <= 0)
                {
                    flipKickConnectPause = false;
                    UpdateGravityScale(true);
                    if (yAxis > 0)
                    {
                        _animator.SetInteger("FlipKickState", 3);
                        flipKickState = 3;
                        _rigidbody.velocity = new Vector2(_transform.localScale.x * flipKickXVelocity3, flipKickYVelocity3);
                        flipkickState3TimeLeft = flipkickState3TimeMax; 
                        canJump = false;
                        print("Follow up attack");
                    }
                    else 
                    {
                        _animator.SetInteger("FlipKickState", 2);
                        flipKickState = 2;
                        _rigidbody.velocity = new Vector2(_transform.localScale.x * flipKickXVelocity2 * -1f, flipKickYVelocity2);
                        print("No follow up attack");
                    } 
                    hitCancelTrigger = false;
                }
            }
        }
    }

    //Hit Cancels
    public override void HitCancel()
    {
        // Opens follow-up moves chosen by the attack that connected. Every case, including the
        // default, refreshes the hit-cancel window and clears the trigger. An attack without a
        // case only prints its name.
        switch (currentAttackName)
        {
            //5A
            case "5A":
            {
                canUse5AA = true;
                canUse5B = true;
                canUse6B = true;
                canUse2B = true;
                break;
            }
            case "5AA":
            {
                canUse5B = true;
                canUse6B = true;
                canUse2B = true;
                break;
            }
            case "2A":
            {
                canUse2A = true;
                canUse5B = true;
                canUse6B = true;
                canUse2B = true;
                break;
            }
            //Air A
            case "JA":
            {
                canUseJB = true;
                break;
            }
            case "AntiAir":
            {
                canUse5C = true;
                canUse2C = true;
                canUseFireball = true;
                canUseOverhead = true;
                canUseLauncher = true;
                canUseShoryu = true;
                canUseTatsu = true;
                break;
            }
            // 5B, 2B and 6B fall through to one shared set of follow-ups.
            case "5B":
            case "2B":
            case "6B":
            {
                canUse5C = true;
                canUse2C = true;
                canUseOverhead = true;
                canUseFireball = true;
                break;
            }
            //Air B
            case "JB":
            {
                canUseJC = true;
                break;
            }
            //5C
            case "5C":
            {
                canUse2C = true;
                canUseFireball = true;
                canUseOverhead = true;
                canUseLauncher = true;
                canUseShoryu = true;
                canUseTatsu = true;
                break;
            }
            //2C
            case "2C":
            {
                canUse5C = true;
                canUseFireball = true;
                canUseOverhead = true;
                canUseLauncher = true;
                canUseShoryu = true;
                canUseTatsu = true;
                break;
            }
            //Fireball
            case "Fireball":
            {
                canUse5C = true;
                canUse2C = true;
                canUseOverhead = true;
                canUseLauncher = true;
                canUseShoryu = true;
                canUseTatsu = true;
                break;
            }
            //Overhead
            case "Overhead":
            {
                canUse5C = true;
                canUse2C = true;
                canUseFireball = true;
                canUseLauncher = true;
                canUseShoryu = true;
                canUseTatsu = true;
                break;
            }
            //Launcher
            case "Launcher":
            {
                canUseShoryu = true;
                canUseTatsu = true;
                break;
            }
            //Shoryu
            case "Shoryu":
            {
                canUseLauncher = true;
                canUseTatsu = true;
                break;
            }
            //Tatsu
            case "Tatsu":
            {
                canUseLauncher = true;
                canUseShoryu = true;
                break;
            }
            default:
            {
                print(currentAttackName);
                break;
            }
        }
        hitCancelLeft = hitCancelMax;
        hitCancelTrigger = false;
    }

    //Input checker for our character. The base function will take care of universal inputs.
    public override void InputChecker()
    {
        // The base handles universal inputs first. After it, at most one branch below runs per
        // call, in this order: super, specials, grab, C, B, A.
        base.InputChecker();
        
        if (isControllable  && !isInCrouchRecovery)
        {
            // While grab-tech cooldown is running, no move can start this call.
            if (grabTechCooldownLeft > 0)
            {
                print("Fuck");
                return;
            }

            //SUPER INPUT  
            if (attackAInputBuffer > 0 && functionInputBuffer > 0 && currentAttackName == "" && canUseSuper)
            {
                if (currentSuper >= 50)
                {
                    currentAttackName = "SuperFireball";
                    currentSuper-=50;
                    UpdatePlayerUI(0, 0, 0, 0);
                    bm.SuperFreeze(playerNumber, 12);
                    superFlashAnimator.SetTrigger(name);
                    ToggleAttackUsability(false, false);
                    return;
                }
            }
            //Special inputs
            else if (functionInputBuffer > 0 && isGrounded && xAxis == -1f * _transform.localScale.x && canUseFlipKick && currentMP >= 50)
            {
                FlipKick();
                return;
            }
            else if (functionInputBuffer > 0 && isGrounded && xAxis == 1f * _transform.localScale.x && canUseTatsu && currentMP >= 50)
            {
                Tatsu();
                return;
            }
            else if (functionInputBuffer > 0 && yAxis < 0 && canUseShoryu && isGrounded && currentMP >= 80)
            {
                // A Shoryu or Launcher that cancels a Tatsu first restores facing and gravity,
                // which the Tatsu had changed.
                if (currentAttackName == "Tatsu")
                {
                    DirectionCheck(true);
                    UpdateGravityScale(true);
                }
                Shoryu();
                return;
            }
            else if (functionInputBuffer > 0 && !isGrounded && canUseJ2C && airActionCooldownLeft == 0 && currentMP >= 30)
            {
                C2Jumping();
                return;
            }
            else if (functionInputBuffer > 0 && yAxis >= 0 && isGrounded && canUseLauncher && currentMP >= 10)
            {
                if (currentAttackName == "Tatsu")
                {
                    DirectionCheck(true);
                    UpdateGravityScale(true);
                }
                Launcher(); 
                return;
            }
            else if (grabInputBuffer > 0 && canUseGrab && !isCrouching && isGrounded)
            {
                print(playerNumber.ToString() + " Do grab");
                Grab();
                return;
            }
            //Attack C inputs
            else if (attackCInputBuffer > 0)
            {
                // On C, down picks 2C on the ground or J2C in the air. Forward picks the overhead
                // and back picks the fireball, which needs no projectile already out and no MP.
                // Otherwise 5C or JC is used.
                if (yAxis < 0 && isGrounded && canUse2C && !isDashing) //2C
                {
                    C2();
                }
                else if (canUseJ2C && airActionCooldownLeft == 0 && yAxis < 0) //J2C
                {
                    C2Jumping();
                }
                else if (canUseOverhead && isGrounded && xAxis == 1f * _transform.localScale.x) //Nora's overhead (f, c). Base is in _character
                {
                    Overhead();
                }
                else if (canUseFireball && !fireballOnScreen && isGrounded && xAxis == -1f * _transform.localScale.x && currentMP >= 0) //Nora's fireball (f, c)
                {
                    Fireball();
                }
                else if (yAxis >= 0)
                {
                    if (isGrounded && canUse5C && !isDashing) //5C
                    {
                        C5();
                    }  
                    else if (canUseJC) //JC
                    {
                        CJumping();
                    }
                }
            }
            //Attack B inputs
            else if (attackBInputBuffer > 0)
            {
                if (yAxis < 0 && isGrounded && canUse2B && !isDashing) //2B
                {
                    B2();
                }
                else if (yAxis >= 0)
                {
                    // On B, forward on the ground takes 6B ahead of 5B.
                    if (isGrounded && canUse6B && !isDashing && xAxis == 1f * _transform.localScale.x) //6B
                    {
                        B6();
                    }
                    else if (isGrounded && canUse5B && !isDashing) //5B
                    {
                        B5();
                    }  
                    else if (canUseJB) //JB
                    {
                        BJumping();
                    }
                }
            }
            //Attack A inputs
            else if (attackAInputBuffer > 0)
            {
                if (yAxis < 0 && isGrounded && canUse2A && !isDashing) //2A
                {
                    A2();
                }
                else if (yAxis >= 0)
                {
                    // On A, forward on the ground gives the anti-air, otherwise 5A. The 5AA check
                    // is a separate if, so it is tried after those branches as well, and JA is
                    // used only when 5AA is not available.
                    if (isGrounded && canUseAntiAir && !isDashing && xAxis == 1f * _transform.localScale.x) //Nora's anti-air 6A
                    {
                        AntiAir();
                    }
                    else if (isGrounded && canUse5A && !isDashing) //5A
                    {
                        A5();
                    }  
                    if (isGrounded && canUse5AA && !isDashing) //AACombo                     
                    {
                        AA5();
                    }
                    else if (canUseJA) //JA
                    {
                        AJumping();
                    }
                }
            }
        }    
    }

    public override void JumpRecovery()
    {
        // Each landing step counts down, stops horizontal drift and undoes the ×10 mass from
        // Shoryu or FlipKick.
        DirectionCheck(false);
        
        jumpRecoveryTimeLeft--;
        _rigidbody.velocity = new Vector2(0f, _rigidbody.velocity.y);
        _rigidbody.mass = originalMass;
        
        if (jumpRecoveryTimeLeft <= 0)
        {
            isInJumpRecovery = false;
            // At the end of recovery, jumping returns only with no knockdown and no flip kick
            // phase in progress.
            canJump = knockdownLevel == 0 && flipKickState == 0;
            _animator.SetBool("isInJumpRecovery", false);
            // A pending Shoryu landing unlocks attacks and returns before the flip kick check.
            if (shoryuLandCheck)
            {
                ToggleAttackUsability(false, true);
                shoryuLandCheck = false;
                return;
            }

            // A flip kick ends on landing in phases 0, 2 and 3. Phase 1 is still paused against
            // the opponent, and phases 4 and 5 finish in FixedUpdate.
            if (flipKickEndCheck && flipKickState != 1 && flipKickState < 4)
            {
                print("Flipkick end check");
                ToggleAttackUsability(false, true);
                flipKickEndCheck = false;
                canJump = true;
                canParry = true;
                _animator.SetInteger("FlipKickState", -1);
                flipKickState = 0;
            }
        }
    }

    public override void FrameCheck()
    {
        //FrameData functionality
        if (currentFrameData > 0)
        {
            currentFrameData--;
            // The animator receives the remaining frame count on every step of the move.
            _animator.SetInteger("FrameDataActiveMove", currentFrameData);
        }
        else if (currentFrameData == 0)
        {
            if (isUsingItem)
            {
                isUsingItem = false;
            }
            canMove = !isCrouching;
            canJump = !isCrouching && flipKickState != 1;
            if (listOfSupers.Contains(currentAttackName))
            {
                bm.superAnimator.SetTrigger("Lighten");                    
            }
            // Dropping to -1 makes this end-of-move block run only once.
            currentFrameData--;
            // Shoryu and flip kick keep their attacks locked until they land.
            if (currentAttackName != "Shoryu" && currentAttackName != "FlipKick")
            {
                ToggleAttackUsability(false, true);
            }
            
            // Facing is re-checked after a Tatsu, which does not turn while it runs.
            if (currentAttackName == "Tatsu")
            {
                DirectionCheck(false);
            }

            currentAttackName = "";
            // Parry stays off while a flip kick ending is pending, and burst needs the opponent to
            // be alive.
            canParry = !flipKickEndCheck;
            canBurst = otherPlayer.currentHP > 0;
            canAirJump = true;

            hitCancelTrigger = false;
        }
    }

    //Sets the status for all the usable attacks a character has. Some characters will have unique attacks.
    public override void ToggleAttackUsability(bool allTrue = false, bool allDefault = false)
    {
        // The base flags are set first. With (false, false) every Nora move locks, and either
        // argument set to true opens them all.
        base.ToggleAttackUsability(allTrue, allDefault);
        
        canUse6B = allTrue || allDefault;

        canUseJ2C = allTrue || allDefault;

        canUseFireball = allTrue || allDefault;

        canUseShoryu = allTrue || allDefault;
        canUseTatsu = allTrue || allDefault;
        canUseFlipKick = allTrue || allDefault;

        canUseSuperFireball = allTrue || allDefault;
    }

    public override void ToggleAirAttackUsability(bool allTrue = false)
    {
        // Only the air moves, the fireball and the super fireball are touched here, and the base
        // is not called.
        canUseJA = allTrue;
        canUseJB = allTrue;
        canUseJC = allTrue;

        canUseJ2C = allTrue;
        canUseFireball = allTrue;
        canUseSuperFireball = allTrue;
    }

    //Super activation
    public override void StartSuper()
    {
        // Runs after the super freeze. It starts the fireball only if InputChecker named it.
        if (currentAttackName == "SuperFireball")
        {
            SuperFireball();
        }
        else
        {
            print("No super");
        }
    }

    public override void A5()
    {
        EndRun();
        // 5A ends a run and stands her up if she was crouching.
        if (isCrouching)
        {
            isCrouching = false;
        }
        
        SetAttackProperties(total5AFrames, "5A", false, false);
        ToggleAttackUsability(false, false);
    }

    //Nora 2A FD
    public override void A2()
    {
        SetAttackProperties(total2AFrames, "2A", false, true);
        // In a combo near a corner, 2A starts with a push back at 3 units per second.
        if (currentCombo > 0 && CornerCheck(2f))
        {
            _rigidbody.velocity = new Vector2(-3f * _transform.localScale.x, 0f);
        }
        ToggleAttackUsability(false, false); 
    }

    public override void B5()
    {
        EndRun();
        SetAttackProperties(total5BFrames, "5B", false, false);
        ToggleAttackUsability(false, false);
    }

    public void B6()
    {
        EndRun();
        SetAttackProperties(total6BFrames, "6B", false, false);
        ToggleAttackUsability(false, false);
    }


    public override void CJumping()
    {
        print("JC");

        if (isDashing)
        {
            EndDash();
        }
        SetAttackProperties(totalJCFrames, "JC", true, false);
        ToggleAttackUsability(false, false);
    }

    public void C2Jumping()
    {
        // A magic spark is shown when this is a special cancel. She rises straight up at 10 units
        // per second, and the move costs 30 MP.
        if (canSpecialCancel)
        {
            SpawnMagicSpark(0f, 0f);
        }
        if (isDashing)
        {
            EndDash();
        }
        _rigidbody.velocity = new Vector2(_transform.localScale.x * 0f, 10f);
        SetAttackProperties(totalJ2CFrames, "J2C", false, true);
        ToggleAttackUsability(false, false);
        MPUpdate(30, false);
    }

    private void Fireball()
    {
        SpawnMagicSpark(0.75f, 0.75f);
        bm.SpecialDarkenBG();
        SetAttackProperties(totalFireballFrames, "Fireball", false, false);
        ToggleAttackUsability(false, false);
        // The fireball costs no MP.
        MPUpdate(0, false);
    }

    //Nora's Shoryu logic
    private void Shoryu()
    {
        SpawnMagicSpark(0f, 0f);
        bm.SpecialDarkenBG();

        //Cancel tatsu and turn solidcollider back on.
        if (currentAttackName == "Tatsu")
        {
            print("currentAttackName == Tatsu");
            UpdateGravityScale(true);
            solidColliderGrounded.SetActive(true);
            otherPlayer.UpdateMass(otherPlayer.isGrounded);
        }

        SetAttackProperties(totalShoryuFrames, "Shoryu", false, false);
        _animator.SetBool("ShoryuActive", true);
        ToggleAttackUsability(false, false);
        MPUpdate(80, false);
    }

    //Nora's Tatsu logic. Fun.
    private void Tatsu()
    {
        SpawnMagicSpark(0f, 0f);
        bm.SpecialDarkenBG();
        SetAttackProperties(totalTatsuFrames, "Tatsu", false, false);
        ToggleAttackUsability(false, false);
        canJump = false;
        // Starting a Tatsu cancels any jump squat and resets its timer, so the jump does not fire.
        if (isInJumpSquat)
        {
            isInJumpSquat = false;
            jumpSquatTimeLeft = jumpSquatTimeMax;
            _animator.SetBool("isInJumpSquat", false);
        }
        MPUpdate(50, false);
    }

    //FlipKickTime. This is the heart and soul of Nora
    private void FlipKick()
    {
        SpawnMagicSpark(0f, 0f);
        bm.SpecialDarkenBG();
        _animator.SetInteger("FlipKickState", 0);
        SetAttackProperties(totalFlipKickFrames, "FlipKick", false, false);
        ToggleAttackUsability(false, false);
        MPUpdate(50, false);
    }


    private void SuperFireball()
    {  
        SetAttackProperties(totalSuperFireballFrames, "SuperFireball", false, false);
        ToggleAttackUsability(false, false);

        // The super fireball spawns 12 units ahead of her facing and 0.25 units higher: facing
        // left at x 0 puts it at -12.
        GameObject bigSuperFireball = Instantiate(superFireball, new Vector3(_transform.position.x + ((-12f * _transform.localScale.x) * -1), _transform.position.y + .25f, -1), Quaternion.identity); 
        bigSuperFireball.GetComponent<_Projectile>().ChangeStats(playerNumber, bm, 0, (int)_transform.localScale.x, 0);
    }

    public override bool DefendCheck(AttackType attackType, int direction)
    {
        if (attackType != AttackType.Unblockable)
        {
            // Blocks only when holding away from the attacker, standing against highs and
            // crouching against lows, idle and not in hit stun; then the result is
            // flipKickEndCheck. Other cases, and unblockable attacks, return true.
            if (direction == xAxis && (attackType != AttackType.High || !isCrouching) && (attackType != AttackType.Low || isCrouching) && !isInHitStun && currentAttackName == "")
            {
                return flipKickEndCheck;
            }
            else
            {
                return true;
            }
        }
        return true;
    }


    public override void AttackConnected(bool canHitCancel, bool canJumpCancel, bool hit, AudioClip soundEffect, int damage)
    {
        base.AttackConnected(canHitCancel, canJumpCancel, hit, soundEffect, damage);

        // When a Tatsu connects without a hit (hit is false), the solid collider is switched back
        // on at once.
        if (currentAttackName == "Tatsu")
        {
            if (!hit)
            {
                solidColliderGrounded.SetActive(true);
            }
        }
    }

    public override int DoIntro(int mostRecentWinner, int dialogueDelay = 0)
    {
        // Control is taken away for the intro. The caption delay is one step longer than the voice
        // delay passed in.
        isControllable = false;
        introDialogueDelay = dialogueDelay + 1;
        
        // && binds tighter than ||, so this reads as the previous winner being her own player
        // slot. It plays the winner line and returns 80.
        if (playerNumber == PlayerNumber.P1 && mostRecentWinner == 1 || playerNumber == PlayerNumber.P2 && mostRecentWinner == 2)
        {
            introDialogueCaptionDuration = 100;
            introDialogueText = "\"Heh. Back for more?\"";

            soundScript.PlaySoundEffect(voiceClipIntroWinner, "", dialogueDelay);
            dialogueDelay = 80;
        }
        else if (mostRecentWinner != 0)
        {
            introDialogueCaptionDuration = 60;
            introDialogueText = "\"Don't get so cocky...\"";

            soundScript.PlaySoundEffect(voiceClipIntroLoser, "", dialogueDelay);
            dialogueDelay = 60;
        }
        else
        {
            // The int Range excludes its upper bound, so any clip in voiceClipsIntro can be picked.
            int action = UnityEngine.Random.Range(0, voiceClipsIntro.Length);
            soundScript.PlaySoundEffect(voiceClipsIntro[action], "", dialogueDelay);
            // On a fresh match only clip 0 sets a caption; the other clips play without changing
            // the caption.
            if (action == 0)
            {
                introDialogueCaptionDuration = 60;
                introDialogueText = "\"Come and get me!\"";
            }

            dialogueDelay = 60;
        }

        GetComponent<Animator>().SetTrigger("Intro");

        return dialogueDelay;
    }
}
