// Test helper: the battle scene (build index 5) as blank objects where the game's code looks them up.
//
//   var bm = BattleScene.Build(gm);   // gm: the GameManager; sets the match fields a battle reads
//                                     // (Nora vs Deirdre, colours 1 and 2, keyboard devices 0,
//                                     // round 1 of 2, 99 s) unless the test set them before.
//   PlayerLoop.RunFrame();            // BattleManager.Start spawns the fighters, then their Starts run.
//
// It puts in "Main Camera" (tag MainCamera: BattleManager, BattleCamera; children vcam, left wall,
// right wall, AudioMenu), "Stages" (tag, three stages), "Midpoint", "Walls", "SpawnPoints" (x -3 and
// 3), a ground box on the Ground layer at y -1, "ParryEffects", "SpecialEffect", "SuperEffects",
// an EventSystem, "UI" and "UI2" in the child order BattleManager.Start and _Character.Start read,
// and sets the fighter prefabs from FighterPrefab.SetOn. Animators stand in their "" state;
// tests set states with Play where a clip would.
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class BattleScene
{
    /// <summary>
    /// These are nine item names; Build copies them into the manager's list and gives each one a
    /// blank card sprite, in the same order.
    /// </summary>
    public static readonly List<string> Items = new List<string> { "Giant's Sash", "Sage's Jewel", "Mask of Youth",
        "Zephyr Spirit", "Winged Greaves", "Celestial Aid", "Fury Amplifier", "Crimson Potion", "Azure Potion" };

    public static BattleManager Build(GameManager gm)
    {
        // Each default is set only while its field is still unset, so values from a setup lambda
        // survive; p2Character and p2Color are filled only together with P1's, so a test that sets
        // either P1 field must set the P2 one too.
        if (string.IsNullOrEmpty(gm.p1Character)) { gm.p1Character = "Nora"; gm.p2Character = "Deirdre"; }
        if (gm.p1Color == 0) { gm.p1Color = 1; gm.p2Color = 2; }
        if (gm.currentRoundNum == 0) gm.currentRoundNum = 1;
        if (gm.roundsToWin == 0) gm.roundsToWin = 2;
        if (gm.roundTimerMax == 0) gm.roundTimerMax = 99;

        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        var bm = cam.AddComponent<BattleManager>();
        var bc = cam.AddComponent<BattleCamera>();
        (bc.defaultCameraSize, bc.minSize, bc.maxSize, bc.decreaseDistance, bc.increaseDistance) = (5, 4, 8, 4, 8);
        N(cam, "Virtual Camera").AddComponent<CinemachineVirtualCamera>();
        N(cam, "LeftWall"); N(cam, "RightWall");
        var audio = N(cam, "AudioMenu"); audio.AddComponent<AudioMenu>();
        // There are four sources, each with its own mixer group and mixer, so a level set for one
        // channel can be read back from that source alone.
        for (int i = 0; i < 4; i++)
            N(audio, "Source").AddComponent<AudioSource>().outputAudioMixerGroup = new AudioMixerGroup { audioMixer = new AudioMixer() };

        var stages = new GameObject("Stages") { tag = "Stages" };
        for (int i = 0; i < 3; i++) N(stages, "Stage" + i);
        new GameObject("Midpoint"); new GameObject("Walls");
        var spawns = new GameObject("SpawnPoints");
        N(spawns, "P1").transform.position = new Vector3(-3, 0, 0);
        N(spawns, "P2").transform.position = new Vector3(3, 0, 0);
        // The ground box is 100 by 0.5 around y −1, so it spans y −1.25 to −0.75; a Linecast finds
        // it only if its mask includes the Ground layer.
        var ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Ground") };
        ground.transform.position = new Vector3(0, -1, 0);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(100, 0.5f);
        new GameObject("ParryEffects").AddComponent<Animator>();
        N(new GameObject("SpecialEffect"), "Darken").AddComponent<Animator>();
        N(new GameObject("SuperEffects"), "Darken").AddComponent<Animator>();
        new GameObject("EventSystem").AddComponent<EventSystem>();

        var ui = new GameObject("UI");
        // Timer is UI child 0, so the two panels added next are children 1 (P1) and 2 (P2), the
        // indices that TextAt reads.
        var timer = N(ui, "Timer"); timer.AddComponent<BattleTimer>(); timer.AddComponent<Animator>();
        var timerText = N(timer, "Text"); timerText.AddComponent<Text>(); timerText.AddComponent<Animator>();
        PlayerUI(ui); PlayerUI(ui);

        var ui2 = new GameObject("UI2");
        PlayerUI2(ui2); PlayerUI2(ui2);
        PauseScreen(ui2, bm);
        // Graphics made with false start hidden, so a test can wait for the game to show them.
        Anim(N(ui2, "Ready", false));
        var round = N(ui2, "Round", false); round.AddComponent<Animator>(); Texts(round, 2);
        foreach (var name in new[] { "Fight", "KO", "TimeOver", "Perfect" }) Anim(N(ui2, name, false));
        Texts(N(ui2, "GameEnd"), 2);
        Anim(N(ui2, "DoubleKO"));
        var boxes = N(ui2, "DialogueBoxes");
        for (int i = 1; i <= 3; i++)
        {
            // Boxes are numbered from 1; besides its Animator and DialogueBox, each has a Text on
            // itself and one child Text.
            var box = N(boxes, "DialogueBox" + i);
            box.AddComponent<Animator>(); box.AddComponent<Text>(); Texts(box, 1);
            box.AddComponent<DialogueBox>().index = i;
        }
        Anim(N(ui2, "Blackout", false)); Anim(N(ui2, "BlackoutReverse", false));
        var blackout2 = N(ui2, "Blackout2", false); blackout2.AddComponent<Animator>();
        // Blackout2's children go Title, one Text, two Cards panels (P1, then P2) and two None
        // panels, in the order the loops below add them.
        N(blackout2, "Title"); Texts(blackout2, 1);
        for (int p = 0; p < 2; p++)
        {
            var cards = N(blackout2, "Cards");
            // Each Cards panel holds three cards, each an Image with an animated Border.
            for (int i = 0; i < 3; i++) { var card = N(cards, "Card" + i); card.AddComponent<Image>(); Anim(N(card, "Border")); }
        }
        // Each None panel has an animated Effect and a Chosen mark that starts hidden.
        for (int p = 0; p < 2; p++) { var none = N(blackout2, "None"); Anim(N(none, "Effect")); N(none, "Chosen", false); }
        Anim(N(ui2, "BlackoutReverse2", false));
        var pageflip = N(ui2, "Pageflip"); pageflip.AddComponent<Animator>(); pageflip.AddComponent<Pageflip>();
        N(pageflip, "Back"); N(pageflip, "Image").AddComponent<Image>();

        // One-frame intro graphics and short timers keep a whole round start inside the 600 frames
        // that Fight allows; the ten-second item timer is the "10" the item tests read.
        bm.readyGraphicFrames = bm.roundGraphicFrames = bm.fightGraphicFrames = 1;
        bm.pauseScreenFadeTimeMax = bm.pauseScreenBookmarkTimeMax = 10;
        bm.gameEndGraphicTimeMax = 60; bm.postGameEndGraphicFramesMax = 30;
        bm.itemSelectTimerOn = true; bm.itemSelectTimerMax = 10;
        // This is a copy, so changes the game makes to its names list leave Items as it is.
        bm.itemSelectNames = new List<string>(Items);
        bm.itemSelectCardImages = Items.ConvertAll(_ => new Sprite());
        bm.itemSelectCardEmpty = new Sprite();
        FighterPrefab.SetOn(bm);
        return bm;
    }

    /// <summary>A child object, active unless said otherwise.</summary>
    public static GameObject N(GameObject parent, string name = "", bool active = true)
    {
        // Children keep the order in which they are added, and the game and the tests find them by
        // GetChild index, so the order of the N calls is part of the layout.
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform);
        g.SetActive(active);
        return g;
    }

    static void Anim(GameObject g) => g.AddComponent<Animator>();

    static void Texts(GameObject parent, int count)
    {
        // Each Text is a new child added after those already there, so it takes the next index.
        for (int i = 0; i < count; i++) N(parent, "Text").AddComponent<Text>();
    }

    // The stat panel _Character.Start reads from UI child 1 (P1) or 2 (P2).
    static void PlayerUI(GameObject ui)
    {
        // The panel's children are the name Text (0), Bars (1), then Portrait, PauseTime and the
        // rest; Bars holds HP, ST, MP and Burst in that order.
        var p = N(ui, "PlayerUI");
        Texts(p, 1);
        var bars = N(p, "Bars");
        var hp = N(bars, "HP"); hp.AddComponent<Slider>();
        // Afterfill gets a Slider of its own, apart from HP's Slider, and its BattleSceneAfterfill
        // is given that one.
        var after = N(hp, "Afterfill"); after.AddComponent<BattleSceneAfterfill>().slider = after.AddComponent<Slider>();
        // HP's children are Afterfill, Fill, Text, Shine and CelestialAid, so its Text is child 2;
        // TextAt("UI", 1, 1, 0, 2) therefore reads P1's "1000".
        N(hp, "Fill").AddComponent<Image>(); Texts(hp, 1); N(hp, "Shine"); N(hp, "CelestialAid");
        // ST and MP each have Fill, then Text, so their Text is child 1, which is what the "100"
        // checks read.
        var st = N(bars, "ST"); st.AddComponent<Slider>(); Anim(N(st, "Fill")); Texts(st, 1);
        var mp = N(bars, "MP"); mp.AddComponent<Slider>(); N(mp, "Fill"); Texts(mp, 1);
        var burst = N(bars, "Burst"); burst.AddComponent<Slider>(); Anim(burst);
        Anim(N(p, "Portrait"));
        N(p, "PauseTime").AddComponent<Slider>();
        var combo = N(p, "Combo"); Anim(combo); Texts(combo, 2);
        Texts(N(p, "ComboInfo"), 2);
        var wins = N(p, "RoundWins");
        // These are three round-win marks, hidden at first.
        for (int i = 0; i < 3; i++) Anim(N(wins, "Win", false));
        N(p, "EasyMode");
        Anim(N(p, "SuperFlash"));
    }

    // The super bar layouts from UI2 child 0 (P1) or 1 (P2): with the item panel, then without.
    static void PlayerUI2(GameObject ui2)
    {
        // Layout 0 has the item panel with four icons; layout 1 is the same but without it.
        var p = N(ui2, "PlayerUI2");
        for (int layout = 0; layout < 2; layout++)
        {
            var l = N(p, layout == 0 ? "WithItems" : "Standard");
            var bar = N(l, "Superbar");
            for (int i = 0; i < 5; i++) N(bar, "Level" + i).AddComponent<Slider>();
            Texts(l, 1); N(l, "Shimmer");
            if (layout == 0)
            {
                var items = N(l, "Items");
                for (int i = 0; i < 4; i++) { var icon = N(items, "Icon" + i); Anim(icon); icon.AddComponent<ItemPanelIcon>(); }
            }
        }
    }

    /// <summary>Rows of the pause screen's button settings, by the names PauseScreen2Submit reads.</summary>
    public static readonly string[] ButtonRows = { "Back", "up", "down", "left", "right", "AttackA", "AttackB", "AttackC",
        "Function", "Dash", "Parry", "Pause", "Reset" };

    // UI2 child 2: bookmarks, command list, button settings, sound, quit and the ButtonConfigManager.
    static void PauseScreen(GameObject ui2, BattleManager bm)
    {
        // The pause screen's children are two Bookmarks (0 and 1), then CommandList,
        // ButtonSettings, Sound, Quit and ButtonConfig.
        var pause = N(ui2, "PauseScreen"); Anim(pause);
        for (int p = 0; p < 2; p++)
        {
            var bookmark = N(pause, "Bookmark"); Anim(bookmark); N(bookmark, "Art");
            var buttons = N(bookmark, "Buttons");
            for (int i = 0; i < 5; i++)
            {
                // A C# for variable is one variable shared by every pass, so capturing i would
                // give each listener 5, its value after the loop; this copy gives each button its
                // own index.
                int index = i;
                N(buttons, "Button" + i).AddComponent<Button>().onClick.AddListener(() => bm.PauseScreenButton(index));
            }
            Texts(bookmark, 1);
        }

        var list = N(pause, "CommandList"); N(list, "Art"); Texts(list, 1);
        var boxes = N(list, "Boxes");
        // There are six move boxes, each with an animated Frame and two texts.
        for (int i = 0; i < 6; i++) { var box = N(boxes, "Box" + i); Anim(N(box, "Frame")); Texts(box, 2); }
        N(list, "Up"); N(list, "Down");
        var sticky = N(list, "Sticky"); Texts(sticky, 3); Anim(N(sticky, "Gif"));
        var footer = N(list, "Footer"); footer.AddComponent<Text>(); Texts(footer, 1);

        var buttonsPage = N(pause, "ButtonSettings"); N(buttonsPage, "Art"); N(buttonsPage, "Title");
        for (int p = 0; p < 2; p++)
        {
            // There is one hidden column per player, P1 first. Each column has a row for every
            // ButtonRows name, in that order, and each row has an Image, a Label and a Binding
            // holding one Text.
            var column = N(buttonsPage, "Buttons", false);
            foreach (var row in ButtonRows)
            {
                var r = N(column, row); Anim(r); r.AddComponent<Image>(); N(r, "Label");
                Texts(N(r, "Binding"), 1);
            }
        }
        // These are two ButtonsOff panels and two hidden ButtonChange panels, one of each per
        // player.
        N(buttonsPage, "ButtonsOff"); N(buttonsPage, "ButtonsOff");
        for (int p = 0; p < 2; p++) Texts(N(buttonsPage, "ButtonChange", false), 1);

        var sound = N(pause, "Sound"); N(sound, "Art");
        for (int i = 0; i < 3; i++)
        {
            // The three volume rows each have a Label, a Slider, a Value (a Text with one child
            // Text) and a Cursor; Reset and Back rows follow them.
            var row = N(sound, "Volume" + i); N(row, "Label"); N(row, "Slider").AddComponent<Slider>();
            var text = N(row, "Value"); text.AddComponent<Text>(); Texts(text, 1);
            Anim(N(row, "Cursor"));
        }
        for (int i = 0; i < 2; i++) { var row = N(sound, i == 0 ? "Reset" : "Back"); N(row, "Label"); N(row, "Art"); Anim(N(row, "Cursor")); }

        var quit = N(pause, "Quit"); N(quit, "Art");
        for (int i = 0; i < 2; i++) { var row = N(quit, i == 0 ? "Yes" : "No"); N(row, "Label"); Anim(N(row, "Cursor")); }

        // ButtonConfigManager: controller texts, then each player's option rows and message.
        var bcm = N(pause, "ButtonConfig"); Anim(bcm);
        var config = bcm.AddComponent<ButtonConfigManager>();
        (config.keyboardSprites, config.keyboardArrowkeysSprites, config.gamepadSprites) = (new Sprite[29], new Sprite[4], new Sprite[22]);
        N(bcm, "Art");
        var texts = N(bcm, "ControllerTexts");
        // There are six controller entries, each with a Name and marks for P1 and P2.
        for (int i = 0; i < 6; i++) { var t = N(texts, "Controller" + i); N(t, "Name"); var marks = N(t, "Marks"); N(marks, "P1"); N(marks, "P2"); }
        for (int p = 0; p < 2; p++)
        {
            var side = N(bcm, "Side");
            for (int i = 0; i < 13; i++)
            {
                var row = N(side, "Option" + i); N(row, "Label");
                // Only options 1 to 11 get a Button image; options 0 and 12 have just a Label and
                // a Cursor.
                if (i > 0 && i < 12) N(row, "Button").AddComponent<Image>();
                N(row, "Cursor");
            }
            // Message is added to ButtonConfig, not to the Side, so the children go Art,
            // ControllerTexts, Side, Message, Side, Message.
            var message = N(bcm, "Message"); Texts(message, 2);
            var options = N(message, "Options");
            for (int i = 0; i < 2; i++) { var o = N(options, "Option" + i); N(o, "Label"); N(o, "Art"); N(o, "Cursor"); }
        }
    }
}
