/*
 * Runs the logo scene. It finds the GameManager, loads the saved settings and player controls,
 * waits length seconds of scaled time, then loads the TitleScreen scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoSceneManager : MonoBehaviour
{
    private GameManager gm;

    public float length;

    void Start()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();

        gm.ReadGameSettings();
        gm.ReadPlayerControls();

        StartCoroutine(Transition());
    }

    IEnumerator Transition()
    {
        yield return new WaitForSeconds(length);
        gm.LoadNewScene("TitleScreen");
    }
}
