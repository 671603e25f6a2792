// Stand-in for the game's assemblies (RoR2, RoR2.UI, RoR2.CharacterAI): the types the plug-in reads, with
// registries that the host fills (language strings, scene, drone catalog). Not the game; no gameplay runs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using TMPro;
using UnityEngine;

namespace RoR2
{
    public enum ItemTier
    {
        Tier1,
        Tier2,
        Tier3,
        Lunar,
        Boss,
        NoTier,
        VoidTier1,
        VoidTier2,
        VoidTier3,
        VoidBoss,
        AssignedAtRuntime,
        FoodTier,
        AlloyedTier
    }

    public enum CostTypeIndex
    {
        None,
        Money,
        WhiteItem,
        GreenItem,
        RedItem,
        BossItem
    }

    public enum ItemTag
    {
        Any
    }

    public enum TeamIndex
    {
        None = -1,
        Monster,
        Void
    }

    public enum BodyIndex
    {
        None = -1
    }

    public enum DroneIndex
    {
        None = -1
    }

    public enum ConVarFlags
    {
        None
    }

    public static class ColorCatalog
    {
        public enum ColorIndex
        {
            Tier1Item,
            Tier2Item,
            Tier3Item,
            LunarItem,
            BossItem,
            VoidItem,
            FoodItem,
            AlloyedItem,
            DroneTierGreen,
            DroneTierYellow
        }

        private static readonly Color[] colors =
        {
            new Color(1f, 1f, 1f),
            new Color(0.4f, 0.8f, 0.2f),
            new Color(0.8f, 0.2f, 0.2f),
            new Color(0.2f, 0.6f, 1f),
            new Color(1f, 0.8f, 0f),
            new Color(0.8f, 0.4f, 0.8f),
            new Color(1f, 0.6f, 0.2f),
            new Color(0.2f, 0.8f, 0.8f),
            new Color(0.6f, 1f, 0.6f),
            new Color(1f, 1f, 0.4f)
        };

        public static Color GetColor(ColorIndex index)
        {
            return colors[(int)index];
        }
    }

    public static class Language
    {
        public static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static string GetString(string token)
        {
            return token != null && strings.TryGetValue(token, out string value) ? value : token;
        }
    }

    public sealed class ConCommandAttribute : Attribute
    {
        public string commandName;
        public ConVarFlags flags;
        public string helpText;
    }

    public struct ConCommandArgs
    {
    }

