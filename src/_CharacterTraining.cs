/*
 * Caches the _Character component on this object at Start; Update does nothing.
 */
using UnityEngine;

public class _CharacterTraining : MonoBehaviour
{
    private _Character characterScript;

    private void Start()
    {
        //Setting up main character Script
        characterScript = gameObject.GetComponent<_Character>();
    }

    private void Update()
    {
    }
}
