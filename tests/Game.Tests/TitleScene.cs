// Test helper: the title scene (build index 1), as blank objects where TitleScreenManager looks.
using UnityEngine;
using static MenuObjects;

static class TitleScene
{
    public static TitleScreenManager Build(int titleFrames)
    {
        var tsm = new GameObject("TitleScreenManager").AddComponent<TitleScreenManager>();
        tsm.titleAnimationTimeMax = titleFrames;
        Audio(tsm.transform);

        var canvas = new GameObject("Canvas").transform;
        Child(canvas);
        var exitMenu = Child(canvas, 1).transform;
        for (int i = 0; i < 2; i++) Child<Animator>(Child(exitMenu, 1).transform);
        Child(canvas);
        Child<Animator>(canvas);
        Child<Animator>(canvas);

        // These are two keyboard players and a third named PController, which TitleTests expect
        // the title screen to remove when no gamepad is connected.
        Player("Player 1", 1);
        Player("Player 2", 2);
        Player("PController", 3);
        return tsm;
    }

    /// <summary>
    /// Only players 1 and 2 can be found. The third is named PController, so Find(3) gets null from
    /// GameObject.Find and throws on GetComponent.
    /// </summary>
    public static Controller Find(int playerNum) => GameObject.Find("Player " + playerNum).GetComponent<Controller>();
}
