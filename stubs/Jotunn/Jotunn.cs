// Stand-in for the Jotunn library: its GUID, logger, config binding, localization, prefab and item managers and the
// entities and configs they take. The game server's syncing of config entries is not rebuilt.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }

    public static class Logger
    {
        public static void LogInfo(object data) => Console.WriteLine($"[Info   : Jotunn] {data}");

        public static void LogError(object data) => Console.WriteLine($"[Error  : Jotunn] {data}");
    }
}

namespace Jotunn.Extensions
{
    public static class ConfigFileExtensions
    {
        /// <summary>Binds the entry with its range; the synced flag and order are kept in its description's tags.</summary>
        public static ConfigEntry<T> BindConfig<T>(this ConfigFile config, string section, string key, T defaultValue, string description,
            bool synced = true, int? order = null, AcceptableValueBase acceptableValues = null) =>
            config.Bind(section, key, defaultValue,
                new ConfigDescription(description, acceptableValues, new ConfigurationManagerAttributes { IsAdminOnly = synced, Order = order }));
    }
}

namespace Jotunn.Configs
{
    public class ConfigurationManagerAttributes
    {
        public bool IsAdminOnly;
        public int? Order;
    }

    public static class CraftingStations
    {
        public const string Workbench = "piece_workbench";
    }

    public class ItemConfig
    {
        public string Name;
        public string Description;
        public string CraftingStation;
        public int MinStationLevel = 1;
        public int Amount = 1;
        public readonly List<(string Item, int Amount)> Requirements = new List<(string Item, int Amount)>();

        public void AddRequirement(string item, int amount) => Requirements.Add((item, amount));
    }
}

namespace Jotunn.Entities
{
    public class CustomLocalization
    {
        /// <summary>Hands the language's tokens to the game's localization.</summary>
        public void AddTranslation(string language, Dictionary<string, string> tokens)
        {
            foreach (KeyValuePair<string, string> token in tokens)
            {
                Localization.instance.AddWord(language, token.Key, token.Value);
            }
        }
    }

    public class CustomPrefab
    {
        public CustomPrefab(GameObject prefab, bool fixReference)
        {
            Prefab = prefab;
            FixReference = fixReference;
        }

        public GameObject Prefab { get; }
        public bool FixReference { get; }
    }

    public class CustomItem
    {
        /// <summary>Clones the vanilla item under the new name, writes the config's name and description into its
        /// shared data and keeps the recipe.</summary>
        public CustomItem(string name, string basePrefabName, ItemConfig itemConfig)
        {
            ItemPrefab = Managers.PrefabManager.Instance.CreateClonedPrefab(name, basePrefabName);
            ItemDrop = ItemPrefab.GetComponent<ItemDrop>();
            ItemDrop.m_itemData.m_shared.m_name = itemConfig.Name;
            ItemDrop.m_itemData.m_shared.m_description = itemConfig.Description;
            Recipe = new Recipe
            {
                m_item = ItemDrop,
                m_craftingStation = itemConfig.CraftingStation,
                m_minStationLevel = itemConfig.MinStationLevel,
                m_amount = itemConfig.Amount,
                m_resources = itemConfig.Requirements,
            };
        }

        public GameObject ItemPrefab { get; }
        public ItemDrop ItemDrop { get; }
        public Recipe Recipe { get; }
    }
}

namespace Jotunn.Managers
{
    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();

        private readonly CustomLocalization localization = new CustomLocalization();

        public CustomLocalization GetLocalization() => localization;
    }

    public class PrefabManager
    {
        public static PrefabManager Instance { get; } = new PrefabManager();

        /// <summary>Raised by the host once the vanilla prefabs are loaded.</summary>
        public static event Action OnVanillaPrefabsAvailable;

        /// <summary>The host's part: runs each handler; one that throws is logged and stays subscribed.</summary>
        public static void RaiseVanillaPrefabsAvailable()
        {
            foreach (Action handler in OnVanillaPrefabsAvailable?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Logger.LogError($"{handler.Method.Name} failed: {e.Message}");
                }
            }
        }

        /// <summary>A copy of the named vanilla prefab under the new name, kept as an inactive prefab.</summary>
        public GameObject CreateClonedPrefab(string name, string baseName)
        {
            GameObject original = ZNetScene.instance.GetPrefab(baseName) ?? throw new InvalidOperationException($"No vanilla prefab named {baseName}");
            GameObject clone = UnityEngine.Object.Instantiate(original, ZNetScene.instance.m_prefabRoot);
            clone.name = name;
            return clone;
        }

        public void AddPrefab(CustomPrefab customPrefab) => ZNetScene.instance.AddPrefab(customPrefab.Prefab);
    }

    public class ItemManager
    {
        public static ItemManager Instance { get; } = new ItemManager();

        public void AddItem(CustomItem customItem)
        {
            ZNetScene.instance.AddPrefab(customItem.ItemPrefab);
            ObjectDB.instance.m_recipes.Add(customItem.Recipe);
        }
    }
}
