// The start: does the host's part for the mod. It lays out the game's vanilla prefabs and a client or dedicated
// server, loads the mod as BepInEx does, lets Jotunn raise the vanilla-prefabs event, prints the registered Flare
// Arrow, fires Flare Arrows as a bow does and runs frames at 60 per second until every arrow is gone.
// Options: --dedicated, --wind X,Y,Z, --velocity X,Y,Z (once per arrow).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BepInEx;
using FlareArrow;
using Jotunn.Managers;
using UnityEngine;

var wind = Vector3.zero;
var velocities = new List<Vector3>();
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--wind") wind = Host.Parse(args[i + 1]);
    if (args[i] == "--velocity") velocities.Add(Host.Parse(args[i + 1]));
}
Host.Start(args.Contains("--dedicated"), wind);

ItemDrop item = ZNetScene.instance.GetPrefab(FlareArrowItem.PrefabName).GetComponent<ItemDrop>();
ItemDrop.SharedData shared = item.m_itemData.m_shared;
Recipe recipe = ObjectDB.instance.m_recipes.Find(r => r.m_item == item);
Console.WriteLine($"Item {item.gameObject.name}: {Localization.instance.Localize(shared.m_name)} - {Localization.instance.Localize(shared.m_description)}");
Console.WriteLine($"Recipe: {recipe.m_craftingStation} level {recipe.m_minStationLevel}, {recipe.m_amount} per craft, " +
    string.Join(", ", recipe.m_resources.Select(r => $"{r.Item} {r.Amount}")));
Console.WriteLine($"Projectile: {shared.m_attack.m_attackProjectile.name}, damages pierce {shared.m_damages.m_pierce} fire {shared.m_damages.m_fire}");

float now = 0f;
List<GameObject> arrows = (velocities.Count > 0 ? velocities : new List<Vector3> { new Vector3(10f, 10f, 0f) }).Select(Host.Fire).ToList();
for (int n = 0; n < arrows.Count; n++)
{
    int arrow = n;
    arrows[n].GetComponent<Projectile>().m_onHit += (collider, point, water) => Console.WriteLine($"t={now:F2} arrow {arrow} landed at {point}");
}
var gone = new bool[arrows.Count];
for (int frame = 1; gone.Contains(false); frame++)
{
    Time.Step(1f / 60f);
    now = frame / 60f;
    for (int n = 0; n < arrows.Count; n++)
    {
        GameObject arrow = arrows[n];
        if (gone[n] || arrow != null && frame % 60 != 0) continue;
        if (gone[n] = arrow == null)
        {
            Console.WriteLine($"t={now:F2} arrow {n} destroyed");
            continue;
        }
        Light light = arrow.transform.Find("FlareGlowLight")?.GetComponent<Light>();
        Transform orb = arrow.transform.Find("FlareGlowOrb");
        Console.WriteLine($"t={now:F2} arrow {n}: position {arrow.transform.localPosition} velocity {arrow.GetComponent<Projectile>().GetVelocity()}" +
            $" light {(light == null ? "none" : light.enabled ? $"on {light.intensity:F2} range {light.range}" : "off")}" +
            $" orb {(orb == null ? "none" : orb.gameObject.activeSelf ? "shown" : "hidden")} sparks {arrow.GetComponentInChildren<ParticleSystem>(true).particleCount}");
    }
}

/// <summary>The host's part, shared with the tests.</summary>
public static class Host
{
    /// <summary>Where the bow releases the arrow, above the ground.</summary>
    public static readonly Vector3 Launch = new Vector3(0f, 1.5f, 0f);

    public static Vector3 Parse(string text)
    {
        float[] v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    /// <summary>Lays out the game and loads the mod, then raises the vanilla-prefabs event.</summary>
    public static void Start(bool dedicated, Vector3 wind)
    {
        World(dedicated, wind);
        Chainloader.LoadPlugins(typeof(FlareArrowItem).Assembly);
        PrefabManager.RaiseVanillaPrefabsAvailable();
    }

    public static void World(bool dedicated, Vector3 wind)
    {
        ZNetScene.instance = new ZNetScene();
        ObjectDB.instance = new ObjectDB();
        ZNet.instance = new ZNet(dedicated);
        EnvMan.instance = new EnvMan { m_windForce = wind };
    }

    /// <summary>Fires a Flare Arrow as a bow does.</summary>
    public static GameObject Fire(Vector3 velocity)
    {
        GameObject projectile = ZNetScene.instance.GetPrefab(FlareArrowItem.PrefabName).GetComponent<ItemDrop>().m_itemData.m_shared.m_attack.m_attackProjectile;
        GameObject arrow = UnityEngine.Object.Instantiate(projectile);
        arrow.transform.localPosition = Launch;
        arrow.GetComponent<Projectile>().Setup(velocity);
        return arrow;
    }
}
