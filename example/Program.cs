// The start: plays BepInEx's part (loading and unloading the plugin) and the game's (the Settings panel, frames).
using System;
using System.Linq;
using SidewaysGuns;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Adding the plugin component acts as BepInEx's load, and it must come before SetupUI: the tests
// show that a panel set up after unloading gets no Sideways Guns row.
var manager = new GameObject("BepInEx_Manager");
manager.AddComponent<SidewaysGunsPlugin>();
var buttons = new GameObject("ButtonManager").AddComponent<ButtonManager>();
buttons.SetupUI();
var player = new GameObject("Player").AddComponent<PlayerToolMovement>();
var gun = new Tool { Weapon = new Weapon() };
ShowRows();
// The first frame uses a gun and the second a tool with no Weapon, whose pose the tests show is
// left as the game sets it.
Frame(gun);
Frame(new Tool());
if (args.Contains("click"))
{
    Console.WriteLine("Click Sideways Guns");
    var toggle = buttons.transform.Find("SettingsPanel").Find("SidewaysGunsRow").GetComponentInChildren<Toggle>(true);
    // Flipping isOn fires onValueChanged, because Toggle raises it only when the value actually
    // changes.
    toggle.isOn = !toggle.isOn;
    ShowRows();
    Frame(gun);
}
// The tests show the patches are gone after Destroy, so this last frame prints the unrolled pose.
UnityEngine.Object.Destroy(manager);
Console.WriteLine("Unloaded");
Frame(gun);

void ShowRows()
{
    foreach (var t in buttons.GetComponentsInChildren<Toggle>(true))
        Console.WriteLine($"  [{(t.isOn ? "on" : "off")}] {t.transform.parent.GetComponentInChildren<TextMeshProUGUI>(true).text}");
}

void Frame(Tool tool)
{
    player.CurrentTool = tool;
    player.LateUpdate();
    var (p, q) = (tool.SwayTransform.position, tool.SwayTransform.rotation);
    Console.WriteLine($"Frame, {(tool.Weapon == null ? "tool with no Weapon" : "gun")}: position {F(p.X, p.Y, p.Z)}, rotation {F(q.X, q.Y, q.Z, q.W)}");
}

// Adding 0f turns a rounded −0 into +0, so −0.001 prints as 0 and not as -0.
static string F(params float[] xs) => $"({string.Join(", ", xs.Select(x => MathF.Round(x, 2) + 0f))})";
