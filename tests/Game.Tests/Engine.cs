// Test helper: plays the engine's host part for a test, on a fresh scene and a copy of StreamingAssets.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
    protected readonly List<string> errors = new List<string>();
    protected readonly string assets;

    protected EngineTest()
    {
        PlayerLoop.Reset();
        InputSystem.Reset();
        InputSystem.AddDevice(new InputDevice("Keyboard"));
        InputSystem.AddDevice(new InputDevice("Mouse"));
        assets = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(assets);
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "StreamingAssets")))
            File.Copy(file, Path.Combine(assets, Path.GetFileName(file)));
        Application.streamingAssetsPath = assets;
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (type == LogType.Exception || type == LogType.Error) errors.Add(condition + "\n" + stackTrace);
        };
    }

    public void Dispose() => Directory.Delete(assets, true);

    /// <summary>The object that scene 0 creates and every later scene finds by name.</summary>
    protected static GameManager NewGameManager() => new GameObject("GameManager").AddComponent<GameManager>();

    /// <summary>The game's own actions asset, as a PlayerInput in a scene carries it.</summary>
    protected static InputActionAsset Actions() =>
        InputActionAsset.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameControls.inputactions")));
}
