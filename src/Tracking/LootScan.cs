/*
 * Builds a new LootData on each call. Every live purchase interaction that is not a drone is
 * sorted by its display-name token. Invitations add to one count, printers and cauldrons go to
 * per-bucket arrays, other known categories go to Counts, and unknown tokens go to a list by
 * display name. Enemy counts for the monster and void teams and the current stage name are added
 * last.
 */
using System.Collections.Generic;
using RoR2;
using StageTracker.Util;

namespace StageTracker.Tracking
{
    public static class LootScan
    {
        public const string InvitationToken = "INVITATION_NAME";

        public static LootData Scan()
        {
            LootData data = new LootData();
            List<PurchaseInteraction> interactions = InstanceTracker.GetInstancesList<PurchaseInteraction>();
            for (int i = 0; i < interactions.Count; i++)
            {
                PurchaseInteraction pi = interactions[i];
                // Drones and drone shops belong to the drone panel.
                if (!pi || pi.isDrone || DroneScan.IsDroneToken(pi.displayNameToken))
                {
                    continue;
                }
                int available = pi.available ? 1 : 0;
                if (pi.displayNameToken == InvitationToken)
                {
                    // Only available invitations are counted; there is no total.
                    data.Invitations += available;
                    continue;
                }

                CategoryDef def = Find(pi.displayNameToken);
                if (def == null)
                {
                    AddUnknown(data.Unknown, pi.GetDisplayName(), available);
                }
                else if (def.Id == Cat.Printers || def.Id == Cat.Cauldrons)
                {
                    // The bucket from the cost type and object name indexes the parallel available
                    // and total arrays.
                    int bucket = Palette.CostBucket(pi.costType, pi.gameObject.name);
                    bool printer = def.Id == Cat.Printers;
                    (printer ? data.PrinterAvailable : data.CauldronAvailable)[bucket] += available;
                    (printer ? data.PrinterTotal : data.CauldronTotal)[bucket]++;
                }
                else
                {
                    // A missing category reads as (0, 0); two chests with one still available end
                    // as (1, 2).
                    data.Counts.TryGetValue(def.Id, out (int Available, int Total) counts);
                    data.Counts[def.Id] = (counts.Available + available, counts.Total + 1);
                    ShrineChanceBehavior shrine = pi.GetComponent<ShrineChanceBehavior>();
                    // Only still-available chance shrines add their purchases left; for example,
                    // maxPurchaseCount 2 with 1 success adds 1.
                    if (def.Id == Cat.ShrineChance && pi.available && shrine)
                    {
                        data.ChancePurchasesLeft += shrine.maxPurchaseCount - shrine.successfulPurchaseCount;
                    }
                }
            }

            data.MonsterEnemies = TeamComponent.GetTeamMembers(TeamIndex.Monster).Count;
            data.VoidEnemies = TeamComponent.GetTeamMembers(TeamIndex.Void).Count;
            SceneDef scene = SceneCatalog.mostRecentSceneDef;
            // With no scene, or a destroyed one, the name is empty; an untranslated token is shown
            // as it is.
            data.StageName = scene ? Lang.TryGet(scene.nameToken) ?? scene.nameToken : string.Empty;
            return data;
        }

        private static CategoryDef Find(string token)
        {
            foreach (CategoryDef def in Categories.Loot)
            {
                // Categories without a token never match.
                if (def.Token != null && def.Token == token)
                {
                    return def;
                }
            }
            return null;
        }

        private static void AddUnknown(List<(string Name, int Available, int Total)> unknown, string name, int available)
        {
            // Merges entries by display name, keeping the order first seen; a second "X" turns (X,
            // 1, 1) into (X, 1 + available, 2).
            for (int i = 0; i < unknown.Count; i++)
            {
                if (unknown[i].Name == name)
                {
                    unknown[i] = (name, unknown[i].Available + available, unknown[i].Total + 1);
                    return;
                }
            }
            unknown.Add((name, available, 1));
        }
    }
}
