/*
 * Runs the two side-by-side button-config panels on the character select screen, the left one for
 * player 1 and the right one for any other player number. CharacterSelectScreenSetup must run
 * first, because it finds every panel part by its child position. ButtonConfigCS only starts a
 * panel's fade-in and raises a flag. Update then polls that side's Animator each frame and calls
 * PlayerActivate once the "Button Config" state is reached. Turning a player off starts the
 * fade-out, and when "Fade Out 2" is reached Update calls ButtonConfig(false).
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ButtonConfigManagerCS : ButtonConfigManager
{
    [Header("Character Select")]
    public GameObject leftSideParentGO;
    public Animator leftSideParentAnimator;
    /// <summary>
    /// Each flag is raised when a fade trigger fires and is cleared by Update at the matching
    /// Animator state, so each transition acts once.
    /// </summary>
    public bool leftSideFadeIn;
    public bool leftSideFadeOut;

    public GameObject rightSideParentGO;
    public Animator rightSideParentAnimator;
    public bool rightSideFadeIn;
    public bool rightSideFadeOut;

    void Update()
    {
        // Only layer 0 is checked. A pending fade-out is examined only on frames where this
        // fade-in branch did not run.
        if(leftSideFadeIn && leftSideParentAnimator.GetCurrentAnimatorStateInfo(0).IsName("Button Config"))
        {
            leftSideFadeIn = false;

            PlayerActivate(1, true);
        }
        else if(leftSideFadeOut)
        {
            if (leftSideParentAnimator.GetCurrentAnimatorStateInfo(0).IsName("Fade Out 2"))
            {
                leftSideFadeOut = false;

                ButtonConfig(false);
            }
        }

        if (rightSideFadeIn && rightSideParentAnimator.GetCurrentAnimatorStateInfo(0).IsName("Button Config"))
        {
            rightSideFadeIn = false;

            PlayerActivate(2, true);
        }
        else if (rightSideFadeOut)
        {
            if (rightSideParentAnimator.GetCurrentAnimatorStateInfo(0).IsName("Fade Out 2"))
            {
                rightSideFadeOut = false;

                ButtonConfig(false);
            }
        }
    }

    /// <summary>
    /// Expects a fixed child order: child 0 is the left panel and child 1 the right; inside a
    /// panel, child 0 holds one row per option and child 1 the message area.
    /// </summary>
    public void CharacterSelectScreenSetup(GameManager theGM, CharacterSelectManager theCSM)
    {
        gm = theGM;
        csm = theCSM;
        sceneName = "CharacterSelect";

        animator = GetComponent<Animator>();

        leftSideParentGO = transform.GetChild(0).gameObject;
        leftSideParentAnimator = leftSideParentGO.GetComponent<Animator>();
        // The row count is read from the left panel only and reused for the right, so both need
        // the same number of rows, and at least two, or the button array size goes negative.
        optionCount = leftSideParentGO.transform.GetChild(0).childCount;

        rightSideParentGO = transform.GetChild(1).gameObject;
        rightSideParentAnimator = rightSideParentGO.GetComponent<Animator>();

        leftSideGO = leftSideParentGO.transform.GetChild(0).gameObject;
        leftSideCursors = new GameObject[optionCount];
        // The first and last rows keep their cursor at child 1 and have no image; each row between
        // has its image at child 1 and its cursor at child 2. With 8 rows there are 8 cursors and
        // 6 images, image i coming from row i + 1.
        leftSideCursors[0] = leftSideGO.transform.GetChild(0).GetChild(1).gameObject;
        leftSideCursors[optionCount - 1] = leftSideGO.transform.GetChild(optionCount - 1).GetChild(1).gameObject;
        leftSideButtons = new Image[optionCount - 2];
        for (int i = 0; i < optionCount - 2; i++)
        {
            leftSideButtons[i] = leftSideGO.transform.GetChild(i + 1).GetChild(1).GetComponent<Image>();
            leftSideCursors[i + 1] = leftSideGO.transform.GetChild(i + 1).GetChild(2).gameObject;
        }


        leftSideMessageGO = leftSideParentGO.transform.GetChild(1).gameObject;

        // Message children 0 and 1 are the two text lines; child 2 is the two-choice prompt, each
        // choice keeping its cursor at child 2.
        leftSideMessageTexts = new Text[2];
        for (int i = 0; i < 2; i++)
        {
            leftSideMessageTexts[i] = leftSideMessageGO.transform.GetChild(i).GetComponent<Text>();
        }

        leftSideDuplicateOptionGO = leftSideMessageGO.transform.GetChild(2).gameObject;

        leftSideDuplicateOptionCursors = new GameObject[2];
        for (int x = 0; x < 2; x++)
        {
            leftSideDuplicateOptionCursors[x] = leftSideDuplicateOptionGO.transform.GetChild(x).GetChild(2).gameObject;
        }






        rightSideGO = rightSideParentGO.transform.GetChild(0).gameObject;
        rightSideCursors = new GameObject[optionCount];
        rightSideCursors[0] = rightSideGO.transform.GetChild(0).GetChild(1).gameObject;
        rightSideCursors[optionCount - 1] = rightSideGO.transform.GetChild(optionCount - 1).GetChild(1).gameObject;
        rightSideButtons = new Image[optionCount - 2];
        for (int i = 0; i < optionCount - 2; i++)
        {
            rightSideButtons[i] = rightSideGO.transform.GetChild(i + 1).GetChild(1).GetComponent<Image>();
            rightSideCursors[i + 1] = rightSideGO.transform.GetChild(i + 1).GetChild(2).gameObject;
        }

        rightSideMessageGO = rightSideParentGO.transform.GetChild(1).gameObject;

        rightSideMessageTexts = new Text[2];
        for (int i = 0; i < 2; i++)
        {
            rightSideMessageTexts[i] = rightSideMessageGO.transform.GetChild(i).GetComponent<Text>();
        }

        rightSideDuplicateOptionGO = rightSideMessageGO.transform.GetChild(2).gameObject;

        rightSideDuplicateOptionCursors = new GameObject[2];
        for (int x = 0; x < 2; x++)
        {
            rightSideDuplicateOptionCursors[x] = rightSideDuplicateOptionGO.transform.GetChild(x).GetChild(2).gameObject;
        }
    }

    /// <summary>
    /// The options appear later, when Update sees the "Button Config" state.
    /// </summary>
    public override void ButtonConfigCS(bool isPlayer1)
    {
        if (isPlayer1)
        {
            leftSideFadeIn = true;
            leftSideParentAnimator.SetTrigger("Fade In");
        }
        else 
        { 
            rightSideFadeIn = true;
            rightSideParentAnimator.SetTrigger("Fade In");
        }

    }

    /// <summary>
    /// Turning on shows the rows and message, resets the message and puts the cursor on row 0.
    /// Turning off hides them at once and starts the fade-out, with ButtonConfig(false) following
    /// from Update. Either way the active flag and the controller's isInButtonConfig follow
    /// onOrOff.
    /// </summary>
    public override void PlayerActivate(int playerNum, bool onOrOff = true)
    {
        print(playerNum);
        if (playerNum == 1)
        {
            leftSideGO.SetActive(onOrOff);
            leftSideMessageGO.SetActive(onOrOff);

            if (onOrOff == true)
            {
                MessageUpdate(1, 0);

                p1Index = 0;
                OptionsUpdate(1);    
            }
            else
            {
                leftSideFadeOut = true;
                leftSideParentAnimator.SetTrigger("Fade Out");
            }

            p1Active = onOrOff;
            p1Controller.isInButtonConfig = onOrOff;
        }
        else
        {
            rightSideGO.SetActive(onOrOff);
            rightSideMessageGO.SetActive(onOrOff);

            if (onOrOff == true)
            {
                MessageUpdate(2, 0);

                p2Index = 0;
                OptionsUpdate(2);
            }
            else
            {
                rightSideFadeOut = true;
                rightSideParentAnimator.SetTrigger("Fade Out");
            }

            p2Active = onOrOff;
            p2Controller.isInButtonConfig = onOrOff;
        }
    }
}
