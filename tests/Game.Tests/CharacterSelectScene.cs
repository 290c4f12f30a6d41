// Test helper: the CharacterSelect scene (build index 3) as blank objects where CharacterSelectManager and
// ButtonConfigManagerCS look them up (names, tags, child indices), with the inspector values the jobs need.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class CharacterSelectScene
{
    public readonly CharacterSelectManager csm;
    public readonly ButtonConfigManagerCS bcm;
    public readonly Controller p1, p2;
    public readonly Transform ui;

    /// <summary>
    /// Both properties read UI children by index, which follows the order the constructor attaches
    /// them: Title 0, Background 1, Timer 2, Roster 3, P1UI 4, P2UI 5, StageSelect 6, Controls 7,
    /// ReturnMenu 8, ConfigMessages 9, ButtonConfig 10, BlackoutReverse 11, Blackout 12, Pageflip
    /// 13. Adding or moving a child under UI shifts these indices and the tests' own indices.
    /// </summary>
    public Animator Pageflip => ui.GetChild(13).GetComponent<Animator>();
    public Animator Blackout => ui.GetChild(12).GetComponent<Animator>();

    /// <summary>Roster: Nora, Deirdre, random (last). Stages: random and five more, on a board of five slots.
    /// Config rows: back, up, down, left, right, dash, pause, A, B, reset.</summary>
    public CharacterSelectScene(InputActionAsset p1Actions, InputActionAsset p2Actions)
    {
        // The tests read the selected return menu button from EventSystem.current, which needs an
        // EventSystem in the scene.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // Each player gets its own action asset, so a remap on one side changes only that player's
        // bindings.
        p1 = Player(1, p1Actions);
        p2 = Player(2, p2Actions);

        var manager = new GameObject("CharacterSelectManager");
        var audio = Child(manager.transform, "Audio").AddComponent<AudioMenu>();
        // There are four channels, each an AudioSource under Audio whose output group carries its
        // own mixer.
        foreach (var channel in new[] { "Master", "Music", "Sounds", "Voices" })
            Child(audio.transform, channel).AddComponent<AudioSource>().outputAudioMixerGroup = new AudioMixerGroup { audioMixer = new AudioMixer() };
        csm = manager.AddComponent<CharacterSelectManager>();
        // The roster lists run in parallel by button index: 0 is Nora, 1 is Deirdre and 2 is
        // random, which currentRandomButton points at. One row of three columns holds exactly
        // these three buttons.
        csm.rosterButtonsNames = new List<string> { "Nora", "Deirdre", "Random" };
        csm.rosterButtonsSelectable = new[] { true, true, true };
        csm.currentRandomButton = 2;
        csm.rows = 1;
        csm.columns = 3;
        csm.helpMenuDescription = new List<string> { "Nora's moves", "Deirdre's moves", "Either fighter" };
        // Difficulty 3 appears as 3/5 in the help panel. Nora's four colours are the most of any
        // entry, and PlayerUI builds four portrait layers to match.
        csm.helpMenuDifficulty = new List<int> { 2, 3, 0 };
        csm.colorsPerCharacter = new List<int> { 4, 3, 1 };
        // Random takes index 0 in both stage lists, giving six entries in all.
        csm.stageSelectTitles = new List<string> { "Random", "Stage 1", "Stage 2", "Stage 3", "Stage 4", "Stage 5" };
        csm.stageSelectDescriptions = new List<string> { "Any stage", "Stage one", "Stage two", "Stage three", "Stage four", "Stage five" };
        // The tests index keyboard icons by letter minus 64, so 'J' reads index 10; index 0 serves
        // keys with no single letter.
        csm.configMessageKeyboardIcons = Sprites(27);
        csm.configMessageGamepadIcons = Sprites(22);

        // A null parent leaves UI at the scene root.
        ui = Animated(null, "UI").transform;
        Child(ui, "Title");
        Child(ui, "Background");
        Animated(Animated(ui, "Timer").transform, "Text").AddComponent<Text>();
        var roster = Child(ui, "Roster").transform;
        foreach (var name in csm.rosterButtonsNames) Animated(roster, name);
        PlayerUI("P1UI");
        PlayerUI("P2UI");
        var stage = Child(ui, "StageSelect").transform;
        Child(stage, "Board");
        var names = Child(stage, "Names").transform;
        var icons = Child(stage, "Icons").transform;
        // Only the first five titles, Random through Stage 4, get a name text and an icon, one for
        // each board slot; Stage 5 is reached by scrolling the board.
        foreach (var title in csm.stageSelectTitles.Take(5)) { Child(names, title).AddComponent<Text>(); Child(icons, title); }
        Animated(stage, "Display");
        Child(stage, "Description").AddComponent<Text>();
        Child(ui, "Controls");
        var returnMenu = Child(ui, "ReturnMenu").transform;
        Child(returnMenu, "Quit");
        Child(returnMenu, "Cancel");
        var prompts = Child(ui, "ConfigMessages").transform;
        Prompts(prompts, "P1");
        Prompts(prompts, "P2");
        // Left serves P1 and Right serves P2, as the tests' use of leftSide and rightSide fields
        // shows.
        var config = Animated(ui, "ButtonConfig");
        bcm = config.AddComponent<ButtonConfigManagerCS>();
        bcm.keyboardSprites = Sprites(29).ToArray();
        bcm.keyboardArrowkeysSprites = Sprites(4).ToArray();
        bcm.gamepadSprites = Sprites(22).ToArray();
        ConfigSide(config.transform, "Left");
        ConfigSide(config.transform, "Right");
        Animated(ui, "BlackoutReverse");
        Animated(ui, "Blackout");
        var flip = Animated(ui, "Pageflip");
        flip.AddComponent<Pageflip>();
        Child(flip.transform, "Page");
        Child(flip.transform, "Screenshot").AddComponent<Image>();
    }

    static Controller Player(int playerNum, InputActionAsset actions)
    {
        // The manager finds players by the Player tag. Both nine-slot input lists start with every
        // entry null.
        var go = new GameObject("Player" + playerNum) { tag = "Player" };
        var controller = go.AddComponent<Controller>();
        controller.playerNum = playerNum;
        controller.P1Inputs = new List<InputAction>(new InputAction[9]);
        controller.P2Inputs = new List<InputAction>(new InputAction[9]);
        go.AddComponent<PlayerInput>().actions = actions;
        return controller;
    }

    // Portrait layers (one per colour), name, colour, colour max, easy mode text and fill, ready, bio,
    // old button config panel, help panel (hidden until opened).
    void PlayerUI(string name)
    {
        var side = Child(ui, name).transform;
        var layers = Child(side, "Layers").transform;
        // There is one layer per colour, four in all, matching Nora's count, the highest.
        for (int i = 0; i < 4; i++) Animated(layers, "Colour" + (i + 1)).AddComponent<Image>();
        foreach (var text in new[] { "Name", "Color", "ColorMax" }) Child(side, text).AddComponent<Text>();
        Child(side, "EasyModeText");
        Child(Child(side, "EasyModeFill").transform, "Fill");
        Child(side, "Ready").AddComponent<Text>();
        Child(side, "Bio").AddComponent<Text>();
        var config = Child(side, "ButtonConfig").transform;
        Child(config, "List");
        Child(Child(config, "Change").transform, "Text").AddComponent<Text>();
        var help = Child(side, "Help");
        Child(help.transform, "Description").AddComponent<Text>();
        Child(help.transform, "Label");
        Child(help.transform, "Difficulty").AddComponent<Text>();
        help.SetActive(false);
    }

    // Confirm, cancel, config and help prompts: a label and an input image (arrow keys write the text at its child 2).
    static void Prompts(Transform parent, string name)
    {
        var side = Animated(parent, name).transform;
        foreach (var prompt in new[] { "Confirm", "Cancel", "Config", "Help" })
        {
            // Rows keep this order, so the tests reach Confirm at child 0 and Config at child 2,
            // each with its Image on Input, child 1.
            var row = Child(side, prompt).transform;
            Child(row, "Label");
            var input = Child(row, "Input");
            input.AddComponent<Image>();
            Child(input.transform, "Frame");
            Child(input.transform, "Shadow");
            Child(input.transform, "Arrow").AddComponent<Text>();
        }
    }

    // One side of ButtonConfigManagerCS: the option rows (first and last hold only a cursor), then the message
    // with its two texts and the yes/no box.
    static void ConfigSide(Transform parent, string name)
    {
        var side = Animated(parent, name).transform;
        var list = Child(side, "List").transform;
        // Navigation depends on this order: from Back, three steps up wrap to Reset, then AttackB,
        // then AttackA.
        string[] rows = { "Back", "up", "down", "left", "right", "Dash", "Pause", "AttackA", "AttackB", "Reset" };
        for (int i = 0; i < rows.Length; i++)
        {
            var row = Child(list, rows[i]).transform;
            Child(row, "Label");
            // Only the eight middle rows get a button Image. The side's button list therefore runs
            // from up at 0 to AttackB at 7, which puts AttackA at entry 6.
            if (i > 0 && i < rows.Length - 1) Child(row, "Button").AddComponent<Image>();
            Child(row, "Cursor");
        }
        var message = Child(side, "Message").transform;
        Child(message, "Text").AddComponent<Text>();
        Child(message, "Shadow").AddComponent<Text>();
        // The yes/no box is message child 2, after the two texts.
        var options = Child(message, "Duplicate").transform;
        foreach (var option in new[] { "Yes", "No" })
        {
            var o = Child(options, option).transform;
            Child(o, "Label");
            Child(o, "Shadow");
            Child(o, "Cursor");
        }
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    static GameObject Animated(Transform parent, string name)
    {
        var go = Child(parent, name);
        go.AddComponent<Animator>();
        return go;
    }

    /// <summary>
    /// Each sprite is a separate object, so Assert.Same can tell which icon a prompt or button
    /// shows.
    /// </summary>
    static List<Sprite> Sprites(int count) => Enumerable.Range(0, count).Select(_ => new Sprite()).ToList();
}
