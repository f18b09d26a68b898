/*
 * Loads through BepInEx after Jotunn, since it uses Jotunn's managers. On load it adds English
 * names for the item tokens, binds the config and then registers the item.
 */
using BepInEx;
using Jotunn.Managers;

namespace FlareArrow
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    internal class Plugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.flarearrow.mod";
        public const string PluginName = "FlareArrow";
        public const string PluginVersion = "0.1.0";

        private void Awake()
        {
            Jotunn.Logger.LogInfo("FlareArrow plugin loaded");
            LocalizationManager.Instance.GetLocalization().AddTranslation("English", new System.Collections.Generic.Dictionary<string, string>
            {
                { "item_flarearrow", "Flare Arrow" },
                { "item_flarearrow_desc", "Rises fast, then falls slowly while glowing brightly. Lights up dark areas." }
            });
            // Config binds before the item is registered, because the projectile reads these
            // entries as soon as an arrow spawns.
            FlareArrowConfig.Init(Config);
            FlareArrowItem.Register();
        }
    }
}
