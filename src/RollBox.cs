/*
 * Keeps collisionCheck true while a trigger collider whose parent is tagged "Player" is inside,
 * and sets it false when one leaves.
 */
using UnityEngine;

public class RollBox : MonoBehaviour
{
    public bool collisionCheck;

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.transform.parent.gameObject.tag == "Player")
        {
            collisionCheck = true;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.transform.parent.gameObject.tag == "Player")
        {
            collisionCheck = false;
        }
    }
}
