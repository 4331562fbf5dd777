/*
 * Scatters a burst of small images around Origin and fades each one out before it destroys itself.
 * Play adds them as children of this object, and Clear removes every child at once, including
 * particles that are still fading.
 */
using Belravio;
using DG.Tweening;
using Main.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
    /// <summary>
    /// The clear particles: a burst of particles from Origin that fade out.
    /// </summary>
    public class Particle2DFactory : Singleton<Particle2DFactory>
    {
        private const int ParticleCount = 12;
        private const float Spread = 300;

        public Vector2 Origin { get; set; }

        public void Play()
        {
            for (int i = 0; i < ParticleCount; i++)
            {
                // Each particle lands within Spread of Origin on both axes, so all of them fall in
                // a 600-unit square centred on it.
                var x = Origin.x + UnityEngine.Random.Range(-Spread, Spread);
                var y = Origin.y + UnityEngine.Random.Range(-Spread, Spread);
                var particle = View.Add<Image>(transform, "Particle", x, y, 20, 20);
                particle.raycastTarget = false;
                // The fade takes two seconds to reach zero alpha, and then the particle's object
                // is destroyed.
                particle.DOFade(0, 2.0f).OnComplete(() => Destroy(particle.gameObject));
            }
        }

        public void Clear()
        {
            transform.DestroyChildren();
        }
    }
}
