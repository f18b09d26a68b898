// Stand-in for Valheim's game side: the network and environment state the host sets, the prefab and recipe
// registries, the localization, and the game's content in plain form: the two vanilla prefabs the mod clones.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class ZNet
{
    public static ZNet instance;

    private readonly bool dedicated;

    public ZNet(bool dedicated)
    {
        this.dedicated = dedicated;
    }

    public bool IsDedicated() => dedicated;
}

public class EnvMan
{
    public static EnvMan instance;

    public Vector3 m_windForce;

    public Vector3 GetWindForce() => m_windForce;
}

public class Attack
{
    public GameObject m_attackProjectile;
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
    }

    public class SharedData
    {
        public string m_name;
        public string m_description;
        public Attack m_attack = new Attack();
        /// <summary>
        /// Valheim types this as HitData.DamageTypes with many more damage kinds; this stub keeps
        /// only pierce and fire.
        /// </summary>
        public DamageTypes m_damages;
    }

    public struct DamageTypes
    {
        public float m_pierce;
        public float m_fire;
    }
}

public class Recipe
{
    public ItemDrop m_item;
    /// <summary>
    /// A station name string here, where Valheim's Recipe holds a CraftingStation reference.
    /// </summary>
    public string m_craftingStation;
    public int m_minStationLevel;
    public int m_amount;
    /// <summary>
    /// Name and amount pairs in this stub; Valheim's Recipe holds an array of Piece.Requirement
    /// entries, each naming an ItemDrop.
    /// </summary>
    public List<(string Item, int Amount)> m_resources;
}

public class ObjectDB
{
    public static ObjectDB instance;

    public readonly List<Recipe> m_recipes = new List<Recipe>();
}

/// <summary>Drives its light every frame.</summary>
public class LightFlicker : MonoBehaviour
{
    public float m_baseIntensity = 1.5f;

    private void Update() => GetComponent<Light>().intensity = m_baseIntensity * Random.Range(0.8f, 1.2f);
}

/// <summary>The game's prefabs by name, kept inactive under one root.</summary>
public class ZNetScene
{
    public static ZNetScene instance;

    public readonly Transform m_prefabRoot = new GameObject("_Prefabs").transform;
    public readonly Dictionary<string, GameObject> m_namedPrefabs = new Dictionary<string, GameObject>();

    /// <summary>Lays out the vanilla fire arrow and its projectile.</summary>
    public ZNetScene()
    {
        m_prefabRoot.gameObject.SetActive(false);
        GameObject projectile = Add("bow_projectile_fire");
        Projectile flight = projectile.AddComponent<Projectile>();
        flight.m_gravity = 5f;
        flight.m_drag = 0.1f;
        flight.m_ttl = 10f;
        flight.m_stayAfterHitStatic = true;
        GameObject light = Add("Point light", projectile.transform);
        Light glow = light.AddComponent<Light>();
        glow.type = LightType.Point;
        glow.color = new Color(1f, 0.6f, 0.3f);
        glow.range = 4f;
        light.AddComponent<LightFlicker>();
        Add("flame trail", projectile.transform).AddComponent<ParticleSystem>().emission.rateOverTime = new ParticleSystem.MinMaxCurve(20f);

        ItemDrop arrow = Add("ArrowFire").AddComponent<ItemDrop>();
        arrow.m_itemData.m_shared.m_name = "$item_arrow_fire";
        arrow.m_itemData.m_shared.m_description = "$item_arrow_fire_description";
        arrow.m_itemData.m_shared.m_attack.m_attackProjectile = projectile;
        arrow.m_itemData.m_shared.m_damages = new ItemDrop.DamageTypes { m_pierce = 26f, m_fire = 11f };
    }

    public GameObject GetPrefab(string name) => m_namedPrefabs.TryGetValue(name, out GameObject prefab) ? prefab : null;

    public void AddPrefab(GameObject prefab)
    {
        prefab.transform.SetParent(m_prefabRoot);
        m_namedPrefabs[prefab.name] = prefab;
    }

    private GameObject Add(string name, Transform parent = null)
    {
        var prefab = new GameObject(name);
        if (parent == null)
        {
            AddPrefab(prefab);
        }
        else
        {
            prefab.transform.SetParent(parent);
        }
        return prefab;
    }
}

/// <summary>The game's words per language; Localize replaces each $token with the selected language's word.</summary>
public class Localization
{
    public static Localization instance = new Localization();

    private readonly Dictionary<string, Dictionary<string, string>> words = new Dictionary<string, Dictionary<string, string>>();

    public string m_language = "English";

    public void AddWord(string language, string key, string value)
    {
        if (!words.ContainsKey(language))
        {
            words[language] = new Dictionary<string, string>();
        }
        words[language][key] = value;
    }

    public string Localize(string text) => Regex.Replace(text, @"\$(\w+)", m =>
        words.TryGetValue(m_language, out var selected) && selected.TryGetValue(m.Groups[1].Value, out string word) ? word : m.Value);
}
