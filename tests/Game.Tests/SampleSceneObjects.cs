// Test helper: the objects the sample scene holds, as blank objects with the project's components.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class SampleSceneObjects
{
    public readonly SampleScene scene;
    public readonly SampleSceneController p1, p2;
    public readonly GameObject ui;
    public readonly EventSystem events;

    /// <summary>Two tagged players, "Main Camera" with SampleScene, and "UI" with its title at child 1
    /// and rows × columns buttons under child 2.</summary>
    public SampleSceneObjects(InputActionAsset actions, int rows = 2, int columns = 3)
    {
        events = new GameObject("EventSystem").AddComponent<EventSystem>();
        scene = new GameObject("Main Camera").AddComponent<SampleScene>();
        scene.rows = rows;
        scene.columns = columns;
        p1 = Player(1, actions);
        p2 = Player(2, actions);

        ui = new GameObject("UI");
        new GameObject("Background").transform.SetParent(ui.transform);
        var title = new GameObject("Title");
        title.transform.SetParent(ui.transform);
        title.AddComponent<Text>();
        var buttons = new GameObject("Buttons");
        buttons.transform.SetParent(ui.transform);
        for (int i = 0; i < rows * columns; i++)
            new GameObject("Button" + i).transform.SetParent(buttons.transform);
    }

    static SampleSceneController Player(int playerNum, InputActionAsset actions)
    {
        // Inactive while the inspector values are set, so PlayerInput wakes with its actions.
        var go = new GameObject("Player" + playerNum) { tag = "Player" };
        go.SetActive(false);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<PlayerInput>().actions = actions;
        var controller = go.AddComponent<SampleSceneController>();
        controller.playerNum = playerNum;
        go.SetActive(true);
        return controller;
    }

    public PlayerInput Input(SampleSceneController player) => player.GetComponent<PlayerInput>();

    public GameObject Selected => events.currentSelectedGameObject;

    public GameObject Button(int i) => ui.transform.GetChild(2).GetChild(i).gameObject;
}