    public static class Console
    {
        /// <summary>Runs a typed line: the first word names a static [ConCommand] method in a loaded assembly.</summary>
        public static void Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            string game = typeof(Console).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only an assembly built against the game can declare a command.
                if (Array.Find(assembly.GetReferencedAssemblies(), reference => reference.Name == game) == null)
                {
                    continue;
                }
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (method.GetCustomAttribute<ConCommandAttribute>()?.commandName == words[0])
                        {
                            // Words after the command name are dropped, as the method gets an
                            // empty ConCommandArgs; the game passes them to the command as its
                            // arguments.
                            method.Invoke(null, new object[] { new ConCommandArgs() });
                            return;
                        }
                    }
                }
            }
            System.Console.WriteLine($"Unknown command \"{words[0]}\".");
        }
    }

    public static class InstanceTracker
    {
        public static List<T> GetInstancesList<T>()
        {
            return Instances<T>.list;
        }

        private static class Instances<T>
        {
            public static readonly List<T> list = new List<T>();
        }
    }

    /// <summary>Listed by InstanceTracker while it lives.</summary>
    public abstract class Tracked<T> : MonoBehaviour where T : Tracked<T>
    {
        protected void Awake()
        {
            // Objects are listed from Awake until OnDestroy. The game's PurchaseInteraction and
            // CharacterBody join their lists on enable and leave on disable, so a disabled object
            // stays listed here.
            InstanceTracker.GetInstancesList<T>().Add((T)this);
        }

        protected void OnDestroy()
        {
            InstanceTracker.GetInstancesList<T>().Remove((T)this);
        }
    }

    public sealed class PurchaseInteraction : Tracked<PurchaseInteraction>
    {
        public string displayNameToken;
        public int cost;
        public CostTypeIndex costType;
        public bool available = true;
        public bool isShrine;
        public bool isDrone;
        public bool isGoldShrine;

        public string GetDisplayName()
        {
            return Language.GetString(displayNameToken);
        }
    }

    public sealed class CharacterBody : Tracked<CharacterBody>
    {
        public BodyIndex bodyIndex = BodyIndex.None;
        public string baseNameToken;

        public static ReadOnlyCollection<CharacterBody> readOnlyInstancesList => InstanceTracker.GetInstancesList<CharacterBody>().AsReadOnly();

        public string GetDisplayName()
        {
            return Language.GetString(baseNameToken);
        }
    }

    public sealed class TeamComponent : Tracked<TeamComponent>
    {
        public TeamIndex teamIndex = TeamIndex.None;

        public static ReadOnlyCollection<TeamComponent> GetTeamMembers(TeamIndex team)
        {
            List<TeamComponent> members = new List<TeamComponent>();
            foreach (TeamComponent member in InstanceTracker.GetInstancesList<TeamComponent>())
            {
                if (member.teamIndex == team)
                {
                    members.Add(member);
                }
            }
            return members.AsReadOnly();
        }
    }

    public sealed class ChestBehavior : MonoBehaviour
    {
        public PickupDropTable dropTable;
        public ItemTag requiredItemTag;
        public float tier1Chance;
        public float tier2Chance;
        public float tier3Chance;
        public float lunarChance;
        public int minDropCount;
        public int maxDropCount;
    }

    public class PickupDropTable : ScriptableObject
    {
    }

    public sealed class ShrineChanceBehavior : MonoBehaviour
    {
        public int maxPurchaseCount;
        public int successfulPurchaseCount;
    }

    public sealed class SceneDef : ScriptableObject
    {
        public string nameToken;
    }

    public static class SceneCatalog
    {
        public static SceneDef mostRecentSceneDef;
    }

    public sealed class DroneDef
    {
        public BodyIndex bodyIndex;
        public ItemTier tier;
    }

    public static class DroneCatalog
    {
        /// <summary>Filled by the host; a drone's index is its place in this list.</summary>
        public static readonly List<DroneDef> droneDefs = new List<DroneDef>();

        public static DroneIndex GetDroneIndexFromBodyIndex(BodyIndex bodyIndex)
        {
            for (int i = 0; i < droneDefs.Count; i++)
            {
                if (droneDefs[i].bodyIndex == bodyIndex)
                {
                    return (DroneIndex)i;
                }
            }
            return DroneIndex.None;
        }

        public static DroneDef GetDroneDef(DroneIndex droneIndex)
        {
            return droneDefs[(int)droneIndex];
        }
    }
}

namespace RoR2.UI
{
    public sealed class HUD : MonoBehaviour
    {
        public delegate void ShouldHudDisplayDelegate(HUD hud, ref bool shouldDisplay);

        public static event ShouldHudDisplayDelegate shouldHudDisplay;

        public GameObject scoreboardPanel;

        private void Update()
        {
            bool shouldDisplay = true;
            // The answer is ignored here, whereas the game's HUD uses it to decide whether it is
            // shown.
            shouldHudDisplay?.Invoke(this, ref shouldDisplay);
        }
    }

    public sealed class ObjectivePanelController : MonoBehaviour
    {
    }

    public sealed class HudObjectiveTargetSetter : MonoBehaviour
    {
    }

    public sealed class HGTextMeshProUGUI : TextMeshProUGUI
    {
    }

    public sealed class LanguageTextMeshController : MonoBehaviour
    {
    }
}

namespace RoR2.CharacterAI
{
    public sealed class BaseAI : MonoBehaviour
    {
    }
}
