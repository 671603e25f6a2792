/*
 * Runs xUnit tests that load the plugin onto a GameObject, advance time with Engine.Frame, and
 * build HUDs and scene objects through Program's helpers. The tests then check the console log,
 * the config file, the registered options and the panel text. The constructor points BepInEx's
 * config path at a temp folder, deletes the config file and captures console output. Dispose
 * destroys every tracked root and clears the static catalogs and registries, so the next test
 * starts empty. These globals are shared, which is why test parallelization is turned off for the
 * whole assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using RoR2.UI;
using StageTracker.Config;
using StageTracker.Example;
using StageTracker.Tracking;
using StageTracker.UI;
using StageTracker.Util;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StageTracker.Tests
{
    /// <summary>Each test runs the hosts' part and leaves nothing behind.</summary>
    public sealed class PluginTests : IDisposable
    {
        /// <summary>
        /// Child names the panels are looked up by, under the objective panel's parent.
        /// </summary>
        private const string LootPanel = "StageTrackerLootPanel";
        private const string DronePanel = "StageTrackerDronePanel";

        /// <summary>
        /// Receives all console output, including the plugin's log lines that the tests match
        /// against.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();
        /// <summary>
        /// Deleted in the constructor, so each test starts from the defaults the plugin writes on
        /// load.
        /// </summary>
        private readonly string _configFile;
        /// <summary>
        /// Kept so Dispose can put the real console writer back.
        /// </summary>
        private readonly TextWriter _out = System.Console.Out;
        /// <summary>
        /// Every root object a test creates, destroyed in Dispose so no component keeps running
        /// into the next test.
        /// </summary>
        private readonly List<GameObject> _roots = new List<GameObject>();

        public PluginTests()
        {
            // Paths.ConfigPath is global, so it must be set before the plugin loads and creates
            // its config file.
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "StageTrackerTests");
            _configFile = Path.Combine(Paths.ConfigPath, Plugin.GUID + ".cfg");
            Directory.CreateDirectory(Paths.ConfigPath);
            File.Delete(_configFile);
            System.Console.SetOut(_log);
        }

        public void Dispose()
        {
            // DestroyImmediate is used because Destroy only takes effect at the end of a frame,
            // and no further frames run after a test.
            foreach (GameObject root in _roots)
            {
                UnityEngine.Object.DestroyImmediate(root);
            }
            // Without this, a RiskOfOptions entry added by one test would make later tests see the
            // dependency as installed.
            Chainloader.PluginInfos.Clear();
            ModSettingsManager.descriptions.Clear();
            ModSettingsManager.options.Clear();
            Language.strings.Clear();
            DroneCatalog.droneDefs.Clear();
            // Cleared so a scene set by one test can't supply another test's stage footer.
            SceneCatalog.mostRecentSceneDef = null;
            System.Console.SetOut(_out);
        }

        /// <summary>
        /// Adds the plugin under a loader object and runs one frame, so its frame-driven startup
        /// has finished before the test goes on.
        /// </summary>
        private GameObject LoadPlugin()
        {
            GameObject loader = new GameObject("BepInEx_Manager");
            _roots.Add(loader);
            loader.AddComponent<Plugin>();
            Frames(1);
            return loader;
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame();
            }
        }

        /// <summary>
        /// The HUD is tracked for cleanup like any other root.
        /// </summary>
        private HUD AddHud()
        {
            HUD hud = Program.CreateHud();
            _roots.Add(hud.gameObject);
            return hud;
        }

        /// <summary>
        /// Each line is one staging directive; only lines that yield a GameObject are tracked for
        /// cleanup.
        /// </summary>
        private void Stage(params string[] lines)
        {
            foreach (string line in lines)
            {
                GameObject added = Program.AddToStage(line);
                if (added != null)
                {
                    _roots.Add(added);
                }
            }
        }

        private static GameObject Panel(HUD hud, string name)
        {
            // GetComponentInChildren(true) also finds inactive objective panels; the
            // null-conditional returns null while the named panel doesn't exist yet.
            return Program.Find(hud.GetComponentInChildren<ObjectivePanelController>(true).transform.parent, name)?.gameObject;
        }

        /// <summary>A panel's body once it exists and the scoreboard is open.</summary>
        private string PanelBody(string name)
        {
            LoadPlugin();
            HUD hud = AddHud();
            hud.scoreboardPanel.SetActive(true);
            // 31 frames because the panels first exist on the 31st frame, as
            // PanelsAppearBesideTheObjectivePanelAndFollowVisibility checks.
            Frames(31);
            string body = null;
            // Walks the siblings of the first text found and keeps the last one's text, so the
            // result is the panel's final text child.
            foreach (Transform text in Panel(hud, name).GetComponentInChildren<HGTextMeshProUGUI>(true).transform.parent)
            {
                body = text.GetComponent<HGTextMeshProUGUI>().text;
            }
            return body;
        }

        /// <summary>
        /// Expected lead-in of every panel row: a "&gt; " marker, the label in the given colour,
        /// then ": ".
        /// </summary>
        private static string Row(string label, string hex)
        {
            return $"<style=cStack>> </style><color=#{hex}>{label}</color><style=cStack>: </style>";
        }

        [Fact]
        public void LoadHooksEveryHudOnceUntilDestroyed()
        {
            GameObject loader = LoadPlugin();
            Assert.True(File.Exists(_configFile));
            Assert.Contains("[Info : StageTracker] StageTracker v1.0.2 loaded.", _log.ToString());
            HUD hud = AddHud();
            // Two frames give a chance to attach the controller twice; Assert.Single checks it was
            // added only once.
            Frames(2);
            Assert.Single(hud.GetComponents<PanelsController>());

            // After the loader is gone, HUDs created later must not receive a controller.
            UnityEngine.Object.DestroyImmediate(loader);
            HUD later = AddHud();
            Frames(1);
            Assert.Null(later.GetComponent<PanelsController>());
        }

        [Fact]
        public void ConsoleScanLogsChestsAndBodiesWithPurchases()
        {
            LoadPlugin();
            Stage("object Chest1 PurchaseInteraction displayNameToken=CHEST1_NAME ChestBehavior minDropCount=1 maxDropCount=2",
                "object DroneBroken CharacterBody PurchaseInteraction displayNameToken=DRONE_NAME",
                "object Monster CharacterBody");

            RoR2.Console.Run("stage_tracker_scan");

            string log = _log.ToString().Replace("\r", "");
            Assert.Contains("[Chest1] token='CHEST1_NAME' name='CHEST1_NAME' cost=0(None) available=True", log);
            Assert.Contains("drops=1-2", log);
            // "scanning 2" counts both CharacterBodies, but only DroneBroken is listed because
            // Monster has no PurchaseInteraction.
            Assert.Contains("(scanning 2)\n  [DroneBroken] body='' droneIndex=None token='DRONE_NAME'", log);
            Assert.DoesNotContain("[Monster]", log);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OptionsAreRegisteredOnlyWithRiskOfOptions(bool installed)
        {
            if (installed)
            {
                // An entry under this GUID is what makes RiskOfOptions count as installed here.
                Chainloader.PluginInfos["com.rune580.riskofoptions"] = new PluginInfo();
            }
            LoadPlugin();
            Assert.Equal(installed, ModSettingsManager.descriptions.ContainsKey(Plugin.GUID));
            // PanelMode, seven switches, 15 loot and 5 drone categories.
            Assert.Equal(installed ? 28 : 0, ModSettingsManager.options.TryGetValue(Plugin.GUID, out List<BaseOption> options) ? options.Count : 0);
        }

        [Fact]
        public void ConfigFileValueIsReadOnNextLoad()
        {
            // The first load writes the default file; the plugin is then destroyed so the edited
            // file is read fresh by the second load.
            UnityEngine.Object.DestroyImmediate(LoadPlugin());
            File.WriteAllText(_configFile, File.ReadAllText(_configFile).Replace("PanelMode = ScoreboardOnly", "PanelMode = AlwaysVisible"));
            LoadPlugin();
            Assert.Equal(DisplayMode.AlwaysVisible, Plugin.Config.PanelMode.Value);
        }

        [Fact]
        public void PanelsAppearBesideTheObjectivePanelAndFollowVisibility()
        {
            LoadPlugin();
            HUD hud = AddHud();
            HUD bare = AddHud();
            UnityEngine.Object.DestroyImmediate(bare.GetComponentInChildren<HGTextMeshProUGUI>().gameObject);
            Frames(30);
            Assert.Null(Panel(hud, LootPanel));
            Frames(1);
            GameObject loot = Panel(hud, LootPanel);
            GameObject drone = Panel(hud, DronePanel);
            // The default ScoreboardOnly mode keeps both panels hidden while the scoreboard is
            // closed.
            Assert.False(loot.activeSelf || drone.activeSelf);
            Assert.False(bare.GetComponent<PanelsController>().enabled);

            hud.scoreboardPanel.SetActive(true);
            Frames(1);
            Assert.True(loot.activeSelf && drone.activeSelf);

            // AlwaysVisible overrides the closed scoreboard, but turning off ShowLootPanel still
            // hides the loot panel alone.
            Plugin.Config.ShowLootPanel.Value = false;
            hud.scoreboardPanel.SetActive(false);
            Plugin.Config.PanelMode.Value = DisplayMode.AlwaysVisible;
            Frames(1);
            Assert.False(loot.activeSelf);
            Assert.True(drone.activeSelf);
        }

        [Fact]
        public void LootPanelShowsTheStage()
        {
            // Turret1 and Drone are staged to show they stay out of the loot panel; the TEST_STAGE
            // scene supplies the "Test Plains" footer.
            Stage("lang RADIO_TOWER_NAME Radio Tower", "lang TEST_STAGE Test Plains", "scene TEST_STAGE",
                "object Chest1 PurchaseInteraction displayNameToken=CHEST1_NAME",
                "object Chest1 PurchaseInteraction displayNameToken=CHEST1_NAME available=false",
                "object ShrineChance PurchaseInteraction displayNameToken=SHRINE_CHANCE_NAME ShrineChanceBehavior maxPurchaseCount=3 successfulPurchaseCount=1",
                "object Duplicator PurchaseInteraction displayNameToken=DUPLICATOR_NAME costType=WhiteItem",
                "object DuplicatorLarge PurchaseInteraction displayNameToken=DUPLICATOR_NAME costType=GreenItem",
                "object RadioTower PurchaseInteraction displayNameToken=RADIO_TOWER_NAME",
                "object Turret1 PurchaseInteraction displayNameToken=TURRET1_INTERACTABLE_NAME",
                "object Drone PurchaseInteraction isDrone=true",
                "object Monster TeamComponent teamIndex=Monster",
                "object VoidEnemy TeamComponent teamIndex=Void");

            // Traced: one of two chests is available, giving 1/2; the chance shrine shows 1 and
            // then (2), which is maxPurchaseCount 3 minus successfulPurchaseCount 1; the printers
            // split into one white and one green; the enemies split into one Monster and one Void.
            Assert.Equal(
                Row("Chest", "FFFFFF") + "1<style=cStack>/2</style>\n\n" +
                Row("Shrine of Chance", "EFEB1A") + "1 <color=#EFEB1A>(2)</color>\n\n" +
                Row("Radio Tower", "8B8B8B") + "1\n\n" +
                Row("3D Printer", "8B8B8B") + "<color=#FFFFFF>1</color><style=cStack> · </style><color=#66CC33>1</color>\n\n" +
                Row("Enemies", "E58262") + "<color=#E58262>1</color><style=cStack> · </style><color=#CC66CC>1</color>\n\n" +
                "<style=cStack>-- Test Plains --</style>",
                PanelBody(LootPanel));
        }

        [Fact]
        public void RowShapesAndTierLineFollowShowUsedOverTotal()
        {
            ModConfig config = new ModConfig(new ConfigFile(_configFile));
            LootData data = new LootData();
            // Counts are pairs; (3,3) prints as just 3, (0,3) prints a dimmed 0 over 3, and (2,3)
            // prints 2/3.
            data.Counts[Cat.SmallChest] = (3, 3);
            data.Counts[Cat.LargeChest] = (0, 3);
            data.Counts[Cat.LegendaryChest] = (2, 3);
            // Printer arrays are per tier: white has 2 of 2 and prints 2, green has 0 of 1 and
            // prints 0/1, and empty tiers are dropped.
            data.PrinterTotal = new[] { 2, 1, 0, 0, 0 };
            data.PrinterAvailable = new[] { 2, 0, 0, 0, 0 };

            string body = PanelText.BuildLoot(data, config);
            Assert.Contains(Row("Chest", "FFFFFF") + "3\n", body);
            Assert.Contains(Row("Large Chest", "66CC33") + "<style=cSub>0</style><style=cStack>/3</style>\n", body);
            Assert.Contains(Row("Legendary Chest", "CC3333") + "2<style=cStack>/3</style>\n", body);
            Assert.Contains("<color=#FFFFFF>2</color><style=cStack> · </style><color=#66CC33>0/1</color>", body);

            // With ShowUsedOverTotal on, full rows also show their total, as 3/3 and 2/2.
            config.ShowUsedOverTotal.Value = true;
            body = PanelText.BuildLoot(data, config);
            Assert.Contains(Row("Chest", "FFFFFF") + "3<style=cStack>/3</style>\n", body);
            Assert.Contains("<color=#FFFFFF>2/2</color>", body);
        }

        [Fact]
        public void BlankLineOnlyBetweenVisibleSectionsAndDisabledRowsLeftOut()
        {
            LootData data = new LootData();
            data.Counts[Cat.SmallChest] = (1, 1);
            // A category with a zero total gets no row at all.
            data.Counts[Cat.LargeChest] = (0, 0);
            data.Counts[Cat.ShrineBlood] = (1, 1);
            string shrineRow = Row("Shrine of Blood", "EFEB1A") + "1\n";
            // A blank line separates the chest section from the shrine section.
            Assert.Equal(Row("Chest", "FFFFFF") + "1\n\n" + shrineRow, PanelText.BuildLoot(data, new ModConfig(new ConfigFile(_configFile))));

            // The file holds only SmallChest = False, so every other setting keeps its default.
            File.WriteAllText(_configFile, "[Loot]\nSmallChest = False\n");
            // With the only chest row disabled, the chest section disappears and no leading blank
            // line is left.
            Assert.Equal(shrineRow, PanelText.BuildLoot(data, new ModConfig(new ConfigFile(_configFile))));
        }

        [Fact]
        public void CostBucketCountsVoidByNameOnlyForOtherCostTypes()
        {
            // Bucket 4 comes from the exact name match, which is case-sensitive; for an item cost
            // type such as GreenItem, the name is ignored.
            Assert.Equal(4, Palette.CostBucket(CostTypeIndex.None, "VoidCauldron"));
            Assert.Equal(0, Palette.CostBucket(CostTypeIndex.None, "voidcauldron"));
            Assert.Equal(1, Palette.CostBucket(CostTypeIndex.GreenItem, "VoidCauldron"));
        }

        [Fact]
        public void DronePanelShowsTheStage()
        {
            Stage("lang GUNNER_DRONE Gunner Drone", "lang HEALING_DRONE Healing Drone",
                "drone bodyIndex=1 tier=Tier1", "drone bodyIndex=2 tier=Tier2",
                "object Turret1 PurchaseInteraction displayNameToken=TURRET1_INTERACTABLE_NAME",
                "object Turret1 PurchaseInteraction displayNameToken=TURRET1_INTERACTABLE_NAME available=false",
                "object Drone CharacterBody bodyIndex=1 baseNameToken=GUNNER_DRONE PurchaseInteraction isDrone=true",
                "object Drone CharacterBody bodyIndex=2 baseNameToken=HEALING_DRONE PurchaseInteraction isDrone=true",
                "object Drone CharacterBody bodyIndex=1 baseNameToken=GUNNER_DRONE PurchaseInteraction isDrone=true available=false",
                "object TripleShop PurchaseInteraction displayNameToken=TRIPLE_DRONE_SHOP_NAME",
                "object DroneScrapper PurchaseInteraction displayNameToken=DRONE_SCRAPPER_NAME");

            // Traced: one of two turrets and one of two gunner drones remain available; the
            // healing drone is 1 of 1; the staged scrapper gets an @ mark, and the combiner
            // station row shows × although none was staged.
            Assert.Equal(
                Row("Gunner Turret", "FFFFFF") + "1<style=cStack>/2</style>\n" +
                Row("Gunner Drone", "FFFFFF") + "1<style=cStack>/2</style>\n" +
                Row("Healing Drone", "66CC33") + "1\n\n" +
                Row("Triple Drone Shop", "99FF99") + "1\n\n" +
                Row("Drone Scrapper", "8B8B8B") + "<color=#FFFF66>@</color>\n" +
                Row("Drone Combiner Station", "8B8B8B") + "<style=cSub>×</style>\n",
                PanelBody(DronePanel));
        }
    }
}
