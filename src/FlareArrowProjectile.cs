using System.Reflection;
using UnityEngine;

namespace FlareArrow
{
    public class FlareArrowProjectile : MonoBehaviour
    {
        /// <summary>
        /// Reads Projectile's private velocity by reflection. If the field isn't found this is
        /// null, and every velocity write is skipped while gravity and light still change.
        /// </summary>
        private static readonly FieldInfo? VelocityField =
            typeof(Projectile).GetField("m_vel", BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");
        private static readonly Color GlowColor = new(1f, 0.55f, 0.15f);
        private const float FlareGlowBrightness = 1f;

        private Projectile _projectile = null!;
        private Light _light = null!;
        private ParticleSystem _particleSystem = null!;
        private GameObject _glowOrb = null!;
        private Renderer _glowOrbRenderer = null!;
        private Material? _glowMaterial;
        private bool _glowOrbHasEmission;
        private float _originalGravity;
        private bool _hasReachedApex;
        private bool _isFading;
        private float _airborneTime;
        private float _fadeElapsed;
        private bool _isDedicatedServer;
        private float _nextSpitTime;
        private float _nextDiagLogTime;

        private void Awake()
        {
            _projectile = GetComponent<Projectile>();
            if (_projectile == null)
            {
                Jotunn.Logger.LogError("FlareArrowProjectile: no Projectile component found on this GameObject — flight/light behavior disabled.");
                enabled = false;
                return;
            }

            // Saved before any scaling, so the apex multiplier always applies to the unscaled base
            // gravity.
            _originalGravity = _projectile.m_gravity;
            _projectile.m_onHit += OnProjectileHit;
            Jotunn.Logger.LogInfo("FlareArrowProjectile.Awake — custom projectile prefab spawned");

            // Extends vanilla's own lifetime so the arrow keeps existing long enough
            // for the whole airborne time plus the light fade.
            _projectile.m_ttl = Mathf.Max(_projectile.m_ttl, FlareArrowConfig.MaxAirborneSeconds.Value + FlareArrowConfig.FlareFadeDurationSeconds.Value + 1f);
            // For example, 2.5 + 0.5 = 3 s keeps a stuck arrow alive through the whole fade.
            _projectile.m_stayTTL = Mathf.Max(_projectile.m_stayTTL, FlareArrowConfig.FlareFadeDurationSeconds.Value + 0.5f);

            Jotunn.Logger.LogInfo($"FlareArrowProjectile: ttl={_projectile.m_ttl} stayTTL={_projectile.m_stayTTL} stayAfterHitStatic={_projectile.m_stayAfterHitStatic}");

            // A dedicated server gets no light, orb or particles, so _light stays null. Every
            // later light access is guarded by _isDedicatedServer, while the gravity and wind
            // changes still run there.
            if (ZNet.instance != null && ZNet.instance.IsDedicated())
            {
                _isDedicatedServer = true;
                return;
            }

            // An existing light in the cloned hierarchy is switched off together with
            // its sibling behaviours, and a clean copy of it becomes the flare light.
            Light existingLight = GetComponentInChildren<Light>(true);
            if (existingLight != null)
            {
                existingLight.enabled = false;
                foreach (Behaviour behaviour in existingLight.GetComponents<Behaviour>())
                {
                    if (behaviour != existingLight)
                    {
                        behaviour.enabled = false;
                    }
                }

                // Instantiate copies every component, so the loop below strips everything except
                // the Light. The copy then does not inherit the behaviours just disabled on the
                // original.
                GameObject lightObject = Instantiate(existingLight.gameObject, existingLight.transform.parent);
                lightObject.name = "FlareGlowLight";
                lightObject.transform.localPosition = existingLight.transform.localPosition;
                lightObject.transform.localRotation = existingLight.transform.localRotation;
                lightObject.transform.localScale = existingLight.transform.localScale;
                lightObject.SetActive(true);
                _light = lightObject.GetComponent<Light>();
                foreach (Behaviour behaviour in lightObject.GetComponents<Behaviour>())
                {
                    if (behaviour != _light)
                    {
                        Destroy(behaviour);
                    }
                }
                _light.color = GlowColor;
            }
            else
            {
                _light = gameObject.AddComponent<Light>();
                _light.type = LightType.Point;
                _light.color = GlowColor;
            }
            // The light stays off during the climb and turns on only at apex.
            _light.enabled = false;
            _particleSystem = GetComponentInChildren<ParticleSystem>(true);

            // A plain Unity point light emits from a single coordinate with no visible
            // shape at all — a small glowing sphere gives it an actual presence
            // in the air during the fall, created once here and just shown/hidden later.
            _glowOrb = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            _glowOrb.name = "FlareGlowOrb";
            _glowOrb.transform.SetParent(transform, false);
            _glowOrb.transform.localPosition = Vector3.zero;
            // Removed so the visual sphere adds no collider to the arrow's hierarchy.
            Collider glowCollider = _glowOrb.GetComponent<Collider>();
            if (glowCollider != null)
            {
                Destroy(glowCollider);
            }
            _glowOrbRenderer = _glowOrb.GetComponent<Renderer>();
            // If neither shader is found, the orb keeps its default material and no emission is
            // ever set.
            Shader glowShader = Shader.Find("Standard") ?? Shader.Find("Sprites/Default");
            if (glowShader != null)
            {
                var glowMaterial = _glowMaterial = new Material(glowShader);
                glowMaterial.color = GlowColor;
                _glowOrbHasEmission = glowMaterial.HasProperty(EmissionColorId);
                if (_glowOrbHasEmission)
                {
                    glowMaterial.EnableKeyword("_EMISSION");
                    glowMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.RealtimeEmissive;
                }
                _glowOrbRenderer.material = glowMaterial;
            }
            _glowOrb.SetActive(false);
        }

        private void Update()
        {
            _airborneTime += Time.deltaTime;

            // Ignition is detected by vertical velocity reaching zero or below. An arrow shot flat
            // or downward ignites on its first frame.
            if (!_hasReachedApex && _projectile.GetVelocity().y <= 0f)
            {
                _hasReachedApex = true;
                _projectile.m_gravity = _originalGravity * FlareArrowConfig.DropGravityRate.Value;
                // With drag zeroed, only the wind step below changes the arrow's horizontal speed
                // after ignition.
                _projectile.m_drag = 0f;

                // Slow the arrow's own forward motion back down too (not just gravity),
                // so from apex it visibly floats/glides down instead of still racing
                // sideways at the same speed it was thrown at. Vertical velocity is
                // left untouched, so it keeps falling exactly as before.
                if (VelocityField != null)
                {
                    var vel = (Vector3)VelocityField.GetValue(_projectile)!;
                    // For example, a velocity of (10, -0.1, 10) at 0.4 becomes (6, -0.1, 6).
                    var horizontal = new Vector3(vel.x, 0f, vel.z) * (1f - FlareArrowConfig.ForwardSpeedArrestFraction.Value);
                    VelocityField.SetValue(_projectile, horizontal + Vector3.up * vel.y);
                }

                if (!_isDedicatedServer)
                {
                    _light.enabled = true;
                    _light.intensity = FlareArrowConfig.FlareBrightness.Value;
                    _light.range = FlareArrowConfig.FlareFalloffDistance.Value;

                    if (_glowOrb != null)
                    {
                        _glowOrb.SetActive(true);
                        _glowOrb.transform.localScale = Vector3.one * FlareArrowConfig.FlareGlowSize.Value;
                        if (_glowOrbHasEmission)
                        {
                            _glowOrbRenderer.material.SetColor(EmissionColorId, GlowColor * FlareGlowBrightness);
                        }
                    }

                    if (_particleSystem != null)
                    {
                        // A one-shot burst first, so the flare visibly pops at ignition.
                        _particleSystem.Emit(60);

                        var main = _particleSystem.main;
                        // World space (not Local) so emitted sparks stay where they were
                        // released instead of moving with the arrow.
                        main.simulationSpace = ParticleSystemSimulationSpace.World;
                        main.startSizeMultiplier = FlareArrowConfig.SparkSizeMultiplier.Value;
                        main.startLifetimeMultiplier = FlareArrowConfig.SparkLifetimeMultiplier.Value;
                        main.gravityModifierMultiplier = FlareArrowConfig.SparkGravityMultiplier.Value;
                        // Vanilla flame sparks barely move on their own — without an explicit
                        // outward velocity, higher emission rate just piles more weakly-moving
                        // particles up in one spot instead of spreading them out.
                        main.startSpeed = new ParticleSystem.MinMaxCurve(FlareArrowConfig.SparkStartSpeed.Value);

                        var emission = _particleSystem.emission;
                        emission.enabled = true;
                        // Absolute rate, NOT a multiplier on vanilla's rateOverTime — vanilla's
                        // own value could be near 0. Also governs the spit bursts below, so 0
                        // genuinely means "no new sparks at any rate".
                        emission.rateOverTime = new ParticleSystem.MinMaxCurve(FlareArrowConfig.SparkEmissionRateMultiplier.Value);

                        var shape = _particleSystem.shape;
                        // Gives every spark its own independent outward heading.
                        shape.randomDirectionAmount = 1f;

                        var colorOverLifetime = _particleSystem.colorOverLifetime;
                        colorOverLifetime.enabled = true;
                        var gradient = new Gradient();
                        gradient.SetKeys(
                            new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                            new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) }
                        );
                        colorOverLifetime.color = gradient;

                        // Dampen is how strongly speed drops over each particle's lifetime
                        // (0 = none, 1 = strongest slowdown).
                        var limitVelocity = _particleSystem.limitVelocityOverLifetime;
                        limitVelocity.enabled = true;
                        limitVelocity.separateAxes = true;
                        limitVelocity.dampen = FlareArrowConfig.SparkSpeedOverLifetime.Value;
                        limitVelocity.limitY = new ParticleSystem.MinMaxCurve(1000f); // don't limit the fall — only lateral drift dies out

                        var inheritVelocity = _particleSystem.inheritVelocity;
                        inheritVelocity.enabled = false;
                    }

                    _nextSpitTime = _airborneTime + Random.Range(0.1f, 0.4f);
                }
            }

