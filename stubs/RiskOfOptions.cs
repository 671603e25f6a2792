// Stand-in for RiskOfOptions, the in-game options menu library: it keeps, per mod GUID, the description and
// the options a mod gives it, for the host's options menu. It draws no menu.
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.Options;

namespace RiskOfOptions
{
    public static class ModSettingsManager
    {
        public static readonly Dictionary<string, string> descriptions = new Dictionary<string, string>();
        public static readonly Dictionary<string, List<BaseOption>> options = new Dictionary<string, List<BaseOption>>();

        public static void SetModDescription(string description, string modGuid, string modName)
        {
            descriptions[modGuid] = description;
        }

        public static void AddOption(BaseOption option, string modGuid, string modName)
        {
            if (!options.TryGetValue(modGuid, out List<BaseOption> list))
            {
                list = new List<BaseOption>();
                options[modGuid] = list;
            }
            list.Add(option);
        }
    }
}

namespace RiskOfOptions.Options
{
    public abstract class BaseOption
    {
        public ConfigEntryBase entry;
    }

    public sealed class CheckBoxOption : BaseOption
    {
        public CheckBoxOption(ConfigEntry<bool> entry)
        {
            this.entry = entry;
        }
    }

    public sealed class ChoiceOption : BaseOption
    {
        public ChoiceOption(ConfigEntryBase entry)
        {
            this.entry = entry;
        }
    }
}
