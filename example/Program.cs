// The start: does the engine's part for the splash scene and nothing more. Scenes are not written,
// so it puts in the objects that scene 0 holds, runs the frame loop until the scene load, and
// prints what the GameManager read and the build index that was loaded.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

var gm = new GameObject("GameManager").AddComponent<GameManager>();
new GameObject("LogoSceneManager").AddComponent<LogoSceneManager>().length = 2;

PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().buildIndex != 0);

Console.WriteLine($"Rounds to win: {gm.roundsToWin}, round timer: {gm.roundTimerMax}, items on: {gm.canItemSelect}");
Console.WriteLine($"Volumes: master {gm.masterVolume}, music {gm.musicVolume}, sounds {gm.soundEffectVolume}, voices {gm.voiceVolume}");
Console.WriteLine($"Keyboard 1 up: {gm.keyboard1Controls[0].path}, gamepad 1 attack A: {gm.gamepad1Controls[7].path}");
Console.WriteLine($"Loaded build index: {SceneManager.GetActiveScene().buildIndex}");
