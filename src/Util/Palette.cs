/*
 * Produces the colour strings for the panels: six-digit hex codes without '#', taken from the
 * game's colour catalog or from the fixed constants. It also provides a helper that wraps text in
 * a TextMeshPro colour tag. It maps cost types to the five bucket indices used by the printer and
 * cauldron arrays, and maps those buckets back to tier colours.
 */
using RoR2;
using UnityEngine;

namespace StageTracker.Util
{
    /// <summary>
    /// Text colors for the panels. Tier colors are pulled from the color catalog at
    /// runtime; the remaining colors are fixed hex values.
    /// </summary>
    public static class Palette
    {
        public const string ChestGold = "E5C962";
        public const string ShrineYellow = "EFEB1A";
        public const string GoldPortal = "FFFCC4";
        public const string AlloyedTeal = "1CB8DB";
        public const string Gray = "8B8B8B";
        public const string EnemyRed = "E58262";

        public static string Hex(ColorCatalog.ColorIndex index)
        {
            Color c = ColorCatalog.GetColor(index);
            // ToHtmlStringRGB drops alpha and the '#', so pure red gives "FF0000"; Colored adds
            // the '#'.
            return ColorUtility.ToHtmlStringRGB(c);
        }

        /// <summary>
        /// All void tiers share one colour. AssignedAtRuntime uses the green tier colour, while
        /// NoTier and any unlisted tier use the white tier colour.
        /// </summary>
        public static string Hex(ItemTier tier)
        {
            switch (tier)
            {
                case ItemTier.Tier1: return Hex(ColorCatalog.ColorIndex.Tier1Item);
                case ItemTier.Tier2: return Hex(ColorCatalog.ColorIndex.Tier2Item);
                case ItemTier.Tier3: return Hex(ColorCatalog.ColorIndex.Tier3Item);
                case ItemTier.Lunar: return Hex(ColorCatalog.ColorIndex.LunarItem);
                case ItemTier.VoidTier1:
                case ItemTier.VoidTier2:
                case ItemTier.VoidTier3:
                case ItemTier.VoidBoss: return Hex(ColorCatalog.ColorIndex.VoidItem);
                case ItemTier.Boss: return Hex(ColorCatalog.ColorIndex.BossItem);
                case ItemTier.AssignedAtRuntime: return Hex(ColorCatalog.ColorIndex.Tier2Item);
                case ItemTier.FoodTier: return Hex(ColorCatalog.ColorIndex.FoodItem);
                case ItemTier.AlloyedTier: return Hex(ColorCatalog.ColorIndex.AlloyedItem);
                case ItemTier.NoTier: return Hex(ColorCatalog.ColorIndex.Tier1Item);
                default: return Hex(ColorCatalog.ColorIndex.Tier1Item);
            }
        }

        /// <summary>
        /// Example: Colored("Chest", "FF0000") gives "&lt;color=#FF0000&gt;Chest&lt;/color&gt;".
        /// </summary>
        public static string Colored(string text, string hex)
        {
            return "<color=#" + hex + ">" + text + "</color>";
        }

        /// <summary>
        /// Cost-bucket index as a stable byte for array indexing: 0=WhiteItem 1=GreenItem
        /// 2=RedItem 3=BossItem 4=Void. Any other cost type counts as Void when the
        /// object's name contains "Void", otherwise as bucket 0.
        /// </summary>
        public static int CostBucket(CostTypeIndex costType, string gameObjectName)
        {
            switch (costType)
            {
                case CostTypeIndex.WhiteItem: return 0;
                case CostTypeIndex.GreenItem: return 1;
                case CostTypeIndex.RedItem: return 2;
                case CostTypeIndex.BossItem: return 3;
                default:
                    // Contains is case-sensitive, so a name with a lowercase "void" falls into
                    // bucket 0. Any array indexed by this result needs at least five entries.
                    return !string.IsNullOrEmpty(gameObjectName) && gameObjectName.Contains("Void") ? 4 : 0;
            }
        }

        /// <summary>
        /// This reverses CostBucket's indices. Any index outside 0–3, negative ones included, gets
        /// the void colour.
        /// </summary>
        public static string BucketHex(int bucket)
        {
            switch (bucket)
            {
                case 0: return Hex(ColorCatalog.ColorIndex.Tier1Item);
                case 1: return Hex(ColorCatalog.ColorIndex.Tier2Item);
                case 2: return Hex(ColorCatalog.ColorIndex.Tier3Item);
                case 3: return Hex(ColorCatalog.ColorIndex.BossItem);
                default: return Hex(ColorCatalog.ColorIndex.VoidItem);
            }
        }
    }
}
