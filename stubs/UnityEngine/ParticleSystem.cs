// Stand-in for the Unity engine (not the real engine): ParticleSystem keeps its playing state, settings and
// the particles that are set on it; it emits nothing by itself.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        Particle[] m_particles = new Particle[0];

        public bool isPlaying { get; private set; }
        public bool loop { get; set; } = true;
        public bool enableEmission { get; set; } = true;
        public int particleCount { get { return m_particles.Length; } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { m_particles = new Particle[0]; }

        public int GetParticles(Particle[] particles)
        {
            int n = System.Math.Min(particles.Length, m_particles.Length);
            System.Array.Copy(m_particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_particles = new Particle[size];
            System.Array.Copy(particles, m_particles, size);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Color32 color { get; set; }
            public float size { get; set; }
            public float lifetime { get; set; }
        }
    }
}
