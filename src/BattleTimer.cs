/*
 * Drives a timer animation: Setup stores the maximum, derives a step size and restarts the
 * animator, and UpdateAnimator then sends each timer value to it as a step count.
 */
using UnityEngine;
using UnityEngine.UI;
public class BattleTimer : MonoBehaviour
{
    public float timerMax;

    public float increments;

    private Animator _animator;

    public void Setup(float newTimerMax)
    {
        timerMax = newTimerMax;

        // The maximum is split into 25 steps: a timerMax of 50 gives 2, so a current time of 30
        // reaches the animator as 15.
        increments = timerMax/25f;
        print(increments);

        if (_animator == null)
        {
            _animator = gameObject.GetComponent<Animator>();
        }
        _animator.SetTrigger("restart");
    }

    public void UpdateAnimator(float currentTimer)
    {
        _animator.SetFloat("current", currentTimer/increments);
    }
}
