// Stand-in for Unity's ParticleSystem: the modules hold the settings written through them, as in Unity, and Emit
// counts the particles emitted. Nothing is simulated or drawn.
namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World }

    public class ParticleSystem : Component
    {
        public MainModule main = new MainModule();
        public EmissionModule emission = new EmissionModule();
        public ShapeModule shape = new ShapeModule();
        public ColorOverLifetimeModule colorOverLifetime = new ColorOverLifetimeModule();
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime = new LimitVelocityOverLifetimeModule();
        public InheritVelocityModule inheritVelocity = new InheritVelocityModule();
        public VelocityOverLifetimeModule velocityOverLifetime = new VelocityOverLifetimeModule();

        public int particleCount { get; private set; }

        /// <summary>
        /// Emit only raises the count: particles never expire and there is no maximum, whereas in
        /// Unity the count falls as particles outlive their lifetime and stops at the main module's
        /// maxParticles.
        /// </summary>
        public void Emit(int count) => particleCount += count;

        public record struct MinMaxCurve(float constant);

        public class MainModule
        {
            public ParticleSystemSimulationSpace simulationSpace;
            public float startSizeMultiplier = 1f;
            public float startLifetimeMultiplier = 1f;
            public float gravityModifierMultiplier;
            public MinMaxCurve startSpeed = new MinMaxCurve(1f);
        }

        public class EmissionModule
        {
            public bool enabled = true;
            public MinMaxCurve rateOverTime;
        }

        public class ShapeModule
        {
            public float randomDirectionAmount;
        }

        public class ColorOverLifetimeModule
        {
            public bool enabled;
            public Gradient color;
        }

        public class LimitVelocityOverLifetimeModule
        {
            public bool enabled;
            public bool separateAxes;
            public float dampen;
            public MinMaxCurve limitX;
            public MinMaxCurve limitY;
            public MinMaxCurve limitZ;
        }

        public class InheritVelocityModule
        {
            public bool enabled;
        }

        public class VelocityOverLifetimeModule
        {
            public bool enabled;
            public ParticleSystemSimulationSpace space;
            public MinMaxCurve x;
            public MinMaxCurve y;
            public MinMaxCurve z;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public record struct GradientColorKey(Color color, float time);

    public record struct GradientAlphaKey(float alpha, float time);
}
