using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleStartTests : EngineTest
{
    [Fact]
    public void StartSpawnsBothFightersAtTheSpawnPointsFacingEachOtherOnTheirOwnMaps()
    {
        var gm = NewGameManager();
        gm.battleStageIndex = 1;
        var bm = BattleScene.Build(gm);
        PlayerLoop.RunFrame();

        Assert.Empty(errors);
        Assert.IsType<Nora>(bm.P1);
        Assert.IsType<Deirdre>(bm.P2);
        Assert.Equal(new Vector3(-3, 0, 0), bm.P1.transform.position);
        Assert.Equal(new Vector3(3, 0, 0), bm.P2.transform.position);
        Assert.Equal((1f, -1f), (bm.P1.transform.localScale.x, bm.P2.transform.localScale.x));
        Assert.Same(bm.P2, bm.P1.otherPlayer);
        Assert.Same(bm.P2.GetComponent<_CharacterColors>().playerMaterials[1], bm.P2.GetComponent<SpriteRenderer>().material);
        Assert.Same(bm.P1.GetComponent<_CharacterColors>().playerMaterials[0], bm.P1.GetComponent<SpriteRenderer>().material);
        Assert.Equal(("Gameplay", "P1"), (bm.p1PlayerInput.currentActionMap.name, bm.p1PlayerInput.currentControlScheme));
        Assert.Equal(("Gameplay2", "P2"), (bm.p2PlayerInput.currentActionMap.name, bm.p2PlayerInput.currentControlScheme));
        Assert.Equal(("Battle", 2), (bm.p2Controller.currentScreen, bm.p2Controller.playerNum));
        Assert.Same(bm.P2, bm.p2Controller.characterScript);
        Assert.Same(bm.p2PlayerInput.actions.actionMaps[1].actions[4], bm.p2Controller.attackA);
        var ui = GameObject.Find("UI").transform;
        Assert.Equal("Nora", ui.GetChild(1).GetChild(0).GetComponent<Text>().text);
        Assert.Equal("Deirdre", ui.GetChild(2).GetChild(0).GetComponent<Text>().text);
        Assert.Equal("1000", ui.GetChild(1).GetChild(1).GetChild(0).GetChild(2).GetComponent<Text>().text);
        Assert.Equal("100", ui.GetChild(2).GetChild(1).GetChild(1).GetChild(1).GetComponent<Text>().text);
        Assert.Equal("100", ui.GetChild(2).GetChild(1).GetChild(2).GetChild(1).GetComponent<Text>().text);
        Assert.Equal(new[] { false, true, false }, new[] { 0, 1, 2 }.Select(i => bm.stagesTransform.GetChild(i).gameObject.activeSelf));
    }
}
