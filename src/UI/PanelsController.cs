/*
 * A component added to each HUD that creates the loot and drone panels as soon as the objective
 * panel can be cloned. After that, it shows or hides the panels every frame and, at a throttled
 * rate, rescans the stage and rewrites their text. If cloning fails, the component disables
 * itself. The panels are visible in AlwaysVisible mode; otherwise they are visible only while the
 * scoreboard panel is open.
 */
using RoR2.UI;
using StageTracker.Config;
using StageTracker.Tracking;
using UnityEngine;

namespace StageTracker.UI
{
    /// <summary>
    /// Lives on every HUD. Two lazy steps:
    ///  1. poll every 30 frames until the objective panel template is available to clone;
    ///  2. a throttled rescan while the scoreboard panel is open (the stage view).
    /// </summary>
    public sealed class PanelsController : MonoBehaviour
    {
        /// <summary>
        /// This allows at most one rescan every 1/30 s of unscaled time, so the throttle ignores
        /// Time.timeScale.
        /// </summary>
        private const float RescanInterval = 1f / 30f;
        private const int CreateAttempts = 240;

        private HUD _hud;
        private HudPanel _loot;
        private HudPanel _drone;
        private LootData _lootData;
        private DroneData _droneData;
        private float _lastScan;
        private int _framesSinceStart;

        private void Awake()
        {
            _hud = GetComponent<HUD>();
        }

        private void Update()
        {
            if (_loot == null || _drone == null)
            {
                _framesSinceStart++;
                // Creation attempts fall on frames 30, 60 and so on up to 7200, which is 240
                // tries. If all of them fail, Update returns here on every later frame.
                if (_framesSinceStart % 30 == 0 && _framesSinceStart <= CreateAttempts * 30)
                {
                    TryCreatePanels();
                }
                if (_loot == null || _drone == null)
                {
                    return;
                }
            }

            ModConfig config = Plugin.Config;
            if (config == null)
            {
                return;
            }

            // The Unity null checks cover a HUD or scoreboard that has been destroyed.
            bool stageView = config.PanelMode.Value == DisplayMode.AlwaysVisible ||
                             (_hud && _hud.scoreboardPanel && _hud.scoreboardPanel.activeSelf);

            bool showLoot = stageView && config.ShowLootPanel.Value;
            bool showDrone = stageView && config.ShowDronePanel.Value;

            _loot.Root.SetActive(showLoot);
            _drone.Root.SetActive(showDrone);

            // Outside the stage view nothing is scanned, and the text keeps its contents until the
            // next scan.
            if (!stageView || Time.unscaledTime - _lastScan < RescanInterval)
            {
                return;
            }
            _lastScan = Time.unscaledTime;

            _lootData = LootScan.Scan();
            _droneData = DroneScan.Scan();

            _loot.Body.text = PanelText.BuildLoot(_lootData, config);
            _drone.Body.text = PanelText.BuildDrones(_droneData, config);
        }

        private void TryCreatePanels()
        {
            // Passing true finds the template even while it is inactive. If no template exists
            // yet, the next attempt comes 30 frames later.
            ObjectivePanelController template = _hud ? _hud.GetComponentInChildren<ObjectivePanelController>(true) : null;
            if (!template)
            {
                return;
            }

            _loot = HudPanel.Clone(template, "StageTrackerLootPanel", "Loot:");
            _drone = HudPanel.Clone(template, "StageTrackerDronePanel", "Drones:");

            if (_loot == null || _drone == null)
            {
                // Disabling the component stops Update, so no further attempts are made.
                enabled = false;
                return;
            }

            // The panels start hidden; Update sets their visibility from the next frame on.
            _loot.Root.SetActive(false);
            _drone.Root.SetActive(false);
        }
    }
}
