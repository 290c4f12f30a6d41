using UnityEngine;

public class BlockEffect : MonoBehaviour
{
    public int duration;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (duration <= 0)
        {
            Destroy(gameObject);
        }

        // Counts frames, not seconds, so the effect's lifetime depends on frame rate; Destroy is
        // deferred, so this still runs once on the last frame.
        duration--;
    }

    /// <summary>
    /// The default direction of 0 collapses the x scale to zero; callers pass 1 or -1 to face right
    /// or left.
    /// </summary>
    public void Flip(int newDirection = 0)
    {
        Vector2 localScale = new Vector2();
        localScale = GetComponent<Transform>().localScale;
        localScale.x *= newDirection;
        GetComponent<Transform>().localScale = localScale;
    }
}
