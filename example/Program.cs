// The start: does the loader's part (the plug-in list, loading the plug-in) and the game's part (a HUD, the
// stage from a file, frames, the console) so that the plug-in runs outside the game.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;
using Console = System.Console;

namespace StageTracker.Example
{
    public static class Program
    {
        /// <summary>
        /// Main waits until both names appear as direct children of the objective panel's parent,
        /// then reports them in this order.
        /// </summary>
        private static readonly string[] PanelNames = { "StageTrackerLootPanel", "StageTrackerDronePanel" };

        public static void Main(string[] args)
        {
            // Unless the flag is passed, an entry goes under the RiskOfOptions GUID, which is the
            // only thing ModConfig.RegisterRiskOfOptions checks. It is set before the plug-in is
            // added because this engine stub runs Awake inside AddComponent.
            if (Array.IndexOf(args, "--no-riskofoptions") < 0)
            {
                Chainloader.PluginInfos["com.rune580.riskofoptions"] = new PluginInfo();
            }
            // The plug-in's config file is written under BepInEx/config relative to the working
            // directory, since Paths.ConfigPath is a relative path.
            GameObject loader = new GameObject("BepInEx_Manager");
            loader.AddComponent<Plugin>();

            HUD hud = CreateHud();
            // The stage file must be the first argument, so the flag has to come after it; each
            // line is one entry, applied in order.
            foreach (string line in File.ReadAllLines(args[0]))
            {
                AddToStage(line);
            }

            // The container is RightInfoBar, the parent of the ObjectivePanel that CreateHud
            // builds.
            Transform container = hud.GetComponentInChildren<ObjectivePanelController>().transform.parent;
            // Frames run until both panels exist. A null Transform converts to false, and if a
            // panel never appears this loop does not end.
            while (!Find(container, PanelNames[0]) || !Find(container, PanelNames[1]))
            {
                Engine.Frame();
            }
            foreach (string name in PanelNames)
            {
                Console.WriteLine($"{name} shown with the scoreboard closed: {Find(container, name).gameObject.activeSelf}");
            }
            // One frame after opening the scoreboard lets every live behaviour's Update see the
            // change before the panels are read again.
            hud.scoreboardPanel.SetActive(true);
            Engine.Frame();
            foreach (string name in PanelNames)
            {
                Console.WriteLine($"{name} shown with the scoreboard open: {Find(container, name).gameObject.activeSelf}");
                // Lists every sibling of the first text found in the panel, inactive ones
                // included; each sibling needs an HGTextMeshProUGUI, as GetComponent returns null
                // otherwise.
                foreach (Transform child in Find(container, name).GetComponentInChildren<HGTextMeshProUGUI>(true).transform.parent)
                {
                    Console.WriteLine(child.GetComponent<HGTextMeshProUGUI>().text);
                }
            }

            // Skipped when no description was set for the plug-in, as with --no-riskofoptions,
            // where ModConfig adds no menu entries.
            if (ModSettingsManager.descriptions.TryGetValue(Plugin.GUID, out string description))
            {
                Console.WriteLine($"Options menu: {description}");
                foreach (BaseOption option in ModSettingsManager.options[Plugin.GUID])
                {
                    Console.WriteLine($"  {option.GetType().Name} [{option.entry.Section}] {option.entry.Key} = {option.entry.BoxedValue}");
                }
            }

            string command;
            // Reads commands until standard input ends, when ReadLine gives null.
            while ((command = Console.ReadLine()) != null)
            {
                RoR2.Console.Run(command);
            }
            // Destroying the loader runs OnDestroy on its behaviours before the program exits.
            UnityEngine.Object.DestroyImmediate(loader);
        }