            // Applied directly every frame for the rest of the fall (not just once at
            // ignition), writing the arrow's own velocity so it follows the wind direction.
            if (_hasReachedApex && VelocityField != null && EnvMan.instance != null)
            {
                if (FlareArrowConfig.ProjectileWindInfluence.Value > 0f)
                {
                    Vector3 windForce = EnvMan.instance.GetWindForce();
                    // A zero wind is skipped because normalizing it would give no usable
                    // direction.
                    if (windForce != Vector3.zero)
                    {
                        Vector3 windDir = windForce.normalized;
                        float windSpeedTarget = windForce.magnitude * FlareArrowConfig.ProjectileWindInfluence.Value;

                        var currentVel = (Vector3)VelocityField.GetValue(_projectile)!;
                        float velAlongWind = Vector3.Dot(currentVel, windDir);

                        // Smoothly chases the wind speed target instead of snapping to it
                        // every single frame — sudden target changes (gusts, direction shifts)
                        // would otherwise show up as visible shaking. Approaches
                        // windSpeedTarget exponentially: each frame covers 1 - e^(-rate * dt)
                        // of the remaining distance, so it converges over roughly 1/rate
                        // seconds regardless of what the target jumps to.
                        float t = 1f - Mathf.Exp(-FlareArrowConfig.ProjectileWindResponseRate.Value * Time.deltaTime);
                        float targetAlongWind = Mathf.Lerp(velAlongWind, windSpeedTarget, t);

                        // Only the component along the wind changes. Perpendicular and vertical
                        // motion are kept.
                        VelocityField.SetValue(_projectile, currentVel + windDir * (targetAlongWind - velAlongWind));

                        // Throttled to one log line every 0.5 s of airborne time.
                        if (_airborneTime >= _nextDiagLogTime)
                        {
                            var postVel = (Vector3)VelocityField.GetValue(_projectile)!;
                            Jotunn.Logger.LogInfo($"FlareArrow WIND DIAG t={_airborneTime:F2} windSpeedTarget={windSpeedTarget:F2} preAlongWind={velAlongWind:F2} postVel={postVel} postVelMag={postVel.magnitude:F2} m_gravity={_projectile.m_gravity:F3} m_drag={_projectile.m_drag:F3}");
                            _nextDiagLogTime = _airborneTime + 0.5f;
                        }
                    }
                }

                if (_particleSystem != null)
                {
                    Vector3 spraySpeed = FlareArrowConfig.SparkWindInfluence.Value > 0f
                        ? EnvMan.instance.GetWindForce() * FlareArrowConfig.SparkWindInfluence.Value
                        : Vector3.zero;

                    var velocityOverLifetime = _particleSystem.velocityOverLifetime;
                    // World space, so the wind drift isn't scaled by the arrow's own transform.
                    velocityOverLifetime.enabled = true;
                    velocityOverLifetime.space = ParticleSystemSimulationSpace.World;
                    velocityOverLifetime.x = new ParticleSystem.MinMaxCurve(spraySpeed.x);
                    velocityOverLifetime.y = new ParticleSystem.MinMaxCurve(spraySpeed.y);
                    velocityOverLifetime.z = new ParticleSystem.MinMaxCurve(spraySpeed.z);

                    // Raises the lateral speed limit to at least the horizontal wind drift,
                    // so the limiter doesn't clip the injected wind force.
                    var limitVelocity = _particleSystem.limitVelocityOverLifetime;
                    var horizontalSpray = new Vector2(spraySpeed.x, spraySpeed.z);
                    // For example, with a start speed of 8 and horizontal wind drift of 3, the
                    // limit is 8.5, so the launch speed and the drift both pass.
                    float spraySpeedLimit = Mathf.Max(FlareArrowConfig.SparkStartSpeed.Value, horizontalSpray.magnitude) + 0.5f;
                    limitVelocity.limitX = new ParticleSystem.MinMaxCurve(spraySpeedLimit);
                    limitVelocity.limitZ = new ParticleSystem.MinMaxCurve(spraySpeedLimit);
                }
            }

