/*
 * Holds one drone-panel scan filled by DroneScan.Scan: available and total counts for turrets and
 * triple shops, broken drones grouped by display name, and whether a drone scrapper or combiner is
 * present.
 */
using System.Collections.Generic;

namespace StageTracker.Tracking
{
    /// <summary>
    /// One scan of the stage for the drone panel.
    /// </summary>
    public sealed class DroneData
    {
        public sealed class BrokenGroup
        {
            public string Label;
            public string ColorHex;
            public int Available;
            public int Total;
        }

        public int TurretAvailable;
        public int TurretTotal;
        public List<BrokenGroup> Broken = new List<BrokenGroup>();
        public int TripleShopAvailable;
        public int TripleShopTotal;
        public bool DroneScrapperPresent;
        public bool DroneCombinerPresent;
    }
}