        /// <summary>A HUD with a closed scoreboard and an objective panel laid out as the game lays it out.</summary>
        public static HUD CreateHud()
        {
            GameObject hudObject = new GameObject("HUD");
            HUD hud = hudObject.AddComponent<HUD>();
            // The scoreboard starts inactive, so the first report shows the closed state.
            hud.scoreboardPanel = Child("ScoreboardPanel", hudObject.transform);
            hud.scoreboardPanel.SetActive(false);
            GameObject panel = new GameObject("ObjectivePanel");
            // Adding the RectTransform makes it the panel's transform, and that transform is then
            // parented under RightInfoBar.
            panel.AddComponent<RectTransform>().rect = new Rect { width = 240f, height = 80f };
            panel.transform.parent = Child("RightInfoBar", hudObject.transform).transform;
            panel.AddComponent<ObjectivePanelController>();
            panel.AddComponent<HudObjectiveTargetSetter>();
            // StripContainer holds the objective text with its text, language and layout
            // components, followed by a Divider.
            GameObject strip = Child("StripContainer", panel.transform);
            GameObject text = Child("ObjectiveText", strip.transform);
            text.AddComponent<HGTextMeshProUGUI>();
            text.AddComponent<LanguageTextMeshController>();
            text.AddComponent<LayoutElement>();
            Child("Divider", strip.transform);
            return hud;
        }

        /// <summary>
        /// Every new GameObject joins the engine's object list, so later frames reach it.
        /// </summary>
        private static GameObject Child(string name, Transform parent)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent;
            return child;
        }

        /// <summary>
        /// Looks only at direct children and returns the first with the name, or null.
        /// </summary>
        public static Transform Find(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                if (child.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>One stage-file entry (README.md gives the format); returns the object it makes, if any.</summary>
        public static GameObject AddToStage(string line)
        {
            // Empty words are dropped, so repeated spaces between words are harmless.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A line with fewer than two words, or an unknown keyword, adds nothing and returns
            // null. For example, "lang FOO Hello there" maps FOO to "Hello there", and "lang FOO"
            // maps it to an empty string.
            switch (words.Length < 2 ? null : words[0])
            {
                case "lang":
                    Language.strings[words[1]] = string.Join(" ", words, 2, words.Length - 2);
                    break;
                case "scene":
                    // LootScan reads this scene's name token for the stage name.
                    SceneCatalog.mostRecentSceneDef = new SceneDef { nameToken = words[1] };
                    break;
                case "drone":
                    DroneDef drone = new DroneDef();
                    // For example, "drone bodyIndex=3 tier=Tier2" sets both fields; the def's
                    // place in the list becomes its DroneIndex.
                    for (int i = 1; i < words.Length; i++)
                    {
                        Set(drone, words[i]);
                    }
                    DroneCatalog.droneDefs.Add(drone);
                    break;
                case "object":
                    GameObject gameObject = new GameObject(words[1]);
                    object component = null;
                    // Each plain word adds a component of that RoR2 type, and each name=value word
                    // sets a field on the last component added. An assignment before any type name
                    // therefore hands Set a null target.
                    for (int i = 2; i < words.Length; i++)
                    {
                        if (words[i].Contains('='))
                        {
                            Set(component, words[i]);
                        }
                        else
                        {
                            // The type is looked up in PurchaseInteraction's assembly under the
                            // RoR2 namespace, and the lookup throws when no such type exists.
                            Type type = typeof(PurchaseInteraction).Assembly.GetType("RoR2." + words[i], true);
                            // Since AddComponent runs Awake, a tracked component is listed by
                            // InstanceTracker before its fields are set.
                            component = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(gameObject, null);
                        }
                    }
                    return gameObject;
            }
            return null;
        }

        private static void Set(object target, string assignment)
        {
            // Splits at the first '=' only, so a value may itself contain '='.
            string[] parts = assignment.Split('=', 2);
            FieldInfo field = target.GetType().GetField(parts[0]);
            // Enums parse by member name. Other values convert with the invariant culture, so
            // "0.5" reads as a half whatever the machine's locale.
            field.SetValue(target, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, parts[1]) : Convert.ChangeType(parts[1], field.FieldType, CultureInfo.InvariantCulture));
        }
    }
}
