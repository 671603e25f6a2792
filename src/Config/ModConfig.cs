/*
 * Binds the plug-in's settings to a BepInEx config file and answers whether each loot or drone
 * category is tracked. The constructor binds the general switches, then one toggle per loot
 * category other than Uncategorized and one per drone category. Every boolean goes through the
 * private Bind, which records it in _bools in bind order. RegisterRiskOfOptions, called after
 * construction, adds a menu entry for PanelMode and then one for each recorded boolean, but only
 * when RiskOfOptions is in the loaded plug-in list.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using RiskOfOptions;
using RiskOfOptions.Options;
using StageTracker.Tracking;

namespace StageTracker.Config
{
    public enum DisplayMode
    {
        ScoreboardOnly,
        AlwaysVisible
    }

    public sealed class ModConfig
    {
        private const string RiskOfOptionsGuid = "com.rune580.riskofoptions";

        public ConfigEntry<DisplayMode> PanelMode;
        public ConfigEntry<bool> ShowLootPanel;
        public ConfigEntry<bool> ShowDronePanel;
        public ConfigEntry<bool> TrackUncategorized;
        public ConfigEntry<bool> ShowUsedOverTotal;
        public ConfigEntry<bool> ShowEnemies;
        public ConfigEntry<bool> ShowInvitations;
        public ConfigEntry<bool> ShowStageName;

        /// <summary>
        /// Gives the menu order: the seven general switches, then the loot toggles, then the drone
        /// toggles.
        /// </summary>
        private readonly List<ConfigEntry<bool>> _bools = new List<ConfigEntry<bool>>();
        private readonly Dictionary<Cat, ConfigEntry<bool>> _loot = new Dictionary<Cat, ConfigEntry<bool>>();
        private readonly Dictionary<DroneCat, ConfigEntry<bool>> _drones = new Dictionary<DroneCat, ConfigEntry<bool>>();

        public ModConfig(ConfigFile file)
        {
            // Bound straight on the file rather than through Bind, so it stays out of _bools and
            // gets a choice option of its own.
            PanelMode = file.Bind("General", "PanelMode", DisplayMode.ScoreboardOnly, "Show the panels while the scoreboard is open, or always.");
            ShowLootPanel = Bind(file, "General", "ShowLootPanel", true, "Show the loot panel.");
            ShowDronePanel = Bind(file, "General", "ShowDronePanel", true, "Show the drone panel.");
            TrackUncategorized = Bind(file, "General", "TrackUncategorized", true, "List interactables of no category by name.");
            ShowUsedOverTotal = Bind(file, "General", "ShowUsedOverTotal", false, "Show left/total even when none is used.");
            ShowEnemies = Bind(file, "General", "ShowEnemies", true, "Show the enemy count.");
            ShowInvitations = Bind(file, "General", "ShowInvitations", true, "Show the invitations left.");
            ShowStageName = Bind(file, "General", "ShowStageName", true, "Show the stage name.");

            foreach (CategoryDef def in Categories.Loot)
            {
                // Uncategorized gets no entry in _loot.
                if (def.Id != Cat.Uncategorized)
                {
                    _loot[def.Id] = Bind(file, "Loot", def.Key, true, $"Track {def.Label}.");
                }
            }
            foreach (DroneCategoryDef def in Categories.Drones)
            {
                _drones[def.Id] = Bind(file, "Drones", def.Key, true, $"Track {def.Label}.");
            }
        }

        /// <summary>
        /// Any id without a toggle, Uncategorized included, reports false.
        /// </summary>
        public bool Enabled(Cat id)
        {
            return _loot.TryGetValue(id, out ConfigEntry<bool> entry) && entry.Value;
        }

        /// <summary>
        /// Every drone category is bound, so an id from Categories.Drones is always found; any
        /// other id throws KeyNotFoundException.
        /// </summary>
        public bool Enabled(DroneCat id)
        {
            return _drones[id].Value;
        }

        public void RegisterRiskOfOptions(string name, string description, string guid)
        {
            // Only the presence of the GUID key is checked.
            if (Chainloader.PluginInfos.ContainsKey(RiskOfOptionsGuid))
            {
                AddOptions(name, description, guid);
            }
        }

        /// <summary>
        /// Kept out of line so RiskOfOptions' types are only loaded when it is installed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddOptions(string name, string description, string guid)
        {
            ModSettingsManager.SetModDescription(description, guid, name);
            ModSettingsManager.AddOption(new ChoiceOption(PanelMode), guid, name);
            foreach (ConfigEntry<bool> entry in _bools)
            {
                ModSettingsManager.AddOption(new CheckBoxOption(entry), guid, name);
            }
        }

        private ConfigEntry<bool> Bind(ConfigFile file, string section, string key, bool defaultValue, string description)
        {
            ConfigEntry<bool> entry = file.Bind(section, key, defaultValue, description);
            _bools.Add(entry);
            return entry;
        }
    }
}
