using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace FlareArrow
{
    public static class FlareArrowItem
    {
        public const string PrefabName = "FlareArrow";
        // Cloning the real ArrowFire shaft gives a working first/third-person model.
        public const string BasePrefabName = "ArrowFire";

        // A brand-new projectile prefab cloned from the vanilla bow_projectile_fire
        // rather than mutating the vanilla one in place, so the original stays untouched.
        public const string ProjectilePrefabName = "FlareArrowProjectile";
        public const string BaseProjectilePrefabName = "bow_projectile_fire";

        public static CustomItem CustomItem { get; private set; } = null!;
        public static GameObject ProjectilePrefab { get; private set; } = null!;

        public static void Register()
        {
            // The handler unsubscribes itself after its first run, so the prefab and item are
            // created only once even if the event fires again.
            PrefabManager.OnVanillaPrefabsAvailable += AddFlareArrow;
        }

        private static void AddFlareArrow()
        {
            ProjectilePrefab = PrefabManager.Instance.CreateClonedPrefab(
                ProjectilePrefabName,
                BaseProjectilePrefabName
            );
            PrefabManager.Instance.AddPrefab(new CustomPrefab(ProjectilePrefab, false));
            // The component is added to the registered prefab, so every spawned copy runs the
            // flare behaviour.
            ProjectilePrefab.AddComponent<FlareArrowProjectile>();

            var config = new ItemConfig
            {
                Name = "$item_flarearrow",
                Description = "$item_flarearrow_desc",
                CraftingStation = CraftingStations.Workbench,
                MinStationLevel = 2,
                Amount = 20
            };
            config.AddRequirement("Wood", 8);
            config.AddRequirement("Resin", 8);
            config.AddRequirement("Feathers", 2);
            config.AddRequirement("GreydwarfEye", 5);

            // Jotunn clones the "ArrowFire" shaft prefab under the new name "FlareArrow",
            // so the icon, model, and ammo type resolve against a valid item definition.
            CustomItem = new CustomItem(PrefabName, BasePrefabName, config);
            ItemManager.Instance.AddItem(CustomItem);

            // Wires the new item definition to its own projectile prefab, so no other
            // item's weapon is repointed.
            CustomItem.ItemDrop.m_itemData.m_shared.m_attack.m_attackProjectile = ProjectilePrefab;
            // These override the damage values copied from the cloned fire arrow.
            CustomItem.ItemDrop.m_itemData.m_shared.m_damages.m_pierce = 1f;
            CustomItem.ItemDrop.m_itemData.m_shared.m_damages.m_fire = 28f;
            Jotunn.Logger.LogInfo($"FlareArrowItem: attackProjectile wired to {ProjectilePrefab.name}");

            // Unsubscribed last, so a failure above leaves the handler attached for a later retry.
            PrefabManager.OnVanillaPrefabsAvailable -= AddFlareArrow;
        }
    }
}
