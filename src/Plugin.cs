/*
 * Registers the plugin, loads its settings and attaches one PanelsController to each HUD the game
 * creates. The HUD display-check event is the hook, and a check for an existing controller keeps a
 * HUD from getting a second one.
 */
using BepInEx;
using RiskOfOptions;
using RoR2.UI;
using StageTracker.Config;
using StageTracker.UI;
using UnityEngine;

namespace StageTracker
{
    [BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInPlugin(GUID, Name, Version)]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string Author = "Ixvatec";
        public const string Name = "StageTracker";
        public const string GUID = "Ixvatec.StageTracker";
        public const string Version = "1.0.2";

        internal static BepInEx.Logging.ManualLogSource Log;
        internal static ModConfig Config { get; private set; }

        private void Awake()
        {
            Log = Logger;
            // base.Config is the BepInEx config file. Inside this class the static Config property
            // of the same name hides it, so the base keyword is needed here.
            Config = new ModConfig(base.Config);

            // Attach the panel controller to every HUD that asks whether it should display.
            HUD.shouldHudDisplay += OnShouldHudDisplay;

            Log.LogInfo("StageTracker v" + Version + " loaded.");
        }

        private void Start()
        {
            // This runs in Start, after Awake has created Config, so the settings exist before
            // they are registered with the options menu.
            Config.RegisterRiskOfOptions(Name, "Loot and drone panels that track everything left on the stage — all shown at once, no teleporter gating.", GUID);
        }

        private void OnDestroy()
        {
            // The event is static, so without this the handler would outlive the plugin.
            HUD.shouldHudDisplay -= OnShouldHudDisplay;
        }

        private static void OnShouldHudDisplay(HUD hud, ref bool shouldDisplay)
        {
            // The Unity null check also covers a destroyed HUD, and shouldDisplay is never
            // changed.
            if (!hud || hud.gameObject.GetComponent<PanelsController>())
            {
                return;
            }
            hud.gameObject.AddComponent<PanelsController>();
        }
    }
}
