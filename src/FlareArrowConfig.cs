/*
 * Holds the flare arrow's tunables as static BepInEx config entries in one "Flare Arrow" section,
 * each marked synced through Jotunn's BindConfig. Every field stays null until Init runs, so Init
 * has to run before any arrow spawns. FlareArrowProjectile reads most values through .Value at the
 * apex or every frame, so an edited value reaches arrows already in flight. The lifetime values
 * are read only when an arrow is created.
 */
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using UnityEngine;

namespace FlareArrow
{
    public static class FlareArrowConfig
    {
        /// <summary>
        /// Multiplies the projectile's own gravity once, on the first frame its vertical velocity
        /// is zero or below. At the default 0.01, a gravity of 10 becomes 0.1.
        /// </summary>
        public static ConfigEntry<float> DropGravityRate = null!;
        /// <summary>
        /// At the apex the horizontal velocity is scaled by one minus this value. At 0.4, a 30 m/s
        /// sideways speed drops to 18 m/s and the vertical speed is kept.
        /// </summary>
        public static ConfigEntry<float> ForwardSpeedArrestFraction = null!;

        /// <summary>
        /// Multiplied by the wind force's magnitude to get the target speed along the wind
        /// direction. A wind magnitude of 1 at the default 15 targets 15 m/s. A value of 0 skips
        /// the wind step.
        /// </summary>
        public static ConfigEntry<float> ProjectileWindInfluence = null!;
        /// <summary>
        /// Each frame closes 1 - e^(-rate * dt) of the remaining gap. At 0.25 with a 0.02 s frame
        /// that is about 0.5 percent, which keeps the response independent of frame rate.
        /// </summary>
        public static ConfigEntry<float> ProjectileWindResponseRate = null!;

        /// <summary>
        /// Counted from spawn, not from the apex. It also raises the projectile's ttl at creation
        /// to at least this plus the fade duration plus one second, which is 63.5 s with the
        /// defaults.
        /// </summary>
        public static ConfigEntry<float> MaxAirborneSeconds = null!;

        /// <summary>
        /// Starting intensity at ignition. During the fade the intensity is interpolated from this
        /// value down to zero.
        /// </summary>
        public static ConfigEntry<float> FlareBrightness = null!;
        /// <summary>
        /// Written to the light's range once, at ignition.
        /// </summary>
        public static ConfigEntry<float> FlareFalloffDistance = null!;
        /// <summary>
        /// Fade progress is elapsed time divided by this, clamped to 1, and the 0.1 floor keeps the
        /// divisor positive. At 2.5, the light is at half brightness 1.25 s in. It also sets the
        /// stay time after a hit to at least this plus 0.5 s.
        /// </summary>
        public static ConfigEntry<float> FlareFadeDurationSeconds = null!;
        /// <summary>
        /// Uniform local scale given to the glow sphere at ignition.
        /// </summary>
        public static ConfigEntry<float> FlareGlowSize = null!;

        /// <summary>
        /// Scales the wind force into the sparks' world-space velocity over lifetime, which is set
        /// on frames after the apex. Its horizontal part can also raise the sideways speed limit.
        /// </summary>
        public static ConfigEntry<float> SparkWindInfluence = null!;
        /// <summary>
        /// Written to the particle system's start lifetime multiplier at ignition.
        /// </summary>
        public static ConfigEntry<float> SparkLifetimeMultiplier = null!;
        /// <summary>
        /// Written to the start size multiplier at ignition, so sparks before the apex keep their
        /// existing size.
        /// </summary>
        public static ConfigEntry<float> SparkSizeMultiplier = null!;
        /// <summary>
        /// Written to the particle gravity modifier and does not touch the arrow's own gravity.
        /// </summary>
        public static ConfigEntry<float> SparkGravityMultiplier = null!;
        /// <summary>
        /// Used as the absolute emission rate, and it also scales the spit bursts: count =
        /// ceil(random 3..9 * clamp01(value / 20)). The default 15 gives 3 to 7 sparks per burst,
        /// and 0 skips the bursts.
        /// </summary>
        public static ConfigEntry<float> SparkEmissionRateMultiplier = null!;
        /// <summary>
        /// Also a floor for the sideways speed limit, which is the larger of this and the
        /// horizontal wind drift, plus 0.5. In calm wind the default gives 8.5.
        /// </summary>
        public static ConfigEntry<float> SparkStartSpeed = null!;
        /// <summary>
        /// Written to the limit-velocity dampen. The vertical limit is set to 1000, so only
        /// sideways speed is held back.
        /// </summary>
        public static ConfigEntry<float> SparkSpeedOverLifetime = null!;

