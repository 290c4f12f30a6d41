// Test helper: fighter prefabs in the 13-child layout _Character.Start reads.
//
//   GameObject prefab = FighterPrefab.Build<Nora>("Nora");   // taken out of the scene, as a prefab
//   FighterPrefab.SetOn(bm);   // bm.noraPrefab, bm.deirdrePrefab, bm.noraTrainingPrefab
//
// The root is tagged "Player" and holds Animator, _CharacterSounds, Rigidbody2D, SpriteRenderer,
// CinemachineImpulseSource, the fighter class, _CharacterColors (three materials), Controller (player
// 1, nine input slots each) and PlayerInput (the game's actions, map "Gameplay"). Children: 0 shadow,
// 1 and 2 ground checks (1 and 2 units down), 3 hitboxes, 4 throw positions, 5 six solid colliders,
// 6 roll box, 7 hurtbox, 8-11 effect spawn points, 12 the effects and voices audio sources.
// Inspector values: maxHP 1000, every total...Frames 20, two intro voice clips; configure may change any.
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using static BattleScene;

public static class FighterPrefab
{
    public static GameObject Build<T>(string name, Action<T> configure = null) where T : _Character, new()
    {
        var go = new GameObject(name) { tag = "Player" };
        go.AddComponent<Animator>();
        go.AddComponent<_CharacterSounds>();
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<CinemachineImpulseSource>();
        var c = go.AddComponent<T>();
        c.name = name;
        c.maxHP = 1000;
        c.voiceClipsIntro = new[] { new AudioClip(), new AudioClip() };
        (c.voiceClipIntroWinner, c.voiceClipIntroLoser) = (new AudioClip(), new AudioClip());
        foreach (var f in typeof(T).GetFields())
            if (f.Name.StartsWith("total") && f.Name.EndsWith("Frames") && f.FieldType == typeof(int)) f.SetValue(c, 20);
        go.AddComponent<_CharacterColors>().playerMaterials = new[] { new Material(), new Material(), new Material() };
        var controller = go.AddComponent<Controller>();
        controller.playerNum = 1;
        controller.P1Inputs = new List<InputAction>(new InputAction[9]);
        controller.P2Inputs = new List<InputAction>(new InputAction[9]);
        var input = go.AddComponent<PlayerInput>();
        input.actions = InputActionAsset.FromJson(System.IO.File.ReadAllText(
            System.IO.Path.Combine(AppContext.BaseDirectory, "GameControls.inputactions")));
        input.defaultActionMap = "Gameplay";

        var shadow = N(go, "Shadow"); shadow.AddComponent<Animator>(); shadow.AddComponent<SpriteRenderer>(); shadow.AddComponent<CharacterShadow>();
        N(go, "GroundCheck").transform.localPosition = new Vector3(0, -1, 0);
        N(go, "GroundCheck2").transform.localPosition = new Vector3(0, -2, 0);
        N(go, "Hitboxes");
        var throws = N(go, "ThrowPositions");
        N(N(throws, "Forward"), "Position"); N(N(throws, "Backward"), "Position");
        var solids = N(go, "SolidColliders");
        for (int i = 0; i < 6; i++) N(solids, "Solid" + i).AddComponent<BoxCollider2D>();
        N(go, "RollBox").AddComponent<RollBox>();
        N(go, "Hurtbox");
        foreach (var point in new[] { "Dust", "Gust", "JumpingDust", "HitDust" }) N(go, point);
        var audio = N(go, "Audio");
        N(audio, "SoundEffects").AddComponent<AudioSource>(); N(audio, "Voices").AddComponent<AudioSource>();

        configure?.Invoke(c);
        return UnityEditor.PrefabUtility.SaveAsPrefabAsset(go, "Assets/Prefabs/" + name + ".prefab");
    }

    public static void SetOn(BattleManager bm)
    {
        bm.noraPrefab = Build<Nora>("Nora");
        bm.deirdrePrefab = Build<Deirdre>("Deirdre");
        bm.noraTrainingPrefab = Build<Nora>("Nora", n => { n.isTraining = true; n.gameObject.AddComponent<_CharacterTraining>(); });
    }
}
