// The host's part, as BepInEx and Unity do it over the stand-ins in stubs/: it creates the plug-in
// and calls its private Awake, Update, OnGUI and OnDestroy by name, runs frames of the game for one
// player, takes key presses and sets settings as a configuration menu would.
using System;
using System.Reflection;
using BepInEx.Configuration;
using InfiniteManual;
using Reptile;
using UnityEngine;

public sealed class Host
{
    // One frame of unscaled time; each frame runs one fixed step of the game.
    public const float FrameTime = 0.02f;

    public readonly InfiniteManualPlugin Plugin = new InfiniteManualPlugin();
    public readonly GameplayUI Ui = new GameplayUI();
    public readonly SlideAbility Slide = new SlideAbility();
    public readonly Player Player;
    private bool destroyed;

    public Host(bool aiPlayer = false)
    {
        Player = new Player(Ui, Slide, aiPlayer);
        Call("Awake");
    }

    private void Call(string method)
    {
        typeof(InfiniteManualPlugin).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Plugin, null);
    }

    // The key goes down in the next frame.
    public void Press(KeyCode key)
    {
        Input.KeysDown.Add(key);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Time.unscaledTime += FrameTime;
            GUI.Drawn.Clear();
            if (!destroyed) Call("Update");
            Input.KeysDown.Clear();
            Player.FixedUpdatePlayer();
            Player.ScoreDisplayUpdate();
            if (!destroyed) Call("OnGUI");
        }
    }

    // The entry bound under that key in the General section takes the new value.
    public void Set(string key, string value)
    {
        switch (key)
        {
            case "Enabled":
            case "KeepMeterFull":
                Plugin.Config.Bind("General", key, false, "").Value = bool.Parse(value);
                break;
            case "ToggleKey":
                Plugin.Config.Bind("General", key, default(KeyboardShortcut), "").Value =
                    new KeyboardShortcut(Enum.Parse<KeyCode>(value, true));
                break;
            default:
                throw new ArgumentException($"no setting General.{key}");
        }
    }

    public void Destroy()
    {
        if (!destroyed) Call("OnDestroy");
        destroyed = true;
    }

    public string Status()
    {
        string screen = GUI.Drawn.Count == 0 ? "" : $" screen=\"{string.Join(" | ", GUI.Drawn)}\"";
        return $"meter={Player.comboTimeOut:0.000} manual={(Slide.IsPerformingManual ? "on" : "off")} " +
               $"bar={Ui.comboTimeOutBar.fillAmount:0.000}{screen}";
    }
}
