/*
 * Drives the main menu scene built by MainMenuScene by calling each player's Controller handlers
 * (OnNavigate, OnSubmit, OnCancel) directly, and moves animations on by playing a clip's end state
 * and running one frame. Each test starts from the GameManager made in the constructor and checks
 * menu indices, GameManager fields, audio sources and mixer values, or the loaded build index.
 * Every test ends by asserting that the errors list is empty. Choose and OpenSettings count moves
 * from the first button, so they assume the cursor sits there.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuTests : EngineTest
{
    readonly GameManager gm;

    public MainMenuTests() { gm = NewGameManager(); }

    /// <summary>
    /// A negative y is a move down the menu and a negative x a move left, as the volume and
    /// side-claiming tests show.
    /// </summary>
    static void Navigate(Controller player, float x, float y) => player.OnNavigate(new InputValue(new Vector2(x, y)));

    /// <summary>Opens a main button: moves down to it from the first button and submits.</summary>
    static void Choose(Controller player, int button)
    {
        // The button number is the count of down moves; in these tests 0 opens versus, 1 training,
        // 2 the wiki, 3 settings and 4 exit.
        for (int i = 0; i < button; i++) Navigate(player, 0, -1);
        player.OnSubmit();
    }

    [Fact]
    public void MainButtonsWrapAroundOnceThePageIsShown()
    {
        var mmm = MainMenuScene.Build(gm, Actions());
        var p2 = MainMenuScene.Player(mmm, 2);
        // Player 2 is the second keyboard player, on its own Menu2 action map rather than the
        // prefab's default Menu map.
        Assert.Equal("Menu2", p2.GetComponent<PlayerInput>().currentActionMap.name);

        // This move comes before the page is shown, so the index stays at 0 and, as the sound
        // count below shows, no navigate sound plays.
        Navigate(p2, 0, -1);
        Assert.Equal(0, mmm.mainIndexCurrent);

        MainMenuScene.PageShown(mmm);
        Navigate(p2, 0, -1);
        Assert.Equal(1, mmm.mainAnimator.GetInteger("index"));
        // With five main buttons the indices run 0 to 4: up from 1 gives 0, and up again wraps to
        // 4; down from 4 then wraps back to 0.
        Navigate(p2, 0, 1);
        Navigate(p2, 0, 1);
        Assert.Equal(4, mmm.mainAnimator.GetInteger("index"));
        Navigate(p2, 0, -1);
        Assert.Equal(0, mmm.mainAnimator.GetInteger("index"));
        // Child 2 of the AudioMenu is the effects source. Only the four moves made after the page
        // was shown are counted.
        Assert.Equal(4, mmm.audioMenu.transform.GetChild(2).GetComponent<AudioSource>().clipsPlayed.Count);
        Assert.Empty(errors);
    }

    [Fact]
    public void VersusLetsPlayersPickSidesThenLoadsCharacterSelect()
    {
        InputSystem.AddDevice(new Gamepad("Gamepad"));
        // The flag is set beforehand so the test can show that confirming versus clears it.
        gm.trainingSelect = true;
        var mmm = MainMenuScene.Build(gm, Actions());
        MainMenuScene.PageShown(mmm);
        var (p1, p2, pad) = (MainMenuScene.Player(mmm, 1), MainMenuScene.Player(mmm, 2), MainMenuScene.Player(mmm, 3));

        Choose(p1, 0);
        MainMenuScene.PageTurned(mmm);
        Assert.True(mmm.vsControllerCheck.activeSelf);
        // The first three jot notes show and the fourth does not, with three players in the scene
        // (two keyboard players and the gamepad).
        Assert.Equal(new[] { true, true, true, false }, System.Array.ConvertAll(mmm.vsControllerCheckJotNotes[..4], n => n.activeSelf));

        // The gamepad takes the P2 side, so player 2 cannot; confirming waits for both sides.
        Navigate(pad, 1, 0);
        Navigate(p2, 1, 0);
        // Side options count 0 as unclaimed. The gamepad, whose controller index is 2, shows as
        // option 3.
        Assert.Equal(3, mmm.vsControllerCheckP2Index);
        Assert.True(mmm.vsControllerCheckP2Options[3].activeSelf);
        // Only P2 is claimed here, so confirming must not start the page flip.
        p1.OnSubmit();
        Assert.False(mmm.isInPageFlip);

        Navigate(p1, -1, 0);
        p1.OnSubmit();
        // The keyboard player (index 0) goes to P1 and the gamepad (index 2) to P2, and training
        // is switched off.
        Assert.Equal((0, ControllerType.Keyboard), (gm.p1ControllerIndex, gm.p1ControllerType));
        Assert.Equal((2, ControllerType.Gamepad), (gm.p2ControllerIndex, gm.p2ControllerType));
        Assert.False(gm.trainingSelect);

        // Playing the fade-in state and running one frame lets the menu load character select,
        // build index 3.
        mmm.pageflipAnimator.Play("pageflipFadeIn");
        PlayerLoop.RunFrame();
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }

    [Fact]
    public void ControllerCheckSidesAreClaimedAndReleasedByDirection()
    {
        InputSystem.AddDevice(new Gamepad("Gamepad"));
        var mmm = MainMenuScene.Build(gm, Actions());
        MainMenuScene.PageShown(mmm);
        var (p1, p2, pad) = (MainMenuScene.Player(mmm, 1), MainMenuScene.Player(mmm, 2), MainMenuScene.Player(mmm, 3));
        Choose(p1, 0);
        MainMenuScene.PageTurned(mmm);

        Navigate(p2, -1, 0);
        Navigate(p1, 1, 0);
        // This first pair of keyboard moves leaves both sides unclaimed (0).
        Assert.Equal((0, 0), (mmm.vsControllerCheckP1Index, mmm.vsControllerCheckP2Index));

        Navigate(pad, -1, 0);
        Navigate(p1, -1, 0);
        Navigate(pad, -1, 0);
        // After these three moves the gamepad holds the P1 side (option 3), and the first child of
        // its list row (row 2) is shown.
        Assert.Equal((3, 0), (mmm.vsControllerCheckP1Index, mmm.vsControllerCheckP2Index));
        Assert.True(mmm.vsControllerCheckList[2].transform.GetChild(0).gameObject.activeSelf);

        // Moving the gamepad back to the right releases P1: the unclaimed option shows again and
        // the row's marker is hidden.
        Navigate(pad, 1, 0);
        Assert.Equal((0, 0), (mmm.vsControllerCheckP1Index, mmm.vsControllerCheckP2Index));
        Assert.True(mmm.vsControllerCheckP1Options[0].activeSelf);
        Assert.False(mmm.vsControllerCheckList[2].transform.GetChild(0).gameObject.activeSelf);

        // Leaving the check frees both sides.
        Navigate(p1, -1, 0);
        // Cancelling with a side claimed still returns to the main page.
        p1.OnCancel();
        MainMenuScene.PageTurned(mmm);
        Assert.True(mmm.main.activeSelf);
        Assert.Equal(0, mmm.vsControllerCheckP1Index);

        // Reopened, the check shows no claim either.
        p1.OnSubmit();
        MainMenuScene.PageTurned(mmm);
        Assert.True(mmm.vsControllerCheckP1Options[0].activeSelf);
        Assert.False(mmm.vsControllerCheckList[0].transform.GetChild(0).gameObject.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void TrainingByAGamepadSetsTrainingAndLoadsCharacterSelect()
    {
        InputSystem.AddDevice(new Gamepad("Gamepad"));
        var mmm = MainMenuScene.Build(gm, Actions());
        MainMenuScene.PageShown(mmm);

        // The gamepad (player 3) picks the second button. That sets training, and the gamepad
        // becomes P1 with the gamepad control set.
        Choose(MainMenuScene.Player(mmm, 3), 1);
        Assert.True(gm.trainingSelect);
        Assert.Equal((2, ControllerType.Gamepad), (gm.p1ControllerIndex, gm.p1ControllerType));
        Assert.Same(gm.gamepad1Controls, gm.p1Controls);

        mmm.pageflipAnimator.Play("pageflipFadeIn");
        PlayerLoop.RunFrame();
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }

    [Fact]
    public void WikiOpensItsAddressAndStays()
    {
        var mmm = MainMenuScene.Build(gm, Actions());
        MainMenuScene.PageShown(mmm);

        // The third button opens the wiki link once. The active scene stays at build index 0, so
        // no other scene loads.
        Choose(MainMenuScene.Player(mmm, 1), 2);
        PlayerLoop.RunFrame();
        Assert.Equal("https://game-wiki.example/Queenslayer/QueenslayerWiki/", Assert.Single(Application.openedURLs));
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }

    [Fact]
    public void ExitOpensThePromptWhereNoClosesAndYesQuits()
    {
        var mmm = MainMenuScene.Build(gm, Actions());
        MainMenuScene.PageShown(mmm);
        var p1 = MainMenuScene.Player(mmm, 1);

        // The fifth button opens the exit prompt, and currentMenu takes that button's index, 4.
        Choose(p1, 4);
        Assert.Equal(4, mmm.currentMenu);
        Assert.True(mmm.mainAnimator.GetBool("exitMenuOpen"));
        Navigate(p1, 1, 0);
        Assert.True(mmm.mainAnimator.GetBool("exitMenuTrue"));
        // Cancel closes the prompt without quitting and returns currentMenu to 0.
        p1.OnCancel();
        Assert.Equal(0, mmm.currentMenu);
        Assert.False(mmm.mainAnimator.GetBool("exitMenuOpen"));

        // The first submit reopens the prompt from the still-selected exit button. The second,
        // with no move since reopening, closes it without quitting.
        p1.OnSubmit();
        p1.OnSubmit();
        Assert.Equal(0, mmm.currentMenu);
        Assert.False(Application.quitRequested);

        p1.OnSubmit();
        // A move left before the submit selects quitting, which sets quitRequested.
        Navigate(p1, -1, 0);
        p1.OnSubmit();
        Assert.True(Application.quitRequested);
        Assert.Empty(errors);
    }

    [Fact]
    public void BackFadesOutToTheTitle()
    {
        var mmm = MainMenuScene.Build(gm, Actions());
        MainMenuScene.PageShown(mmm);

        // Cancel on the main page starts the blackout; its Done state then loads the title scene,
        // build index 1.
        MainMenuScene.Player(mmm, 2).OnCancel();
        Assert.True(mmm.blackout.activeSelf);
        Assert.True(mmm.blackoutAnimator.GetBool("Start"));
        mmm.blackoutAnimator.Play("Blackout_Done");
        PlayerLoop.RunFrame();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }

    /// <summary>Opens settings from the main menu, then the given settings screen (0 stays on the root).</summary>
    static void OpenSettings(MainMenuManager mmm, Controller player, int screen)
    {
        // Settings is main button 3. The screen number counts down moves from the first settings
        // button.
        Choose(player, 3);
        MainMenuScene.PageTurned(mmm);
        if (screen == 0) return;
        for (int i = 0; i < screen; i++) Navigate(player, 0, -1);
        player.OnSubmit();
        MainMenuScene.PageTurned(mmm);
    }

    [Fact]
    public void VolumeStepsByTenIntoGmTheSourceAndTheMixer()
    {
        var mmm = MainMenuScene.Build(gm, Actions());
        MainMenuScene.PageShown(mmm);
        var p1 = MainMenuScene.Player(mmm, 1);
        OpenSettings(mmm, p1, 1);
        Assert.True(mmm.settingsScreen1.activeSelf);
        var music = mmm.audioMenu.transform.GetChild(1).GetComponent<AudioSource>();

        // Moving down to the second row and submitting enters the music volume edit. Stepping left
        // moves the volume down by ten, from 100 to 90.
        Navigate(p1, 0, -1);
        p1.OnSubmit();
        Navigate(p1, -1, 0);
        Assert.Equal(90, gm.musicVolume);
        // At 90 the source volume is 0.9, and the mixer's MusicVolume is asserted at -8 dB. The
        // master source (child 0) stays at 1.
        Assert.Equal(0.9f, music.volume, 4);
        Assert.True(music.outputAudioMixerGroup.audioMixer.GetFloat("MusicVolume", out float dB));
        Assert.Equal(-8f, dB, 4);
        Assert.True(mmm.settingsScreen1VolumeNumberMusic[8].activeSelf);
        Assert.Equal(1, mmm.audioMenu.transform.GetChild(0).GetComponent<AudioSource>().volume);

        // Past 100 the volume wraps to 0.
        Navigate(p1, 1, 0);
        Navigate(p1, 1, 0);
        Assert.Equal(0, gm.musicVolume);
        Assert.Equal(0, music.volume);
        music.outputAudioMixerGroup.audioMixer.GetFloat("MusicVolume", out dB);
        Assert.Equal(-80f, dB, 4);
        Assert.False(mmm.settingsScreen1VolumeFillMusic[0].activeSelf);

        // Submit leaves the edit. Two rows down, the voices row (source child 3) steps down the
        // same way to 0.9 and -8 dB.
        p1.OnSubmit();
        Navigate(p1, 0, -1);
        Navigate(p1, 0, -1);
        p1.OnSubmit();
        Navigate(p1, -1, 0);
        var voices = mmm.audioMenu.transform.GetChild(3).GetComponent<AudioSource>();
        Assert.Equal(0.9f, voices.volume, 4);
        voices.outputAudioMixerGroup.audioMixer.GetFloat("VoicesVolume", out dB);
        Assert.Equal(-8f, dB, 4);
        Assert.Empty(errors);
    }

    [Fact]
    public void GameSettingsChangeGmAndAreWrittenOnLeavingTheEdit()
    {
        var mmm = MainMenuScene.Build(gm, Actions());
        MainMenuScene.PageShown(mmm);
        var p1 = MainMenuScene.Player(mmm, 1);
        OpenSettings(mmm, p1, 2);
        Assert.True(mmm.settingsScreen2.activeSelf);
        // A second GameManager reads the settings file, to show what has been saved so far.
        var read = new GameObject("Reader").AddComponent<GameManager>();

        p1.OnSubmit();
        Navigate(p1, 1, 0);
        // Rounds go from 2 to 3 in gm, but the file still holds 2 until the edit is left.
        Assert.Equal(3, gm.roundsToWin);
        read.ReadGameSettings();
        Assert.Equal(2, read.roundsToWin);
        // Leaving the rounds edit with submit writes the settings, which the later read shows as
        // 3.
        p1.OnSubmit();

        // The timer passes "no timer" (-1) and wraps to 30.
        Navigate(p1, 0, -1);
        p1.OnSubmit();
        Navigate(p1, 1, 0);
        Assert.Equal(-1, gm.roundTimerMax);
        // The timer steps from -1 to 30. Cancel leaves this edit and also saves, since the file
        // later reads 30.
        Navigate(p1, 1, 0);
        p1.OnCancel();

        Navigate(p1, 0, -1);
        p1.OnSubmit();
        Navigate(p1, -1, 0);
        p1.OnSubmit();
        Assert.False(gm.canItemSelect);

        read.ReadGameSettings();
        Assert.Equal((3, 30, false), (read.roundsToWin, read.roundTimerMax, read.canItemSelect));
        // Saving game settings leaves the master volume in the file at 100.
        Assert.Equal(100, read.masterVolume);
        Assert.Empty(errors);
    }

    [Fact]
    public void DefaultsPutTheDefaultValuesBack()
    {
        // Saved: 5 rounds, a 45 timer, master 30, voices 0, no items.
        System.IO.File.WriteAllLines(assets + "/GameSettings.txt", new[] { "", "", "", "5", "", "45", "", "30", "", "100", "", "100", "", "0", "", "0" });
        var mmm = MainMenuScene.Build(gm, Actions());
        MainMenuScene.PageShown(mmm);
        var p1 = MainMenuScene.Player(mmm, 1);
        var (master, voices) = (mmm.audioMenu.transform.GetChild(0).GetComponent<AudioSource>(), mmm.audioMenu.transform.GetChild(3).GetComponent<AudioSource>());
        // The saved master volume of 30 gives a source volume of 0.3, and the voices volume of 0
        // gives silence.
        Assert.Equal((0.3f, 0f), (master.volume, voices.volume));
        OpenSettings(mmm, p1, 0);
        // With 5 rounds saved the round index is 4, one less than the round count, and the saved
        // timer of 45 gives index 1.
        Assert.Equal((4, 1), (mmm.settingsRoundCountIndex, mmm.settingsRoundTimerIndex));

        // From the first settings button, up and then right reaches button 4, the defaults button.
        Navigate(p1, 0, 1);
        Navigate(p1, 1, 0);
        Assert.Equal(4, mmm.settingsButtonIndex);
        p1.OnSubmit();
        Assert.Equal((100, 100), (gm.masterVolume, gm.voiceVolume));
        Assert.Equal((1f, 1f), (master.volume, voices.volume));
        master.outputAudioMixerGroup.audioMixer.GetFloat("VoicesVolume", out float dB);
        Assert.Equal(0f, dB, 4);
        // Defaults restore the volumes to 100 and game settings to 2 rounds, a 99 timer and items
        // on. The indices move to 1 and 4 to match.
        Assert.Equal((2, 99, true), (gm.roundsToWin, gm.roundTimerMax, gm.canItemSelect));
        Assert.Equal((1, 4), (mmm.settingsRoundCountIndex, mmm.settingsRoundTimerIndex));
        Assert.Empty(errors);
    }
}
