/*
 * Plays a match into a GameManager, builds the results scene and runs one frame, then checks the
 * winner, quote, scores and medals it shows. It also drives the players' Controller handlers to
 * check rematch voting and the page flips to other scenes. The constructor sets each player's
 * character and colour and gives each an empty round-wins list, so every test starts with no
 * rounds.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class ResultsTests : EngineTest
{
    readonly GameManager gm;

    public ResultsTests()
    {
        gm = NewGameManager();
        gm.p1Character = "Nora"; gm.p1Color = 1;
        gm.p2Character = "Deirdre"; gm.p2Color = 3;
        gm.p1RoundWins = new(); gm.p2RoundWins = new();
    }

    /// <summary>A match as BattleManager ends it: the rounds, then GameEnd, then the results scene.</summary>
    ResultsManager AfterMatch(params int[] roundWinners)
    {
        // Each round is recorded for its winner, and the last round's winner is passed to GameEnd
        // as the match winner.
        foreach (int winner in roundWinners) gm.RoundEnd(winner, 100, 100, "KO");
        gm.GameEnd(roundWinners[^1]);
        var rm = ResultsScene.Build();
        PlayerLoop.RunFrame();
        return rm;
    }

    static Animator Option(ResultsManager rm, int i) => rm.optionAnimators[i];

    [Fact]
    public void ShowsThePlayerTwoWinnerWithMedalsAndScores()
    {
        gm.p1GameWins = 1;
        // Player 1 starts with one game win already, so after player 2 takes this match the scores
        // read 1 and 1.
        var rm = AfterMatch(1, 2, 2);

        Assert.Equal((2, "Deirdre", "Nora"), (rm.winnerPlayerNum, rm.winnerName, rm.loserName));
        Assert.True(rm.UIPortrait.GetBool("Deirdre"));
        Assert.Equal(2, rm.UIPortrait.GetInteger("color"));
        Assert.Equal("Of course I won.", rm.UIWinQuote.text);
        Assert.Equal(("1", "1"), (rm.P1Score.text, rm.P2Score.text));
        // Both medals under UI child 3 are shown. In the next test, with player 1 winning, only
        // child 1 is shown.
        Assert.True(rm.UI.transform.GetChild(3).GetChild(0).gameObject.activeSelf);
        Assert.True(rm.UI.transform.GetChild(3).GetChild(1).gameObject.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void PlayerOneWinShowsOnlyTheirMedal()
    {
        var rm = AfterMatch(1, 1);

        Assert.Equal((1, "Nora"), (rm.winnerPlayerNum, rm.winnerName));
        Assert.Equal("I could have beaten you with my eyes closed.", rm.UIWinQuote.text);
        Assert.Equal(("1", "0"), (rm.P1Score.text, rm.P2Score.text));
        Assert.False(rm.UI.transform.GetChild(3).GetChild(0).gameObject.activeSelf);
        Assert.True(rm.UI.transform.GetChild(3).GetChild(1).gameObject.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void BothRematchesLoadTheBattleAndCancelWithdrawsOne()
    {
        var rm = AfterMatch(2, 2);
        var (p1, p2) = (ResultsScene.Find(1), ResultsScene.Find(2));

        // The first submit opens the options and hides UI child 6. The second votes rematch on
        // option 2.
        p1.OnSubmit();
        Assert.True(rm.optionsOpen);
        Assert.False(rm.UI.transform.GetChild(6).gameObject.activeSelf);
        p1.OnSubmit();
        Assert.True(Option(rm, 2).GetBool("P1Rematch"));
        // Moving after voting leaves the player on option 0.
        p1.OnNavigate(new InputValue(new Vector2(0, -1)));
        Assert.Equal(0, rm.p1Option);

        // Cancel withdraws player 1's vote. With only player 2 voting, the blackout does not
        // start.
        p1.OnCancel();
        p2.OnSubmit();
        Assert.Equal((false, true), (rm.p1Rematch, rm.p2Rematch));
        Assert.False(rm.blackoutActive);

        // Once both players vote, the blackout starts. Its Done state loads build index 5, and the
        // winner is kept in mostRecentWin.
        p1.OnSubmit();
        Assert.True(rm.blackout.activeSelf);
        rm.blackout.GetComponent<Animator>().Play("Blackout_Done");
        PlayerLoop.RunFrame();
        Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(2, gm.mostRecentWin);
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData(2, -1, 1, 3)]
    [InlineData(1, -1, 1, 3)]
    [InlineData(2, 1, 2, 2)]
    public void OtherOptionsTurnThePageToTheirScene(int playerNum, int y, int option, int scene)
    {
        var rm = AfterMatch(2, 2);
        var player = ResultsScene.Find(playerNum);

        // The submit between the two moves opens the options. A move down picks option 1, which
        // leads to build index 3; a move up picks option 2, which leads to index 2.
        player.OnNavigate(new InputValue(new Vector2(0, y)));
        player.OnSubmit();
        player.OnNavigate(new InputValue(new Vector2(0, y)));
        Assert.True(Option(rm, option).GetBool("P" + playerNum));
        player.OnSubmit();
        // Leaving by another option stores no recent winner (0) and sets resultOutro on the page
        // flip, UI child 9; its blank state then loads the scene.
        Assert.Equal(0, gm.mostRecentWin);
        var pageflip = rm.UI.transform.GetChild(9).GetComponent<Animator>();
        Assert.True(pageflip.GetBool("resultOutro"));

        pageflip.Play("pageflipBlank");
        PlayerLoop.RunFrame();
        Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }
}
