/*
 * Checks the versus screen built by VersusScene: it shows both chosen fighters, waits after the
 * page flip, fades to black and only then loads the battle scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class VersusTests : EngineTest
{
    [Fact]
    public void ShowsBothFightersWaitsThenLoadsTheBattle()
    {
        var gm = NewGameManager();
        gm.p1Character = "Deirdre"; gm.p1Color = 2;
        gm.p2Character = "Nora"; gm.p2Color = 3;
        var vsm = VersusScene.Build(1);

        PlayerLoop.RunFrame();
        Assert.Equal(("Deirdre", "Nora"), (vsm.p1NameText.text, vsm.p2NameText.text));
        // Deirdre maps to portrait character 1 and Nora to 0, while the colours pass through
        // unchanged.
        Assert.Equal((1, 2), (vsm.p1PortraitAnimator.GetInteger("character"), vsm.p1PortraitAnimator.GetInteger("color")));
        Assert.Equal((0, 3), (vsm.p2PortraitAnimator.GetInteger("character"), vsm.p2PortraitAnimator.GetInteger("color")));
        Assert.True(vsm.pageflipAnimator.GetBool("fadeIn"));

        // The wait starts only once the page flip is shown, and nothing loads before the blackout is done.
        PlayerLoop.RunFrames(90);
        Assert.False(vsm.blackout.activeSelf);
        vsm.pageflipAnimator.Play("pageflip");
        // With waitLength 1, the blackout starts between 59 and 61 frames after the page flip
        // plays; the 90 frames before it count for nothing.
        PlayerLoop.RunFrames(59);
        Assert.False(vsm.blackout.activeSelf);
        PlayerLoop.RunFrames(2);
        Assert.True(vsm.blackout.activeSelf);
        Assert.True(vsm.blackoutAnimator.GetBool("Start"));
        PlayerLoop.RunFrames(10);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        vsm.blackoutAnimator.Play("Blackout_Done");
        PlayerLoop.RunFrame();
        Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(errors);
    }
}
