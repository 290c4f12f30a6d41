/*
 * Checks the start-up path and the GameManager's bookkeeping. The logo scene reads settings and
 * controls, then hands over to the title scene. Settings written to GameSettings.txt read back
 * unchanged, round and game results update the counters, and scene names map to build indices.
 * Each test makes its own GameManager and runs frames through PlayerLoop so that scene loads take
 * effect.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void SplashReadsSettingsAndControlsThenLoadsTitleKeepingTheGameManager()
    {
        var gm = NewGameManager();
        new GameObject("Logo").AddComponent<LogoSceneManager>().length = 1;

        // With length 1 the splash is still on scene 0 after 30 frames but has already filled in
        // the settings and control lists; index 11 is checked, so those lists hold at least 12
        // entries once read.
        PlayerLoop.RunFrames(30);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(2, gm.roundsToWin);
        Assert.Equal(99, gm.roundTimerMax);
        Assert.Equal(100, gm.musicVolume);
        Assert.True(gm.canItemSelect);
        Assert.Equal("<Keyboard>/w", gm.keyboard1Controls[0].path);
        Assert.Equal("<Keyboard>/upArrow", gm.keyboard2Controls[0].path);
        Assert.Equal("<Gamepad>/leftShoulder", gm.gamepad4Controls[11].path);

        PlayerLoop.RunFrames(31);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // The GameManager survives the load into scene 1, while the logo object goes with scene 0.
        Assert.Same(gm.gameObject, GameObject.Find("GameManager"));
        Assert.Null(GameObject.Find("Logo"));
        Assert.Empty(errors);
    }
}

public class GameManagerTests : EngineTest
{
    [Fact]
    public void WrittenSettingsReadBackTheSame()
    {
        var gm = NewGameManager();
        gm.roundsToWin = 3; gm.roundTimerMax = 60; gm.masterVolume = 70; gm.musicVolume = 40;
        gm.soundEffectVolume = 10; gm.voiceVolume = 0; gm.canItemSelect = false;
        gm.WriteGameSettings();

        var read = NewGameManager();
        read.ReadGameSettings();
        Assert.Equal((3, 60, 70, 40, 10, 0, false),
            (read.roundsToWin, read.roundTimerMax, read.masterVolume, read.musicVolume, read.soundEffectVolume, read.voiceVolume, read.canItemSelect));
        Assert.Equal(16, File.ReadAllLines(Path.Combine(assets, "GameSettings.txt")).Length);
    }

    [Fact]
    public void DrawAdvancesTheRoundWithNoWin()
    {
        var gm = NewGameManager();
        gm.currentRoundNum = 2; gm.p1RoundWins = new() { "KO" }; gm.p2RoundWins = new();
        // Winner 0 with "Draw" moves the round from 2 to 3, leaves both win lists as they were and
        // still stores the two meters.
        gm.RoundEnd(0, 30, 40, "Draw");
        Assert.Equal(3, gm.currentRoundNum);
        Assert.Single(gm.p1RoundWins);
        Assert.Empty(gm.p2RoundWins);
        Assert.Equal((30, 40), (gm.p1Meter, gm.p2Meter));
    }

    [Fact]
    public void GameEndCountsTheWinAndResetsRoundsAndMeters()
    {
        var gm = NewGameManager();
        gm.currentRoundNum = 4; gm.p1RoundWins = new() { "KO" }; gm.p2RoundWins = new() { "KO", "Perfect" };
        gm.p1Meter = 10; gm.p2Meter = 20;
        gm.GameEnd(2);
        Assert.Equal((0, 1, 2), (gm.p1GameWins, gm.p2GameWins, gm.mostRecentWin));
        Assert.Equal(1, gm.currentRoundNum);
        Assert.Empty(gm.p1RoundWins);
        Assert.Empty(gm.p2RoundWins);
        Assert.Equal((100, 100), (gm.p1Meter, gm.p2Meter));
    }

    [Theory]
    [InlineData("TitleScreen", 1)]
    [InlineData("MainMenu", 2)]
    [InlineData("CharacterSelect", 3)]
    [InlineData("Versus", 4)]
    [InlineData("Battle", 5)]
    [InlineData("Results", 6)]
    [InlineData("ButtonConfigScreen", 7)]
    [InlineData("Nowhere", 1)]
    public void LoadNewSceneMapsNamesToBuildIndices(string name, int index)
    {
        var gm = NewGameManager();
        Time.timeScale = 0;
        gm.LoadNewScene(name);
        PlayerLoop.RunFrame();
        Assert.Equal(index, SceneManager.GetActiveScene().buildIndex);
        // Only MainMenu restores the time scale to 1. Every other name, including the unknown one
        // that falls back to index 1, leaves it at the 0 set above.
        Assert.Equal(name == "MainMenu" ? 1 : 0, Time.timeScale);
        Assert.NotNull(GameObject.Find("GameManager"));
    }
}
