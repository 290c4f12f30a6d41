// Test helper: the main menu's button config as the scene holds it. Scenes are not written, so it puts
// in the player prefab, the players that MainMenuManager.Start makes from it (the two keyboard players,
// then one per gamepad), and the ButtonConfigManagerMM with its children where Setup looks them up. The
// MainMenuManager stands on an inactive object: only its player list and button config calls are used.
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ButtonConfigMMScene
{
    public readonly GameManager gm;
    public readonly MainMenuManager mmm;
    public readonly ButtonConfigManagerMM bcm;
    public readonly List<Controller> players = new List<Controller>();
    public readonly Sprite[] keyboardSprites = new Sprite[29];

    public ButtonConfigMMScene(InputActionAsset actions, int gamepads = 0)
    {
        for (int i = 0; i < gamepads; i++) InputSystem.AddDevice(new Gamepad("Gamepad"));
        gm = new GameObject("GameManager").AddComponent<GameManager>();
        // What the splash and the title leave in the GameManager.
        gm.ReadPlayerControls();
        gm.SetFirstControllerIndex();

        var prefab = new GameObject("Player");
        prefab.AddComponent<PlayerInput>().actions = actions;
        var controller = prefab.AddComponent<Controller>();
        controller.playerNum = 1;
        controller.P1Inputs = new List<InputAction>(new InputAction[9]);
        controller.P2Inputs = new List<InputAction>(new InputAction[9]);
        PrefabUtility.SaveAsPrefabAsset(prefab, "Assets/Player.prefab");

        var menu = new GameObject("MainMenuManager");
        menu.SetActive(false);
        mmm = menu.AddComponent<MainMenuManager>();
        for (int i = 0; i < 2 + gamepads; i++)
        {
            var device = InputSystem.devices[i < 2 ? 0 : gm.firstControllerIndex + i - 2];
            var input = PlayerInput.Instantiate(prefab, i + 1, "P" + (i + 1) + (i < 2 ? "" : " Gamepad"), -1, device);
            if (i == 1) input.SwitchCurrentActionMap("Menu2");
            var c = input.GetComponent<Controller>();
            if (i > 0) c.playerNum = i + 1;
            if (i > 1) c.controllerType = 1;
            c.currentScreen = "Main Menu";
            c.mmm = mmm;
            mmm.playerInputs.Add(input);
            players.Add(c);
        }

        var root = new GameObject("ButtonConfig");
        root.AddComponent<Animator>();
        bcm = root.AddComponent<ButtonConfigManagerMM>();
        Children(root, 4);
        foreach (var text in Children(root.transform.GetChild(1).gameObject, 6)) Children(text, 2);
        var rows = Children(root.transform.GetChild(2).gameObject, 13);
        for (int i = 0; i < 13; i++)
        {
            var parts = Children(rows[i], i == 0 || i == 12 ? 2 : 3);
            if (i != 0 && i != 12) parts[1].AddComponent<Image>();
        }
        var message = Children(root.transform.GetChild(3).gameObject, 3);
        message[0].AddComponent<Text>();
        message[1].AddComponent<Text>();
        foreach (var option in Children(message[2], 2)) Children(option, 3);

        for (int i = 0; i < keyboardSprites.Length; i++) keyboardSprites[i] = new Sprite();
        bcm.keyboardSprites = keyboardSprites;
        bcm.keyboardArrowkeysSprites = new Sprite[4];
        bcm.gamepadSprites = new Sprite[22];

        bcm.MainMenuScreenSetup(gm, mmm);
        mmm.bcm = bcm;
        foreach (var c in players) c.bcm = bcm;
        PlayerLoop.RunFrame();
    }

    /// <summary>Opens the button config from the settings and plays its fade-in to the controller list.</summary>
    public void Open()
    {
        mmm.ButtonConfigOpen();
        bcm.animator.Play("Button Config MM");
        PlayerLoop.RunFrame();
    }

    static GameObject[] Children(GameObject parent, int count)
    {
        var children = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            children[i] = new GameObject(parent.name + " " + i);
            children[i].transform.SetParent(parent.transform);
        }
        return children;
    }
}
