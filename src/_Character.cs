/*
 * Runs one fighter in a two-player battle. Each FixedUpdate tick it samples the ground, advances
 * the jump and airborne timers, drains buffered inputs and steps the active move's frame counter.
 * It then runs movement, crouch, dash, roll, parry, knockdown, stun, grab, burst and KO timers in
 * a fixed order. Controller methods only write axis values and input buffers, which later ticks
 * consume, so a press stays live for inputMaxBuffer ticks. The two fighters call into each other:
 * Attacked on the defender settles grab, parry, hit or block, then reports back through
 * AttackConnected, ComboCount and UpdateComboInfoBox on the attacker. Most state changes also set
 * a matching Animator parameter, and HP, ST, MP, super and combo values are pushed to UI objects
 * that Start finds by child index.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Nearly every method dereferences components, child transforms or UI objects cached in Start, so
/// Start has to run before the first tick and before the opponent calls Attacked, AttackConnected
/// or ComboCount on this object.
/// </summary>
public class _Character : MonoBehaviour
{
    /// <summary>
    /// These flags gate whole systems. isControllable gates the movement block in FixedUpdate, the
    /// burst and InputCheckerDefault. canParry and canBurst are cleared when a move starts and
    /// restored by FrameCheck when it ends.
    /// </summary>
    [Header("Gamestates")]
    public bool isControllable = true, canMove = true, canJump = true, canParry = true, canBurst = true, canTakeDamage = true, canGenerateSuper = true;

    [Header("Stats")]
    public int maxHP = 1000;
    /// <summary>
    /// UpdatePlayerUI caps currentSuper at maxSuperBars * maxSuperPerBar, 3 * 100 = 300 by default,
    /// even though five super sliders exist. currentBurst refills by one per FixedUpdate, so an
    /// empty burst meter takes 3600 ticks to fill again.
    /// </summary>
    public int currentHP = 1000, maxST = 100, currentST = 100, maxMP = 100, currentMP = 100, maxSuperBars = 3, maxSuperPerBar = 100, currentSuper = 100, maxBurst = 3600, currentBurst = 3600;
    /// <summary>
    /// The lowest proration reached in the combo this character is landing. The defender multiplies
    /// incoming damage by the attacker's value before applying it, and ComboScaling resets it to 1
    /// when the combo ends.
    /// </summary>
    public float currentComboProration = 1.0f;
    [Space(10)]
    public int STRegenRate = 3;
    /// <summary>
    /// Once STRegenCooldownLeft has counted down from STRegenCooldownMax, STRegenRateCurrent counts
    /// ticks up to STRegenRate and each full count adds 1 ST. With the defaults, refilling 100 ST
    /// from empty takes 50 idle ticks plus 300 ticks. Any STUpdate call restarts the cooldown.
    /// </summary>
    public int STRegenCooldownMax = 50, STRegenRateCurrent, STRegenCooldownLeft;
    public int MPRegenRate = 4;
    /// <summary>
    /// Works the same way as the ST regen. With MPRegenRate 4, each point of MP takes four ticks
    /// once the 50-tick cooldown has passed.
    /// </summary>
    public int MPRegenCooldownMax = 50, MPRegenRateCurrent, MPRegenCooldownLeft;
    public float defense = 1.0f; //Multiplied by the damage taken. Celestial Aid changes it.

    [Header("Stat UIs")]
    public bool HPGOTextOpen = true;
    public bool STGOTextOpen = true, MPGOTextOpen = true, superTextOpen = true;
    [Space(10)]
    public bool comboInfoBoxOpen = true;

    [Header("Movement")]
    public Animator _animator;
    public _CharacterSounds soundScript;
    public Rigidbody2D _rigidbody;
    public SpriteRenderer _spriteRenderer;
    public CinemachineImpulseSource impulseSource;
    /// <summary>
    /// Captured in Start. UpdateGravityScale() sets gravity to 0 for dash startup, roll, burst,
    /// mid-air parry and wall splat, and UpdateGravityScale(true) puts this value back.
    /// </summary>
    private float originalGravityScale;
    /// <summary>
    /// UpdateMass() multiplies the current mass by 10 on takeoff, airborne hits and grounded wall
    /// bounces. UpdateMass(true) sets the mass back to this value however many multiplications came
    /// before.
    /// </summary>
    public float originalMass;
    public Transform _transform;
    public CharacterShadow characterShadowScript;
    private LayerMask groundLayer;
    /// <summary>
    /// State flags that the FixedUpdate sub-checks read and write every tick. Each one that has an
    /// Animator parameter of the same name is mirrored there when it changes.
    /// </summary>
    public bool canRoll, isGrounded, isRunning, isCrouching, isDashing, isInDashRecovery, isRolling, isInCrouchSquat, isInCrouchRecovery, isInJumpSquat, isInJumpRecovery;
    public bool isInGuardRange, isGrabbing, isBeingGrabbed, grabConnected, isParrying, parryConnected, isUsingItem, isPausing, isInHitStun, isInBlockStun;
    public bool isInGuardbreak, isInBurst;
    public bool isInKnockdown;
    public bool isInKnockdownRecovery;
    public bool canWallBounce, wallBounceFlipped, canWallSplat, isInWallSplat, canBeKOd, isKOd, isInWinPose;
    /// <summary>
    /// groundCheck is the far end of the linecast that sets isGrounded every tick. groundCheck2 is
    /// used only by ControllerJump, to refuse an air jump while the floor is still within that
    /// shorter or longer reach.
    /// </summary>
    private Transform groundCheck, groundCheck2;
    [Header("Info")]
    public string name;
    public PlayerNumber playerNumber;
    public BattleManager bm;
    public _Character otherPlayer;
    public Transform otherPlayerTransform;
    public int currentCombo;
    public int direction = 1; //Sprite should face right by default
    /// <summary>
    /// Grows by one for every hit taken and is subtracted from each new hitstun. HitStunCheck
    /// resets it to 0 once hitstun runs out, so long combos give steadily shorter stun.
    /// </summary>
    public float currentHitstunDeterioration;
    public float walkSpeed = 7.0f, runSpeed = 13.0f, dashSpeed = 12.0f;
    /// <summary>
    /// ControllerMovement fills these with -1, 0 or 1 in world terms. xAxis * localScale.x turns
    /// xAxis into 1 for forward and -1 for back relative to facing, and most movement checks use
    /// that product.
    /// </summary>
    public int xAxis, yAxis;
    /// <summary>
    /// The number of ticks DoDash holds the character frozen, with gravity off, before the dash
    /// velocity starts.
    /// </summary>
    public int dashStartupMax = 3;
    [Space(10)]
    public int dashDirection;
    public int dashInputBuffer = 0, dashStartupLeft;
    /// <summary>
    /// DoDash takes 0.1 per tick from the forward timer, so a forward dash with max 1 lasts about
    /// ten moving ticks. EndDash refills both timers.
    /// </summary>
    public float dashForwardTimeLeft, dashForwardTimeMax = 1f;
    /// <summary>
    /// The back dash timer drops by 1 per tick, so 15 moving ticks. If it runs out on the ground, a
    /// back-dash recovery of dashBackCooldownTimeMax ticks follows.
    /// </summary>
    public float dashBackTimeLeft, dashBackTimeMax = 15f;
    public int dashBackCooldownTimeLeft, dashBackCooldownTimeMax = 6;
    /// <summary>
    /// DashCheck tries the forward dash first, so a run only starts when canForwardDash is false.
    /// </summary>
    public bool canForwardDash = true, canBackDash = true, canRun;
    [Space(10)]
    public int dustEffectSpawnTimeMax = 1;
    public int dustEffectSpawnTimeLeft = 0;
    [Space(10)]
    public bool canUseRoll;
    /// <summary>
    /// Horizontal speed held during a roll, in facing direction. rollTimeMax is its length in
    /// ticks, and rollTimeLeft 0 means no roll is in progress.
    /// </summary>
    public int rollSpeed = 3;
    public int rollTimeMax = 60, rollTimeLeft;
    public bool canAirDash;
    /// <summary>
    /// jumpHeight is the upward force applied at takeoff, after UpdateMass has multiplied mass by
    /// 10. maxAirActions is refilled every grounded tick and spent by air jumps and air dashes.
    /// </summary>
    public int jumpHeight = 9500, maxAirActions = 1;
    public int airJumpBuffer;
    public bool canAirJump;
    public int currentAirActions;
    /// <summary>
    /// Ground ticks spent crouched before AirCheck applies the jump force.
    /// </summary>
    public int jumpSquatTimeMax = 3, jumpSquatTimeLeft;
    /// <summary>
    /// Set while airborne so that the first grounded tick starts the landing recovery exactly once.
    /// </summary>
    public bool jumpRecoveryTrigger;
    /// <summary>
    /// jumpRecovery is the landing lag in ticks. airActionCooldown is the number of ticks after
    /// takeoff during which air attacks stay disabled.
    /// </summary>
    public int jumpRecoveryTimeMax = 3, jumpRecoveryTimeLeft, airActionCooldownMax = 5, airActionCooldownLeft;
    [Space(10)]
    public int gustEffectSpawnTimeMax = 1;
    public int gustEffectSpawnTimeLeft = 0;
    [Space(10)]
    public int crouchTimeMax = 3, crouchTimeLeft;

    [Header("Defense & Damage")]
    public int parryTimeMax = 8; public int parryTimeConnectedMax = 16, parryTimePerfect = 3, parryTimeLeft, parryTimeConnectedLeft;
    /// <summary>
    /// Length of the burst in ticks. During it BurstUpdate holds the character still with gravity
    /// off.
    /// </summary>
    public int burstTimeMax = 27, burstTimeLeft;
    [Space(10)]
    public int hitStunLeft;
    /// <summary>
    /// A guardbreak lasts guardbreakStunMax ticks and begins when blocking drains ST to 0.
    /// </summary>
    public int blockStunLeft; public int guardbreakStunMax = 90, guardbreakStunLeft;
    [Space(10)]
    [Tooltip("a check that on the character's first non-active, grounded frame they will change directions")] public bool directionChangeCheck;
    [Space(10)]
    public int currentWallBounceCount; public int currentWallSplatCount, wallSplatTimeLeft, wallSplatTimeMax = 30;
    [Space(10)]
    public int knockdownLevel;
    /// <summary>
    /// These are floats but are counted down by 1 per tick. A hard knockdown lasts 60 ticks and a
    /// soft one 30, each followed by 12 recovery ticks.
    /// </summary>
    public float hardKnockdownTimeMax = 60, softKnockdownTimeMax = 30, knockdownTimeLeft, knockdownRecoveryTimeMax = 12, knockdownRecoveryTimeLeft;
    /// <summary>
    /// Set on every airborne tick while knockdownLevel &gt; 0. Landing with it set starts the
    /// ground knockdown in AirCheck.
    /// </summary>
    public bool knockdownAirCheck;

    [Header("Pausing")]
    public float pauseTime;
    /// <summary>
    /// While nonzero, InputChecker skips everything: buffer countdowns, grab and tech detection,
    /// and burst.
    /// </summary>
    public int pauseBuffer;
    public int pauseBufferMax = 3;

    [Header("Inputs")]
    public bool canUseEasyInputs;
    public bool increasedMaxBuffer;
    /// <summary>
    /// The number of ticks a press stays buffered. Start adds 3 when increasedMaxBuffer is set,
    /// turning 5 into 8.
    /// </summary>
    public int inputMaxBuffer = 5;
    public string currentAttackName;
    /// <summary>
    /// Positive values count down by one per FixedUpdate. 0 is the single tick on which FrameCheck
    /// restores movement, parry, burst and the default attacks before dropping to -1.
    /// </summary>
    public int currentFrameData = -1; //-1 when no attack is active
    [Space(10)]
    public float attackPositionChangeX;
    public float attackPositionChangeY;
    [Space(10)]
    public List<string> listOfSupers; //names of the attacks that count as supers
    [Space(10)]
    public int attackAInputBuffer, attackBInputBuffer, attackCInputBuffer, functionInputBuffer, grabInputBuffer;
    /// <summary>
    /// HitCancel sets this to hitCancelMax, and FixedUpdate counts it down by one per tick.
    /// </summary>
    public int hitCancelLeft;
    public int hitCancelMax = 4;
    /// <summary>
    /// AttackConnected sets hitCancelTrigger from the attack's own flag, but FixedUpdate only runs
    /// HitCancel when this character's canHitCancel field is also true.
    /// </summary>
    public bool hitCancelTrigger, canHitCancel, canSpecialCancel;
    [Space(10)]
    public bool canUse5A, canUse5AA, canUse5AAA, canUse2A, canUseJA;
    public bool canUse5B, canUse5BB, canUse2B, canUseJB;
    public bool canUse5C, canUse2C, canUseJC;
    public bool canUseAntiAir, canUseOverhead, canUseLauncher;
    public bool canUseGrab;

    /// <summary>
    /// When true, pressing parry while an attack or function press is buffered uses an item slot
    /// instead of parrying.
    /// </summary>
    public bool canUseItems;

    /// <summary>
    /// These gate the per-tick regen counters in FixedUpdate.
    /// </summary>
    public bool canRegenST; public bool canRegenMP;
    public bool canUseSuper;

    [Header("Frame data")]
    [Space(10)]
    public int total5AFrames; public int cancelable5AFrame, uncancelable5AFrame;
    public int total5AAFrames;
    public int total5AAAFrames;
    public int total2AFrames;
    public int totalJAFrames;
    public int total6AFrames;
    [Space(10)]
    public int total5BFrames;
    public int total5BBFrames;
    public int total2BFrames;
    public int totalJBFrames;
    [Space(10)]
    public int total5CFrames;
    public int total2CFrames;
    public int totalJCFrames;
    [Space(10)]
    public int totalAntiAirFrames;
    public int totalOverheadFrames;
    public float overheadForwardDistance;
    public int totalLauncherFrames;
    [Space(10)]
    public int totalGrabFrames;
    public int totalForwardThrowFrames;
    public int totalBackwardThrowFrames;
    /// <summary>
    /// The grabbed side has grabTechTimeMax ticks to press two attack buttons. A tech blocks
    /// grabbing for grabTechCooldownMax ticks, and an untechered grab is held for
    /// grabConnectedTimeMax ticks before the throw starts.
    /// </summary>
    public int grabTechTimeMax = 5;
    public int grabTechTimeLeft, grabTechCooldownMax = 5, grabTechCooldownLeft;
    public int grabConnectedTimeMax = 5, grabConnectedTimeLeft;
    [Space(10)]
    public bool KOWinPoseTrigger;
    public int KOWinPoseDuration = 60;
    /// <summary>
    /// Started by a grounded KO. When it reaches 0, the battle manager is told the losing animation
    /// is over.
    /// </summary>
    public int KOLosePoseGroundedTimeMax = 35, KOLosePoseGroundedTimeLeft;

    [Header("Voice Clips")]
    public AudioClip[] voiceClipsIntro;
    public AudioClip voiceClipIntroWinner;
    public AudioClip voiceClipIntroLoser;
    [Space(10)]
    public string introDialogueText;
    /// <summary>
    /// Counted down in FixedUpdate. On reaching 0 it opens the dialogue box with introDialogueText
    /// for introDialogueCaptionDuration.
    /// </summary>
    public int introDialogueDelay;
    public int introDialogueCaptionDuration;
    [Space(10)]
    public AudioClip voiceClipMixedup;

    [Header("Items")]
    public List<string> itemsUnlocked;
    public List<string> singleUseItemInputs = new List<string>();//Will be blank by default, the consumable items are added to this list
    /// <summary>
    /// canUseWingedGreaves is refilled on every grounded tick. It allows one more air dash after
    /// the normal air actions are spent.
    /// </summary>
    public bool wingedGreavesUnlocked, canUseWingedGreaves;
    public bool canUseCrimsonPotion;
    [Space(10)]
    public bool celestialAidUnlocked;
    public bool furyAmplifierUnlocked;

    [Header("Training")]
    public bool isTraining;

    /// <summary>
    /// NonSerialized keeps Unity from saving this public field, so it only ever holds what Start
    /// assigns.
    /// </summary>
    [NonSerialized]
    public GameObject solidColliderGrounded;
    /// <summary>
    /// KnockdownBegin swaps the grounded collider for the knockdown one and KnockdownCheck swaps
    /// them back. Grabbed turns the grounded collider off and GrabTeched turns it back on.
    /// </summary>
    GameObject solidColliderJumping, solidColliderKnockdown;
    GameObject pauseTimeGO;

    /// <summary>
    /// Per-player UI roots: playerUI holds the name, bars, portrait, combo texts and pause meter,
    /// and playerUI2 holds the super bar layouts.
    /// </summary>
    GameObject playerUI, playerUI2;

    GameObject HPGO;
    Slider HPGOSlider; BattleSceneAfterfill HPGOAfterfill; Slider HPGOAfterfillSlider; Image HPGOFill;
    Text HPGOText; GameObject HPGOCelestialAid;
    Text nameText;
    Animator characterPortraitAnimator;

    GameObject easyModeIcon;

    GameObject STGO; Slider STGOSlider; Animator STFillAnimator; Text STGOText;
    
    GameObject MPGO; Slider MPGOSlider; Text MPGOText;

    GameObject superbarGO;
    /// <summary>
    /// Five stacked sliders, each with maxValue maxSuperPerBar. UpdatePlayerUI feeds each one
    /// currentSuper minus the bars before it.
    /// </summary>
    GameObject superLvl1GO; Slider superLvl1GOSlider;
    GameObject superLvl2GO; Slider superLvl2GOSlider;
    GameObject superLvl3GO; Slider superLvl3GOSlider;
    GameObject superLvl4GO; Slider superLvl4GOSlider;
    GameObject superLvl5GO; Slider superLvl5GOSlider;
    GameObject superMaxShimmer;
    Text superText;

    GameObject comboTextGO; Text comboText; Text comboTextShadow; Animator comboTextAnimator;
    GameObject comboInfoBox; Text comboInfoBoxDamage, comboInfoBoxProration;

    /// <summary>
    /// Filled only in the item-select layout. UseItem and ItemPanelUpdate index into it.
    /// </summary>
    ItemPanelIcon[] itemPanelIcons;

    Slider pauseTimeSlider;

    [NonSerialized]
    public RollBox rollBox;
    [NonSerialized]
    public Animator superFlashAnimator;
    GameObject burstMeter; Slider burstMeterSlider; Animator burstMeterAnimator;

    /// <summary>
    /// Child transforms where dash, gust and jump dust effects are spawned.
    /// </summary>
    private Transform gustEffectSpawnPoint, dustEffectSpawnPoint, hitDustEffectSpawnPoint, jumpingDustEffectSpawnPoint;


    /// <summary>
    /// The forward and backward anchors come from GetThrowPositions. throwPositionOther is written
    /// by the opponent's throw, and this character is snapped to it while held in a failed tech.
    /// </summary>
    private Transform forwardThrowPosition, backwardThrowPosition, throwPositionOther;

    [Header("GameObjects")]
    public GameObject defaultHitEffect;
    public GameObject blockEffect, guardbreakEffect, mixupIndicatorEffect;
    [Space(5)]
    public GameObject magicSparkEffect;
    [Space(10)]
    public GameObject dustEffect;
    [Space(10)]
    public GameObject jumpingDustEffect, airJumpDustEffect;
    [Space(10)]
    public GameObject hitDustEffect;
    [Space(10)]
    public GameObject gustEffect;
    [Space(10)]
    public GameObject burstEffect, burstEffectAmplified;
    [Space(10)]
    public GameObject itemUseEffect;

    void Start()
    {
        // Components and children below are found by fixed child index. Child 12 holds the two
        // AudioSources, for sound effects and voices, so reordering the prefab's children changes
        // what every one of these fields points to.
        _animator = GetComponent<Animator>();
        soundScript = GetComponent<_CharacterSounds>();
        soundScript.audioSoundEffects = transform.GetChild(12).GetChild(0).GetComponent<AudioSource>();
        soundScript.audioVoices = transform.GetChild(12).GetChild(1).GetComponent<AudioSource>();
        _rigidbody = GetComponent<Rigidbody2D>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        impulseSource = GetComponent<CinemachineImpulseSource>();
        // Captured before any UpdateGravityScale or UpdateMass call, so those methods can restore
        // the prefab's values later.
        originalGravityScale = _rigidbody.gravityScale;
        originalMass = _rigidbody.mass;
        canBurst = true;

        // The BattleManager is looked up on the object named "Main Camera". Nearly every round,
        // pause, KO and hitstop call goes through it.
        bm = GameObject.Find("Main Camera").GetComponent<BattleManager>();
        _transform = GetComponent<Transform>();
        groundLayer = LayerMask.GetMask("Ground");
        // Child layout: 0 is the shadow, 1 and 2 are the ground-check ends, 5 is the collider
        // group, 6 is the roll box, and 8 to 11 are effect spawn points. GetThrowPositions reads
        // child 4.
        characterShadowScript = _transform.GetChild(0).GetComponent<CharacterShadow>();
        groundCheck = _transform.GetChild(1);
        groundCheck2 = _transform.GetChild(2);

        solidColliderGrounded = _transform.GetChild(5).GetChild(0).gameObject;
        solidColliderJumping = _transform.GetChild(5).GetChild(1).gameObject;
        solidColliderKnockdown = _transform.GetChild(5).GetChild(5).gameObject;        

        rollBox = _transform.GetChild(6).GetComponent<RollBox>();

        dustEffectSpawnPoint = _transform.GetChild(8).GetComponent<Transform>();
        gustEffectSpawnPoint = _transform.GetChild(9).GetComponent<Transform>();
        jumpingDustEffectSpawnPoint = _transform.GetChild(10).GetComponent<Transform>();
        hitDustEffectSpawnPoint = _transform.GetChild(11).GetComponent<Transform>();

        // Stats start full, so ItemBuffs has to raise the maxima before Start if the bonuses
        // should count in the opening values.
        currentHP = maxHP;
        currentST = maxST;
        currentMP = maxMP;

        //UI that actually displays this character's information
        if (playerNumber == PlayerNumber.P1)
        {
            // P1 uses child 1 of "UI" and child 0 of "UI2", and P2 uses the next child in each.
            playerUI = GameObject.Find("UI").transform.GetChild(1).gameObject;
            playerUI2 = GameObject.Find("UI2").transform.GetChild(0).gameObject;
        }
        else
        {
            playerUI = GameObject.Find("UI").transform.GetChild(2).gameObject;
            playerUI2 = GameObject.Find("UI2").transform.GetChild(1).gameObject;
        }

        nameText = playerUI.transform.GetChild(0).GetComponent<Text>();
        nameText.text = name;

        characterPortraitAnimator = playerUI.transform.GetChild(2).GetComponent<Animator>();
        // The portrait animator is handed to the battle manager, and Hit later sets its "dead"
        // bool on a KO.
        bm.CharacterPortraitSetup(playerNumber, characterPortraitAnimator);

        // HP bar children: 0 is the afterfill, 1 the fill image, 2 the number text, 3 the heal
        // outline that ResetHealthBarShine toggles, and 4 the Celestial Aid icon, hidden until HP
        // is low.
        HPGO = playerUI.transform.GetChild(1).GetChild(0).gameObject;
        HPGOSlider = HPGO.transform.GetComponent<Slider>();
        HPGOAfterfill = HPGO.transform.GetChild(0).GetComponent<BattleSceneAfterfill>();
        HPGOAfterfillSlider = HPGO.transform.GetChild(0).GetComponent<Slider>();
        HPGOFill = HPGO.transform.GetChild(1).GetComponent<Image>();
        HPGOText = HPGO.transform.GetChild(2).GetComponent<Text>();
        HPGOCelestialAid = HPGO.transform.GetChild(4).gameObject;
        HPGOCelestialAid.SetActive(false);

        STGO = playerUI.transform.GetChild(1).GetChild(1).gameObject;
        STGOSlider = STGO.GetComponent<Slider>();
        STFillAnimator = STGO.transform.GetChild(0).GetComponent<Animator>();
        STGOText = STGO.transform.GetChild(1).GetComponent<Text>();

        MPGO = playerUI.transform.GetChild(1).GetChild(2).gameObject;
        MPGOSlider = MPGO.GetComponent<Slider>();
        MPGOText = MPGO.transform.GetChild(1).GetComponent<Text>();

        burstMeter = playerUI.transform.GetChild(1).GetChild(3).gameObject;
        burstMeterSlider = burstMeter.GetComponent<Slider>();
        burstMeterAnimator = burstMeter.GetComponent<Animator>();
        currentBurst = maxBurst;
        burstMeterSlider.maxValue = maxBurst;
        burstMeterSlider.value = maxBurst;
        // The Amplified flag is set only here. A later change to furyAmplifierUnlocked still picks
        // the burst effect in InputChecker but does not change this animator flag.
        burstMeterAnimator.SetBool("Amplified", furyAmplifierUnlocked);

        // The item layout also fills itemPanelIcons. In the standard layout below, that array
        // stays unassigned.
        if (bm.canItemSelect)//If this scene allows characters to select items, the super bar layout with the item panel is used
        {
            superbarGO = playerUI2.transform.GetChild(0).GetChild(0).gameObject;
            playerUI2.transform.GetChild(0).gameObject.SetActive(true);
            playerUI2.transform.GetChild(1).gameObject.SetActive(false);
            superText = playerUI2.transform.GetChild(0).GetChild(1).GetComponent<Text>();
            superMaxShimmer = playerUI2.transform.GetChild(0).GetChild(2).gameObject;
            superMaxShimmer.SetActive(false);

            // The array is sized from the item panel's child count, so the number of icons decides
            // how many slots ItemPanelUpdate sets up.
            itemPanelIcons = new ItemPanelIcon[playerUI2.transform.GetChild(0).GetChild(3).childCount];
            for (int i = 0; i < playerUI2.transform.GetChild(0).GetChild(3).childCount; i++)
            {
                itemPanelIcons[i] = playerUI2.transform.GetChild(0).GetChild(3).GetChild(i).GetComponent<ItemPanelIcon>();
            }
            ItemPanelUpdate();
        }
        else
        {//Otherwise the standard layout of the super bar is used
            superbarGO = playerUI2.transform.GetChild(1).GetChild(0).gameObject;
            playerUI2.transform.GetChild(0).gameObject.SetActive(false);
            playerUI2.transform.GetChild(1).gameObject.SetActive(true);
            superText = playerUI2.transform.GetChild(1).GetChild(1).GetComponent<Text>();
            superMaxShimmer = playerUI2.transform.GetChild(1).GetChild(2).gameObject;
            superMaxShimmer.SetActive(false);
        }

        //For super meter, there are just a bunch of slider GameObjects too
        superLvl1GO = superbarGO.transform.GetChild(0).gameObject;
        superLvl1GOSlider = superLvl1GO.GetComponent<Slider>();
        superLvl2GO = superbarGO.transform.GetChild(1).gameObject;
        superLvl2GOSlider = superLvl2GO.GetComponent<Slider>();
        superLvl3GO = superbarGO.transform.GetChild(2).gameObject;
        superLvl3GOSlider = superLvl3GO.GetComponent<Slider>();
        superLvl4GO = superbarGO.transform.GetChild(3).gameObject;
        superLvl4GOSlider = superLvl4GO.GetComponent<Slider>();
        superLvl5GO = superbarGO.transform.GetChild(4).gameObject;
        superLvl5GOSlider = superLvl5GO.GetComponent<Slider>();
        
        // All five super sliders share maxSuperPerBar, so each one shows exactly one bar's worth.
        // The Slider clamps the offset values UpdatePlayerUI writes.
        superLvl1GOSlider.maxValue = maxSuperPerBar;
        superLvl2GOSlider.maxValue = maxSuperPerBar;
        superLvl3GOSlider.maxValue = maxSuperPerBar;
        superLvl4GOSlider.maxValue = maxSuperPerBar;
        superLvl5GOSlider.maxValue = maxSuperPerBar;

        //The combo counter
        comboTextGO = playerUI.transform.GetChild(4).gameObject;
        comboText = comboTextGO.transform.GetChild(1).GetComponent<Text>();
        comboTextShadow = comboTextGO.transform.GetChild(0).GetComponent<Text>();
        comboTextAnimator = comboTextGO.GetComponent<Animator>();

        //Combo information box that displays the player's current combo's damage and proration
        comboInfoBox = playerUI.transform.GetChild(5).gameObject;
        comboInfoBoxDamage = comboInfoBox.transform.GetChild(0).GetComponent<Text>();
        comboInfoBoxProration = comboInfoBox.transform.GetChild(1).GetComponent<Text>();

        //A difficulty setting, if this is active then the character has 8 buffered frames for inputs instead of 5
        easyModeIcon = playerUI.transform.GetChild(7).gameObject;
        // The icon is shown only when increasedMaxBuffer is set, the same flag that adds 3 to
        // inputMaxBuffer below.
        easyModeIcon.SetActive(increasedMaxBuffer);

        //PlayerUISliderSetup sets the maximum values of the stat sliders
        PlayerUISliderSetup();
        // Slider maxima have to be set before the first UpdatePlayerUI, because a Slider clamps
        // its value to maxValue and would otherwise cut HP and ST to the default maximum.
        UpdatePlayerUI();
        superFlashAnimator = playerUI.transform.GetChild(8).GetComponent<Animator>();
        
        // Starts with the openers usable and the follow-ups (5AA, 5AAA, 5BB) off.
        ToggleAttackUsability(false, true);
        pauseTime = 0;
        pauseTimeGO = playerUI.transform.GetChild(3).gameObject;
        pauseTimeSlider = pauseTimeGO.GetComponent<Slider>();
        pauseTimeGO.SetActive(false);
        if (increasedMaxBuffer)
        {
            inputMaxBuffer += 3;
        }

        // Both dash timers start full because DoDash subtracts from them and EndDash refills them.
        dashForwardTimeLeft = dashForwardTimeMax;
        dashBackTimeLeft = dashBackTimeMax;

        GetThrowPositions();

        currentComboProration = 1;
        // Writes a damage of 0 and a proration of 100% into the combo info box.
        UpdateComboInfoBox(true, 0, true);

        // Copied from the battle manager. With it false, TakeDamage never lets HP fall below 1.
        canBeKOd = bm.canKO;
    }

    public virtual void FixedUpdate()
    {
        // Ground and air checks run first, so isGrounded, jump squat and knockdown landing are
        // current for everything later in the tick.
        GroundCheck();
        AirCheck();

        // InputChecker counts buffers down and detects grabs, techs and bursts before the movement
        // checks read any buffer.
        InputChecker();

        // The frame counter steps only while a move or item use is active. The per-move position
        // shift uses facing so that positive X moves forward.
        if (currentFrameData > -1)
        {
            FrameCheck();
            if (attackPositionChangeX != 0 || attackPositionChangeY != 0)
            {
                _transform.position = new Vector2(_transform.position.x + (attackPositionChangeX * _transform.localScale.x), _transform.position.y + attackPositionChangeY);
            }
        }
        
        // Hitstun, blockstun, burst, grabs and knockdown entry clear isControllable, which skips
        // this whole block: no walking, crouching, dashing, rolling, pausing or knockdown timers.
        if (isControllable)
        {
            // Only the ground jump starts here. Air jumps come from ControllerJump.
            if (canJump && isGrounded && yAxis > 0 && !isInJumpRecovery)
            {
                Jumping();
            }
            WalkCheck();
            CrouchCheck();
            DashCheck();
            RollingCheck();
            PauseCheck();
            if (directionChangeCheck)
            {
                print("direction change");
                DirectionCheck();
            }
            // Opens follow-up moves after a connected hit, and only while this character allows
            // hit cancels.
            if (hitCancelTrigger && canHitCancel)
            {
                HitCancel();
            }
            if (isParrying || parryConnected)
            {
                ParryUpdate();
            }
            // Only one of knockdown and knockdown recovery advances per tick. KnockdownCheck
            // raises isInKnockdownRecovery on its last tick, so recovery starts on the next one.
            if (isInKnockdown)
            {
                canMove = false;
                KnockdownCheck();
            }
            else if (isInKnockdownRecovery)
            {
                KnockdownRecoveryCheck();
            }
            if (isInWallSplat)
            {
                WallSplatCheck();
            }
        }

        // Example with STRegenRate 3: after the cooldown, ST rises by 1 on every third tick until
        // it reaches maxST.
        if (canRegenST)
        {
            if (STRegenCooldownLeft > 0)
            {
                STRegenCooldownLeft--;
            }
            else if (currentST < maxST)
            {
                STRegenRateCurrent++;
                if (STRegenRateCurrent == STRegenRate)
                {
                    currentST++;
                    UpdatePlayerUI();
                    STRegenRateCurrent = 0;
                }
            }
        }
        // The MP counter compares with >= instead of ==, so a value already above the rate still
        // pays out on the next tick.
        if (canRegenMP)
        {
            if (MPRegenCooldownLeft > 0)
            {
                MPRegenCooldownLeft--;
            }
            else if (currentMP < maxMP)
            {
                MPRegenRateCurrent++;
                if (MPRegenRateCurrent >= MPRegenRate)
                {
                    currentMP++;
                    UpdatePlayerUI();
                    MPRegenRateCurrent = 0;
                }
            }
        }

        if (hitCancelLeft > 0)
        {
            hitCancelLeft--;
        }

        // Only one stun timer advances per tick, in the order hitstun, blockstun, guardbreak.
        if (isInHitStun)
        {
            HitStunCheck();
        }
        else if (isInBlockStun)
        {
            BlockStunCheck();
        }
        else if (isInGuardbreak)
        {
            GuardbreakStunCheck();
        }

        // While grabbed, parry is blocked and the tech window counts down. Once it reaches 0, the
        // character is snapped to the grabber's throw anchor every tick until released.
        if (isBeingGrabbed)
        {
            canParry = false;
            if (grabTechTimeLeft > 0)
            {
                grabTechTimeLeft--;
            }
            else if (grabTechTimeLeft == 0)
            {
                print(playerNumber.ToString() + " tech failed");
                _transform.position = new Vector2(throwPositionOther.position.x, throwPositionOther.position.y);
            }
        }
        else if (grabTechCooldownLeft > 0)
        {
            print(playerNumber.ToString() + ": Grab Tech Cooldown: " + grabTechCooldownLeft + "\tGrab Input: " + grabInputBuffer);

            grabTechCooldownLeft--;
            if (grabTechCooldownLeft == 0)
            {
                //The grab input buffer is still there so this is necessary to "close" the panel where you are selecting which throw you want to use
                grabInputBuffer = 0;
                isControllable = true;
                // Setting 1 and stepping once leaves currentFrameData at 0, so the next tick's
                // FrameCheck runs the full end-of-move reset.
                currentFrameData = 1;
                FrameCheck();
            }
        }
        else if (grabConnectedTimeLeft > 0)
        {
            // The grabber holds the connected grab for grabConnectedTimeMax ticks, then
            // GrabConnected(false) picks the throw direction.
            grabConnectedTimeLeft--;
            if (grabConnectedTimeLeft == 0)
            {
                grabConnected = false;
                GrabConnected(false);
            }
        }

        // The meter refills by one per tick. The "Full" trigger fires only on the tick it reaches
        // the maximum.
        if (currentBurst < maxBurst)
        {
            currentBurst++;
            burstMeterSlider.value = currentBurst;
            if (currentBurst == maxBurst)
            {
                burstMeterAnimator.SetTrigger("Full");
            }
        }
        if (isInBurst)
        {
            BurstUpdate();
        }

        // The win pose waits until the character has landed and the current move has ended. The
        // battle manager then takes its length from DoWinPose.
        if (KOWinPoseTrigger && currentFrameData <= 0 && isGrounded)
        {
            print("KOWinPoseTrigger");
            bm.KOWinPoseDuration = DoWinPose();
            bm.isInWinPose = true;
            _rigidbody.velocity = new Vector2(0, 0);
            isInWinPose = true;
            canBurst = false;
            KOWinPoseTrigger = false;
        }
        // A grounded KO sets this timer. When it expires, the battle manager is told the losing
        // animation has finished.
        if (KOLosePoseGroundedTimeLeft > 0)
        {
            KOLosePoseGroundedTimeLeft--;
            if (KOLosePoseGroundedTimeLeft == 0)
            {
                bm.KOLoseAnimationOver(playerNumber);
            }
        }
        if (isKOd && knockdownLevel == 0)
        {//Hard-set the velocity of the KO character to "freeze" them
            _rigidbody.velocity = new Vector2(0, 0);
        }
        else if (isKOd && knockdownLevel > 0)
        {
            print("isKOd && knockdownLevel > 0");
        }
        // The intro caption opens once, on the tick the delay reaches 0.
        if (introDialogueDelay > 0)
        {
            introDialogueDelay--;
            if (introDialogueDelay == 0)
            {
                bm.DialogueBoxOpen(introDialogueCaptionDuration, introDialogueText);
            }
        }
        
        // The training regen runs every tick, outside the controllable gate.
        if (isTraining)
        {
            UpdateTraining();
        }
    }

    /// <summary>
    /// These transforms are on different locations for the forward vs backward throw, the chosen one is passed to the other player as throwPositionOther
    /// </summary>
    public void GetThrowPositions()
    {
        // Child 4 holds the forward anchor under child 0 and the backward anchor under child 1,
        // and each target is the first child of its anchor.
        forwardThrowPosition = _transform.GetChild(4).GetChild(0).GetChild(0).transform;
        backwardThrowPosition = _transform.GetChild(4).GetChild(1).GetChild(0).transform;
    }

    /// <summary> Check if the down raycast is hitting the ground </summary>
    void GroundCheck()
    {
        // RaycastHit2D converts to true when the linecast hit a collider on the Ground layer.
        // Every grounded tick refills air actions and the winged greaves dash.
        isGrounded = GroundLinecast();
        _animator.SetBool("isGrounded", isGrounded);
        if (isGrounded)
        {
            currentAirActions = maxAirActions;
            canUseWingedGreaves = wingedGreavesUnlocked;
        }

        // This runs every tick whether grounded or not, so a splat count of 2 lasts until the
        // start of the following tick.
        if (currentWallSplatCount >= 2)
        {
            currentWallSplatCount = 0;
        }
    }

    /// <summary>
    /// Type 0 casts to groundCheck for the normal grounded test, and any other value casts to
    /// groundCheck2.
    /// </summary>
    private RaycastHit2D GroundLinecast(int type = 0)
    {
        if (type == 0)
        {
            return Physics2D.Linecast(_transform.position, groundCheck.position, groundLayer);
        }
        else
        {
            return Physics2D.Linecast(_transform.position, groundCheck2.position, groundLayer);
        }
    }

    /// <summary> This applies the movement speed when walking or running on the ground </summary>
    void WalkCheck()
    {
        // Walking and running only change velocity when grounded and free. Otherwise the existing
        // velocity is left to physics.
        if (isControllable && isGrounded && !isDashing && !isInJumpSquat && !isInJumpRecovery && canMove && !isInGuardbreak)
        {
            if (isRunning)
            {
                _rigidbody.velocity = new Vector2(xAxis * runSpeed, _rigidbody.velocity.y);
                dustEffectSpawnTimeLeft--;
                if (dustEffectSpawnTimeLeft <= 0)
                {
                    SpawnDustEffect();
                    dustEffectSpawnTimeLeft = dustEffectSpawnTimeMax;
                    // Running costs ST: with dustEffectSpawnTimeMax 1, the countdown hits 0 every
                    // tick, so each running tick spawns dust and takes 1 ST.
                    STUpdate(1);
                }
            }
            else
            {
                // Walking back while inside guard range holds the character still instead of
                // retreating.
                if (isInGuardRange && xAxis * _transform.localScale.x < 0)
                {
                    _rigidbody.velocity = new Vector2(0, 0);
                }
                else
                {
                    _rigidbody.velocity = new Vector2(xAxis * walkSpeed, _rigidbody.velocity.y);
                }
            }
        }
        _animator.SetBool("isInGuardRange", isInGuardRange);
    }
    
    void AirCheck()
    {
        if (isInJumpSquat)
        {
            // The jump force is delayed until the squat timer runs out, so jumpSquatTimeMax 3
            // means three grounded ticks first.
            jumpSquatTimeLeft--;
            print("Jump Squat Time Left: " + jumpSquatTimeLeft);
            if (jumpSquatTimeLeft <= 0)
            {
                isInJumpSquat = false;
                _animator.SetBool("isInJumpSquat", false);
                // Mass is multiplied by 10 for the airborne phase before jumpHeight is applied,
                // and JumpRecovery restores it on landing.
                UpdateMass(false);
                // When canMove is false at takeoff, a horizontal push of xAxis * walkSpeed * 200
                // is added to the vertical force.
                if (!canMove)
                {
                    _rigidbody.AddForce(new Vector2(xAxis * walkSpeed * 200, 0));
                }
                _rigidbody.AddForce(new Vector2(0, jumpHeight));
                Instantiate(jumpingDustEffect, jumpingDustEffectSpawnPoint.position, Quaternion.identity);
                // Air attacks stay off for airActionCooldownMax ticks after takeoff, then come
                // back below together with parry.
                airActionCooldownLeft = airActionCooldownMax;
                ToggleAirAttackUsability(false);
            }
        }
        if (!isGrounded)
        {
            _animator.SetFloat("HorizontalVelocity", Mathf.Abs(_rigidbody.velocity.x));
            _animator.SetFloat("VerticalVelocity", _rigidbody.velocity.y);
            if (!jumpRecoveryTrigger)
            {
                jumpRecoveryTrigger = true;
            }
            if (airActionCooldownLeft > 0)
            {
                airActionCooldownLeft--;
                if (airActionCooldownLeft == 0)
                {
                    ToggleAirAttackUsability(true);
                    // Parry returns when the cooldown ends, but not during hitstun.
                    canParry = !isInHitStun;
                }
            }

        }
        // The first grounded tick after any airborne tick starts the landing recovery. Later ticks
        // run JumpRecovery until it ends.
        if (isGrounded && jumpRecoveryTrigger)
        {
            jumpRecoveryTrigger = false;
            isInJumpRecovery = true;
            _animator.SetBool("isInJumpRecovery", true);
            jumpRecoveryTimeLeft = jumpRecoveryTimeMax;
        }
        else if (isInJumpRecovery)
        {
            JumpRecovery();
        }

        //Landing from an airborne knockdown begins the knockdown on the ground
        if (isGrounded && knockdownAirCheck && !isInKnockdown)
        {
            // Horizontal input and motion are cleared and mass is restored before KnockdownBegin,
            // which also resets knockdownLevel so this branch cannot run again.
            print("B");
            xAxis = 0;
            _rigidbody.velocity = new Vector2(0, _rigidbody.velocity.y);
            UpdateMass(true);

            isInJumpRecovery = false; knockdownAirCheck = false;
            canWallBounce = false; canWallSplat = false;
            canMove = false;
            KnockdownBegin(knockdownLevel);
        }

        if (!isGrounded && knockdownLevel > 0)
        {
            // This flag is raised again on every airborne tick while a knockdown level is pending.
            knockdownAirCheck = true;
        }
    }

    public void UpdateGravityScale(bool defaultGS = false)
    {
        if (defaultGS)
        {
            _rigidbody.gravityScale = originalGravityScale;
        }
        else
        {
            _rigidbody.gravityScale = 0;
        }
    }

    /// <summary>
    /// The factor applies to the current mass. UpdateMass(true) always goes back to the value
    /// captured in Start.
    /// </summary>
    public void UpdateMass(bool defaultMass = false)
    {
        if (defaultMass)
        {
            _rigidbody.mass = originalMass;
        }
        else
        {
            _rigidbody.mass *= 10;
        }
    }

    void Jumping(int jumpType = 0)
    {
        // Type 0 only starts the ground squat, and AirCheck applies the force later. Type 1 is an
        // immediate air jump that spends one air action.
        if (jumpType == 0)
        {
            print("Ground Jump");
            if (isRunning) EndRun();
            isInJumpSquat = true;
            canJump = false;
            canParry = false;
            _animator.SetBool("isInJumpSquat", true);
            jumpSquatTimeLeft = jumpSquatTimeMax;
            // Starting a ground jump mid-move cancels the move, and the next FrameCheck runs the
            // end-of-move reset.
            if (currentFrameData > 0)
            {
                CancelAttack();
            }
        }
        else if (jumpType == 1)
        {
            print("Air jump");
            // The current velocity is replaced before the force, so any rise or fall speed is
            // discarded and each air jump starts from the same vertical speed.
            _rigidbody.velocity = new Vector2(xAxis * walkSpeed, -1);
            currentAirActions--;
            _rigidbody.AddForce(new Vector2(0, jumpHeight));      
            Instantiate(airJumpDustEffect, jumpingDustEffectSpawnPoint.position, Quaternion.identity);
        }
        if (airJumpBuffer > 0) airJumpBuffer--;
    }

    public virtual void JumpRecovery()
    {
        // Each recovery tick turns to face the opponent, stops horizontal drift and restores mass.
        DirectionCheck();
        jumpRecoveryTimeLeft--;
        _rigidbody.velocity = new Vector2(0, _rigidbody.velocity.y);
        UpdateMass(true);
        print(jumpRecoveryTimeLeft);

        if (jumpRecoveryTimeLeft <= 0)
        {
            isInJumpRecovery = false;

            // After a knockdown landing, jump and parry stay locked until the knockdown itself
            // ends.
            canJump = (knockdownLevel == 0);
            canParry = (knockdownLevel == 0);
            _animator.SetBool("isInJumpRecovery", false);
        }
    }

    /// <summary> Flips the character to face the other player when they are on the wrong side, and flips back a pending direction change once the character is free</summary>
    public void DirectionCheck(bool midAttack = false)
    {
        // First applies a flip the opponent requested after its own side switch, but only once
        // this character is idle and not dashing, rolling or knocked down.
        if (directionChangeCheck)
        {
            if (currentFrameData < 0)
            {
                if (!isDashing && !isRolling && !isInKnockdown && !isInKnockdownRecovery)
                {
                    directionChangeCheck = false;
                    Vector2 direct = new Vector2(_transform.localScale.x, _transform.localScale.y);
                    direct.x *= -1;
                    _transform.localScale = direct;
                }
            }
        }
        // Falls back to the component's transform when _transform has not been assigned yet.
        if (_transform == null)
        {
            _transform = transform;
        }
        // True when the character stands left of the opponent but faces left, or right of it but
        // faces right.
        if (_transform.position.x < otherPlayerTransform.position.x && _transform.localScale.x < 0
            || _transform.position.x > otherPlayerTransform.position.x && _transform.localScale.x > 0)
        {
            // Flips when grounded and idle, or mid-move when midAttack is passed, but never in
            // knockdown. It then flags the opponent to make its own pending flip.
            if (isGrounded && currentFrameData < 0 | midAttack
                && !isInKnockdown && !isInKnockdownRecovery)
            {
                print("Side switch");
                Vector2 direct = new Vector2(_transform.localScale.x, _transform.localScale.y);
                direct.x *= -1;
                _transform.localScale = direct;
                otherPlayer.directionChangeCheck = true;
            }
        }
    }
    
    void CrouchCheck()
    {
        // Crouching moves through four stages across ticks: entry when down is first held, the
        // squat countdown, holding, and the stand-up recovery. crouchTimeMax 3 makes both the
        // squat and the recovery three ticks long.
        if (isGrounded && canMove && !isCrouching && !isDashing && dashBackCooldownTimeLeft == 0 && yAxis < 0 && currentFrameData <= 0 && !isInGuardbreak)
        {//Note we need to check that the frame data isn't on, cause when grounded on the frame when an attack is interrupted, it does not immediately set the frame data to -1 it waits for the FrameCheck
            canMove = false;
            _rigidbody.velocity = new Vector2(0, _rigidbody.velocity.y);
            isCrouching = true;
            _animator.SetBool("isCrouching", true);
            isInCrouchSquat = true;
            _animator.SetBool("isInCrouchSquat", true);
            crouchTimeLeft = crouchTimeMax;
            canParry = false;

            // No attacks are allowed during the squat. They return when the squat completes or is
            // cancelled.
            ToggleAttackUsability(false, false);
        }
        else if (isInCrouchSquat)
        {
            crouchTimeLeft--;
            if (yAxis >= 0)
            {//You can cancel your crouch movement, even midway through a crouch
                canMove = true;
                isCrouching = false;
                _animator.SetBool("isCrouching", false);
                isInCrouchSquat = false;
                _animator.SetBool("isInCrouchSquat", false);
                crouchTimeLeft = 0;
                canParry = true;
                ToggleAttackUsability(false, true);
            }
            else if (yAxis < 0 && crouchTimeLeft == 0)
            {
                // The squat has finished with down still held: attacks and parry come back, but
                // canMove stays false until the stand-up recovery ends.
                _animator.SetBool("isInCrouchSquat", false);
                isInCrouchSquat = false;
                canParry = true;
                ToggleAttackUsability(false, true);
            }
        }
        else if (isCrouching && currentFrameData <= 0 && !isInCrouchRecovery)
        {
            // yAxis > -1 means down was released, which starts the three-tick stand-up recovery
            // with parry locked.
            if (yAxis > -1)
            {
                isInCrouchRecovery = true;
                _animator.SetBool("isInCrouchRecovery", true);
                crouchTimeLeft = crouchTimeMax;
                canParry = false;
            }
        }
        else if (isInCrouchRecovery)
        {
            crouchTimeLeft--;
            if (crouchTimeLeft == 0)
            {
                isInCrouchRecovery = false;
                _animator.SetBool("isInCrouchRecovery", false);
                canMove = true;
                canJump = true;

                isCrouching = false;
                _animator.SetBool("isCrouching", false);
                canParry = true;
            }
        }
        // The shadow follows the crouch state every tick.
        characterShadowScript.CrouchUpdate(isCrouching);
    }

    /// <summary>
    /// Starts a forward dash, run or back dash on the ground, or an air dash in the air, then updates the running, dashing and back dash recovery states
    /// </summary>
    void DashCheck()
    {
        // A dash needs a buffered press, no dash, roll or burst already running, no move at all
        // (currentFrameData -1, so the move's final 0 tick also blocks it) and no pending
        // knockdown.
        if (dashInputBuffer > 0 && !isDashing && !isRolling && !isInBurst && currentFrameData == -1 && knockdownLevel == 0)
        {
            if (isGrounded)
            {
                // A forward or neutral direction picks the forward dash. The run is only tried
                // when forward dashing is disabled.
                if (canForwardDash && xAxis * _transform.localScale.x >= 0)
                {
                    StartDash(1);
                }
                else if (canRun && xAxis * _transform.localScale.x >= 0)
                {
                    isRunning = true;
                    canParry = false;
                }
                else if (canBackDash && xAxis * _transform.localScale.x < 0)
                {
                    StartDash(-1);
                }
            }
            else if ((!isGrounded && canAirDash && currentAirActions > 0 && airActionCooldownLeft == 0)
                  || (canUseWingedGreaves && wingedGreavesUnlocked))
            {
                // The winged greaves dash is spent only once normal air actions are used up, so it
                // works as one extra air dash per airborne stretch.
                if (currentAirActions == 0 && canUseWingedGreaves && wingedGreavesUnlocked)
                {
                    canUseWingedGreaves = false;
                }
                if (xAxis * _transform.localScale.x >= 0)
                {
                    StartDash(1, true);
                }
                else
                {
                    StartDash(-1, true);
                }
            }
        }

        // The dash buffer is counted down here rather than in InputChecker, after the dash and
        // burst checks have read it.
        if (dashInputBuffer > 0) dashInputBuffer--;

        if (isRunning)
        {
            //run can be canceled with single direction input, or down
            if (xAxis * _transform.localScale.x < 1 || yAxis < 0)
            {
                EndRun();
            }
        }

        if (isDashing)
        {
            DoDash();
        }
        
        //When the counter ends a back dash, this code is entered (once)
        if (dashBackCooldownTimeLeft > 0)
        {
            // Counts down the landing recovery of a grounded back dash. When it reaches 0, EndDash
            // restores control and jumping comes back.
            dashBackCooldownTimeLeft--;
            if (dashBackCooldownTimeLeft == 0)
            {
                EndDash();
                canJump = true;
                isInDashRecovery = false;
                _animator.SetBool("isInDashRecovery", false);
            }
        }
        else
        {
            // The animator's xAxis is given relative to facing, and it is left untouched during
            // the back-dash recovery.
            _animator.SetInteger("xAxis", xAxis * (int)_transform.localScale.x);
        }

        _animator.SetBool("isDashing", isDashing);
        _animator.SetBool("isRunning", isRunning);
    }

    void StartDash(int setDashDirection, bool isInAir = false)
    {
        dashStartupLeft = dashStartupMax;
        print("start dash");
        dashDirection = setDashDirection;
        if (isInAir)
        {
            // An air dash spends one air action. A ground dash instead locks walking and rolling
            // until EndDash.
            currentAirActions--;
        }
        else
        {//Cannot move or roll until the dash ends
            canMove = false;
            canRoll = false;
        }
        if (setDashDirection == -1)
        {

            // A back dash disables all attacks, and EndDash enables the defaults again.
            ToggleAttackUsability(false, false);
        }
        isDashing = true;

        canJump = false;

        canParry = false;

        _animator.SetTrigger("dashStart");
        _animator.SetInteger("directionFacing", xAxis * (int)_transform.localScale.x);

        // Every dash, ground or air, costs 5 ST and restarts the ST regen cooldown.
        STUpdate(5);
    }

    /// <summary>
    /// This is looped in FixedUpdate until the bool variable for isDashing is false
    /// </summary>
    void DoDash()
    {
        // During startup the character hangs in place with gravity off, so even an air dash pauses
        // before it moves.
        if (dashStartupLeft > 0)
        {
            dashStartupLeft--;
            _rigidbody.velocity = new Vector2(0, 0);
            print(dashStartupLeft);
            UpdateGravityScale();
        }
        else
        {
            if (dashStartupLeft == 0)
            {//On the frame 1 of the counter
                if (isGrounded)
                {
                    SpawnDustEffect();
                }
                else
                {
                    soundScript.PlaySoundEffect(null, "Airdash");

                    SpawnGustEffect();
                }
                // Moves the counter to -1 so that the startup effect spawns only once.
                dashStartupLeft--;
            }
            if (dashDirection == 1)
            {
                _rigidbody.velocity = new Vector2(_transform.localScale.x * dashSpeed, 0);
                dashForwardTimeLeft -= 0.1f;
            }
            else
            {
                // The back dash moves one unit per second slower than the forward dash: 11 against
                // 12 with the default dashSpeed.
                _rigidbody.velocity = new Vector2(_transform.localScale.x * -1 * (dashSpeed - 1), 0);
                dashBackTimeLeft -= 1f;
            }
            if (dashBackTimeLeft <= 0 && isGrounded) //if backdashing, this allows the cooldown to start when they land on the ground
            {
                isInDashRecovery = true;
                dashBackCooldownTimeLeft = dashBackCooldownTimeMax;

                _rigidbody.velocity = new Vector2(0, 0);
                isDashing = false;
                _animator.SetInteger("xAxis", 0);
                _animator.SetBool("isInDashRecovery", true);
            }
            else if (dashBackTimeLeft <= 0 || dashForwardTimeLeft <= 0)
            {
                print("End dash");
                EndDash();
                if (isGrounded)
                {
                    canJump = true;
                }
            }
        }
    }

    /// <summary>
    /// Ends the dash and resets the dash timers
    /// </summary>
    public void EndDash()
    {
        canMove = true;
        canRoll = true;
        isDashing = false;
        print("parry A");
        canParry = true;

        // Restores the gravity that the dash startup turned off.
        UpdateGravityScale(true);

        // Both timers are refilled so the next dash starts with its full length.
        dashBackTimeLeft = dashBackTimeMax;
        dashForwardTimeLeft = dashForwardTimeMax;

        ToggleAttackUsability(false, true);
    }

    /// <summary>
    /// Stop running if neutral or back is pressed or if the player holds down
    /// </summary>
    public void EndRun()
    {
        isRunning = false;
        canParry = true;
        _animator.SetBool("isRunning", false);
        // Setting the dust countdown to 0 makes the next run spawn its first dust cloud, and pay
        // its first ST, on its first tick.
        dustEffectSpawnTimeLeft = 0;
    }
    
    /// <summary>
    /// Starts a roll with down and dash on the ground and moves the character forward until the roll ends
    /// </summary>
    public void RollingCheck()
    {
        // Recomputed every tick: rollTimeLeft 0 means no roll is running, and any active move with
        // frames left blocks a roll.
        canRoll = (canUseRoll && isGrounded && !isDashing && rollTimeLeft == 0 && !(currentFrameData > 0));
        if (canRoll && dashInputBuffer > 0 && yAxis < 0)
        {
            print(canRoll);
            _animator.SetBool("isRolling", true);
            _animator.SetTrigger("Roll");
            canMove = false;
            canJump = false;
            isRolling = true;
            isCrouching = false;

            // The roll then moves at rollSpeed for rollTimeMax ticks, 60 by default, with gravity
            // off.
            rollTimeLeft = rollTimeMax;

            UpdateGravityScale();

            ToggleAttackUsability(false, false);

            SpawnDustEffect();

            // Starting a roll costs 5 ST, the same as a dash.
            STUpdate(5);
        }
        else if (rollTimeLeft > 0)
        {
            _rigidbody.velocity = new Vector2(_transform.localScale.x * rollSpeed, 0);
            rollTimeLeft--;
            if (rollTimeLeft == 0)
            {
                if (rollBox.collisionCheck)
                {//if they end the roll standing in front of another character, they are pushed back a little
                    // The character is placed one unit behind the opponent's x along its own
                    // facing, so the two end the roll no longer overlapping.
                    _transform.position = new Vector2(otherPlayerTransform.position.x - _transform.localScale.x * 1, _transform.position.y);
                }
                EndRoll();
            }
        }
    }

    /// <summary>
    /// Ends the roll and leaves the character crouching
    /// </summary>
	public void EndRoll()
    {
        print("End roll");
        _rigidbody.velocity = new Vector2(0, 0);
        _animator.SetBool("isRolling", false);
        isRolling = false;
        canJump = true;
        canRoll = true;
        UpdateGravityScale(true);

        // A finished roll always leaves the character crouching, so CrouchCheck's recovery stage
        // has to run before walking is possible again.
        _animator.SetBool("isCrouching", true);
        isCrouching = true;

        if (!isCrouching) canMove = true;

        // Re-faces the opponent, since the roll may have carried the character past it.
        DirectionCheck();

        ToggleAttackUsability(false, true);
    }

    public void SpawnDustEffect()
    {
        GameObject temp = Instantiate(dustEffect, dustEffectSpawnPoint.position, Quaternion.identity);
        int mirror = 1;
        // Example: facing right with xAxis 1 gives mirror 1. xAxis 0 or -1 gives -1, so the effect
        // is flipped unless the player holds the facing direction.
        if (xAxis != (int)_transform.localScale.x) mirror = -1;
        temp.GetComponent<HitEffect>().Transform((int)_transform.localScale.x * mirror);
    }

    /// <summary>
    /// Pretty much the same as SpawnDustEffect
    /// </summary>
    public void SpawnGustEffect()
    {
        GameObject temp = Instantiate(gustEffect, gustEffectSpawnPoint.position, Quaternion.identity);
        int mirror = 1;
        if (xAxis != (int)_transform.localScale.x) mirror = -1;
        temp.GetComponent<HitEffect>().Transform((int)_transform.localScale.x * mirror);
    }

    /// <summary> Checks whether the character is near either corner of the stage
    /// </summary>    
    public bool CornerCheck(float threshold = 0)
    {
        // The stage edges sit at x = ±13.5, and the threshold widens the zone. With threshold 2,
        // anything beyond 11.5 or below -11.5 counts as cornered.
        return _transform.position.x > 13.5f - threshold || _transform.position.x < -13.5f + threshold;
    }

    /// <summary>
    /// Puts the character into a knockdown on the ground
    /// </summary>
    public void KnockdownBegin(int KDLevel)
    {
        print("A");
        _rigidbody.AddForce(new Vector2(0, 0), ForceMode2D.Impulse);
        isInKnockdown = true;
        _animator.SetBool("isInKnockdown", true);
        _animator.SetTrigger("knockdownStart");
        // The standing collider is swapped for the knockdown collider until KnockdownCheck ends
        // the knockdown.
        solidColliderGrounded.SetActive(false);
        solidColliderKnockdown.SetActive(true);

        // Level 2 gives the hard knockdown of 60 ticks. Every other level gives the soft one of
        // 30.
        if (KDLevel == 2)
        {
            knockdownTimeLeft = hardKnockdownTimeMax;
        }
        else
        {
            knockdownTimeLeft = softKnockdownTimeMax;
        }
        knockdownRecoveryTimeLeft = knockdownRecoveryTimeMax;

        canMove = false;
        canJump = false;

        // Any remaining hitstun is dropped, so the knockdown timers take over control.
        hitStunLeft = 0;

        ToggleAttackUsability(false, false);

        // Clearing the level stops AirCheck from raising knockdownAirCheck again on later airborne
        // ticks.
        knockdownLevel = 0;
        _animator.SetInteger("knockdownLevel", 0);

        // A KO'd character that hits the floor ends the losing animation immediately.
        if (isKOd)
        {
            print("bm.KOLoseAnimationOver(playerNumber);");
            _rigidbody.velocity = new Vector2(0, 0);
            bm.KOLoseAnimationOver(playerNumber);
        }
    }

    /// <summary>
    /// Counts down the knockdown and moves on to the knockdown recovery when it ends
    /// </summary>
    public void KnockdownCheck()
    {
        knockdownTimeLeft--;
        // Both flags come from the same counter, so knockdown and recovery switch over on the same
        // tick, and the standing collider returns then.
        isInKnockdown = (knockdownTimeLeft > 0);
        _animator.SetBool("isInKnockdown", isInKnockdown);
        _rigidbody.AddForce(new Vector2(0, 0));

        isInKnockdownRecovery = (knockdownTimeLeft <= 0);
        if (isInKnockdownRecovery)
        {
            solidColliderGrounded.SetActive(true);
            solidColliderKnockdown.SetActive(false);
        }
    }

    /// <summary>
    /// Counts down the knockdown recovery and gives control back when it ends
    /// </summary>
    public void KnockdownRecoveryCheck()
    {
        knockdownRecoveryTimeLeft--;
        // Recovery runs for knockdownRecoveryTimeMax ticks, 12 by default.
        isInKnockdownRecovery = (knockdownRecoveryTimeLeft > 0);
        _animator.SetBool("isInKnockdownRecovery", isInKnockdownRecovery);
        _rigidbody.AddForce(new Vector2(0, 0));

        if (!isInKnockdownRecovery)
        {
            canMove = true;
            canJump = true;
            isCrouching = false;
            isInGuardRange = false;
            _animator.SetBool("isInGuardRange", false);
            // On getting up, every attack is enabled, including the 5AA, 5AAA and 5BB follow-ups,
            // not just the defaults.
            ToggleAttackUsability(true, false);

            // Getting up clears the wall bounce and splat counts for the next combo.
            currentWallBounceCount = 0;
            currentWallSplatCount = 0;

            // Undoes the facing flip that WallBounce applied, if hitstun's own undo has not
            // already done it.
            if (wallBounceFlipped)
            {
                Vector2 direct = new Vector2(_transform.localScale.x, _transform.localScale.y);
                direct.x *= -1;
                _transform.localScale = direct;
                wallBounceFlipped = false;
            }

            DirectionCheck();
        }
    }
    
    public virtual void InputChecker()
    {
        // While pauseBuffer is nonzero, nothing in this method runs.
        if (pauseBuffer == 0)
        {
            // Only the A, B, C and function buffers count down here. Dash counts down in DashCheck
            // and grab just below.
            if (attackAInputBuffer > 0) attackAInputBuffer--;
            if (attackBInputBuffer > 0) attackBInputBuffer--;
            if (attackCInputBuffer > 0) attackCInputBuffer--;
            if (functionInputBuffer > 0) functionInputBuffer--;

            // Any two of A, B and C buffered together count as the grab input. During the
            // opponent's grab they tech it instead.
            if (attackAInputBuffer > 0 && attackBInputBuffer > 0 || attackBInputBuffer > 0 && attackCInputBuffer > 0 || attackAInputBuffer > 0 && attackCInputBuffer > 0)
            {
                // A tech releases both sides at once: this character as the grabbed one and the
                // opponent as the grabber.
                if (grabTechTimeLeft > 0)
                {
                    print("Teched");
                    GrabTeched(false);
                    otherPlayer.GrabTeched(true);
                }
                else
                {
                    grabInputBuffer = inputMaxBuffer;
                }
            }
            else if (grabInputBuffer > 0)
            {
                grabInputBuffer--;
            }
            // A burst needs function and dash buffered together, control, a full meter, HP above 0
            // and no win pose.
            if (functionInputBuffer > 0 && dashInputBuffer > 0 && isControllable && canBurst && currentBurst == maxBurst && currentHP > 0 && !isInWinPose)
            {
                print("Begin burst");
                isInBurst = true;
                _animator.SetBool("isInBurst", true);
                burstTimeLeft = burstTimeMax;
                _rigidbody.AddForce(new Vector2(0, 0));
                // Gravity is turned off for the burst's length, and BurstUpdate restores it when
                // the burst ends.
                UpdateGravityScale();

                canBurst = false;

                // An active dash, run or roll is ended first, so their own timers cannot move the
                // character during the burst.
                if (isDashing)
                {
                    EndDash();
                }

                if (isRunning)
                {
                    EndRun();
                }

                if (isRolling)
                {
                    rollTimeLeft = 0;
                    EndRoll();
                }
                if (!isGrounded)
                {
                    // An airborne burst spends all remaining air actions and blocks air jumps.
                    currentAirActions = 0;
                    canAirJump = false;
                }
                else
                {
                    isCrouching = false;
                }

                isControllable = false;
                canMove = false;

                //Clearing the dash and function inputs so that the burst does not also trigger a dash
                dashInputBuffer = 0; functionInputBuffer = 0;
                _animator.SetBool("isCrouching", false);
                
                if (!furyAmplifierUnlocked)
                {
                    // The burst object is spawned slightly in front of the sprite on the z axis
                    // and set up with this player's number and facing.
                    Instantiate(burstEffect, new Vector3(_transform.position.x, _transform.position.y, -1), Quaternion.identity).GetComponent<Burst>().Setup(playerNumber, (int)_transform.localScale.x);
                }
                else
                {
                    Instantiate(burstEffectAmplified, new Vector3(_transform.position.x, _transform.position.y, -1), Quaternion.identity).GetComponent<Burst>().Setup(playerNumber, (int)_transform.localScale.x);
                }
                
                ToggleAttackUsability(false, false);
                // The meter is emptied and FixedUpdate refills it by one per tick, 3600 ticks with
                // the default maxBurst.
                currentBurst = 0;
                
            }
        }
    }

    public void InputCheckerDefault()
    {
        // At most one move starts per call, chosen in priority order: launcher, then grab, then C,
        // B and A. With several buttons buffered, the higher one wins.
        if (isControllable && !isInCrouchRecovery)
        {
            if (grabTechCooldownLeft <= 0)
            {
                // The launcher needs function without down, the ground and at least 10 MP, which
                // Launcher then spends.
                if (functionInputBuffer > 0 && yAxis >= 0 && isGrounded && canUseLauncher && currentMP >= 10)
                {
                    Launcher();
                }
                else if (grabInputBuffer > 0 && canUseGrab && !isCrouching && isGrounded)
                {
                    print(playerNumber.ToString() + " Do grab");
                    Grab();
                }
                else if (attackCInputBuffer > 0)
                {
                    if (yAxis < 0 && isGrounded && canUse2C && !isDashing)
                    {
                        C2();
                    }
                    else if (canUseOverhead && isGrounded && xAxis == 1 * _transform.localScale.x)
                    {
                        // Holding toward the facing side with C on the ground gives the overhead
                        // ahead of 5C. Down has already been claimed by 2C above.
                        Overhead();
                    }
                    else if (yAxis >= 0)
                    {
                        if (isGrounded && canUse5C && !isDashing)
                        {
                            C5();
                        }
                        else if (canUseJC)
                        {
                            CJumping();
                        }
                    }
                }
                else if (attackBInputBuffer > 0)
                {
                    if (yAxis < 0 && isGrounded && canUse2B && !isDashing)
                    {
                        B2();
                    }
                    else if (yAxis >= 0)
                    {
                        if (isGrounded && canUse5B && !isDashing)
                        {
                            B5();
                        }
                        else if (canUseJB)
                        {
                            BJumping();
                        }
                    }
                }
                else if (attackAInputBuffer > 0)
                {
                    if (yAxis < 0 && isGrounded && canUse2A && !isDashing)
                    {
                        A2();
                    }
                    else if (yAxis >= 0)
                    {
                        // Forward plus A on the ground gives the anti-air ahead of 5A.
                        if (isGrounded && canUseAntiAir && !isDashing && xAxis == 1 * _transform.localScale.x)
                        {
                            AntiAir();
                        }
                        else if (isGrounded && canUse5A && !isDashing)
                        {
                            A5();
                        }

                        // A5 and AntiAir clear canUse5AA through ToggleAttackUsability, so 5AA
                        // only starts here when neither just began and a 5A hit cancel has set
                        // canUse5AA.
                        if (isGrounded && canUse5AA && !isDashing)
                        {
                            AA5();
                        }
                        else if (canUseJA)
                        {
                            AJumping();
                        }
                    }
                }
            } 
            else
            {
                print("Fuck");
            }
        }
    }

    public virtual void HitCancel()
    {
        // Which follow-ups open depends on the move that connected. For example, 5A unlocks 5AA,
        // 5B and 2B, while Launcher opens nothing. Flags already on are left on.
        switch (currentAttackName)
        {
            case "5A":
                canUse5AA = true;
                canUse5B = canUse2B = true;
                break;
            case "5AA":
                canUse5B = canUse2B = true;
                break;
            case "2A":
                canUse2A = true;
                canUse5B = canUse2B = true;
                break;
            case "JA":
                canUseJB = true;
                break;

            case "AntiAir":
                canUse5C = canUse2C = canUseOverhead = canUseLauncher = true;
                break;
            case "5B":
            case "2B":
            case "6B":
                canUse5C = canUse2C = canUseOverhead = true;
                break;
            case "JB":
                canUseJC = true;
                break;
            case "5C":
                canUse2C = canUseOverhead = canUseLauncher = true;
                break;
            case "2C":
                canUse5C = canUseOverhead = canUseLauncher = true;
                break;

            case "Fireball":
                canUse5C = canUse2C = canUseOverhead = canUseLauncher = true;
                break;

            case "Overhead":
                canUse5C = canUse2C = canUseLauncher = true;
                break;
            case "Launcher":
                break;

            default:
                print(currentAttackName);
                break;
        }
        // Restarts the cancel countdown and consumes the trigger, so the cancel is applied once
        // per hit.
        hitCancelLeft = hitCancelMax;
        hitCancelTrigger = false;
    }

    public virtual void FrameCheck()
    {
        if (currentFrameData > 0)
        {
            // Counts the move down tick by tick and keeps the animator's frame counter in step
            // with it.
            currentFrameData--;
            _animator.SetInteger("FrameDataActiveMove", currentFrameData);
        }
        else if (currentFrameData == 0)
        {
            if (isUsingItem) isUsingItem = false;
            // A move that ends while crouching keeps walking and jumping locked, and CrouchCheck
            // releases them.
            canMove = !isCrouching;
            canJump = !isCrouching;
            if (listOfSupers.Contains(currentAttackName))
            {
                bm.superAnimator.SetTrigger("Lighten");
            }
            currentFrameData--;
            currentAttackName = "";

            ToggleAttackUsability(false, true);
            canParry = true;
            // Burst becomes available again only while the opponent still has HP.
            canBurst = (otherPlayer.currentHP > 0);
            print("canBurst: " + canBurst);
            canAirJump = false;
            hitCancelTrigger = false;
        }
    }

    public void CancelAttack()
    {
        // Setting 0 instead of -1 makes the next FrameCheck run the end-of-move reset.
        currentFrameData = 0;
        _animator.SetInteger("FrameDataActiveMove", currentFrameData);
        currentAttackName = "";
        ToggleAttackUsability(false, true);
    }
    
    public void SetAttackProperties(int setFrameData, string setName, bool setCanMove, bool crouching = false)
    {
        currentFrameData = setFrameData;
        currentAttackName = setName;

        // Crouching moves only keep the crouch state on the ground. An airborne call leaves
        // isCrouching false.
        isCrouching = (crouching && isGrounded);

        // The move name doubles as the Animator trigger name, so each name passed in has to match
        // a trigger.
        _animator.SetTrigger(setName);
        canMove = setCanMove;
        canJump = false;
        canParry = false;
        canAirJump = false;
        canBurst = false;

        // Moves that don't allow movement stop horizontal drift but keep vertical velocity, so a
        // grounded move doesn't slide.
        if (!setCanMove) _rigidbody.velocity = new Vector2(0, _rigidbody.velocity.y); 
        hitCancelTrigger = false;
    }

    public virtual void ToggleAttackUsability(bool allTrue = false, bool allDefault = false)
    {
        // (false, false) turns every attack off, (false, true) turns the openers on with the 5AA,
        // 5AAA and 5BB follow-ups off, and allTrue turns everything on.
        canUse5A = (allTrue || allDefault);
        canUse5AA = (allTrue);
        canUse5AAA = (allTrue);
        canUse2A = (allTrue || allDefault);
        canUseJA = (allTrue || allDefault);
        canUse5B = (allTrue || allDefault);
        canUse5BB = (allTrue);
        canUse2B = (allTrue || allDefault);
        canUseJB = (allTrue || allDefault);
        canUse5C = (allTrue || allDefault);
        canUse2C = (allTrue || allDefault);
        canUseJC = (allTrue || allDefault);
        canUseAntiAir = (allTrue || allDefault);
        canUseOverhead = (allTrue || allDefault);
        canUseLauncher = (allTrue || allDefault);
        // Grab stays off during a tech cooldown, whichever mode is requested.
        canUseGrab = (allTrue || allDefault) && !(grabTechCooldownLeft > 0);
    }
    public virtual void ToggleAirAttackUsability(bool allTrue = false)
    {
        // Only the three air attacks change. Ground attack flags are left as they were.
        canUseJA = (allTrue);
        canUseJB = (allTrue);
        canUseJC = (allTrue);
    }

    public virtual void StartSuper()
    {
        print(playerNumber.ToString() + " Start Super");
    }

    public virtual void A5()
    {
        if (isCrouching)
        {
            isCrouching = false;
        }
        SetAttackProperties(total5AFrames, "5A", false);
        ToggleAttackUsability(false, false);
    }
    public virtual void AA5()
    {
        SetAttackProperties(total5AAFrames, "5AA", false);
        ToggleAttackUsability(false, false);
    }
    public virtual void A2()
    {
        SetAttackProperties(total2AFrames, "2A", false, true);
        // When it hits in an ongoing combo within 2 units of a corner (|x| > 11.5), 2A pushes its
        // user back at 3 units per second.
        if (currentCombo > 0 && CornerCheck(2))
        {//Avoid crouching jabs from being able to corner link well
            _rigidbody.velocity = new Vector2(-3 * _transform.localScale.x, 0);
        }
        ToggleAttackUsability(false, false);
    }
    public virtual void AJumping()
    {
        SetAttackProperties(totalJAFrames, "JA", true);
        ToggleAttackUsability(false, false);
    }
    public virtual void A6()
    {
        print(playerNumber.ToString() + " 6A");
    }
    public virtual void B5()
    {
        SetAttackProperties(total5BFrames, "5B", false);
        ToggleAttackUsability(false, false);
    }
    public virtual void B2()
    {
        SetAttackProperties(total2BFrames, "2B", false, true);
        ToggleAttackUsability(false, false);
    }
    public virtual void BJumping()
    {
        SetAttackProperties(totalJBFrames, "JB", true);
        ToggleAttackUsability(false, false);
    }
    public virtual void C5()
    {
        SetAttackProperties(total5CFrames, "5C", false);
        ToggleAttackUsability(false, false);
    }
    public virtual void C2()
    {
        SetAttackProperties(total2CFrames, "2C", false, true);
        ToggleAttackUsability(false, false);
    }
    public virtual void CJumping()
    {
        SetAttackProperties(totalJCFrames, "JC", true);
        ToggleAttackUsability(false, false);
    }
    public virtual void AntiAir()
    {
        print(playerNumber.ToString() + " Anti-Air");
        EndRun();
        SetAttackProperties(totalAntiAirFrames, "AntiAir", false, true);
        ToggleAttackUsability(false, false);
        // The velocity is zeroed after SetAttackProperties, so vertical motion also stops, unlike
        // the plain normals.
        _rigidbody.velocity = new Vector2(0, 0);
    }
    public virtual void Overhead()
    {
        print(playerNumber.ToString() + " Overhead");
        EndRun();
        SetAttackProperties(totalOverheadFrames, "Overhead", false, true);
        ToggleAttackUsability(false, false);
        _rigidbody.velocity = new Vector2(0, 0);
    }
    public virtual void Launcher()
    {
        print(playerNumber.ToString() + " Launcher");
        EndRun();
        SetAttackProperties(totalLauncherFrames, "Launcher", false, true);
        ToggleAttackUsability(false, false);
        _rigidbody.velocity = new Vector2(0, 0);

        // Costs 10 MP and, through MPUpdate, restarts the MP regen cooldown.
        MPUpdate(10);
        SpawnMagicSpark();
        bm.SpecialDarkenBG();
    }

    public virtual void SpawnMagicSpark(float transformX = 0, float transformY = 0)
    {
        // The offsets are added in world space and are not mirrored by facing. Only the effect
        // sprite is mirrored, by the same rule as the dust effect.
        GameObject temp = Instantiate(magicSparkEffect, new Vector2(_transform.position.x + transformX, _transform.position.y + transformY), Quaternion.identity);
        int mirror = 1;
        if (xAxis != (int)_transform.localScale.x) mirror = -1;
        temp.GetComponent<HitEffect>().Transform((int)_transform.localScale.x * mirror);
    }

    public virtual void Grab()
    {
        SetAttackProperties(totalGrabFrames, "Grab", false);
        ToggleAttackUsability(false, false);
    }
    /// <summary>
    /// Hold the forward throw position
    /// </summary>
    public virtual void ForwardThrow()
    {
        print(playerNumber.ToString() + "Forward Throw");
        // Hands the grabbed opponent this throw's anchor, which its failed-tech branch in
        // FixedUpdate then snaps it to.
        otherPlayer.throwPositionOther = forwardThrowPosition;
        SetAttackProperties(totalForwardThrowFrames, "ForwardThrow", false);
        ToggleAttackUsability(false, false);
    }

    /// <summary>
    /// Hold the back throw position
    /// </summary>
    public virtual void BackwardThrow()
    {
        print(playerNumber.ToString() + "Back Throw");
        otherPlayer.throwPositionOther = backwardThrowPosition;
        SetAttackProperties(totalBackwardThrowFrames, "BackwardThrow", false);
        ToggleAttackUsability(false, false);
    }

    public void BeginParry()
    {
        // Needs at least 5 ST and spends 5. A grounded parry stops the character in place, while
        // an airborne one keeps its momentum.
        if (currentST >= 5)
        {
            _animator.SetBool("isParrying", true);
            parryTimeLeft = parryTimeMax;
            isParrying = true;
            canParry = false;
            canMove = false;
            if (isGrounded)
            {
                _rigidbody.velocity = new Vector2(0, 0);
            }

            STUpdate(5);
        }
    }

    public void ParryUpdate()
    {
        if (isParrying)
        {
            parryTimeLeft--;
            if (parryTimeLeft <= 0)
            {
                isParrying = false;
                canParry = true;
                // Movement stays locked if an attack or function press is still buffered when the
                // parry ends.
                canMove = (!isCrouching &&
                    attackAInputBuffer <= 0 &&
                    attackBInputBuffer <= 0 &&
                    attackCInputBuffer <= 0 &&
                    functionInputBuffer <= 0);

                _animator.SetBool("isParrying", false);
            }
        }
        else if (parryConnected)
        {
            // After a successful parry, control returns when parryTimeConnectedLeft runs out, and
            // gravity is restored for the parry made in the air.
            parryTimeConnectedLeft--;
            if (parryTimeConnectedLeft <= 0)
            {
                parryConnected = false;
                canParry = true;
                canMove = !isCrouching;

                _animator.SetBool("parryConnected", false);
                UpdateGravityScale(true);
            }
        }
    }

    public void ParryTintChange(bool onOrOff = true)
    {
        if (onOrOff)
        {
            print("ParryTintChange true: " + playerNumber.ToString());
            gameObject.GetComponent<SpriteRenderer>().color = new Color(255, 0, 0, 255);
        }
        else
        {
            gameObject.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 255);
        }
    }

    /// <summary>
    /// Counts down the burst and gives control back when it ends
    /// </summary>
    public void BurstUpdate()
    {
        // The character is held still on every burst tick. When the burst ends, all attacks,
        // including the follow-ups, are enabled.
        burstTimeLeft--;
        _rigidbody.velocity = new Vector2(0, 0);
        if (burstTimeLeft <= 0)
        {
            isInBurst = false;
            _animator.SetBool("isInBurst", false);
            canBurst = true;
            print(canBurst);

            ToggleAttackUsability(true, false);
            isControllable = true;
            canMove = true;
            UpdateGravityScale(true);
        }
    }

    /// <summary>
    /// Uses the single-use item in the given slot if there is one
    /// </summary>
    public void UseItem(int index)
    {
        // Slots 0 to 3 are reached from ControllerParry with A, B, C or function. An empty or
        // missing slot leaves without any effect.
        if (index == 0)
        {
            if (singleUseItemInputs.Count < 1 || singleUseItemInputs[0] == "") return;
        }
        else if (index == 1)
        {
            if (singleUseItemInputs.Count < 2 || singleUseItemInputs[1] == "") return;
        }
        else if (index == 2)
        {
            if (singleUseItemInputs.Count < 3 || singleUseItemInputs[2] == "") return;
        }
        else if (index == 3)
        {
            if (singleUseItemInputs.Count < 4 || singleUseItemInputs[3] == "") return;
        }
        canMove = false;
        canJump = false;
        _rigidbody.velocity = new Vector2(0, 0);
        isUsingItem = true;
        currentAttackName = "Item";
        _animator.SetTrigger("ItemUse");
        // The item use is locked for 30 ticks through the frame counter, and FrameCheck clears
        // isUsingItem when it ends.
        currentFrameData = 30;
        ToggleAttackUsability(false, false);
        Instantiate(itemUseEffect, new Vector2(_transform.position.x, _transform.position.y), Quaternion.identity);

        switch (singleUseItemInputs[index])
        {
            case "Crimson Potion":
                // Crimson Potion adds 500 HP, capped at maxHP by GainHP. Azure Potion refills MP
                // completely. Any other name uses up the slot with only the animation.
                GainHP(500);
                break;

            case "Azure Potion":
                MPUpdate(0, true);
                break;
        }
        // The slot is emptied rather than removed, so the list indices stay lined up with the icon
        // slots.
        singleUseItemInputs[index] = "";
        itemPanelIcons[index].ItemUsed();
        print(playerNumber.ToString() + ": item " + index);
    }

    /// <summary> Handles an incoming attack as a grab, a parry, a hit or a block </summary>
    public void Attacked(int damage, int chipDamage, float proration, int hitStun, int blockStun, int direction, AttackType attackType, float hKnockback, float vKnockback, float hKnockbackAir, float vKnockbackAir, float hKnockbackBlocked, float vKnockbackBlocked, int newKnockdownLevel, int hitStop, bool causesWallBounce, bool causesWallSplat, bool isSuper, AudioClip hitSoundEffect, AudioClip blockSoundEffect, bool canHitCancel = false, bool canJumpCancel = false)
    {
        // All incoming motion is cancelled first. Every outcome below then applies its own
        // knockback.
        _rigidbody.velocity = new Vector2(0, 0);

        // Two splats in the current combo make the character ignore hits until GroundCheck resets
        // the count.
        if (currentWallSplatCount >= 2)
        {
            print("Wallsplat 2 immunity");
            return;
        }
        else
        {
            // Only a grounded target can be grabbed. A grab that meets an airborne target goes on
            // through the parry, hit and block handling.
            if (attackType == AttackType.Grab && isGrounded)
            {
                Grabbed();
                otherPlayer.GrabConnected(true);
            }

            else
            {
                // A mid attack is parried at any height, a low one only while crouching, and a
                // high one only while standing.
                if (isParrying && (attackType == AttackType.Mid || (attackType == AttackType.Low && isCrouching) || (attackType == AttackType.High && !isCrouching)))
                {
                    parryConnected = true;
                    isParrying = false;
                    _animator.SetBool("parryConnected", true);
                    _animator.SetBool("isParrying", false);
                    // Example with the defaults: a hit while parryTimeLeft is 8, 7, 6 or 5 is a
                    // perfect parry, giving blockStun - 5 ticks of parry lock and 15 ST back.
                    // Later ticks give blockStun - 2 and 5 ST back.
                    if (parryTimeLeft >= parryTimeMax - parryTimePerfect)
                    {
                        parryTimeConnectedLeft = blockStun - 5;
                        bm.ParryFreeze(playerNumber, true, true);
                        STUpdate(-15);
                    }
                    else
                    {
                        parryTimeConnectedLeft = blockStun - 2;
                        bm.ParryFreeze(playerNumber, true, false);
                        STUpdate(-5);
                    }

                    if (!isGrounded)
                    {//Freeze mid-air momentum if hit parried in the air
                        UpdateGravityScale();
                    }
                }
                else if (DefendCheck(attackType, direction))
                {
                    impulseSource.GenerateImpulseWithForce(1f);
                    //HIT:
                    damage = (int)(damage * otherPlayer.currentComboProration);

                    _animator.SetBool("lowHit", attackType == AttackType.Low);
                    // Grounded and airborne targets take different knockback values. The attack's
                    // direction sign applies to the horizontal part only.
                    if (isGrounded)
                    {
                        Hit(damage, hitStun, hKnockback * direction, vKnockback, newKnockdownLevel, hitStop, causesWallBounce, causesWallSplat, isSuper, canHitCancel);
                    }
                    else if (!isGrounded)
                    {
                        Hit(damage, hitStun, hKnockbackAir * direction, vKnockbackAir, newKnockdownLevel, hitStop, causesWallBounce, causesWallSplat, isSuper, canHitCancel);
                    }

                    // The attacker collects its meter, hit-cancel and combo updates here. The
                    // defender then gains meter from 10% of the damage, unless the attack is a
                    // super.
                    otherPlayer.AttackConnected(canHitCancel, canJumpCancel, true, hitSoundEffect, damage);
                    otherPlayer.UpdateComboInfoBox(true, damage);
                    otherPlayer.ComboCount(false, proration);
                    if (!isSuper)
                    {
                        GainMeter((int)(damage * 0.1));
                    }
                }//BLOCK:
                else
                {
                    impulseSource.GenerateImpulseWithForce(.5f);
                    if (isGrounded)
                    {
                        Blocked(chipDamage, hKnockbackBlocked * direction, vKnockbackBlocked, blockStun, isSuper);
                    }
                    else
                    { //Character blocks while airborne
                        // An airborne block uses the air knockback reduced by 1 on each axis
                        // instead of the blocked values.
                        Blocked(chipDamage, (hKnockbackAir - 1) * direction, vKnockbackAir - 1, blockStun, isSuper);
                    }

                    // On a block the attacker still gains meter from half the damage, and the
                    // defender from 5%.
                    otherPlayer.AttackConnected(canHitCancel, canJumpCancel, false, blockSoundEffect, damage);
                    if (!isSuper)
                    {
                        GainMeter((int)(damage * 0.05));
                    }
                }
            }
        }

        //MIXUP: Trigger a mixup indicator and voice clip if a mixup is successful
        if (attackType == AttackType.Low && direction == xAxis && !isCrouching
            || (attackType == AttackType.High && isCrouching))
        {
            // The mixup indicator spawns 2 units above the character, and the mixed-up voice line
            // plays through the sound script.
            Instantiate(mixupIndicatorEffect, new Vector2(_transform.position.x, _transform.position.y + 2), Quaternion.identity);
            soundScript.PlaySoundEffect(voiceClipMixedup, "");
        }
    }

    /// <summary> Returns true if the attack hits and false if it is blocked </summary>
    public virtual bool DefendCheck(AttackType attackType, int direction)
    {
        // Holding away from the attack at the right height blocks, unless the attack is
        // unblockable or the character is in hitstun.
        if (attackType != AttackType.Unblockable
            && direction == xAxis
            && !(attackType == AttackType.High && isCrouching)
            && !(attackType == AttackType.Low && !isCrouching)
            && !isInHitStun)
        {
            //Holding back at the right height blocks unless the character is in an attack
            return currentAttackName != "";
        }
        // Every other case is a hit.
        return true;
    }

    /// <summary>
    /// Self-explanatory attack connected variables are set
    /// </summary>
    public virtual void AttackConnected(bool canHitCancel, bool canJumpCancel, bool hit, AudioClip soundEffect, int damage)
    {
        // Stores whether this hit may cancel into follow-ups. FixedUpdate acts on it on the next
        // tick.
        hitCancelTrigger = canHitCancel;
        if (canJumpCancel)
        {
            print("Jump canceled");
            canJump = true;
        }

        soundScript.PlaySoundEffect(soundEffect, "");
        // Example: a 300-damage hit passes 300 to GainMeter for 30 super. A blocked one passes 150
        // for 15.
        if (hit)
        {
            GainMeter(damage);
        }
        else
        {
            GainMeter((int)(damage * 0.5f));
        }
    }

    /// <summary>
    /// Starts the grab hold, and once it ends starts the forward or backward throw
    /// </summary>
    /// <param name="initial">If true, it is the connecting of the grab, if false it is the start of the forward or backward throw</param>
    public void GrabConnected(bool initial = false)
    {
        // The first call starts the hold timer. FixedUpdate calls again with false when the timer
        // runs out, which starts the throw.
        if (initial)
        {
            print(playerNumber.ToString() + " grab connected");
            grabConnected = true;
            _animator.SetTrigger("GrabConnect");
            grabConnectedTimeLeft = grabConnectedTimeMax;
        }
        else
        {
            // Holding forward or neutral when the hold ends gives the forward throw, and holding
            // back gives the backward throw.
            if (xAxis * _transform.localScale.x >= 0)
            {
                ForwardThrow();
            }
            else
            {
                BackwardThrow();
            }
            ToggleAttackUsability(false, false);
        }
    }

    private void Hit(int damage, int hitStun, float hKnockback, float vKnockback, int newKnockdownLevel, int hitStop, bool causesWallBounce, bool causesWallSplat, bool isSuper, bool canHitCancel)
    {
        TakeDamage(damage, false);
        // Hitstop is requested from the battle manager for this player right after the damage.
        bm.BeginHitStop(playerNumber, hitStop);

        knockdownLevel = newKnockdownLevel;
        if (newKnockdownLevel == 0)
        {
            _animator.SetInteger("knockdownLevel", 0);
        }

        // A hit that empties HP starts the KO: knockback handling, the battle manager's KO
        // coroutine and the dead portrait.
        if (currentHP == 0)
        {
            KOStateCheck(false, hKnockback, vKnockback);
            StartCoroutine(bm.KOCheck(isSuper, false));
            characterPortraitAnimator.SetBool("dead", true);
        }

        // Any upward knockback launches the character: control, movement, jumps and attacks are
        // locked. Mass is raised only when this is not already an airborne knockdown.
        if (vKnockback > 0)
        {
            isControllable = false;
            canMove = false;
            isGrounded = false;
            canJump = false;
            _animator.SetInteger("knockdownLevel", knockdownLevel);

            currentAirActions = 0;
            if (!knockdownAirCheck)
            {
                UpdateMass();
                _animator.SetTrigger("HitstunAir");
            }

            ToggleAttackUsability(false, false);
        }
        else if (newKnockdownLevel > 0 && vKnockback == 0 && currentWallSplatCount < 1)
        {
            // A knockdown hit with no vertical knockback floors the character at once, unless it
            // has already been splatted in this combo.
            isInKnockdown = false;
            print("immediate");
            KnockdownBegin(newKnockdownLevel);
        }

        if (newKnockdownLevel == 0)
        {
            isInKnockdown = false;
            knockdownAirCheck = false;
        }
        
        _rigidbody.AddForce(new Vector2(0, 0));
        // Knockback is applied as an impulse on top of the zeroed velocity, so its size depends on
        // the current mass.
        _rigidbody.AddForce(new Vector2(hKnockback, vKnockback), ForceMode2D.Impulse);
        canMove = false;
        canWallBounce = causesWallBounce;
        canWallSplat = causesWallSplat;

        // Example: the third hit of a combo with 20 hitstun passes 20 - 3 = 17, and HitStunCheck
        // leaves 16 after its same-call decrement.
        currentHitstunDeterioration++;
        HitStunCheck(hitStun - (int)currentHitstunDeterioration);

        //Hits end a guardbreak on the next frame
        if (isInGuardbreak)
        {
            guardbreakStunLeft = 1;
        }
    }

    private void Blocked(int chipDamage, float hKnockback, float vKnockback, int blockStun, bool isSuper)
    {
        // Chip damage goes through the same defense scaling as full damage.
        TakeDamage(chipDamage, true);
        _rigidbody.AddForce(new Vector2(0, 0));
        _rigidbody.AddForce(new Vector2(hKnockback, vKnockback), ForceMode2D.Impulse);

        // Holding down during blockstun sets the crouch state, and so the blocking height, for the
        // next hit.
        isCrouching = (yAxis < 0);
        _animator.SetBool("isCrouching", isCrouching);
        isCrouching = (yAxis < 0);

        if (currentHP == 0)
        {
            KOStateCheck(true, hKnockback, vKnockback);
            StartCoroutine(bm.KOCheck(isSuper, true));
        }

        //Blocking costs ST
        STUpdate(5);

        // A block that drains ST to 0 starts the guardbreak, which also counts its first tick
        // here, and skips the blockstun below.
        if (currentST == 0)
        {
            GuardbreakStunCheck();
            GameObject temp = Instantiate(guardbreakEffect, new Vector3(_transform.position.x + -0.25f * _transform.localScale.x * -1, _transform.position.y, -1), Quaternion.identity);
            temp.GetComponent<BlockEffect>().Flip((int)_transform.localScale.x);
        }

        if (!isInGuardbreak)
        {            
            BlockStunCheck(blockStun);
            //Play a block effect sprite
            GameObject temp = Instantiate(blockEffect, new Vector3(_transform.position.x + -0.25f * _transform.localScale.x * -1, _transform.position.y, -1), Quaternion.identity);
            temp.GetComponent<BlockEffect>().Flip((int)_transform.localScale.x);
        }
    }

    /// <summary>
    /// Begin the counter for the grab tech window
    /// </summary>
    private void Grabbed()
    {
        print("Grabbed");
        // The grabbed character loses control and its standing collider until GrabTeched or the
        // throw's effects change that.
        isControllable = false;
        isBeingGrabbed = true;
        solidColliderGrounded.SetActive(false);
        // The tech window opens for grabTechTimeMax ticks, and InputChecker watches for two attack
        // buttons during it.
        grabTechTimeLeft = grabTechTimeMax;
        _rigidbody.AddForce(new Vector2(0, 0));
    }

    /// <summary>
    /// Breaks a grab: the grabber ends the grab and the grabbed character is released with a tech cooldown
    /// </summary>
    public void GrabTeched(bool isGrabber)
    {
        grabInputBuffer = 0;
        grabTechTimeLeft = 0;
        // Both sides get a horizontal impulse of 6 times the direction field.
        _rigidbody.AddForce(new Vector2(6 * direction, 0), ForceMode2D.Impulse);
        if (isGrabber)
        {
            // The grabber's move is ended the same way as after a tech cooldown: frame counter 1,
            // stepped once, so the next tick resets it.
            currentFrameData = 1;
            isGrabbing = false;
            grabConnectedTimeLeft = 0;
            FrameCheck();
        }
        else
        {
            isBeingGrabbed = false;
            solidColliderGrounded.SetActive(true);
            // The released character can't grab for grabTechCooldownMax ticks, and FixedUpdate
            // hands back full control when that ends.
            grabTechCooldownLeft = grabTechCooldownMax;
        }
    }

    /// <summary>
    /// Flips the character and launches them off the wall with the given velocity
    /// </summary>
    public void WallBounce(int wallBounceVelocityX, int wallBounceVelocityY)
    {
        canWallBounce = false;
        print(playerNumber.ToString() + " wall bounces: " + currentWallBounceCount);
        // The bounce flips facing and records the flip, so the end of hitstun or knockdown flips
        // it back.
        Vector2 direct = new Vector2(_transform.localScale.x, _transform.localScale.y);
        direct.x *= -1;
        _transform.localScale = direct;
        wallBounceFlipped = true;

        if (isGrounded)
        {
            // A grounded bounce raises the mass first, as an airborne hit does.
            UpdateMass();
        }
        _rigidbody.AddForce(new Vector2(0, 0), ForceMode2D.Impulse);
        _rigidbody.velocity = new Vector2(0, 0);
        _rigidbody.AddForce(new Vector2(wallBounceVelocityX, wallBounceVelocityY), ForceMode2D.Impulse);
    }

    /// <summary>
    /// The character is 'wallsplatted' and held against the wall; a second splat while held knocks them off the wall
    /// </summary>
    public void WallSplatBegin()
    {
        canWallSplat = false;
        currentWallSplatCount++;
        print(playerNumber.ToString() + " wall splats: " + currentWallSplatCount);
        // A splat while already held knocks the character off the wall with a small upward
        // velocity, 5 ticks of hitstun and no pending knockdown.
        if (isInWallSplat)
        {//Cancel wall splat and launch them off the wall
            print("Cancel wall splat");
            wallSplatTimeLeft = 0;
            isInWallSplat = false;
            _animator.SetBool("isInWallSplat", false);
            UpdateGravityScale(true);
            _rigidbody.velocity = new Vector2(5 * _transform.localScale.x, 10);
            hitStunLeft = 5;
            knockdownLevel = 0;
            knockdownAirCheck = false;
        }
        else
        {
            // A first splat pins the character: gravity off and motion stopped. A grounded target
            // is lifted one unit so it hangs on the wall.
            UpdateGravityScale();
            _rigidbody.velocity = new Vector2(0, 0);
            if (isGrounded)
            {
                _transform.position = new Vector2(_transform.position.x, _transform.position.y + 1f);
            }
            isInWallSplat = true;
            wallSplatTimeLeft = wallSplatTimeMax;
            _animator.SetTrigger("wallSplatStart");
            _animator.SetBool("isInWallSplat", true);            
        }
    }

    /// <summary>
    /// Update to the end of the current wall splat counter
    /// </summary>
    public void WallSplatCheck()
    {
        // The hold lasts wallSplatTimeMax ticks, 30 by default, before gravity comes back.
        wallSplatTimeLeft--;
        if (wallSplatTimeLeft <= 0)
        {
            isInWallSplat = false;
            _animator.SetBool("isInWallSplat", false);
            UpdateGravityScale(true);
        }
    }

    /// <summary>
    /// Take damage scaled by defense; the character stays at 1 HP when KOs are disabled
    /// </summary>
    private void TakeDamage(int damage, bool isChipDamage)
    {
        if (canTakeDamage)
        {
            // Damage is scaled by defense and truncated. Example: 100 damage at defense 0.85 takes
            // 85 HP.
            currentHP -= (int)(damage * defense);
        }

        if (currentHP < 0)
        {
            currentHP = 0;
        }

        // Without KOs enabled, a lethal hit leaves the character at 1 HP.
        if (currentHP == 0 && !canBeKOd)
        {
            currentHP = 1;
        }
        UpdatePlayerUI();
    }

    public void SpawnHitEffect(int rotation, float distanceX, float distanceY, GameObject hitEffect)
    {
        if (hitEffect == null)
        {
            hitEffect = defaultHitEffect;
        }
        // The offset is mirrored by facing, and the effect itself faces the opposite way.
        GameObject temp = Instantiate(hitEffect, new Vector3(_transform.position.x + distanceX * _transform.localScale.x, _transform.position.y + distanceY, -1), Quaternion.identity);
        temp.GetComponent<HitEffect>().Transform((int)_transform.localScale.x * -1, rotation);
    }

    /// <summary>
    /// Called each frame until the hit stun has ended to decrement hitStunLeft;
    /// the character cannot act while in hit stun
    /// </summary>
    public void HitStunCheck(int hitStunTaken = 0)
    {
        // A positive argument replaces the remaining hitstun. The decrement then runs in the same
        // call, so the character gets one tick less than the value passed.
        if (hitStunTaken > 0)
        {
            hitStunLeft = hitStunTaken;
        }
        hitStunLeft--;
        isInHitStun = (hitStunLeft > 0);
        canParry = !isInHitStun;
        _animator.SetBool("isInHitStun", isInHitStun);

        // Control returns only when hitstun has ended and HP is above 0.
        isControllable = (!isInHitStun && currentHP > 0);
        canMove = (knockdownLevel == 0);
        // Leaving hitstun ends the opponent's combo and clears this character's hitstun
        // deterioration.
        if (!isInHitStun)
        {//Resets combo counting
            currentHitstunDeterioration = 0;
            otherPlayer.ComboCount(true);
            canWallBounce = false;

            canMove = !isCrouching;
            if (wallBounceFlipped)
            {
                Vector2 direct = new Vector2(_transform.localScale.x, _transform.localScale.y);
                direct.x *= -1;
                _transform.localScale = direct;
                wallBounceFlipped = false;
            }
        }
    }
    
    /// <summary>
    /// Works like HitStunCheck() but for blocking; called each frame until the block stun ends
    /// </summary>
    public void BlockStunCheck(int blockStunTaken = 0)
    {
        // Like hitstun, a new blockstun value replaces the remaining one and is decremented in the
        // same call.
        if (blockStunTaken > 0)
        {
            blockStunLeft = blockStunTaken;
        }
        blockStunLeft--;

        _rigidbody.velocity = new Vector2(_rigidbody.velocity.x, _rigidbody.velocity.y);
        isInBlockStun = (blockStunLeft > 0);

        // The animator gets level 2 while more than 3 ticks remain, level 1 for the last few, and
        // 0 at the end.
        if (blockStunLeft == 0)
        {
            _animator.SetInteger("blockStunLevel", 0);
        }
        else if (blockStunLeft > 3)
        {
            _animator.SetInteger("blockStunLevel", 2);
        }
        else
        {
            _animator.SetInteger("blockStunLevel", 1);
        }
        isControllable = !isInBlockStun;
    }

    public void GuardbreakStunCheck()
    {
        // The first call starts the guardbreak: 90 ticks without movement, standing, with a small
        // push backward. Later calls only count down.
        if (!isInGuardbreak)
        {
            isInGuardbreak = true;
            canMove = false;
            _animator.SetBool("isInGuardbreak", true);
            guardbreakStunLeft = guardbreakStunMax;
            isCrouching = false;
            _rigidbody.AddForce(new Vector2(0, 0));
            _rigidbody.AddForce(new Vector2(-1 * _transform.localScale.x, 0), ForceMode2D.Impulse);
        }
        guardbreakStunLeft--;
        if (guardbreakStunLeft == 0)
        {
            isInGuardbreak = false;
            canMove = true;
            _animator.SetBool("isInGuardbreak", false);
            // A finished guardbreak refills ST to at least half of the maximum, 50 with the
            // default maxST.
            if (currentST < maxST / 2)
            {
                currentST = maxST / 2;
                UpdatePlayerUI();
            }
        }
        print("isCrouching: " + isCrouching);
    }

    /// <summary>
    /// Sets the KO state and, depending on the knockback, plays the grounded KO or sends the character into the air
    /// </summary>
    public void KOStateCheck(bool isBlocking, float hKnockback, float vKnockback)
    {
        print(isGrounded && vKnockback == 0 && hKnockback < 5);
        // The KO state is set only when the battle manager allows KOs.
        if (!isKOd && bm.canKO)
        {
            isKOd = bm.canKO;
            _animator.SetBool("isKOd", bm.canKO);
        }
        // A grounded KO with light horizontal knockback under 5 plays the grounded KO, and its
        // timer later ends the round animation.
        if (isGrounded && vKnockback == 0 && hKnockback < 5)
        {
            print("KOStateCheck check 1");
            _animator.SetTrigger("groundedKO");
            KOLosePoseGroundedTimeLeft = KOLosePoseGroundedTimeMax;
        }
        //KOd on the ground with a strong horizontal knockback, so they are lifted into the air
        else if (isGrounded && vKnockback == 0 && hKnockback >= 5)
        {
            print("KOStateCheck check 2");
            // Heavier horizontal knockback lifts the character by 0.125 and launches it with an
            // upward impulse of 15. knockdownLevel 1 makes the landing start a knockdown.
            _transform.position = new Vector2(_transform.position.x, _transform.position.y + 0.125f);
            _rigidbody.AddForce(new Vector2(0, 0), ForceMode2D.Impulse);
            _rigidbody.AddForce(new Vector2(hKnockback, 15), ForceMode2D.Impulse);
            isGrounded = false;
            knockdownLevel = 1;
        }

        //KOd in the air
        else if (!isGrounded)
        {
            print("KOStateCheck check 3");
            _rigidbody.AddForce(new Vector2(0, 0), ForceMode2D.Impulse);
            // An airborne KO keeps the hit's knockback, and knockdownLevel 1 makes it land into a
            // knockdown.
            _rigidbody.AddForce(new Vector2(hKnockback, vKnockback), ForceMode2D.Impulse);
            knockdownLevel = 1;
        }
    }

    /// <summary>
    /// Counts the hits of the current combo, or resets the count when the combo is finished
    /// </summary>
    public void ComboCount(bool finished = false, float proration = 1)
    {
        // Runs on the attacker. The defender's Attacked adds a hit, and the defender's
        // HitStunCheck ends the count when hitstun runs out.
        if (finished)
        {
            currentCombo = 0;
            ComboScaling(true);
            comboTextAnimator.SetTrigger("end");
        }
        else
        {
            currentCombo++;
            ComboScaling(false, proration);
        }
    }

    /// <summary>
    /// Applies the damage proration
    /// </summary>
    public virtual void ComboScaling(bool finished = false, float proration = 1)
    {
        if (finished)
        {
            currentComboProration = 1;
        }
        else
        {
            // Only the lowest proration is kept. Example: hits with 0.9, 0.7 and 0.8 leave 0.9,
            // then 0.7, then still 0.7.
            if (proration < currentComboProration)
            {
                currentComboProration = proration;
            }
        }

        UpdateComboInfoBox(false, 0, true);
        UpdatePlayerUI();
    }

    /// <summary> Sets the maximum values of the HP, ST and MP sliders
    /// </summary>
    public void PlayerUISliderSetup()
    {
        // Both HP sliders cap their maximum at 9999, while the afterfill component gets the real
        // maxHP.
        HPGOSlider.maxValue = maxHP;
        if (maxHP > 9999)
        {
            HPGOSlider.maxValue = 9999;
        }
        HPGOAfterfillSlider.maxValue = maxHP;
        if (maxHP > 9999)
        {
            HPGOAfterfillSlider.maxValue = 9999;
        }
        HPGOAfterfill.Setup(maxHP, currentHP);

        STGOSlider.maxValue = maxST;

        MPGOSlider.maxValue = maxMP;
    }

    public void UpdatePlayerUI(int lostHP = 0, int lostST = 0, int lostMP = 0, int lostSuper = 0)
    {

        //Health stat
        HPGOSlider.value = currentHP;

        HPGOAfterfill.UpdateCurrentHealth(currentHP);

        if (HPGOTextOpen)
        {
            HPGOText.text = currentHP.ToString();
        }
        else
        {
            HPGOText.text = "";
        }
        UpdateHealthBarFillColor();
        // The heal outline under HP child 3 is hidden whenever HP is below the maximum.
        if (currentHP < maxHP)
        {
            HPGO.transform.GetChild(3).gameObject.SetActive(false);//Deactivate the outline of the heal animation on health
        }

        //Stamina stat
        STGOSlider.value = currentST;

        STFillAnimator.SetInteger("currentST", currentST);

        if (STGOTextOpen)
        {
            STGOText.text = currentST.ToString();
        }
        else
        {
            STGOText.text = "";
        }

        //Magic stat
        MPGOSlider.value = currentMP;

        if (MPGOTextOpen)
        {
            MPGOText.text = currentMP.ToString();
        }
        else
        {
            MPGOText.text = "";
        }

        //Super meters, with a shimmer when at the maximum
        if (currentSuper > maxSuperPerBar * maxSuperBars)
        {
            // Values above the cap are cut back here, so GainMeter can overshoot until the next UI
            // update.
            currentSuper = maxSuperPerBar * maxSuperBars;
        }
        // Example with currentSuper 250 and 100 per bar: the sliders get 250, 150, 50, -50 and
        // -150. The Slider clamping shows two full bars and half a third.
        superLvl1GOSlider.value = currentSuper;
        superLvl2GOSlider.value = currentSuper - maxSuperPerBar;
        superLvl3GOSlider.value = currentSuper - maxSuperPerBar * 2;
        superLvl4GOSlider.value = currentSuper - maxSuperPerBar * 3;
        superLvl5GOSlider.value = currentSuper - maxSuperPerBar * 4;

        if (superTextOpen)
        {//Shows the number of full bars
            // Integer division: 250 / 100 shows 2.
            superText.text = (currentSuper / maxSuperPerBar).ToString();
        }
        else
        {
            superText.text = "";
        }

        // The shimmer shows only at exactly the capped amount.
        superMaxShimmer.SetActive((currentSuper == maxSuperBars * maxSuperPerBar));

        //Combo counter
        comboTextAnimator.SetBool("opened", (currentCombo >= 2));
        // The counter appears from the second hit, and its animator is told the player number
        // once.
        if (currentCombo >= 2)
        {
            comboText.text = currentCombo.ToString() + " Hit\nCOMBO";
            comboTextShadow.text = currentCombo.ToString() + " Hit\nCOMBO";

            if (comboTextAnimator.GetInteger("playerNum") == 0)
            {
                if (playerNumber == PlayerNumber.P1)
                {
                    comboTextAnimator.SetInteger("playerNum", 1);
                }
                else
                {
                    comboTextAnimator.SetInteger("playerNum", 2);
                }
            }
            comboTextAnimator.SetTrigger("add");
        }

        //When the HP falls to a third, celestial aid shows and the defense factor changes
        if (celestialAidUnlocked && currentHP <= maxHP * 0.333f)
        {
            // When the Celestial Aid item is unlocked and HP falls to a third of the maximum or
            // less (333 of 1000), the icon shows and defense drops to 0.85.
            HPGOCelestialAid.SetActive(true);
            defense = 0.85f;
        }
    }

    public void PauseCheck(bool active = false)
    {

        if (isPausing && !bm.isPaused)
        {//If this player was responsible for the pause....
            // Holding pause fills the meter by 1/60 per tick while the game is not already paused.
            pauseTime += 1 / 60f;
        }
        if (pauseTime > 0)
        {
            pauseTimeGO.SetActive(true);
            pauseTimeSlider.value = pauseTime;
            // Passing 0.3 after about eighteen ticks of holding opens the pause for this player
            // and resets the meter.
            if (pauseTime > 0.3f)
            {
                bm.Pause(playerNumber);

                isPausing = false;
                pauseTime = 0;
            }
            //After canceling the pause mid way through
            else if (!isPausing)
            {
                // A released hold drains at 1/30 per tick, twice as fast as it filled.
                pauseTime -= 1 / 30f;
            }
        }
        else
        {
            pauseTimeGO.SetActive(false);
        }
    }

    public void UpdateComboInfoBox(bool updateDamage = true, int damageTaken = 0, bool updateProration = false)
    {
        // With the box turned off, each call hides it instead of updating it.
        if (comboInfoBoxOpen)
        {
            if (updateDamage)
            {
                comboInfoBoxDamage.text = " Current Attack Damage: " + damageTaken;
            }
            if (updateProration)
            {                
                // Example: a proration of 0.7 is written as 70%.
                comboInfoBoxProration.text = " Current Proration: " + (currentComboProration * 100) + "%";
            }
        }
        else
        {
            comboInfoBox.SetActive(false);
        }
    }

    public void UpdateHealthBarFillColor()
    {
        // The fill color steps every 250 HP from 1500 down to 100. Below 100 the last color set
        // stays.
        if (currentHP >= 1500)
        {
            HPGOFill.color = new Color(.8745098f, 0.2862745f, 0.2941177f);
        }
        else if (currentHP >= 1250)
        {
            HPGOFill.color = new Color(.7169812f, 0.2198291f, 0.2264578f);
        }
        else if (currentHP >= 1000)
        {
            HPGOFill.color = new Color(.6320754f, 0.1937967f, 0.2006987f);
        }
        else if (currentHP >= 750)
        {
            HPGOFill.color = new Color(.5283019f, 0.1470274f, 0.1538359f);
        }
        else if (currentHP >= 500)
        {
            HPGOFill.color = new Color(.3962264f, 0.1027946f, 0.1087830f);
        }
        else if (currentHP >= 250)
        {
            HPGOFill.color = new Color(.2924528f, 0.04276432f, 0.04942268f);
        }
        else if (currentHP >= 100)
        {
            HPGOFill.color = new Color(.2264151f, 0.007475975f, 0.01431782f);
        }
    }
    /// <summary>
    /// Restarts the shine on the health bar
    /// </summary>
    public void ResetHealthBarShine()
    {
        // Turning the shine object off and on again restarts it.
        HPGO.transform.GetChild(3).gameObject.SetActive(false);
        HPGO.transform.GetChild(3).gameObject.SetActive(true);
    }

    /// <summary> Contains the default behavior for setting the Intro animation, overridable by the characters
    /// </summary>
    public virtual int DoIntro(int mostRecentWinner, int dialogueDelay = 0)
    {
        // The default intro locks control, plays the "Intro" trigger and opens a 120-tick caption.
        // The 0 it returns is handed back to the caller.
        print(name + " default intro");
        isControllable = false;
        GetComponent<Animator>().SetTrigger("Intro");
        bm.DialogueBoxOpen(120, "Ready when you are!");
        return 0;
    }

    /// <summary>
    /// Removes ST (a negative value restores it), keeps it within range and restarts the regeneration cooldown
    /// </summary>
    public void STUpdate(int STLost = 0)
    {
        // A negative amount restores ST. The result is clamped to 0 through maxST, and the regen
        // cooldown restarts either way. Example: STUpdate(-15) at 95 gives 100.
        currentST -= STLost;
        if (currentST < 0)
        {
            currentST = 0;
        }
        else if (currentST > maxST)
        {
            currentST = maxST;
        }

        ResetSTRegen();
        UpdatePlayerUI();
    }

    public void GainHP(int HPGained = 0)
    {
        // Healing is capped at maxHP.
        currentHP += HPGained;
        if (currentHP > maxHP) currentHP = maxHP;
        UpdatePlayerUI();
    }

    public void MPUpdate(int MPLost = 0, bool fullRefill = false)
    {
        // MP is floored at 0. A full refill overrides any amount spent, and the MP regen cooldown
        // restarts.
        currentMP -= MPLost;
        if (currentMP < 0) currentMP = 0;
        if (fullRefill) currentMP = maxMP;

        ResetMPRegen();
        UpdatePlayerUI();
    }

    public void ResetSTRegen()
    {
        STRegenCooldownLeft = STRegenCooldownMax;
        STRegenRateCurrent = 0;
    }

    public void ResetMPRegen()
    {
        MPRegenCooldownLeft = MPRegenCooldownMax;
        MPRegenRateCurrent = 0;
    }

    public void GainMeter(int damage)
    {
        // The amount is divided by 10, with a minimum of 1. Example: 150 gives 15, and 5 still
        // gives 1.
        if (!canGenerateSuper) return;
        if (damage / 10 <= 0)
        {
            damage = 1;
        }
        else
        {
            damage = damage / 10;
        }
        currentSuper += damage;
        UpdatePlayerUI();
    }

    public virtual int DoWinPose()
    {//Returns how long the battle manager shows the win pose
        // The current knockdown level is passed to the animator so the win pose can start from a
        // knocked-down state.
        _animator.SetInteger("knockdownLevel", knockdownLevel);
        _animator.SetTrigger("doWinPose");
        isControllable = false;
        return KOWinPoseDuration;
    }

    public void BecomeInvisible()
    {
        // Setting the sprite color to fully transparent hides the character, and the shadow is
        // hidden too.
        _spriteRenderer.color = new Color(0, 0, 0, 0);        
        characterShadowScript.BecomeInvisible();
    }

    /// <summary>
    /// Resets the KO and win pose states, the animator and the HP for the next round
    /// </summary>
    public void RoundReload()
    {
        // Clears whichever round-end state this character had, then refills HP and re-enables
        // damage for the next round.
        if (isKOd)
        {
            isKOd = false;
            _animator.SetBool("isKOd", false);
        }
        else if (isInWinPose)
        {
            isInWinPose = false;
        }

        _animator.SetTrigger("RoundRestart");
        _animator.SetInteger("xAxis", 0);
        currentHP = maxHP;
        UpdatePlayerUI();
        canTakeDamage = true;
        ResetHealthBarShine();
    }

    public void ItemBuffs(List<string> listOfItems)
    {
        // Stat items raise their maximum and refill the matching stat. Example: Giant's Sash makes
        // maxHP 1000 into 1250 and sets HP to 1250.
        itemsUnlocked = listOfItems;

        for (int i = 0; i < listOfItems.Count; i++)
        {
            switch (listOfItems[i])
            {
                case "Giant's Sash":
                    maxHP += 250;
                    currentHP = maxHP;
                    break;

                case "Sage's Jewel":
                    maxMP += 50;
                    currentMP = maxMP;
                    break;

                case "Mask of Youth":
                    maxST += 50;
                    currentST = maxST;
                    break;

                case "Zephyr Spirit":
                    walkSpeed *= 1.1f;
                    runSpeed *= 1.1f;
                    break;

                case "Winged Greaves":
                    wingedGreavesUnlocked = true;
                    canUseWingedGreaves = true;
                    break;

                case "Celestial Aid":
                    celestialAidUnlocked = true;
                    break;
                    
                case "Fury Amplifier":
                    furyAmplifierUnlocked = true;
                    break;

                #region Consumable Items
                case "Crimson Potion":
                    singleUseItemInputs.Add("Crimson Potion");
                    // Consumables move from the unlocked list to the single-use list. The i--
                    // after RemoveAt keeps the next item from being skipped, since it shifts into
                    // index i.
                    listOfItems.RemoveAt(i);
                    i--;
                    canUseCrimsonPotion = true;
                    break;

                case "Azure Potion":
                    singleUseItemInputs.Add("Azure Potion");
                    listOfItems.RemoveAt(i);
                    i--;
                    canUseCrimsonPotion = true;
                    break;
                #endregion

                default:
                    print(" Item " + (i + 1) + ": " + listOfItems[i]);
                    break;
            }
        }
    }

    /// <summary>
    /// Sets up each item panel icon with the unlocked and single-use items
    /// </summary>
    public void ItemPanelUpdate()
    {
        // Each icon gets its index and both item lists.
        for (int i = 0; i < itemPanelIcons.Length; i++)
        {
            itemPanelIcons[i].Setup(i, itemsUnlocked, singleUseItemInputs);
        }
    }

    public void UpdateTraining()
    {
        // Training restores 1 HP per tick, but only after hitstun has ended.
        if (currentHP < maxHP && hitStunLeft <= 0)
        {
            GainHP(1);
        }
    }

    public void ControllerMovement(float x = 0, float y = 0)
    {
        // Analog input is reduced to its sign, so any tilt counts as a full direction.
        xAxis = 0;
        if (x > 0)
        {
            xAxis = 1;
        }
        else if (x < 0)
        {
            xAxis = -1;
        }
        yAxis = 0;
        if (y > 0)
        {
            yAxis = 1;
        }
        else if (y < 0)
        {
            yAxis = -1;
        }
    }

    public void ControllerJump()
    {
        // Only air jumps start here. They need control, an air action, canAirJump and no pending
        // knockdown.
        if (isControllable && !isGrounded && !isInJumpSquat && currentAirActions > 0 && canAirJump && knockdownLevel == 0)
        {
            if (!GroundLinecast(type: 1))
            {//no air jump when the character is too close to the ground
                Jumping(jumpType: 1);
            }
        }
    }
    public void ControllerDash()
    {
        // Each button method arms its buffer for inputMaxBuffer ticks, and the tick logic consumes
        // it from there.
        dashInputBuffer = inputMaxBuffer;
    }
    public void ControllerAttackA()
    {
        attackAInputBuffer = inputMaxBuffer;
    }
    public void ControllerAttackB()
    {
        attackBInputBuffer = inputMaxBuffer;
    }
    public void ControllerAttackC()
    {
        attackCInputBuffer = inputMaxBuffer;
    }
    public void ControllerFunction()
    {
        print(playerNumber.ToString() + " Function");
        functionInputBuffer = inputMaxBuffer;
    }
    public void ControllerParry()
    {
        print(playerNumber.ToString() + " parry");

        // With items enabled, parry plus a buffered A, B, C or function press uses slot 0, 1, 2 or
        // 3 instead of parrying, and clears the dash buffer.
        if (canUseItems)
        {
            if (attackAInputBuffer > 0 || attackBInputBuffer > 0 || attackCInputBuffer > 0 || functionInputBuffer > 0)
            {
                dashInputBuffer = 0;
                if (attackAInputBuffer > 0)
                {
                    UseItem(0);
                }
                else if (attackBInputBuffer > 0)
                {
                    UseItem(1);
                }
                else if (attackCInputBuffer > 0)
                {
                    UseItem(2);
                }
                else if (functionInputBuffer > 0)
                {
                    UseItem(3);
                }
                return;
            }
        }

        // Parry only starts when canParry allows it, and BeginParry still needs 5 ST.
        if (canParry) BeginParry();
    }

    public void ControllerItem()
    {
        print(playerNumber.ToString() + " use item");
    }

    /// <summary>
    /// Controller navigation handlers, empty for the character
    /// </summary>
    public void ControllerNavigate(int playerNum, float x = 0, float y = 0)
    {
    }
    public void ControllerSubmit(int playerNum)
    {
    }
    public void ControllerCancel(int playerNum)
    {
    }
    public void ControllerStart(int playerNum)
    {
    }
}
