using UnityEngine;
/// <summary>
/// Nora variant that leaves all behaviour to Nora; its Start and Update are empty.
/// </summary>
public class Nora3Button : Nora
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
