/*
 * A character built on _Character that adds one behaviour to the shared physics step. During 2A,
 * after a hit-cancel in a combo where CornerCheck(2f) passes, she is pushed back each step; input
 * goes to the default handler.
 */
using UnityEngine;
public class Deirdre : _Character
{
    [Header ("Dierdre")]
    public GameObject arrow;
    
    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (currentAttackName == "2A")
        {
            if (hitCancelTrigger && currentCombo > 0 && CornerCheck(2f))
            {
                print("A2 Corner check");
                // The sign of localScale.x carries facing, so the negative factors move her away
                // from the way she faces.
                _rigidbody.velocity = new Vector2(-2f * _transform.localScale.x, 0f);
                _transform.position = new Vector2(_transform.position.x - .25f * _transform.localScale.x, _transform.position.y);
            }
        }
    }

    public override void InputChecker()
    {
        base.InputChecker();

        InputCheckerDefault();
    }
}
