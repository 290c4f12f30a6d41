// Test helper: the results scene (build index 6), as blank objects where ResultsManager looks, with
// the two players.
using UnityEngine;
using UnityEngine.UI;
using static MenuObjects;

/// <summary>
/// Builds a results scene from blank objects: a ResultsManager with its AudioMenu, two
/// "Player"-tagged players named "Player 1" and "Player 2", and a UI tree whose children are added
/// in a fixed order. The blackout animator starts inactive, and the page flip comes last. Find gets
/// a player's Controller by that name.
/// </summary>
static class ResultsScene
{
    public static ResultsManager Build()
    {
        var rm = new GameObject("ResultsManager").AddComponent<ResultsManager>();
        Audio(rm.transform);
        Player("Player 1", 1);
        Player("Player 2", 2);

        var ui = new GameObject("UI").transform;
        Child<Animator>(Child(ui, 1).transform);
        Child(ui);
        Child<Text>(ui);
        Child(ui, 2);
        var scores = Child(ui).transform;
        Child<Text>(scores);
        Child<Text>(scores);
        var options = Child(ui).transform;
        for (int i = 0; i < 3; i++) Child<Animator>(options);
        Child(ui);
        Child<Animator>(ui);
        Child<Animator>(ui, false);
        Pageflip(ui);
        return rm;
    }

    public static Controller Find(int playerNum) => GameObject.Find("Player " + playerNum).GetComponent<Controller>();
}
