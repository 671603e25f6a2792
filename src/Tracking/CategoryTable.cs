using RoR2;
using StageTracker.Util;

namespace StageTracker.Tracking
{
    /// <summary>
    /// Rows are drawn in array order, and consecutive rows with the same Section form one group.
    /// </summary>
    public sealed class CategoryDef
    {
        public Cat Id;
        public string Key;
        public string Label;                 // vanilla token wins via Util.Lang
        public string Token;
        public string Section;               // blank-line group
        /// <summary>
        /// When set, this takes precedence over Hex.
        /// </summary>
        public ColorCatalog.ColorIndex? ColorIdx;
        public string Hex;                   // fallback when ColorIdx is null
    }

    public sealed class DroneCategoryDef
    {
        public DroneCat Id;
        public string Key;
        public string Label;
    }
}
