/*
 * Swaps this object's sprite material according to a player color number.
 */
using UnityEngine;

public class _CharacterColors : MonoBehaviour
{
    private SpriteRenderer _spriteRenderer;
    public Material[] playerMaterials;

    public virtual void Setup(int colorNum)
    {
        print("Color Setup: color " + colorNum);
        // Color numbers start at 1, so color 2 takes playerMaterials[1].
        GetComponent<SpriteRenderer>().material = playerMaterials[colorNum - 1];
    }
}
