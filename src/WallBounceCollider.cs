/*
 * While a player-tagged object overlaps this trigger, its character bounces off the wall once and
 * then begins a wall splat.
 */
using UnityEngine;

public class WallBounceCollider : MonoBehaviour
{
    GameObject playerObject;
    _Character playerScript;

    public int wallBounceVelocityX;
    public int wallBounceVelocityY;

    private void OnTriggerStay2D(Collider2D col)
    {
        // The overlapping collider's parent is taken as the character, and its component is
        // fetched before the tag is checked.
        playerObject = col.transform.parent.gameObject;
        playerScript = playerObject.GetComponent<_Character>();

        if (playerObject.tag == "Player")
        {
            // A bounce count of 0 allows one bounce. Incrementing it sends later stays to the
            // splat branches, so count 1 with canWallSplat calls WallSplatBegin.
            if (playerScript.currentWallBounceCount == 0 && playerScript.canWallBounce)
            {
                Debug.Log("Wall bounce");
                playerScript.currentWallBounceCount++;
                playerScript.WallBounce(wallBounceVelocityX, wallBounceVelocityY);
            }
            else if (playerScript.currentWallSplatCount == 0 && playerScript.canWallSplat)
            {
                Debug.Log("WallSplat");
                playerScript.WallSplatBegin();
            }
            else if (playerScript.currentWallSplatCount == 1 && playerScript.canWallSplat)
            {
                Debug.Log("WallSplat");
                playerScript.WallSplatBegin();
            }
        }
    }
}
