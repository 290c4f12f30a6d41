// Test helper: blank objects that the menu scenes hold, shared by the scene helpers.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.UI;

static class MenuObjects
{
    /// <summary>A blank child under parent, with the given number of blank children of its own.</summary>
    public static GameObject Child(Transform parent, int children = 0, string name = "")
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        for (int i = 0; i < children; i++) Child(go.transform);
        return go;
    }

    public static T Child<T>(Transform parent, bool active = true) where T : Component, new()
    {
        var go = Child(parent);
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    /// <summary>A blank child holding groups.Length groups, each with that many blank children.</summary>
    public static GameObject Groups(Transform parent, params int[] groups)
    {
        var go = Child(parent);
        foreach (int n in groups) Child(go.transform, n);
        return go;
    }

    /// <summary>The AudioMenu that a menu manager keeps as child 0: master, music, effects and voices sources on one mixer.</summary>
    public static AudioMenu Audio(Transform manager)
    {
        var audio = Child<AudioMenu>(manager);
        var mixer = new AudioMixer();
        for (int i = 0; i < 4; i++)
            Child<AudioSource>(audio.transform).outputAudioMixerGroup = new AudioMixerGroup { audioMixer = mixer };
        audio.confirmSFX = new AudioClip { name = "Confirm" };
        audio.cancelSFX = new AudioClip { name = "Cancel" };
        audio.navigateSFX = new AudioClip { name = "Navigate" };
        return audio;
    }

    /// <summary>The page flip: its Animator, and the screenshot Image at child 1.</summary>
    public static Pageflip Pageflip(Transform parent)
    {
        var go = Child(parent, 1);
        Child<Image>(go.transform);
        go.AddComponent<Animator>();
        return go.AddComponent<Pageflip>();
    }

    /// <summary>A "Player"-tagged object with PlayerInput and Controller, as the title and results scenes hold.</summary>
    public static Controller Player(string name, int playerNum)
    {
        var go = new GameObject(name) { tag = "Player" };
        go.AddComponent<PlayerInput>();
        var controller = go.AddComponent<Controller>();
        controller.playerNum = playerNum;
        return controller;
    }
}
