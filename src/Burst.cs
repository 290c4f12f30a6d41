/*
 * Sets the owner and facing of a burst effect, then destroys the object once its per-Update frame
 * counter reaches durationMax.
 */
using UnityEngine;

public class Burst : MonoBehaviour
{
    public int durationCurrent;
    public int durationMax;

    void Update()
    {
        if (durationCurrent >= durationMax)
        {
            Destroy(this.gameObject);
        }
        durationCurrent++;
    }

    public void Setup(PlayerNumber playerNumber, int direction)
    {
        transform.GetChild(0).GetComponent<Hitbox>().user = playerNumber;
        // A direction of -1 mirrors the object horizontally.
        transform.localScale = new Vector2(direction, 1);
    }
}
