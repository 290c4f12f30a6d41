/*
 * Destroys its object once durationMax frames have passed, counting down by one in each Update.
 */
using UnityEngine;

public class ItemUseEffect : MonoBehaviour
{
    public int durationMax, durationLeft;

    private void Start()
    {
        durationLeft = durationMax;
    }

    private void Update()
    {
        durationLeft--;
        if (durationLeft == 0)
            Destroy(gameObject);
    }
}
