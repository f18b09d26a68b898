/*
 * Steps whole flare flights at 60 frames a second through Run and Host and checks each stage: dark
 * while climbing, lit with sparks and slowed from the apex, fading after landing or after the
 * airborne limit, then destroyed; the other tests cover wind, a dedicated server and an object
 * with no Projectile.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace FlareArrow.Tests
{
    public class FlightTests
    {
        [Fact]
        public void TheFlareClimbsDarkIgnitesAtTheApexAndFadesOutAfterLanding()
        {
            Run.Start();
            GameObject arrow = Host.Fire(new Vector3(10f, 10f, 0f));
            var projectile = arrow.GetComponent<Projectile>();
            Light light = arrow.transform.Find("FlareGlowLight").GetComponent<Light>();
            GameObject orb = arrow.transform.Find("FlareGlowOrb").gameObject;
            ParticleSystem sparks = arrow.GetComponentInChildren<ParticleSystem>(true);
            Assert.Equal((63.5f, 3f), (projectile.m_ttl, projectile.m_stayTTL));
            // The cloned Point light keeps a disabled LightFlicker, and the flare's light carries
            // no other Behaviour, so nothing rewrites its intensity every frame.
            Assert.False(arrow.transform.Find("Point light").GetComponent<LightFlicker>().enabled);
            Assert.Single(light.GetComponents<Behaviour>());
            Assert.Null(orb.GetComponent<Collider>());

            Vector3 before;
            // Ends on the first frame whose vertical speed is not positive; before holds the
            // velocity from the frame ahead of it, so the x ratio below compares climb with fall.
            do
            {
                Assert.False(light.enabled || orb.activeSelf);
                before = projectile.GetVelocity();
                Run.Frames(1);
            }
            while (projectile.GetVelocity().y > 0f);

            // 0.05 equals the vanilla gravity 5 times the default Drop Gravity Rate of 0.01.
            Assert.Equal(0.05f, projectile.m_gravity, 4);
            Assert.Equal(0f, projectile.m_drag);
            Assert.Equal(0.6f, projectile.GetVelocity().x / before.x, 2);
            Assert.True(light.enabled && orb.activeSelf);
            // 2 and 500 match the default Flare Brightness and Flare Falloff Distance.
            Assert.Equal((2f, 500f), (light.intensity, light.range));
            Assert.Equal(Vector3.one, orb.transform.localScale);
            Assert.True(orb.GetComponent<Renderer>().material.IsKeywordEnabled("_EMISSION"));
            Assert.Equal(60, sparks.particleCount);
            Assert.Equal(15f, sparks.emission.rateOverTime.constant);

            bool landed = false;
            projectile.m_onHit += (collider, point, water) => landed = true;
            float speed = projectile.GetVelocity().x;
            // With no wind and no drag, x speed stays exactly the same until the Projectile
            // reaches y = 0 and calls m_onHit.
            while (!landed)
            {
                Assert.Equal(speed, projectile.GetVelocity().x);
                Run.Frames(1);
            }
            Assert.True(sparks.particleCount > 60);
            // The default 2.5-second fade is 150 frames: after 149 the light is on but nearly
            // dark, after 151 light, orb and emission are off; 60 frames later, 211 past landing,
            // the 180-frame stay of 3 seconds has ended.
            Run.Frames(149);
            Assert.True(light.enabled && light.intensity < 0.05f && sparks.emission.enabled);
            Run.Frames(2);
            Assert.False(light.enabled || orb.activeSelf || sparks.emission.enabled);
            Run.Frames(60);
            Assert.True(arrow == null);
        }

        [Fact]
        public void TheFallingFlareClosesOnTheWindAlongItOnly()
        {
            Run.Start(wind: new Vector3(0.5f, 0f, 0f));
            GameObject arrow = Host.Fire(new Vector3(0f, 10f, 4f));
            var projectile = arrow.GetComponent<Projectile>();
            int frames = 0;
            string log = Run.Log(() =>
            {
                while (projectile.m_drag > 0f)
                {
                    Run.Frames(1);
                }
                float sideways = projectile.GetVelocity().z;
                // z never changes over 600 frames, so the wind acts along x only; counting the
                // apex frame, 601 frames give about 7.5 × (1 − e^−2.504) ≈ 6.89 along x.
                for (; frames < 600; frames++)
                {
                    Run.Frames(1);
                    Assert.Equal(sideways, projectile.GetVelocity().z);
                }
            });

            // 7.5 = wind 0.5 x Projectile Wind Influence 15, closed on at 0.25 per second from the apex frame on.
            Assert.Equal(7.5f * (1f - (float)System.Math.Exp(-0.25 * (frames + 1) / 60)), projectile.GetVelocity().x, 2);
            Assert.Equal(20, Regex.Matches(log, "WIND DIAG").Count);
            ParticleSystem sparks = arrow.GetComponentInChildren<ParticleSystem>(true);
            Assert.Equal(0.3f, sparks.velocityOverLifetime.x.constant, 4);
            Assert.Equal(8.5f, sparks.limitVelocityOverLifetime.limitX.constant);
            Object.Destroy(arrow);
        }

        [Fact]
        public void AFlareStillFlyingAfterMaxAirborneSecondsFadesOut()
        {
            Run.Start();
            FlareArrowConfig.MaxAirborneSeconds.Value = 5f;
            GameObject arrow = Host.Fire(new Vector3(10f, 10f, 0f));
            Light light = arrow.transform.Find("FlareGlowLight").GetComponent<Light>();

            // 299 frames is just under 5 seconds, so the light is at its full 2; 450 frames is 7.5
            // seconds, the limit plus the 2.5-second fade, while the arrow is still over 1 above
            // ground.
            Run.Frames(299);
            Assert.Equal(2f, light.intensity);
            Run.Frames(151);
            Assert.False(light.enabled);
            Assert.True(arrow.transform.localPosition.y > 1f);
            Run.Frames(160);
            Assert.True(arrow == null);
        }

        [Fact]
        public void ADedicatedServerChangesTheFlightWithoutLightOrSparks()
        {
            Run.Start(dedicated: true, wind: new Vector3(0.5f, 0f, 0f));
            // Fired flat: one frame in, gravity is already 0.05 and x speed about 0.6 × 10 = 6,
            // yet no glow light, orb or spark is made.
            GameObject arrow = Host.Fire(new Vector3(10f, 0f, 0f));
            var projectile = arrow.GetComponent<Projectile>();
            Run.Frames(1);

            Assert.Equal(0.05f, projectile.m_gravity, 4);
            Assert.InRange(projectile.GetVelocity().x, 5.995f, 6f);
            Assert.Null(arrow.transform.Find("FlareGlowLight"));
            Assert.Null(arrow.transform.Find("FlareGlowOrb"));
            Assert.Equal(0, arrow.GetComponentInChildren<ParticleSystem>(true).particleCount);
            Object.Destroy(arrow);
        }

        [Fact]
        public void WithoutAProjectileTheFlareLogsAndDisablesItself()
        {
            FlareArrowProjectile flare = null;
            // The log is captured only around AddComponent, so the error and the disabling come as
            // the component is added.
            string log = Run.Log(() => flare = new GameObject("stray").AddComponent<FlareArrowProjectile>());

            Assert.Contains("[Error", log);
            Assert.Contains("no Projectile component", log);
            Assert.False(flare.enabled);
        }
    }
}
