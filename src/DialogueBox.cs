/*
 * Shows a timed dialogue line and tells BattleManager when it has finished closing. Setup sets the
 * text, the frame count and the "start" trigger. Update counts the frames down, then plays "end"
 * and reports back once the animator has returned to its idle state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueBox : MonoBehaviour
{
    private Animator _animator;
    public int index, duration;
    public bool isInEnd;

    [Space(10)]
    public BattleManager bm;
    public Text text1, text2;

    /// <summary>
    /// Runs once per frame, so duration is a frame count.
    /// </summary>
    private void Update()
    {
        if (duration > 0)
        {
            duration--;
            if (duration <= 0)
            {
                _animator.SetTrigger("end");
                isInEnd = true;
            }
        }

        if (isInEnd)
        {
            // Waits for the close animation to finish before reporting.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("DialogueBox"))
            {
                bm.DialogueBoxClose(index);
                isInEnd = false;
            }
        }
    }

    public void Setup(int newDuration, string newText, BattleManager theBM)
    {
        // Components and the manager are cached only on the first call; later calls just reuse
        // them.
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
            text1 = GetComponent<Text>();
            text2 = transform.GetChild(0).GetComponent<Text>();
            bm = theBM;
        }

        duration = newDuration;

        // The same text goes to this object's Text and its first child's Text.
        text1.text = newText;
        text2.text = newText;

        _animator.SetTrigger("start");
    }
}
