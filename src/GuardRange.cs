/*
 * Marks an opposing character as inside guard range while its hurtbox overlaps this trigger, and
 * clears the mark when the hurtbox leaves. Hurtboxes are found by tag, and their character script
 * is read from the hurtbox's parent.
 */
using UnityEngine;

public class GuardRange : MonoBehaviour
{
    public PlayerNumber user;
    public _Character otherPlayerScript;
    public bool isProjectile;

    private void Awake()
    {
        // Only non-projectiles take their owner from the parent character; a projectile keeps
        // whatever user it was given.
        if (!isProjectile)
            user = transform.parent.gameObject.GetComponent<_Character>().playerNumber;
    }

    public virtual void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Hurtbox")
        {
            otherPlayerScript = col.transform.parent.gameObject.GetComponent<_Character>();

            // The owner's own hurtbox is ignored.
            if (otherPlayerScript.playerNumber != user)
                otherPlayerScript.isInGuardRange = true;
        }
    }

    public virtual void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.tag == "Hurtbox")
        {
            otherPlayerScript = col.transform.parent.gameObject.GetComponent<_Character>();

            if (otherPlayerScript.playerNumber != user)
                otherPlayerScript.isInGuardRange = false;
        }
    }
}
