/*
 * Xunit tests that load SidewaysGunsPlugin by adding it to a GameObject, then either run
 * PlayerToolMovement.LateUpdate and read the held tool's SwayTransform, or build a ButtonManager's
 * Settings panel and read its rows. Console output goes to a StringWriter, so the plugin's log
 * lines and warnings can be asserted. A panel must be built after Load, since SetupUI adds the
 * Sideways Guns row only while the plugin is loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using HarmonyLib;
using SidewaysGuns;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test starts with no saved prefs or .cfg and ends with the plugin destroyed, so no patch outlives it.
public class SidewaysGunsTests : IDisposable
{
    private const string Cfg = $"BepInEx/config/{PluginInfo.PLUGIN_GUID}.cfg";
    /// <summary>
    /// Posed is the Tool's own Position, and Rolled is Posed turned 90° about Z through the origin:
    /// (x, y) becomes (−y, x), so (0.3, −0.2) becomes (0.2, 0.3).
    /// </summary>
    private static readonly Vector3 Posed = new(0.3f, -0.2f, 0.5f), Rolled = new(0.2f, 0.3f, 0.5f);
    private readonly GameObject _manager = new("Manager");
    private readonly PlayerToolMovement _player = new GameObject("Player").AddComponent<PlayerToolMovement>();
    private readonly StringWriter _log = new();

    public SidewaysGunsTests()
    {
        Directory.CreateDirectory("BepInEx/config");
        File.Delete(Cfg);
        File.Delete("PlayerPrefs.txt");
        Console.SetOut(_log);
        _player.CurrentTool = new Tool { Weapon = new Weapon() };
    }

    public void Dispose() => UnityEngine.Object.Destroy(_manager);

    private SidewaysGunsPlugin Load() => _manager.AddComponent<SidewaysGunsPlugin>();

    private void AssertFrame(Vector3 position, float rollDegrees)
    {
        _player.LateUpdate();
        var sway = _player.CurrentTool.SwayTransform;
        Assert.True(Vector3.Distance(position, sway.position) < 1e-4f);
        var roll = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, rollDegrees * MathF.PI / 180);
        // A quaternion q and its negation −q give the same rotation, so |Dot| near 1 is the check.
        // A 90° roll compared with no roll gives cos 45° ≈ 0.707 and fails.
        Assert.True(MathF.Abs(Quaternion.Dot(roll, sway.rotation)) > 0.9999f);
    }

    private static ButtonManager Settings()
    {
        var buttons = new GameObject("Buttons").AddComponent<ButtonManager>();
        buttons.SetupUI();
        return buttons;
    }

    private static string[] Rows(ButtonManager buttons) => buttons.GetComponentsInChildren<Toggle>(true)
        .Select(t => t.transform.parent.GetComponentInChildren<TextMeshProUGUI>(true).text + (t.isOn ? " on" : " off")).ToArray();

    private static Transform Row(ButtonManager buttons) => buttons.transform.Find("SettingsPanel").Find("SidewaysGunsRow");

    [Fact]
    public void LoadBindsConfigAndPatches()
    {
        Assert.Same(Load(), SidewaysGunsPlugin.Instance);
        Assert.True(SidewaysGunsPlugin.Enabled);
        Assert.Contains("[General]\n\n## Degrees to roll held guns sideways. 90 = fully sideways, -90 = tilted the other way.\nRollAngle = 90", File.ReadAllText(Cfg));
        Assert.Equal(2, Harmony.GetAllPatchedMethods().Count());
        Assert.Contains("Loaded Sideways Guns v1.1.0", _log.ToString());
    }

    [Fact]
    public void RollsHeldGunEachFrameWithoutBuildingUp()
    {
        Load();
        AssertFrame(Rolled, 90);
        // The second frame must match the first, because ApplyPosRotToModel resets the pose from
        // Tool.Position each frame and the roll must not add up.
        AssertFrame(Rolled, 90);
    }

    [Fact]
    public void RollAngleComesFromConfig()
    {
        // A roll of −90 turns (x, y) into (y, −x), so (0.3, −0.2) becomes (−0.2, −0.3); Bind finds
        // the key and writes no default.
        File.WriteAllText(Cfg, "[General]\nRollAngle = -90\n");
        Load();
        AssertFrame(new(-0.2f, -0.3f, 0.5f), -90);
    }

    [Fact]
    public void LeavesPoseOfToolsItDoesNotRoll()
    {
        Load();
        var tool = _player.CurrentTool;
        tool.Weapon = null;
        AssertFrame(Posed, 0);
        tool.Weapon = new Weapon();
        tool.SwayRotAroundTransform = null;
        AssertFrame(Posed, 0);
        tool.SwayRotAroundTransform = new GameObject("SwayPivot").transform;
        SidewaysGunsPlugin.SetEnabled(false);
        AssertFrame(Posed, 0);
    }

    [Fact]
    public void AddsOneSettingsRowBelowItemDots()
    {
        Load();
        var buttons = Settings();
        // The new row sits right after Item Dots and starts on along with Enabled; Subtitles is
        // off only because SetupUI never sets it.
        Assert.Equal(["Item Dots on", "Sideways Guns on", "Subtitles off"], Rows(buttons));
        Assert.False(Row(buttons).GetComponentInChildren<Localize>(true).enabled);
        SidewaysGunsPlugin.SetEnabled(false);
        // A second SetupUI must not add another row, and the one row's toggle follows the new
        // Enabled value.
        buttons.SetupUI();
        Assert.Equal(["Item Dots on", "Sideways Guns off", "Subtitles off"], Rows(buttons));
    }

    [Fact]
    public void WarnsWithoutItemDotsToggle()
    {
        Load();
        // The ButtonManager is made with new, not AddComponent, so Awake never builds the panel
        // and the Item Dots toggle stays null.
        new ButtonManager().SetupUI();
        Assert.Contains("[SidewaysGuns] Item Dots toggle not found.", _log.ToString());
    }

    [Fact]
    public void ToggleSwitchesRollingAndIsSavedForNextStart()
    {
        Load();
        var toggle = Row(Settings()).GetComponentInChildren<Toggle>(true);
        toggle.isOn = false;
        AssertFrame(Posed, 0);
        // The row's toggle leaves the ItemDots pref alone, and the file exists, so
        // PlayerPrefs.Save was called, not only SetInt.
        Assert.Equal(1, PlayerPrefs.GetInt("ItemDots", 1));
        Assert.True(File.Exists("PlayerPrefs.txt"));
        // After a reload, Enabled starts from the saved value, and the toggle of the panel built
        // earlier still drives the new plugin.
        UnityEngine.Object.Destroy(_manager);
        Load();
        Assert.False(SidewaysGunsPlugin.Enabled);
        toggle.isOn = true;
        AssertFrame(Rolled, 90);
    }

    [Fact]
    public void UnloadRemovesPatches()
    {
        Load();
        UnityEngine.Object.Destroy(_manager);
        AssertFrame(Posed, 0);
        Assert.Equal(["Item Dots on", "Subtitles off"], Rows(Settings()));
    }
}