        /// <summary>
        /// Called once from Plugin.Awake. The section and key strings are the names stored in the
        /// config file, so renaming one drops the saved value back to its default.
        /// </summary>
        public static void Init(ConfigFile config)
        {
            DropGravityRate = config.BindConfig(
                "Flare Arrow",
                "Drop Gravity Rate",
                0.01f,
                "Fraction of normal gravity applied after the arrow reaches the apex of its arc. Lower = slower, more dramatic fall. Range 0.01-1.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0.01f, 1.0f)
            );

            ForwardSpeedArrestFraction = config.BindConfig(
                "Flare Arrow",
                "Forward Speed Arrest Fraction",
                0.4f,
                "How much of the arrow's forward (horizontal) speed is removed the instant it ignites at the apex. 0 = no change, 1 = fully stops forward motion.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0.0f, 1.0f)
            );

            ProjectileWindInfluence = config.BindConfig(
                "Flare Arrow",
                "Projectile Wind Influence",
                15f,
                "How much Valheim's world wind pushes the falling arrow itself. 0 = unaffected, 1 = natural wind strength. Wind can never push faster than this (scaled) speed, so crank this high to let strong wind fully overpower a fast throw. " +
                "Applied continuously, so it keeps steering the arrow toward the wind for the whole fall, not just once.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0.0f, 5000f)
            );

            ProjectileWindResponseRate = config.BindConfig(
                "Flare Arrow",
                "Projectile Wind Response Rate",
                0.25f,
                "How quickly the falling arrow's velocity catches up to the current wind target (1/seconds -- higher snaps faster, lower drifts more smoothly). Converges over roughly 1/this-value seconds regardless of how big the correction is.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0.1f, 50.0f)
            );

            MaxAirborneSeconds = config.BindConfig(
                "Flare Arrow",
                "Max Airborne Seconds",
                60f,
                "If the arrow is still flying after this many seconds (e.g. it fell in water or off the map), its light is forced to fade out.",
                synced: true,
                null,
                new AcceptableValueRange<float>(5.0f, 300f)
            );

            FlareBrightness = config.BindConfig(
                "Flare Arrow",
                "Flare Brightness",
                2f,
                "Light intensity of the flare during its fall (no glow on the way up).",
                synced: true,
                null,
                new AcceptableValueRange<float>(0.5f, 10f)
            );

            FlareFalloffDistance = config.BindConfig(
                "Flare Arrow",
                "Flare Falloff Distance",
                500f,
                "How far the flare's light reaches, in meters.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0f, 1000f)
            );

            FlareFadeDurationSeconds = config.BindConfig(
                "Flare Arrow",
                "Flare Fade Duration Seconds",
                2.5f,
                "How many seconds the light and glow orb take to fade out after landing or timing out. Spark particle emission also stops at the same moment, so they always match.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0.1f, 10f)
            );

            FlareGlowSize = config.BindConfig(
                "Flare Arrow",
                "Flare Glow Size",
                1f,
                "Scale of the visible glowing sphere on the arrow during the fall (the point light alone has no visible shape of its own).",
                synced: true,
                null,
                new AcceptableValueRange<float>(0.1f, 20f)
            );

            SparkWindInfluence = config.BindConfig(
                "Flare Arrow",
                "Spark Wind Influence",
                0.6f,
                "How much wind pushes the spark trail, independent of how much it pushes the arrow itself.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0.0f, 5000f)
            );

            SparkLifetimeMultiplier = config.BindConfig(
                "Flare Arrow",
                "Spark Lifetime Multiplier",
                30f,
                "Multiplies how long each spark lives before disappearing. 1 = vanilla flame trail lifetime.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0.1f, 200f)
            );

            SparkSizeMultiplier = config.BindConfig(
                "Flare Arrow",
                "Spark Size Multiplier",
                4f,
                "How big each spark gets once the flare pops at apex. 1 = vanilla flame trail size.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0.5f, 30f)
            );

            SparkGravityMultiplier = config.BindConfig(
                "Flare Arrow",
                "Spark Gravity Multiplier",
                1f,
                "Gravity applied to the spark trail itself, independent of the projectile's own Drop Gravity Rate. " +
                "0 = sparks float/hang, 1 = vanilla flame trail gravity.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0f, 10f)
            );

            SparkEmissionRateMultiplier = config.BindConfig(
                "Flare Arrow",
                "Spark Emission Rate Multiplier",
                15f,
                "How many sparks per second are emitted during the fall (an absolute rate, not a multiplier on vanilla's own — that could be near 0). " +
                "Governs both the continuous trail and the randomized 'spit' bursts, so 0 genuinely stops all new sparks.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0f, 100f)
            );

            SparkStartSpeed = config.BindConfig(
                "Flare Arrow",
                "Spark Start Speed",
                8f,
                "How fast each spark shoots outward when emitted. Vanilla flame trail particles barely move on their own, so this replaces that value entirely rather than scaling it.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0f, 50f)
            );

            SparkSpeedOverLifetime = config.BindConfig(
                "Flare Arrow",
                "Spark Speed Over Lifetime",
                0.5f,
                "How strongly each spark's speed is damped down as it ages (Limit Velocity Over Lifetime's dampen amount). 0 = no slowdown, 1 = strongest slowdown.",
                synced: true,
                null,
                new AcceptableValueRange<float>(0f, 1f)
            );
        }
    }
}
