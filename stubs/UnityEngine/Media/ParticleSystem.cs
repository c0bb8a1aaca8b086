// Stand-in for Unity's ParticleSystem (engine not available here): nothing is simulated; it keeps play state and the particles set on it.
namespace UnityEngine
{
    /// <summary>
    /// Only the play state and a copy of the particles set on it are kept: nothing is emitted,
    /// moved or aged, unlike Unity, so GetParticles returns only what SetParticles stored.
    /// </summary>
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_system;

            public bool enabled
            {
                set { m_system.m_emissionEnabled = value; }
            }
        }

        public int maxParticles = 1000;

        private bool m_playing;
        private bool m_emissionEnabled = true;
        private Particle[] m_particles = new Particle[0];

        public bool isPlaying
        {
            get { return m_playing; }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule { m_system = this }; }
        }

        /// <summary>Like Unity, also plays the child systems.</summary>
        public void Play()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
            {
                p.m_playing = true;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
            {
                p.m_playing = false;
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Mathf.Min(particles.Length, m_particles.Length);
            System.Array.Copy(m_particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_particles = new Particle[Mathf.Min(size, maxParticles)];
            System.Array.Copy(particles, m_particles, m_particles.Length);
        }
    }
}
