/*
 * Checks the config file and translations written on load, then edits the file and starts the host
 * again on the same folder to check that values are read, clamped to their ranges or reset when
 * unreadable, and that they reach a fired flare.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace FlareArrow.Tests
{
    public class LoadingTests
    {
        [Fact]
        public void LoadingWritesTheSixteenSettingsAndAddsTheTranslations()
        {
            Run.Start();

            string text = Run.ConfigText();
            Assert.StartsWith("[Flare Arrow]", text);
            // Counts setting lines only, from a capital letter at a line start up to " = ", which
            // leaves out the section header and the # comment lines.
            Assert.Equal(16, Regex.Matches(text, "^[A-Z][^=]* = ", RegexOptions.Multiline).Count);
            Assert.Contains("# Acceptable value range: From 0.1 to 10\nFlare Fade Duration Seconds = 2.5\n", text);
            Assert.Contains("Drop Gravity Rate = 0.01\n", text);
            Assert.Contains("Spark Speed Over Lifetime = 0.5\n", text);
            Assert.Equal(0.01f, FlareArrowConfig.DropGravityRate.Value);
            Assert.Equal(500f, FlareArrowConfig.FlareFalloffDistance.Value);
            Assert.Equal("Flare Arrow", Localization.instance.Localize("$item_flarearrow"));
            Assert.StartsWith("Rises fast, then falls slowly", Localization.instance.Localize("$item_flarearrow_desc"));
        }

        [Fact]
        public void AnEditedFileIsReadOnTheNextStartWithItsRangesAndFaults()
        {
            Run.Start();
            // One value inside its range, one under its minimum, one over its maximum, and one
            // that is not a number.
            File.WriteAllText(Run.ConfigFile, Run.ConfigText()
                .Replace("Flare Brightness = 2\n", "Flare Brightness = 5\n")
                .Replace("Flare Fade Duration Seconds = 2.5\n", "Flare Fade Duration Seconds = 0\n")
                .Replace("Flare Falloff Distance = 500\n", "Flare Falloff Distance = 5000\n")
                .Replace("Max Airborne Seconds = 60\n", "Max Airborne Seconds = soon\n"));

            // Host.Start rather than Run.Start keeps Paths.ConfigPath, so the edited file is the
            // one read.
            Host.Start(false, Vector3.zero);

            Assert.Equal(5f, FlareArrowConfig.FlareBrightness.Value);
            // 0 is raised to the minimum 0.1 and 5000 lowered to 1000; the unreadable text falls
            // back to 60, and the clamped value is written back to the file.
            Assert.Equal(0.1f, FlareArrowConfig.FlareFadeDurationSeconds.Value);
            Assert.Equal(1000f, FlareArrowConfig.FlareFalloffDistance.Value);
            Assert.Equal(60f, FlareArrowConfig.MaxAirborneSeconds.Value);
            Assert.Contains("Flare Fade Duration Seconds = 0.1\n", Run.ConfigText());

            GameObject arrow = Host.Fire(new Vector3(10f, 0f, 0f));
            Light light = arrow.transform.Find("FlareGlowLight").GetComponent<Light>();
            bool landed = false;
            arrow.GetComponent<Projectile>().m_onHit += (collider, point, water) => landed = true;
            Run.Frames(1);
            Assert.Equal(5f, light.intensity);
            while (!landed)
            {
                Run.Frames(1);
            }
            Assert.True(light.enabled);
            // A 0.1-second fade is 6 frames at 60 a second.
            Run.Frames(6);
            Assert.False(light.enabled);
            Object.Destroy(arrow);
        }
    }
}
