using UnityEngine;

public class HitEffect : MonoBehaviour
{
    public int durationCurrent;
    public int durationMax;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Lifetime is counted in frames; Destroy is deferred to the end of the frame.
        if (durationCurrent >= durationMax)
        {
            Destroy(this.gameObject);
        }
        durationCurrent++;
    }

    /// <summary>
    /// The rotation is multiplied by the direction so a mirrored effect tilts the opposite way; a
    /// direction of 0 zeroes the scale and cancels the rotation.
    /// </summary>
    public void Transform(int newDirection = 0, int rotation = 0)
    {
        Vector2 localScale = new Vector2();
        localScale = GetComponent<Transform>().localScale;
        localScale.x *= newDirection;
        GetComponent<Transform>().localScale = localScale;
        GetComponent<Transform>().Rotate(0, 0, rotation * newDirection);
    }
}
