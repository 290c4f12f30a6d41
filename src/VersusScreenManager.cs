/*
 * Shows both players' chosen characters, colors and names, then moves the screen on to battle.
 * Start fills the UI from GameManager and starts the page flip. Update watches animator states,
 * and a timed coroutine enables the blackout. The Battle scene loads once the blackout finishes.
 * The two fade flags carry the current phase between frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VersusScreenManager : MonoBehaviour
{
    /// <summary>
    /// Found in Start; supplies character names and colors and performs the scene load.
    /// </summary>
    GameManager gm;
    
    public GameObject UI;
    /// <summary>
    /// Seconds held after the page flip reaches its "pageflip" state before the blackout starts.
    /// </summary>
    public float waitLength;
    public bool isInFadeIn;
    public bool isInFadeOut;

    public Animator p1PortraitAnimator;
    public Animator p2PortraitAnimator;

    public Text p1NameText;
    public Text p2NameText;

    public Pageflip pageflipScript;
    public Animator pageflipAnimator;

    public GameObject blackout;
    public Animator blackoutAnimator;


    void Start()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();

        UI = GameObject.Find("UI");

        // Lookups depend on sibling order under UI: children 0 and 1 hold a portrait as their
        // first child, 3 and 4 the names, 5 the page flip, 6 the blackout.
        p1PortraitAnimator = UI.transform.GetChild(0).GetChild(0).GetComponent<Animator>();
        p2PortraitAnimator = UI.transform.GetChild(1).GetChild(0).GetComponent<Animator>();

        p1NameText = UI.transform.GetChild(3).GetComponent<Text>();
        p2NameText = UI.transform.GetChild(4).GetComponent<Text>();

        pageflipScript = UI.transform.GetChild(5).GetComponent<Pageflip>();
        pageflipAnimator = UI.transform.GetChild(5).GetComponent<Animator>();

        blackout = UI.transform.GetChild(6).gameObject;
        blackoutAnimator = blackout.GetComponent<Animator>();

        // Only "Nora" maps to 0 and "Deirdre" to 1; any other name leaves the character parameter
        // unchanged, though the name text still shows it.
        switch (gm.p1Character)
        {
            case "Nora":
                p1PortraitAnimator.SetInteger("character", 0);
                break;

            case "Deirdre":
                p1PortraitAnimator.SetInteger("character", 1);
                break;

            default:
                break;
        }

        p1PortraitAnimator.SetInteger("color", gm.p1Color);
        p1NameText.text = gm.p1Character;

        switch (gm.p2Character)
        {
            case "Nora":
                p2PortraitAnimator.SetInteger("character", 0);
                break;

            case "Deirdre":
                p2PortraitAnimator.SetInteger("character", 1);
                break;

            default:
                break;
        }

        p2PortraitAnimator.SetInteger("color", gm.p2Color);
        p2NameText.text = gm.p2Character;

        pageflipScript.PlayAnimation("", 1);

        isInFadeIn = true;
    }

    void Update()
    {
        if (isInFadeIn)
        {
            if (pageflipAnimator.GetCurrentAnimatorStateInfo(0).IsName("pageflip"))
            {
                // The flag is cleared before the coroutine starts so a later frame in the same
                // state cannot start a second wait.
                isInFadeIn = false;
                StartCoroutine(Wait());
                return;
            }
        }

        if (isInFadeOut)
        {
            if (blackoutAnimator.GetCurrentAnimatorStateInfo(0).IsName("Blackout_Done"))
            {
                // Cleared first so the scene load is requested once rather than every frame the
                // state persists.
                isInFadeOut = false;
                gm.LoadNewScene("Battle");
            }
        }
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(waitLength);
        isInFadeOut = true;

        // The blackout is enabled before its trigger fires so its animator can play through to
        // Blackout_Done, which Update then detects.
        blackout.SetActive(true);
        blackoutAnimator.SetTrigger("Start");
    }
}
