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
        var rm = AfterMatch(1, 2, 2);

        Assert.Equal((2, "Deirdre", "Nora"), (rm.winnerPlayerNum, rm.winnerName, rm.loserName));
        Assert.True(rm.UIPortrait.GetBool("Deirdre"));
        Assert.Equal(2, rm.UIPortrait.GetInteger("color"));
        Assert.Equal("Of course I won.", rm.UIWinQuote.text);
        Assert.Equal(("1", "1"), (rm.P1Score.text, rm.P2Score.text));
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
}
