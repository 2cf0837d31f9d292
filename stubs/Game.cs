// Stand-in for the game's classes that the plugin patches or reads: the held tool and the Settings panel.
using System.Numerics;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Weapon { }

// The held tool, with the pose the game holds it at.
public class Tool
{
    public Weapon Weapon;
    public Transform SwayTransform = new GameObject("Sway").transform;
    public Transform SwayRotAroundTransform = new GameObject("SwayPivot").transform;
    public Vector3 Position = new(0.3f, -0.2f, 0.5f);
    public Quaternion Rotation = Quaternion.Identity;
}

public class PlayerToolMovement : MonoBehaviour
{
    public Tool CurrentTool;

    public void LateUpdate() => ApplyPosRotToModel();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ApplyPosRotToModel()
    {
        if (CurrentTool?.SwayTransform == null) return;
        CurrentTool.SwayTransform.position = CurrentTool.Position;
        CurrentTool.SwayTransform.rotation = CurrentTool.Rotation;
    }
}

public class Localize : MonoBehaviour { }

public class ButtonManager : MonoBehaviour
{
    private Toggle _itemDotsToggle;

    // Builds the Settings panel that the game's scene holds.
    private void Awake()
    {
        var panel = new GameObject("SettingsPanel");
        panel.AddComponent<VerticalLayoutGroup>();
        panel.transform.SetParent(transform);
        _itemDotsToggle = AddRow(panel.transform, "Item Dots");
        AddRow(panel.transform, "Subtitles");
    }

    private static Toggle AddRow(Transform panel, string text)
    {
        var row = new GameObject(text).transform;
        var label = new GameObject("Label");
        var toggle = new GameObject("Toggle");
        row.SetParent(panel);
        label.transform.SetParent(row);
        toggle.transform.SetParent(row);
        label.AddComponent<TextMeshProUGUI>().text = text;
        label.AddComponent<Localize>();
        return toggle.AddComponent<Toggle>();
    }

    public void SetupUI()
    {
        if (_itemDotsToggle == null) return;
        _itemDotsToggle.isOn = PlayerPrefs.GetInt("ItemDots", 1) == 1;
        _itemDotsToggle.onValueChanged.AddListener(on => PlayerPrefs.SetInt("ItemDots", on ? 1 : 0));
    }
}
