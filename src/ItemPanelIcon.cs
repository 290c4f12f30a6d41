/*
 * Drives one item panel icon through its Animator. Setup picks every fourth unlocked item,
 * starting at the icon's child index, and fires the first one's trigger; Update then cycles
 * through them on a frame countdown. A separate bool shows a single-use item until ItemUsed clears
 * it. Setup uses the animator that Start fetches, so it must run after Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ItemPanelIcon : MonoBehaviour
{
    private Animator _animator;
    /// <summary>
    /// Counted in Update calls and must be positive, since the switch fires only when the countdown
    /// reaches exactly zero.
    /// </summary>
    public int animationTimeMax;
    public int animationTimeLeft;

    [Space(10)]
    public bool hasMultipleIcons = false;
    public bool hasSingleUseItem = false;
    public int currentIconIndex = 0;

    // A list of the names of the items that this icon represents based on which of the four child nums this icon is set i.e. (0, 4, 8, etc.), 
    public List<string> iconNames;

    void Start()
    {
        // Get the animator component
        _animator = gameObject.GetComponent<Animator>();
        animationTimeLeft = animationTimeMax;
    }

    void Update()
    {
        if (hasMultipleIcons)
        {
            // Example: with animationTimeMax 30 and three names, the icon changes every 30 frames
            // and wraps to the first after the third.
            animationTimeLeft--;
            if (animationTimeLeft == 0)
            {
                currentIconIndex++;
                if (currentIconIndex == iconNames.Count)
                {
                    currentIconIndex = 0;
                }
                _animator.SetTrigger(iconNames[currentIconIndex]);
                animationTimeLeft = animationTimeMax;
            }
        }
    }

    public void Setup(int childNum, List<string> itemsUnlocked, List<string> singleUseItemInputs)
    {
        iconNames = new List<string>();

        // Example: childNum 1 with ten unlocked items takes items 1, 5 and 9. Each item name
        // doubles as an Animator trigger name.
        for (int i = childNum; i < itemsUnlocked.Count; i += 4)
        {
            iconNames.Add(itemsUnlocked[i]);
        }

        currentIconIndex = 0;
        if (iconNames.Count > 0)
        {
            _animator.SetTrigger(iconNames[0]);
        }
        if (iconNames.Count > 1)
        {
            hasMultipleIcons = true;

            _animator.SetBool("hasMultipleIcons", true);
        }

        // An entry exists for this icon when the list has more than childNum entries.
        if (singleUseItemInputs.Count >= (childNum + 1))
        {
            _animator.SetBool("hasSingleUseItem", true);
            _animator.SetTrigger(singleUseItemInputs[childNum]);
        }
    }

    public void ItemUsed()
    {
        _animator.SetBool("hasSingleUseItem", false);
    }
}