            // _light.enabled turns false when the fade finishes, which also ends the spit bursts.
            // The dedicated-server test comes first, so it short-circuits the light access.
            if (_hasReachedApex && !_isDedicatedServer && _light.enabled && _particleSystem != null && FlareArrowConfig.SparkEmissionRateMultiplier.Value > 0f && _airborneTime >= _nextSpitTime)
            {
                // Burst size scales with the configured emission rate.
                int burstCount = Mathf.CeilToInt(Random.Range(3f, 9f) * Mathf.Clamp01(FlareArrowConfig.SparkEmissionRateMultiplier.Value / 20f));
                _particleSystem.Emit(burstCount);
                _nextSpitTime = _airborneTime + Random.Range(0.1f, 0.4f);
            }

            // The timer runs from spawn, so a long climb shortens the glowing fall.
            if (!_isFading && _airborneTime >= FlareArrowConfig.MaxAirborneSeconds.Value)
            {
                StartFade();
            }

            if (_isFading && !_isDedicatedServer)
            {
                _fadeElapsed += Time.deltaTime;
                // Reaches 1 after FlareFadeDurationSeconds, with a minimum of 0.1 s.
                float t = Mathf.Clamp01(_fadeElapsed / FlareArrowConfig.FlareFadeDurationSeconds.Value);
                _light.intensity = Mathf.Lerp(FlareArrowConfig.FlareBrightness.Value, 0f, t);
                if (_glowOrb != null && _glowOrbHasEmission)
                {
                    _glowOrbRenderer.material.SetColor(EmissionColorId, GlowColor * FlareGlowBrightness * (1f - t));
                }
                // Emission stops only at the end of the fade. Sparks already emitted live out
                // their own lifetime.
                if (t >= 1f)
                {
                    _light.enabled = false;
                    if (_glowOrb != null)
                    {
                        _glowOrb.SetActive(false);
                    }
                    if (_particleSystem != null)
                    {
                        var emission = _particleSystem.emission;
                        emission.enabled = false;
                    }
                }
            }
        }

        // The orb's material was created here, so it is destroyed with the arrow.
        private void OnDestroy()
        {
            if (_glowMaterial != null)
            {
                Destroy(_glowMaterial);
            }
        }

        /// <summary>
        /// Any hit fades the flare, including water. Hit and timeout both go through the same
        /// guard, so the fade never restarts.
        /// </summary>
        private void OnProjectileHit(Collider collider, Vector3 hitPoint, bool water)
        {
            // The light fading out on first hit is the only intended effect.
            if (!_isFading)
            {
                StartFade();
            }
        }

        private void StartFade()
        {
            _isFading = true;
            // Resetting here is safe only because callers check _isFading first.
            _fadeElapsed = 0f;
        }
    }
}
