/*
 * Keeps game-wide state that lasts across scene loads: both players' characters, controllers,
 * meters, round and game wins, volumes, match settings and control bindings. Bindings live in six
 * 12-entry slot arrays, one per keyboard or gamepad. UpdatePlayerInputs points each player's
 * control array at one of these slots. UpdateControllerInputs copies Input System binding paths
 * into a slot and saves them to disk. RoundEnd and GameEnd record results and reset per-game
 * state. Settings and controls are written to text files in the streaming assets folder, and read
 * back from them, at fixed line offsets.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.Audio;
using UnityEngine;
using System.IO;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Scratch buffer shared by the four file methods; each one fills it, uses it and empties it
    /// before returning.
    /// </summary>
    private string[] readWriteLines;

    [Header("Main Menu")]
    public int mainMenuController;

    [Header("Character Select")]
    public bool trainingSelect;

    [Header("Battle")]
    public string p1Character;
    public int p1Color;
    public ControllerType p1ControllerType;
    public int p1ControllerIndex;
    public bool p1IncreasedMaxBuffer;

    [Tooltip("0. Up\n1. Down\n2. Left\n3. Right\n4. Jump\n5. Dash\n6. Pause\n7. Attack A\n8. Attack B\n9. Attack C\n10. Function")]
    public InputBinding[] p1Controls = new InputBinding[11];
    [Space(10)]
    public string p2Character;
    public int p2Color;
    public ControllerType p2ControllerType;
    public int p2ControllerIndex;
    public bool p2IncreasedMaxBuffer;
    [Tooltip("0. Up\n1. Down\n2. Left\n3. Right\n4. Jump\n5. Dash\n6. Pause\n7. Attack A\n8. Attack B\n9. Attack C\n10. Function")]
    public InputBinding[] p2Controls = new InputBinding[11];
    [Space(10)]
    public int battleSceneNum;
    [Space(10)]
    public int battleStageIndex;
    [Space(10)]
    public int p1Meter;
    public int p2Meter;
    [Space(10)]
    public int currentRoundNum;
    public int roundsToWin;
    public int roundTimerMax;
    public List<string> p1RoundWins;
    public List<string> p2RoundWins;
    [Space(10)]
    public int p1GameWins;
    public int p2GameWins;
    public int mostRecentWin;

    [Header("Inputs")]
    public int firstControllerIndex;
    [Space(10)]
    public bool useP1Controls;
    public ControllerType p1ControlsCurrentType;
    [Space(10)]
    public bool useP2Controls;
    public ControllerType p2ControlsCurrentType;
    [Space(10)]
    public InputBinding[] keyboard1Controls = new InputBinding[12];
    public InputBinding[] keyboard2Controls = new InputBinding[12];
    public InputBinding[] gamepad1Controls = new InputBinding[12];
    public InputBinding[] gamepad2Controls = new InputBinding[12];
    public InputBinding[] gamepad3Controls = new InputBinding[12];
    public InputBinding[] gamepad4Controls = new InputBinding[12];

    [Header("Sound")]
    public int masterVolume;
    public int musicVolume;
    public int soundEffectVolume;
    public int voiceVolume;

    [Header("Game Settings")]
    public bool canIntro = true;
    public bool canKO = true;
    public bool canItemSelect = true;

    void Start()
    {
        // With vsync off and a fixed 60 fps target, per-frame counters such as
        // DialogueBox.duration tick about 60 times a second.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
    }

    public void LoadNewScene(string newSceneName)
    {
        // Keeps this object, and everything stored on it, alive through the scene load below.
        DontDestroyOnLoad(this.gameObject);

        // Any name not matched below falls back to build index 1.
        var SceneNumber = 1;

        switch (newSceneName)
        {
            case "TitleScreen":
                SceneNumber = 1;
                break;

            case "MainMenu":
                SceneNumber = 2;
                // Puts time back to normal speed whenever the main menu is entered.
                Time.timeScale = 1;
                break;

            case "CharacterSelect":
                SceneNumber = 3;
                break;

            case "Versus":
                SceneNumber = 4;
                break;

            case "Battle":
                SceneNumber = 5;
                break;

            case "Results":
                SceneNumber = 6;
                break;

            case "ButtonConfigScreen":
                SceneNumber = 7;
                break;
        }

        // Loads by build index, so the numbers above must match the scene order in the build
        // settings.
        SceneManager.LoadScene(SceneNumber);
    }

    /// <summary>
    /// Applies one volume setting, expected to be 0 to 100, to the given source's own volume and to
    /// its mixer's matching exposed parameter. An unknown audioType changes nothing.
    /// </summary>
    public void VolumeUpdate(string audioType, AudioSource _audioSource)
    {
        switch (audioType)
        {
            case "Master":
                _audioSource.volume = masterVolume / 100f;
                // Maps 0..100 linearly onto -80..0; for example, 50 gives -80 + 40 = -40, and 100
                // gives 0.
                _audioSource.outputAudioMixerGroup.audioMixer.SetFloat("MasterVolume", -80 + 0.8f * masterVolume);
                break;
            case "Music":
                _audioSource.volume = musicVolume / 100f;
                _audioSource.outputAudioMixerGroup.audioMixer.SetFloat("MusicVolume", -80 + 0.8f * musicVolume);
                break;
            case "SoundEffects":
                _audioSource.volume = soundEffectVolume / 100f;
                _audioSource.outputAudioMixerGroup.audioMixer.SetFloat("SoundEffectsVolume", -80 + 0.8f * soundEffectVolume);
                break;
            case "Voices":
                _audioSource.volume = voiceVolume / 100f;
                _audioSource.outputAudioMixerGroup.audioMixer.SetFloat("VoicesVolume", -80 + 0.8f * voiceVolume);
                break;
        }
    }

    public void SetFirstControllerIndex()
    {
        for (int i = 0; i < InputSystem.devices.Count; i++)
        {
            print("Device " + i + ": " + InputSystem.devices[i].name);
        }

        string[] joystickNames = Input.GetJoystickNames();
        for (int i = 0; i < Input.GetJoystickNames().Length; i++)
        {
            print("Controller " + i + ": " + joystickNames[i]);
        }

        // Assumes the joysticks come last in the device list. For example, 5 devices with 2
        // joysticks gives 3, so device indices 3 and 4 are gamepads 1 and 2.
        firstControllerIndex = InputSystem.devices.Count - Input.GetJoystickNames().Length;
    }

    /// <summary>
    /// controllerType 1 marks the player as gamepad and 0 as keyboard. -1 leaves the stored type
    /// unchanged.
    /// </summary>
    public void UpdatePlayerInputs(int playerNum, List<InputAction> inputs, int controllerType = -1, bool isDefault = false)
    {
        if (playerNum == 1)
        {
            if (controllerType == 1)
            {
                print("controllerType == 1");
                p1ControllerType = ControllerType.Gamepad;
                p1ControlsCurrentType = ControllerType.Gamepad;
            }
            else if (controllerType == 0)
            {
                print("controllerType == 0");
                p1ControllerType = ControllerType.Keyboard;
                p1ControlsCurrentType = ControllerType.Keyboard;
            }

            print(p1ControlsCurrentType);

            // A keyboard request always takes that player's own keyboard slot. Otherwise the slot
            // comes from the controller index's offset from firstControllerIndex (offset 0 to 3
            // gives gamepad 1 to 4). If nothing matches, the control array stays as it was.
            if (controllerType == 0)
                p1Controls = keyboard1Controls;
            else if (p1ControllerIndex == firstControllerIndex)
                p1Controls = gamepad1Controls;
            else if (p1ControllerIndex == firstControllerIndex + 1)
                p1Controls = gamepad2Controls;
            else if (p1ControllerIndex == firstControllerIndex + 2)
                p1Controls = gamepad3Controls;
            else if (p1ControllerIndex == firstControllerIndex + 3)
                p1Controls = gamepad4Controls;

            // Set even when no slot matched.
            useP1Controls = true;
        }
        else
        {
            if (controllerType == 1)
            {
                p2ControllerType = ControllerType.Gamepad;
                p2ControlsCurrentType = ControllerType.Gamepad;
            }
            else if (controllerType == 0)
            {
                p2ControllerType = ControllerType.Keyboard;
                p2ControlsCurrentType = ControllerType.Keyboard;
            }

            if (controllerType == 0)
                p2Controls = keyboard2Controls;
            else if (p2ControllerIndex == firstControllerIndex)
                p2Controls = gamepad1Controls;
            else if (p2ControllerIndex == firstControllerIndex + 1)
                p2Controls = gamepad2Controls;
            else if (p2ControllerIndex == firstControllerIndex + 2)
                p2Controls = gamepad3Controls;
            else if (p2ControllerIndex == firstControllerIndex + 3)
                p2Controls = gamepad4Controls;

            useP2Controls = true;
        }
    }

    /// <summary>
    /// Copies the current Input System bindings into the slot each player uses, then saves all
    /// slots. By default the slot follows the stored controller index. An explicit pNum overrides
    /// it: 0 picks keyboard 1 for player 1, 1 picks keyboard 2 for player 2, and 2 to 5 pick
    /// gamepads 1 to 4.
    /// </summary>
    public void UpdateControllerInputs(List<InputAction> p1Inputs, List<InputAction> p2Inputs, int p1Num = -1, int p2Num = -1)
    {
        print(p1Num);

        // && binds tighter than ||, so an explicit p1Num matches regardless of the stored index. A
        // p1Num of 1 matches no branch and reaches "P1: ?".
        if (p1ControllerIndex == 0 && p1Num == -1 || p1Num == 0)
        {
            print("(p1ControllerIndex == 0 && p1Num == -1) || p1Num == 0");
            DoControllerInputsUpdate(p1Inputs, keyboard1Controls, 0);
        }
        else if (p1ControllerIndex == firstControllerIndex && p1Num == -1 || p1Num == 2)
        {
            print("(p1ControllerIndex == firstControllerIndex && p1Num == -1) || p1Num == 2");
            DoControllerInputsUpdate(p1Inputs, gamepad1Controls, 1);
        }
        else if (p1ControllerIndex == firstControllerIndex + 1 && p1Num == -1 || p1Num == 3)
        {
            print("(p1ControllerIndex == firstControllerIndex + 1 && p1Num == -1) || p1Num == 3");
            DoControllerInputsUpdate(p1Inputs, gamepad2Controls, 1);
        }
        else if (p1ControllerIndex == firstControllerIndex + 2 && p1Num == -1 || p1Num == 4)
        {
            print("(p1ControllerIndex == firstControllerIndex + 2 && p1Num == -1) || p1Num == 4");
            DoControllerInputsUpdate(p1Inputs, gamepad3Controls, 1);
        }
        else if (p1ControllerIndex == firstControllerIndex + 3 && p1Num == -1 || p1Num == 5)
        {
            print("(p1ControllerIndex == firstControllerIndex + 3 && p1Num == -1) || p1Num == 5");
            DoControllerInputsUpdate(p1Inputs, gamepad4Controls, 1);
        }
        else
        {
            print("P1: ?");
        }

        // Player 2 follows the same rules, except that its keyboard slot is keyboard 2 and is
        // chosen with p2Num 1.
        if (p2ControllerIndex == 0 && p2Num == -1 || p2Num == 1)
        {
            print("(p2ControllerIndex == 0 && p2Num == -1) || p2Num == 1");
            DoControllerInputsUpdate(p2Inputs, keyboard2Controls, 0);
        }
        else if (p2ControllerIndex == firstControllerIndex && p2Num == -1 || p2Num == 2)
            DoControllerInputsUpdate(p2Inputs, gamepad1Controls, 1);
        else if (p2ControllerIndex == firstControllerIndex + 1 && p2Num == -1 || p2Num == 3)
            DoControllerInputsUpdate(p2Inputs, gamepad2Controls, 1);
        else if (p2ControllerIndex == firstControllerIndex + 2 && p2Num == -1 || p2Num == 4)
            DoControllerInputsUpdate(p2Inputs, gamepad3Controls, 1);
        else if (p2ControllerIndex == firstControllerIndex + 3 && p2Num == -1 || p2Num == 5)
            DoControllerInputsUpdate(p2Inputs, gamepad4Controls, 1);
        else
        {
            print("P2: ?");
        }

        // Saves even if neither player matched a slot.
        WritePlayerControls();
    }

    /// <summary>
    /// controllerType 0 reads keyboard bindings and 1 reads gamepad bindings. The playerInputs list
    /// needs at least 9 actions, and the first action needs enough bindings for the chosen type.
    /// </summary>
    private void DoControllerInputsUpdate(List<InputAction> playerInputs, InputBinding[] ib, int controllerType)
    {
        // The four directions come from action 0's bindings at i + 5·type + 1: indices 1 to 4 for
        // keyboard and 6 to 9 for gamepad.
        for (int i = 0; i < 4; i++)
            ib[i].path = playerInputs[0].bindings[(i + (5 * controllerType)) + 1].effectivePath;

        // Entries 4 to 11 come from actions 1 to 8, taking the binding at the index equal to
        // controllerType.
        for (int i = 4; i < keyboard1Controls.Length; i++)
            ib[i].path = playerInputs[i - 3].bindings[controllerType].effectivePath;
    }

    /// <summary>
    /// The round counter always advances. A winner other than 1 or 2, such as 0, is recorded in
    /// neither list.
    /// </summary>
    public void RoundEnd(int winnerPlayerNum, int p1MeterLeft, int p2MeterLeft, string winType)
    {
        currentRoundNum += 1;

        if (winnerPlayerNum == 1)
        {
            p1RoundWins.Add(winType);
        }
        else if (winnerPlayerNum == 2)
        {
            p2RoundWins.Add(winType);
        }

        // The meter left at the end of a round carries over into the next round.
        PlayerMeterUpdate(p1MeterLeft, p2MeterLeft);
    }

    /// <summary>
    /// With no arguments, both meters reset to 100.
    /// </summary>
    public void PlayerMeterUpdate(int newP1Meter = 100, int newP2Meter = 100)
    {
        p1Meter = newP1Meter;
        p2Meter = newP2Meter;
    }

    /// <summary>
    /// Records a finished game and resets round state for the next game. Any winner other than 1 or
    /// 2 still becomes mostRecentWin.
    /// </summary>
    public void GameEnd(int winnerPlayerNum)
    {
        if (winnerPlayerNum == 1)
            p1GameWins++;
        else if (winnerPlayerNum == 2)
            p2GameWins++;

        mostRecentWin = winnerPlayerNum;

        // Rounds count from 1 here.
        currentRoundNum = 1;
        p1RoundWins = new List<string>();
        p2RoundWins = new List<string>();

        PlayerMeterUpdate();
    }

    public void WriteGameSettings()
    {
        readWriteLines = new string[16];

        readWriteLines[0] = " -- GAME SETTINGS --";
        readWriteLines[2] = "Rounds to win:";
        readWriteLines[3] = roundsToWin.ToString();
        readWriteLines[4] = "Round timer max:";
        readWriteLines[5] = roundTimerMax.ToString();
        readWriteLines[6] = "Master Volume:";
        readWriteLines[7] = masterVolume.ToString();
        readWriteLines[8] = "Music Volume:";
        readWriteLines[9] = musicVolume.ToString();
        readWriteLines[10] = "Sounds Volume:";
        readWriteLines[11] = soundEffectVolume.ToString();
        readWriteLines[12] = "Voices Volume:";
        readWriteLines[13] = voiceVolume.ToString();
        readWriteLines[14] = "Items On:";
        // Stored as "1" or "0", matching the equality test in ReadGameSettings.
        if (canItemSelect)
            readWriteLines[15] = "1";
        else
            readWriteLines[15] = "0";

        File.WriteAllLines(Application.streamingAssetsPath + "/GameSettings.txt", readWriteLines);
        readWriteLines = new string[] { };
    }

    private void WritePlayerControls()
    {
        readWriteLines = new string[79];

        readWriteLines[0] = "-- CONTROLS -- ";

        for (int i = 0; i < 12; i++)
        {
            readWriteLines[2 + i] = keyboard1Controls[i].path;
            readWriteLines[15 + i] = keyboard2Controls[i].path;
            readWriteLines[28 + i] = gamepad1Controls[i].path;
            readWriteLines[41 + i] = gamepad2Controls[i].path;
            readWriteLines[54 + i] = gamepad3Controls[i].path;
            readWriteLines[67 + i] = gamepad4Controls[i].path;
        }

        File.WriteAllLines(Application.streamingAssetsPath + "/Controls.txt", readWriteLines);
        readWriteLines = new string[] { };
    }

    /// <summary>
    /// Splits on Environment.NewLine, which is the line ending WriteAllLines uses. int.Parse throws
    /// if a value line holds no integer, and a file that is too short throws on indexing.
    /// </summary>
    public void ReadGameSettings()
    {
        readWriteLines = File.ReadAllText(Application.streamingAssetsPath + "/GameSettings.txt").Split(System.Environment.NewLine);

        roundsToWin = int.Parse(readWriteLines[3]);
        roundTimerMax = int.Parse(readWriteLines[5]);
        masterVolume = int.Parse(readWriteLines[7]);
        musicVolume = int.Parse(readWriteLines[9]);
        soundEffectVolume = int.Parse(readWriteLines[11]);
        voiceVolume = int.Parse(readWriteLines[13]);

        // Any value other than exactly "1" turns items off.
        canItemSelect = readWriteLines[15] == "1";

        readWriteLines = new string[] { };
    }

    /// <summary>
    /// Uses the same offsets as WritePlayerControls. It overwrites the path in the existing slot
    /// entries, so player arrays that point at those slots also see the loaded paths.
    /// </summary>
    public void ReadPlayerControls()
    {
        readWriteLines = File.ReadAllText(Application.streamingAssetsPath + "/Controls.txt").Split(System.Environment.NewLine);

        for (int i = 0; i < 12; i++)
        {
            keyboard1Controls[i].path = readWriteLines[2 + i];
            keyboard2Controls[i].path = readWriteLines[15 + i];
            gamepad1Controls[i].path = readWriteLines[28 + i];
            gamepad2Controls[i].path = readWriteLines[41 + i];
            gamepad3Controls[i].path = readWriteLines[54 + i];
            gamepad4Controls[i].path = readWriteLines[67 + i];
        }

        readWriteLines = new string[] { };
    }
}
