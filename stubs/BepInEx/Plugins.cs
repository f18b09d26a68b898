// Stand-in for BepInEx's plugin side: the plugin attributes, BaseUnityPlugin with its own config file, and the
// loader of the host's part, which adds each [BepInPlugin] class of an assembly to one GameObject.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID)
        {
            this.DependencyGUID = DependencyGUID;
        }

        public string DependencyGUID { get; }
    }

    public static class Paths
    {
        /// <summary>The folder of the plugins' config files: BepInEx/config under the working folder.</summary>
        public static string ConfigPath = Path.Combine("BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
        }

        public ConfigFile Config { get; }
    }

    public static class Chainloader
    {
        public static GameObject LoadPlugins(Assembly assembly)
        {
            var manager = new GameObject("BepInEx_Manager");
            foreach (Type type in assembly.GetTypes())
            {
                if (type.GetCustomAttribute<BepInPlugin>() != null)
                {
                    manager.AddComponent(type);
                }
            }
            return manager;
        }
    }
}
