/*
 * Rolls the currently held weapon sideways and adds an in-game settings toggle for that behaviour.
 * A postfix on ApplyPosRotToModel passes the PlayerToolMovement to SidewaysController.Apply. Apply
 * rotates the tool's sway transform around its rotation pivot by the configured angle, on top of
 * the pose the game just set. A postfix on ButtonManager.SetupUI clones the Item Dots settings row
 * into a new row. That row's toggle reads and writes the static SidewaysGunsPlugin.Enabled flag,
 * which Apply checks before doing anything.
 */
using HarmonyLib;
using UnityEngine;

namespace SidewaysGuns
{
    [HarmonyPatch(typeof(PlayerToolMovement), "ApplyPosRotToModel")]
    internal static class PlayerToolMovement_ApplyPosRotToModel_Patch
    {
        /// <summary>
        /// Runs after the original method, so the roll is added to the position and rotation it has
        /// just applied.
        /// </summary>
        private static void Postfix(PlayerToolMovement __instance)
        {
            SidewaysController.Apply(__instance);
        }
    }

    // Injects the "Sideways Guns" toggle row into the Settings panel.
    [HarmonyPatch(typeof(ButtonManager), "SetupUI")]
    internal static class ButtonManager_SetupUI_Patch
    {
        private static void Postfix(ButtonManager __instance)
        {
            SettingsToggleInjector.Inject(__instance);
        }
    }

    internal static class SidewaysController
    {
        public static void Apply(PlayerToolMovement movement)
        {
            if (!SidewaysGunsPlugin.Enabled) return;
            if (movement == null) return;

            var current = movement.CurrentTool;
            if (current == null) return;

            // Only guns/weapons have a Weapon set.
            if (current.Weapon == null) return;

            // Reuse the tool's existing sway pivot rather than creating a new one.
            var swayPivot = current.SwayTransform;
            // The sway transform is what gets rotated, and this transform's world position is the
            // point it turns around; without both, nothing is changed.
            var rotAround = current.SwayRotAroundTransform;
            if (swayPivot == null || rotAround == null) return;

            // Roll around the pivot's forward axis. Negate to flip direction.
            float roll = 90f;
            // Falls back to 90 degrees while no plugin instance has been assigned.
            if (SidewaysGunsPlugin.Instance != null)
                roll = SidewaysGunsPlugin.Instance.RollAngle.Value;

            // With roll = 90, the pivot turns 90 degrees about its own forward axis through
            // rotAround's position; -90 turns it the opposite way.
            swayPivot.RotateAround(rotAround.position, swayPivot.forward, roll);
        }
    }

    internal static class SettingsToggleInjector
    {
        /// <summary>
        /// Looked up once, when the class is first used; it stays null if the field does not exist,
        /// which Inject checks before each use.
        /// </summary>
        private static readonly System.Reflection.FieldInfo _itemDotsToggleField =
            typeof(ButtonManager).GetField("_itemDotsToggle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        private const string RowObjectName = "SidewaysGunsRow";

        public static void Inject(ButtonManager instance)
        {
            if (instance == null) return;

            if (_itemDotsToggleField == null)
            {
                Debug.LogWarning("[SidewaysGuns] _itemDotsToggle field not found.");
                return;
            }

            var itemDotsToggle = _itemDotsToggleField.GetValue(instance) as UnityEngine.UI.Toggle;
            if (itemDotsToggle == null)
            {
                Debug.LogWarning("[SidewaysGuns] Item Dots toggle not found.");
                return;
            }

            // The toggle's parent is its row; the row's parent is the panel.
            var itemDotsRow = itemDotsToggle.transform.parent;
            if (itemDotsRow == null) return;

            var panel = itemDotsRow.parent;
            if (panel == null) return;

            // A later call finds the earlier row by name and only rewires its toggle, so no
            // duplicate row is added.
            var existing = panel.Find(RowObjectName);
            if (existing != null)
            {
                // Row already injected: just re-sync its toggle.
                var existingToggle = existing.GetComponentInChildren<UnityEngine.UI.Toggle>(true);
                if (existingToggle != null)
                    WireToggle(existingToggle);
                return;
            }

            // Clones the Item Dots ROW wholesale so the copy keeps its layout
            // and graphics.
            var clonedRow = Object.Instantiate(itemDotsRow.gameObject, panel);
            clonedRow.name = RowObjectName;

            var clonedToggle = clonedRow.GetComponentInChildren<UnityEngine.UI.Toggle>(true);
            if (clonedToggle == null)
            {
                // Removes the unusable clone so a later call does not find it by name and skip the
                // injection.
                Object.Destroy(clonedRow);
                Debug.LogWarning("[SidewaysGuns] Cloned row has no Toggle.");
                return;
            }

            // Rename the clone's label, and disable any Localize* component on
            // it so localization doesn't overwrite the new text.
            var label = FindLabel(clonedRow.transform);
            if (label != null)
            {
                DisableLocalization(label);
                label.text = "Sideways Guns";
            }

            // Placed immediately below the Item Dots row.
            clonedRow.transform.SetSiblingIndex(itemDotsRow.GetSiblingIndex() + 1);

            WireToggle(clonedToggle);

            RebuildLayouts(panel);
        }

        private static void WireToggle(UnityEngine.UI.Toggle toggle)
        {
            // Replacing the event drops every listener copied from the Item Dots toggle, so this
            // toggle no longer drives Item Dots. Setting isOn before adding the listener means
            // syncing the state does not call SetEnabled.
            toggle.onValueChanged = new UnityEngine.UI.Toggle.ToggleEvent();
            toggle.isOn = SidewaysGunsPlugin.Enabled;
            toggle.onValueChanged.AddListener(value => SidewaysGunsPlugin.SetEnabled(value));
        }

        private static TMPro.TextMeshProUGUI FindLabel(Transform row)
        {
            var sourceToggle = row.GetComponentInChildren<UnityEngine.UI.Toggle>(true);
            var labels = row.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
            if (labels == null || labels.Length == 0) return null;

            // Skips text that sits under the toggle's own transform and returns the first other
            // label in hierarchy order; returns null if none is found.
            foreach (var candidate in labels)
            {
                if (sourceToggle != null && candidate.transform.IsChildOf(sourceToggle.transform))
                    continue;
                return candidate;
            }
            return null;
        }

        private static void DisableLocalization(TMPro.TextMeshProUGUI label)
        {
            // Only components on the label's own GameObject are checked; any whose type name
            // contains "Localize", in any letter case, is disabled.
            foreach (var component in label.GetComponents<MonoBehaviour>())
            {
                if (component == null) continue;
                string name = component.GetType().Name;
                if (name.IndexOf("Localize", System.StringComparison.OrdinalIgnoreCase) >= 0
                    || name.IndexOf("Localized", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    component.enabled = false;
                }
            }
        }

        private static void RebuildLayouts(Transform panel)
        {
            // Forces the layout to be recalculated now, so the inserted row takes its place at
            // once instead of on the next layout pass.
            if (panel.GetComponent<UnityEngine.UI.LayoutGroup>() != null)
                UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(panel as RectTransform);
            Canvas.ForceUpdateCanvases();
        }
    }
}
