/*
 * Turns scan results into the rich-text strings for the two panels. Every row has the same shape:
 * a "> " prefix and a colon in the cStack style around a coloured label, then a count that is
 * either the total alone or available/total. BuildLoot walks Categories.Loot in order and puts a
 * blank line between sections. It then appends the printer and cauldron lines (one count per cost
 * bucket), the enemy and invitation counts, and a stage-name footer. BuildDrones writes its drone
 * rows in a fixed order, and each row in both panels depends on its ModConfig switch.
 */
using System.Text;
using StageTracker.Config;
using StageTracker.Tracking;
using StageTracker.Util;

namespace StageTracker.UI
{
    public static class PanelText
    {
        /// <summary>
        /// These are TextMeshPro style tags, whose names are looked up in the game's style sheet.
        /// </summary>
        private const string Stack = "<style=cStack>";
        private const string Sub = "<style=cSub>";
        private const string Close = "</style>";
        /// <summary>
        /// This separator goes between bucket counts and between the two enemy counts, e.g. "2/3 ·
        /// 0/1".
        /// </summary>
        private const string Separator = "<style=cStack> · </style>";

        public static string BuildLoot(LootData data, ModConfig config)
        {
            StringBuilder sb = new StringBuilder(1024);

            string lastSection = null;
            for (int i = 0; i < Categories.Loot.Length; i++)
            {
                CategoryDef def = Categories.Loot[i];
                // Each unknown entry with a positive total gets its own gray line with a blank
                // line before it. These entries are never summed and take no part in section
                // grouping.
                if (def.Id == Cat.Uncategorized)
                {
                    // Individual rows, not summed into one bucket.
                    if (config.TrackUncategorized.Value)
                    {
                        for (int u = 0; u < data.Unknown.Count; u++)
                        {
                            (string Name, int Available, int Total) unknown = data.Unknown[u];
                            if (unknown.Total <= 0)
                            {
                                continue;
                            }
                            sb.Append('\n');
                            sb.Append(FormatLine(unknown.Name, Palette.Gray, unknown.Available, unknown.Total, config.ShowUsedOverTotal.Value)).Append('\n');
                        }
                    }
                    continue;
                }
                // A row is skipped when it is disabled, missing from Counts, or has no positive
                // total. In each of these cases lastSection stays unchanged, so a section with
                // nothing to show adds no blank line.
                if (!config.Enabled(def.Id))
                {
                    continue;
                }
                if (!data.Counts.TryGetValue(def.Id, out (int Available, int Total) counts))
                {
                    continue;
                }
                if (counts.Total <= 0)
                {
                    continue;
                }

                // A blank line goes only between sections, never before the first one: Chests
                // rows, then "\n", then Shrines rows. A null Section counts as a group of its own,
                // so a shown row without a section also starts a new group.
                if (def.Section != lastSection)
                {
                    if (lastSection != null)
                    {
                        sb.Append('\n');
                    }
                    lastSection = def.Section;
                }

                // The localized name is used when the token resolves; otherwise the fixed label is
                // used.
                string label = Lang.TryGet(def.Token) ?? def.Label;
                string labelHex = def.ColorIdx.HasValue ? Palette.Hex(def.ColorIdx.Value) : def.Hex;
                sb.Append(FormatLine(label, labelHex, counts.Available, counts.Total, config.ShowUsedOverTotal.Value)).Append('\n');

                // Example: 2 of 3 shrines left with 5 purchases left gives "> Shrine of Chance:
                // 2/3 (5)", with "(5)" in shrine yellow.
                if (def.Id == Cat.ShrineChance && data.ChancePurchasesLeft > 0)
                {
                    // Drop the newline just written so the count sits inline.
                    sb.Length -= 1;
                    sb.Append(' ').Append(Palette.Colored($"({data.ChancePurchasesLeft})", Palette.ShrineYellow)).Append('\n');
                }
            }

            // Printers and cauldrons each get one line here, with a count for each cost bucket.
            // The printer label is localized, while the cauldron label is fixed text.
            AppendTierLine(sb, data.PrinterAvailable, data.PrinterTotal, Lang.TryGet("DUPLICATOR_NAME") ?? "3D Printer", config.Enabled(Cat.Printers), config.ShowUsedOverTotal.Value);
            AppendTierLine(sb, data.CauldronAvailable, data.CauldronTotal, "Cauldron", config.Enabled(Cat.Cauldrons), config.ShowUsedOverTotal.Value);

            // The enemy line appears only when at least one of the two counts is positive. With
            // both counts, e.g. 12 monsters and 3 void enemies, it reads "> Enemies: 12 · 3", with
            // the second number in the void colour.
            if (config.ShowEnemies.Value)
            {
                if (data.MonsterEnemies > 0 || data.VoidEnemies > 0)
                {
                    sb.Append('\n');
                    sb.Append($"{Stack}> </style>{Palette.Colored("Enemies", Palette.EnemyRed)}{Stack}: </style>");
                    bool appended = false;
                    if (data.MonsterEnemies > 0)
                    {
                        sb.Append(Palette.Colored(data.MonsterEnemies.ToString(), Palette.EnemyRed));
                        appended = true;
                    }
                    if (data.VoidEnemies > 0)
                    {
                        if (appended)
                        {
                            sb.Append(Separator);
                        }
                        sb.Append(Palette.Colored(data.VoidEnemies.ToString(), Palette.Hex(RoR2.ColorCatalog.ColorIndex.VoidItem)));
                    }
                    sb.Append('\n');
                }
            }

            // No blank line comes before this row, so it sits directly under the enemy line when
            // both are shown.
            if (config.ShowInvitations.Value && data.Invitations > 0)
            {
                sb.Append($"{Stack}> </style>{Palette.Colored("Invitations", Palette.ShrineYellow)}{Stack}: </style>{Palette.Colored(data.Invitations.ToString(), Palette.ShrineYellow)}\n");
            }

            // The footer has a blank line before it and no newline after it.
            if (config.ShowStageName.Value && !string.IsNullOrEmpty(data.StageName))
            {
                sb.Append('\n');
                sb.Append($"{Stack}-- {data.StageName} --{Close}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// The drone rows come in a fixed order: the gunner turret, the broken-drone groups in scan
        /// order, the triple shop after a blank line, then one blank line followed by the scrapper
        /// and combiner lines.
        /// </summary>
        public static string BuildDrones(DroneData data, ModConfig config)
        {
            StringBuilder sb = new StringBuilder(512);

            if (config.Enabled(DroneCat.GunnerTurret) && data.TurretTotal > 0)
            {
                sb.Append(FormatLine("Gunner Turret", Palette.Hex(RoR2.ColorCatalog.ColorIndex.Tier1Item), data.TurretAvailable, data.TurretTotal, config.ShowUsedOverTotal.Value)).Append('\n');
            }

            if (config.Enabled(DroneCat.BrokenDrones))
            {
                foreach (DroneData.BrokenGroup group in data.Broken)
                {
                    if (group.Total <= 0)
                    {
                        continue;
                    }
                    sb.Append(FormatLine(group.Label, group.ColorHex, group.Available, group.Total, config.ShowUsedOverTotal.Value)).Append('\n');
                }
            }

            if (config.Enabled(DroneCat.TripleShop) && data.TripleShopTotal > 0)
            {
                sb.Append('\n');
                sb.Append(FormatLine("Triple Drone Shop", Palette.Hex(RoR2.ColorCatalog.ColorIndex.DroneTierGreen), data.TripleShopAvailable, data.TripleShopTotal, config.ShowUsedOverTotal.Value)).Append('\n');
            }

            // These presence rows are written even when the station is absent; they then show a
            // dimmed "×" instead of "@".
            if (config.Enabled(DroneCat.DroneScrapper) || config.Enabled(DroneCat.DroneCombiner))
            {
                sb.Append('\n');
                if (config.Enabled(DroneCat.DroneScrapper))
                {
                    AppendPresence(sb, "Drone Scrapper", data.DroneScrapperPresent);
                }
                if (config.Enabled(DroneCat.DroneCombiner))
                {
                    AppendPresence(sb, "Drone Combiner Station", data.DroneCombinerPresent);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes one label followed by a count for each bucket with a positive total, coloured by
        /// Palette.BucketHex. The available array needs at least as many entries as total. Example:
        /// available {2,0,0,0,0} and total {3,1,0,0,0} give "2/3 · 0/1". A full bucket shows just
        /// its total unless alwaysUsedOverTotal is set, and unlike in FormatLine a zero is not
        /// dimmed here.
        /// </summary>
        private static void AppendTierLine(StringBuilder sb, int[] available, int[] total, string label, bool enabled, bool alwaysUsedOverTotal)
        {
            if (!enabled)
            {
                return;
            }

            bool any = false;
            for (int i = 0; i < total.Length; i++)
            {
                if (total[i] > 0)
                {
                    any = true;
                    break;
                }
            }
            if (!any)
            {
                return;
            }

            sb.Append('\n');
            sb.Append($"{Stack}> </style>{Palette.Colored(label, Palette.Gray)}{Stack}: </style>");

            bool first = true;
            for (int bucket = 0; bucket < total.Length; bucket++)
            {
                if (total[bucket] <= 0)
                {
                    continue;
                }
                if (!first)
                {
                    sb.Append(Separator);
                }
                first = false;
                string hex = Palette.BucketHex(bucket);
                sb.Append(available[bucket] == total[bucket] && !alwaysUsedOverTotal
                    ? Palette.Colored(total[bucket].ToString(), hex)
                    : Palette.Colored($"{available[bucket]}/{total[bucket]}", hex));
            }
            sb.Append('\n');
        }

        private static void AppendPresence(StringBuilder sb, string label, bool present)
        {
            sb.Append($"{Stack}> </style>{Palette.Colored(label, Palette.Gray)}{Stack}: </style>");
            sb.Append(present ? Palette.Colored("@", Palette.Hex(RoR2.ColorCatalog.ColorIndex.DroneTierYellow)) : $"{Sub}×</style>");
            sb.Append('\n');
        }

        /// <summary>
        /// There are three count forms. When all are available and the full form is not forced, 3
        /// of 3 gives "3". When none are available, the result is a dimmed "0" followed by "/3".
        /// Otherwise 2 of 5 gives "2" followed by "/5" in the cStack style. With
        /// alwaysUsedOverTotal set, 3 of 3 becomes "3/3".
        /// </summary>
        private static string FormatLine(string label, string colorHex, int available, int total, bool alwaysUsedOverTotal)
        {
            // One shared shape: "<stack>> </style><color>Label</color><stack>: </style>"
            StringBuilder sb = new StringBuilder(64);
            sb.Append($"{Stack}> </style>{Palette.Colored(label, colorHex)}{Stack}: </style>");
            if (available == total && !alwaysUsedOverTotal)
            {
                sb.Append(total);
            }
            else if (available == 0)
            {
                sb.Append($"{Sub}0</style>{Stack}/" + total + Close);
            }
            else
            {
                sb.Append(available).Append($"{Stack}/" + total + Close);
            }
            return sb.ToString();
        }
    }
}
