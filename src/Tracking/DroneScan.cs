/*
 * Builds a new DroneData on each call from the game's live instance lists and keeps nothing
 * between scans. Purchase interactions are sorted by display-name token into turret and triple
 * shop counts and into scrapper and combiner flags. Character bodies that carry a purchase
 * interaction and map through DroneCatalog to a drone become broken-drone groups. IsDroneToken
 * lets LootScan skip the same four tokens, so none is counted on both panels.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RoR2;
using StageTracker.Util;

namespace StageTracker.Tracking
{
    public static class DroneScan
    {
        public const string TurretToken = "TURRET1_INTERACTABLE_NAME";
        public const string TripleShopToken = "TRIPLE_DRONE_SHOP_NAME";
        public const string DroneScrapperToken = "DRONE_SCRAPPER_NAME";
        public const string DroneCombinerToken = "DRONE_COMBINER_NAME";

        public static bool IsDroneToken(string token)
        {
            return token == TurretToken || token == TripleShopToken || token == DroneScrapperToken || token == DroneCombinerToken;
        }

        public static DroneData Scan()
        {
            DroneData data = new DroneData();
            List<PurchaseInteraction> interactions = InstanceTracker.GetInstancesList<PurchaseInteraction>();
            for (int i = 0; i < interactions.Count; i++)
            {
                PurchaseInteraction pi = interactions[i];
                // Skips entries that are null or destroyed.
                if (!pi)
                {
                    continue;
                }
                // Three turrets with one no longer available give TurretAvailable 2 and
                // TurretTotal 3.
                int available = pi.available ? 1 : 0;
                switch (pi.displayNameToken)
                {
                    case TurretToken:
                        data.TurretAvailable += available;
                        data.TurretTotal++;
                        break;
                    case TripleShopToken:
                        data.TripleShopAvailable += available;
                        data.TripleShopTotal++;
                        break;
                    case DroneScrapperToken:
                        data.DroneScrapperPresent = true;
                        break;
                    case DroneCombinerToken:
                        data.DroneCombinerPresent = true;
                        break;
                }
            }

            // Broken drones are bodies with a purchase interaction, grouped by name in the order
            // first seen.
            ReadOnlyCollection<CharacterBody> bodies = CharacterBody.readOnlyInstancesList;
            for (int i = 0; i < bodies.Count; i++)
            {
                CharacterBody body = bodies[i];
                // A body with no purchase interaction on itself or its children, or whose body
                // index is not in the catalog, is skipped.
                PurchaseInteraction pi = body ? body.GetComponentInChildren<PurchaseInteraction>() : null;
                DroneIndex droneIndex = pi ? DroneCatalog.GetDroneIndexFromBodyIndex(body.bodyIndex) : DroneIndex.None;
                if (droneIndex == DroneIndex.None)
                {
                    continue;
                }
                string label = body.GetDisplayName();
                // Grouping is by display name, so two drone types with the same name share a
                // group, coloured by the tier of the first one seen.
                DroneData.BrokenGroup group = data.Broken.Find(g => g.Label == label);
                if (group == null)
                {
                    group = new DroneData.BrokenGroup { Label = label, ColorHex = Palette.Hex(DroneCatalog.GetDroneDef(droneIndex).tier) };
                    data.Broken.Add(group);
                }
                group.Total++;
                group.Available += pi.available ? 1 : 0;
            }
            return data;
        }
    }
}
