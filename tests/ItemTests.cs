/*
 * Checks the Flare Arrow item that the mod registers on the vanilla-prefabs event: a prefab with
 * its own projectile, one recipe, and the vanilla fire arrow left as the stub scene built it. The
 * second test hides the vanilla fire projectile to check that a failing handler is logged and runs
 * again on the next raise, and only once after it succeeds.
 */
using BepInEx;
using Jotunn.Configs;
using Jotunn.Managers;
using UnityEngine;
using Xunit;

namespace FlareArrow.Tests
{
    public class ItemTests
    {
        [Fact]
        public void VanillaPrefabsEventAddsTheFlareArrowOnceAndLeavesTheFireArrowAlone()
        {
            Run.Start();

            ItemDrop item = ZNetScene.instance.GetPrefab("FlareArrow").GetComponent<ItemDrop>();
            ItemDrop.SharedData shared = item.m_itemData.m_shared;
            Assert.Equal("$item_flarearrow", shared.m_name);
            Assert.Equal("$item_flarearrow_desc", shared.m_description);
            Recipe recipe = Assert.Single(ObjectDB.instance.m_recipes);
            Assert.Same(item, recipe.m_item);
            Assert.Equal((CraftingStations.Workbench, 2, 20), (recipe.m_craftingStation, recipe.m_minStationLevel, recipe.m_amount));
            Assert.Equal(new[] { ("Wood", 8), ("Resin", 8), ("Feathers", 2), ("GreydwarfEye", 5) }, recipe.m_resources);
            // The projectile is a separate registered prefab, kept inactive like the other prefabs
            // of ZNetScene.
            GameObject projectile = shared.m_attack.m_attackProjectile;
            Assert.Same(ZNetScene.instance.GetPrefab("FlareArrowProjectile"), projectile);
            Assert.NotNull(projectile.GetComponent<FlareArrowProjectile>());
            Assert.False(projectile.activeInHierarchy);
            Assert.Equal((1f, 28f), (shared.m_damages.m_pierce, shared.m_damages.m_fire));

            // The vanilla arrow keeps its name, projectile and 26 pierce / 11 fire damage, so the
            // flare arrow's 1 pierce and 28 fire were set on copies.
            ItemDrop.SharedData vanilla = ZNetScene.instance.GetPrefab("ArrowFire").GetComponent<ItemDrop>().m_itemData.m_shared;
            Assert.Equal("$item_arrow_fire", vanilla.m_name);
            Assert.Same(ZNetScene.instance.GetPrefab("bow_projectile_fire"), vanilla.m_attack.m_attackProjectile);
            Assert.Null(vanilla.m_attack.m_attackProjectile.GetComponent<FlareArrowProjectile>());
            Assert.Equal((26f, 11f), (vanilla.m_damages.m_pierce, vanilla.m_damages.m_fire));

            PrefabManager.RaiseVanillaPrefabsAvailable();
            Assert.Single(ObjectDB.instance.m_recipes);
        }

        [Fact]
        public void AHandlerThatFailsIsLoggedAndRetriedOnTheNextRaise()
        {
            Run.Start();
            // A new world, where the vanilla projectile is not loaded yet.
            Host.World(false, Vector3.zero);
            // Held aside and unregistered before the plugins load again, so their handler finds no
            // bow_projectile_fire.
            GameObject fireProjectile = ZNetScene.instance.GetPrefab("bow_projectile_fire");
            ZNetScene.instance.m_namedPrefabs.Remove("bow_projectile_fire");
            Chainloader.LoadPlugins(typeof(FlareArrowItem).Assembly);

            string log = Run.Log(PrefabManager.RaiseVanillaPrefabsAvailable);
            Assert.Contains("[Error", log);
            Assert.Contains("bow_projectile_fire", log);
            Assert.Null(ZNetScene.instance.GetPrefab("FlareArrow"));
            // The failed handler leaves neither item nor recipe behind in the new world.
            Assert.Empty(ObjectDB.instance.m_recipes);

            // Put back under its name; the first of the next two raises must succeed and the
            // second add nothing.
            ZNetScene.instance.m_namedPrefabs["bow_projectile_fire"] = fireProjectile;
            PrefabManager.RaiseVanillaPrefabsAvailable();
            PrefabManager.RaiseVanillaPrefabsAvailable();
            Assert.NotNull(ZNetScene.instance.GetPrefab("FlareArrow"));
            Assert.Single(ObjectDB.instance.m_recipes);
        }
    }
}
