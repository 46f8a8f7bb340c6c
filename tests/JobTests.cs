/*
 * Runs the plug-in through Host in xUnit facts and checks the captured log, the config file, the
 * meter, the HUD bar and the text drawn each frame. The constructor gives every test its own
 * temporary config folder and captures the console, and Dispose undoes both. Load writes an
 * optional config file first and only then builds the Host, which creates the plug-in and calls
 * Awake.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx;
using Reptile;
using UnityEngine;
using Xunit;

// The jobs of ../shared/JOBS.md, through the plug-in as the host joins it. Harmony's patches are
// process-wide, so these tests share one class, run one at a time and each ends with OnDestroy.
public sealed class JobTests : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter log = new StringWriter();
    private readonly string configFile;
    private Host host;

    public JobTests()
    {
        // Paths.ConfigPath is static and is read when the plug-in is constructed, so it must point
        // at the fresh folder before any Host exists.
        Paths.ConfigPath = Directory.CreateTempSubdirectory().FullName;
        configFile = Path.Combine(Paths.ConfigPath, "brc.infinitemanual.cfg");
        // ManualLogSource writes to Console, so the plug-in's log lines end up in this writer.
        Console.SetOut(log);
    }

    public void Dispose()
    {
        // OnDestroy runs while output is still captured, and the folder is deleted only after the
        // plug-in has stopped writing to it.
        host?.Destroy();
        Console.SetOut(console);
        Directory.Delete(Paths.ConfigPath, true);
    }

    private Host Load(string config = null, bool aiPlayer = false)
    {
        // The file has to exist before the Host is built, because ConfigFile reads it only once,
        // in its constructor.
        if (config != null) File.WriteAllText(configFile, "[General]\n" + config + "\n");
        return host = new Host(aiPlayer);
    }

    /// <summary>
    /// The game's unpatched behaviour: one step takes the meter to 1 - 0.125 = 0.875, and the bar
    /// is 0 because it is hidden during a manual. Eight steps empty the meter, and ComboTimeout
    /// ends the manual, so 10 more frames are enough.
    /// </summary>
    private void AssertManualDrainsAndEnds()
    {
        host.Player.StartManual();
        host.Frames(1);
        Assert.Equal(1f - SlideAbility.MeterDrainPerStep, host.Player.comboTimeOut);
        Assert.Equal(0f, host.Ui.comboTimeOutBar.fillAmount);
        host.Frames(10);
        Assert.False(host.Slide.IsPerformingManual);
    }

    [Fact]
    public void Load_BindsTheSettingsInTheConfigFileAndAppliesThreePatches()
    {
        Load();
        // With no file present, the defaults that the log and the written file are expected to
        // show are True, True and F6.
        Assert.Contains("loaded: 3/3 patches applied. Enabled=True, KeepMeterFull=True, ToggleKey=F6", log.ToString());
        string file = File.ReadAllText(configFile);
        Assert.Contains("Enabled = True", file);
        Assert.Contains("KeepMeterFull = True", file);
        Assert.Contains("ToggleKey = F6", file);
        host.Frames(1);
        Assert.Empty(GUI.Drawn);
    }

    [Fact]
    public void Load_EnabledFalseInTheConfigFileStartsOffWithNoToast()
    {
        Load("Enabled = false");
        Assert.Contains("Enabled=False", log.ToString());
        AssertManualDrainsAndEnds();
        Assert.Empty(GUI.Drawn);
    }

    [Fact]
    public void Manual_KeepsTheMeterFull()
    {
        Load();
        host.Player.StartManual();
        host.Frames(20);
        Assert.Equal(1f, host.Player.comboTimeOut);
        Assert.True(host.Slide.IsPerformingManual);
    }

    [Fact]
    public void Manual_SurvivesTheTimeoutWithKeepMeterFullOff()
    {
        Load("KeepMeterFull = false");
        host.Player.StartManual();
        host.Frames(20);
        Assert.Equal(0f, host.Player.comboTimeOut);
        Assert.True(host.Slide.IsPerformingManual);
    }

    [Fact]
    public void Manual_ShowsTheHudBarFullUnlessTheLastScoreIsShown()
    {
        Load();
        host.Player.StartManual();
        host.Frames(1);
        Assert.Equal(1f, host.Ui.comboTimeOutBar.fillAmount);
        Assert.Equal(1f, host.Ui.comboTimeOutBackdrop.fillAmount);

        // The timer is private and has no setter, so reflection stands in for the game's score
        // display.
        typeof(Player).GetField("showLastScoreTimer", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(host.Player, 1f);
        host.Frames(1);
        Assert.Equal(0f, host.Ui.comboTimeOutBar.fillAmount);
    }

    [Fact]
    public void Toggle_ByHotkeyAndSettingLogsAndShowsTheToastForTwoSeconds()
    {
        Load();
        host.Press(KeyCode.F6);
        host.Frames(1);
        Assert.Contains("InfiniteManual OFF (via hotkey)", log.ToString());
        Assert.Equal(new[] { "InfiniteManual OFF" }, GUI.Drawn);
        // At 0.02 s per frame, two seconds is 100 frames: the toast is still drawn after 99 frames
        // and gone after 102.
        host.Frames(98);
        Assert.NotEmpty(GUI.Drawn);
        host.Frames(3);
        Assert.Empty(GUI.Drawn);
        AssertManualDrainsAndEnds();

        // F6 turns the plug-in back on. The repeated false is equal to the stored value, so
        // ConfigEntry raises no event, which leaves exactly one "OFF (via config)" in the log.
        host.Press(KeyCode.F6);
        host.Frames(1);
        host.Set("Enabled", "false");
        host.Set("Enabled", "false");
        host.Set("Enabled", "true");
        host.Frames(1);
        Assert.Single(Regex.Matches(log.ToString(), "OFF \\(via config\\)"));
        Assert.Contains("InfiniteManual ON (via config)", log.ToString());
        Assert.Equal(new[] { "InfiniteManual ON" }, GUI.Drawn);
    }

    [Fact]
    public void Unload_RemovesThePatches()
    {
        Load();
        host.Destroy();
        AssertManualDrainsAndEnds();
    }

    [Fact]
    public void Rules_AnAiPlayerIsLeftAlone()
    {
        Load(aiPlayer: true);
        AssertManualDrainsAndEnds();
    }

    [Fact]
    public void Rules_APlayerWhoseManualEndedIsLeftAlone()
    {
        Load();
        host.Player.StartManual();
        // Back to sliding with half a meter, FixedUpdateAbility returns early, so a meter and a
        // bar of 0.5 show that the plug-in changed neither.
        host.Slide.slideState = SlideAbility.SlideState.Sliding;
        host.Player.comboTimeOut = 0.5f;
        host.Frames(1);
        Assert.Equal(0.5f, host.Player.comboTimeOut);
        Assert.Equal(0.5f, host.Ui.comboTimeOutBar.fillAmount);
    }
}
