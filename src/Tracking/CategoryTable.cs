/*
 * Declares the categories the loot and drone panels can show, with a static table of display data
 * for each: a fallback label, a language token, a section group and a colour. PanelText walks
 * Categories.Loot in array order, so the table's order is the order in which rows appear. Rows
 * that share a Section must stay next to each other to form one blank-line group. Colour comes
 * from the game's colour catalog when ColorIdx is set, and from the fixed Hex value otherwise.
 */
using RoR2;
using StageTracker.Util;

namespace StageTracker.Tracking
{
    /// <summary>
    /// Loot lists these values in the same order as they are declared here.
    /// </summary>
    public enum Cat
    {
        SmallChest,
        LargeChest,
        LegendaryChest,
        EquipmentBarrel,
        LunarPod,
        VoidCradle,
        ShrineChance,
        ShrineBlood,
        ShrineCombat,
        ShrineMountain,
        ShrineWoods,
        ShrineOrder,
        GoldShrine,
        Printers,
        Cauldrons,
        Uncategorized
    }

    public enum DroneCat
    {
        GunnerTurret,
        BrokenDrones,
        TripleShop,
        DroneScrapper,
        DroneCombiner
    }

    public static class Categories
    {
        /// <summary>
        /// If a row with a different Section is inserted between two rows of the same Section, that
        /// group gets split by an extra blank line.
        /// </summary>
        public static readonly CategoryDef[] Loot =
        {
            Row(Cat.SmallChest, "Chest", "CHEST1_NAME", "Chests", ColorCatalog.ColorIndex.Tier1Item, null),
            Row(Cat.LargeChest, "Large Chest", "CHEST2_NAME", "Chests", ColorCatalog.ColorIndex.Tier2Item, null),
            Row(Cat.LegendaryChest, "Legendary Chest", "GOLDCHEST_NAME", "Chests", ColorCatalog.ColorIndex.Tier3Item, null),
            Row(Cat.EquipmentBarrel, "Equipment Barrel", "EQUIPMENTBARREL_NAME", "Chests", null, Palette.ChestGold),
            Row(Cat.LunarPod, "Lunar Pod", "LUNAR_CHEST_NAME", "Chests", ColorCatalog.ColorIndex.LunarItem, null),
            Row(Cat.VoidCradle, "Void Cradle", "VOID_CHEST_NAME", "Chests", ColorCatalog.ColorIndex.VoidItem, null),
            Row(Cat.ShrineChance, "Shrine of Chance", "SHRINE_CHANCE_NAME", "Shrines", null, Palette.ShrineYellow),
            Row(Cat.ShrineBlood, "Shrine of Blood", "SHRINE_BLOOD_NAME", "Shrines", null, Palette.ShrineYellow),
            Row(Cat.ShrineCombat, "Shrine of Combat", "SHRINE_COMBAT_NAME", "Shrines", null, Palette.ShrineYellow),
            Row(Cat.ShrineMountain, "Shrine of the Mountain", "SHRINE_BOSS_NAME", "Shrines", null, Palette.ShrineYellow),
            Row(Cat.ShrineWoods, "Shrine of the Woods", "SHRINE_HEALING_NAME", "Shrines", null, Palette.ShrineYellow),
            Row(Cat.ShrineOrder, "Shrine of Order", "SHRINE_RESTACK_NAME", "Shrines", null, Palette.ShrineYellow),
            Row(Cat.GoldShrine, "Altar of Gold", "GOLDSHRINE_NAME", "Shrines", null, Palette.GoldPortal),
            // Drawn apart by PanelText: no section and no colour.
            Row(Cat.Printers, "3D Printer", "DUPLICATOR_NAME", null, null, null),
            Row(Cat.Cauldrons, "Cauldron", "BAZAAR_CAULDRON_NAME", null, null, null),
            Row(Cat.Uncategorized, "Uncategorized", null, null, null, null)
        };

        /// <summary>
        /// Drone rows store only Id, Key and Label; unlike loot rows they have no token, section or
        /// colour.
        /// </summary>
        public static readonly DroneCategoryDef[] Drones =
        {
            Drone(DroneCat.GunnerTurret, "Gunner Turret"),
            Drone(DroneCat.BrokenDrones, "Broken Drones"),
            Drone(DroneCat.TripleShop, "Triple Drone Shop"),
            Drone(DroneCat.DroneScrapper, "Drone Scrapper"),
            Drone(DroneCat.DroneCombiner, "Drone Combiner Station")
        };

        /// <summary>
        /// Key is the enum name, so Cat.SmallChest gives "SmallChest".
        /// </summary>
        private static CategoryDef Row(Cat id, string label, string token, string section, ColorCatalog.ColorIndex? colorIdx, string hex)
        {
            return new CategoryDef { Id = id, Key = id.ToString(), Label = label, Token = token, Section = section, ColorIdx = colorIdx, Hex = hex };
        }

        private static DroneCategoryDef Drone(DroneCat id, string label)
        {
            return new DroneCategoryDef { Id = id, Key = id.ToString(), Label = label };
        }
    }

    public sealed class CategoryDef
    {
        public Cat Id;
        public string Key;
        public string Label;                 // vanilla token wins via Util.Lang
        /// <summary>
        /// Token may be null, as it is for Uncategorized; Lang.TryGet then returns null and Label
        /// is shown.
        /// </summary>
        public string Token;
        public string Section;               // blank-line group
        /// <summary>
        /// ColorIdx is nullable so a row can skip the catalog and use Hex instead.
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
