using System.Collections.Generic;

namespace StageTracker.Tracking
{
    /// <summary>
    /// One scan of the stage for the loot panel. The printer and cauldron arrays are indexed by
    /// Palette.CostBucket.
    /// </summary>
    public sealed class LootData
    {
        public Dictionary<Cat, (int Available, int Total)> Counts = new Dictionary<Cat, (int Available, int Total)>();
        public List<(string Name, int Available, int Total)> Unknown = new List<(string Name, int Available, int Total)>();
        public int ChancePurchasesLeft;
        public int[] PrinterAvailable = new int[5];
        public int[] PrinterTotal = new int[5];
        public int[] CauldronAvailable = new int[5];
        public int[] CauldronTotal = new int[5];
        public int MonsterEnemies;
        public int VoidEnemies;
        public int Invitations;
        public string StageName;
    }
}
