/*
 * Defines a console command that writes one log entry listing every PurchaseInteraction tracked on
 * the stage, with its cost, flags and game components. Entries that have a ChestBehavior also get
 * their drop-table odds. The entry then lists every character body that carries a
 * PurchaseInteraction, with its drone catalog index. Entries that were destroyed but are still
 * listed fail the Unity null check and are skipped.
 */
using System.Text;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace StageTracker.Util
{
    /// <summary>
    /// Stage scanner. Run `stage_tracker_scan` in the console to dump every purchase
    /// interaction and every drone body on the stage to the log.
    /// </summary>
    public static class Diagnostics
    {
        [ConCommand(commandName = "stage_tracker_scan", flags = ConVarFlags.None,
            helpText = "StageTracker: dump all trackable interactables and drone bodies on this stage to the console/log.")]
        public static void ScanStage(ConCommandArgs args)
        {
            StringBuilder sb = new StringBuilder(4096);
            sb.AppendLine("=== StageTracker stage scan ===");

            // Only PurchaseInteraction objects registered with InstanceTracker are listed.
            System.Collections.Generic.List<PurchaseInteraction> interactions = InstanceTracker.GetInstancesList<PurchaseInteraction>();
            sb.AppendLine($"PurchaseInteractions: {interactions.Count}");
            for (int i = 0; i < interactions.Count; i++)
            {
                PurchaseInteraction pi = interactions[i];
                if (!pi)
                {
                    continue;
                }
                MonoBehaviour[] behaviours = pi.GetComponents<MonoBehaviour>();
                StringBuilder components = new StringBuilder();
                for (int j = 0; j < behaviours.Length; j++)
                {
                    MonoBehaviour comp = behaviours[j];
                    if (!comp)
                    {
                        continue;
                    }
                    System.Type t = comp.GetType();
                    // Only types whose namespace starts with RoR2 or EntityStates are listed;
                    // components from other namespaces are left out.
                    if (t.Namespace != null && (t.Namespace.StartsWith("RoR2") || t.Namespace.StartsWith("EntityStates")))
                    {
                        if (components.Length > 0)
                        {
                            components.Append(", ");
                        }
                        components.Append(t.FullName);
                    }
                }
                sb.AppendLine($"  [{pi.gameObject.name}] token='{pi.displayNameToken}' name='{pi.GetDisplayName()}' cost={pi.cost}({pi.costType}) available={pi.available} isShrine={pi.isShrine} isDrone={pi.isDrone} goldShrine={pi.isGoldShrine} components=[{components}]");

                ChestBehavior chest = pi.GetComponentInChildren<ChestBehavior>(true);
                if (chest)
                {
                    // The P0 format prints a fraction as a whole percentage in the current
                    // culture's format, so 0.8 shows as 80 percent.
                    sb.AppendLine($"      chest: dropTable={(chest.dropTable ? chest.dropTable.GetType().Name + "/" + chest.dropTable.name : "null")} tag={chest.requiredItemTag} tiers={chest.tier1Chance:P0}/{chest.tier2Chance:P0}/{chest.tier3Chance:P0} lunar={chest.lunarChance:P0} drops={chest.minDropCount}-{chest.maxDropCount}");
                }
            }

            System.Collections.ObjectModel.ReadOnlyCollection<CharacterBody> bodies = CharacterBody.readOnlyInstancesList;
            sb.AppendLine($"CharacterBodies with purchase interactions: (scanning {bodies.Count})");
            for (int i = 0; i < bodies.Count; i++)
            {
                CharacterBody body = bodies[i];
                if (!body)
                {
                    continue;
                }
                // Without the includeInactive argument only active objects are searched, so a body
                // whose purchase interaction is inactive is left out.
                PurchaseInteraction pi = body.GetComponentInChildren<PurchaseInteraction>();
                if (!pi)
                {
                    continue;
                }
                DroneIndex droneIndex = DroneCatalog.GetDroneIndexFromBodyIndex(body.bodyIndex);
                sb.AppendLine($"  [{body.gameObject.name}] body='{body.GetDisplayName()}' droneIndex={droneIndex} token='{pi.displayNameToken}' available={pi.available}");
            }

            sb.AppendLine("=== end scan ===");
            // A single call keeps the whole scan together as one log entry.
            Debug.Log(sb.ToString());
        }
    }
}
