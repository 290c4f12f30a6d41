// Test helper: the main menu scene (build index 2), as blank objects where MainMenuManager and its
// ButtonConfigManagerMM look, with the player prefab it copies.
using UnityEditor;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static MenuObjects;

static class MainMenuScene
{
    /// <summary>Builds the scene and runs its first frame; the opening page flip is still playing.</summary>
    public static MainMenuManager Build(GameManager gm, InputActionAsset actions)
    {
        // What the splash and title scenes leave in gm.
        gm.ReadGameSettings();
        gm.SetFirstControllerIndex();

        var mmm = new GameObject("MainMenuManager").AddComponent<MainMenuManager>();
        mmm.mainIndexCount = 5;
        mmm.settingsMenu0BackButtonIndex = 3;
        mmm.settingsMenu1BackButtonIndex = 4;
        mmm.settingsMenu2BackButtonIndex = 3;
        Audio(mmm.transform);

        var prefab = new GameObject("Player");
        var input = prefab.AddComponent<PlayerInput>();
        input.actions = actions;
        input.defaultActionMap = "Menu";
        prefab.AddComponent<Controller>().playerNum = 1;
        mmm.playerPrefab = PrefabUtility.SaveAsPrefabAsset(prefab, "Assets/Player.prefab");

        var canvas = new GameObject("MainMenuCanvas").transform;
        Child<Animator>(canvas);
        // Versus controller check: P1 and P2 side options (0 is unclaimed), jot notes, a list row per player.
        var vs = Groups(canvas, 8, 8, 7, 0).transform;
        for (int i = 0; i < 7; i++) Child(vs.GetChild(3), 2);

        var settings = Child<Animator>(canvas).transform;
        Groups(settings, 6);
        ButtonConfig(settings);
        var screen1 = Groups(settings, 6, 4).transform;
        Groups(screen1, 10, 10, 10, 10);
        Groups(screen1, 10, 10, 10, 10);
        var screen2 = Groups(settings, 5).transform;
        Groups(screen2, 7, 6, 2);
        Groups(screen2, 7, 6, 2);

        Child(canvas);
        Child(canvas);
        Child<Animator>(canvas, false);
        Pageflip(canvas);

        PlayerLoop.RunFrame();
        return mmm;
    }

    /// <summary>The button config panel: controller texts, player 1's back/binding/reset rows and message.</summary>
    static void ButtonConfig(Transform settings)
    {
        var bcm = Child<ButtonConfigManagerMM>(settings);
        bcm.gameObject.AddComponent<Animator>();
        Child(bcm.transform);
        var texts = Child(bcm.transform).transform;
        for (int i = 0; i < 6; i++) Child(texts, 2);
        var left = Child(bcm.transform).transform;
        Child(left, 2);
        Child(left, 3).transform.GetChild(1).gameObject.AddComponent<Image>();
        Child(left, 2);
        var message = Child(bcm.transform).transform;
        Child<Text>(message);
        Child<Text>(message);
        var duplicate = Child(message).transform;
        Child(duplicate, 3);
        Child(duplicate, 3);
    }

    /// <summary>The page flip reaches its last frame, as its clip would.</summary>
    public static void PageShown(MainMenuManager mmm)
    {
        mmm.pageflipAnimator.Play("pageflip");
        PlayerLoop.RunFrame();
    }

    /// <summary>A page turn plays through: the covering frame, then the last frame.</summary>
    public static void PageTurned(MainMenuManager mmm)
    {
        mmm.pageflipAnimator.Play("pageflipFadeIn");
        PlayerLoop.RunFrame();
        PageShown(mmm);
    }

    public static Controller Player(MainMenuManager mmm, int playerNum) =>
        mmm.playerInputs.Find(p => p.GetComponent<Controller>().playerNum == playerNum).GetComponent<Controller>();
}
