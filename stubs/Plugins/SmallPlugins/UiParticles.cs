// Stands in for UiParticles (UiParticles.UiParticles): a UI graphic that draws a particle system; plain, it draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace UiParticles
{
    [RequireComponent(typeof(ParticleSystem))]
    public class UiParticles : MaskableGraphic
    {
        ParticleSystem particles;

        /// <summary>The particle system on the same object.</summary>
        public ParticleSystem ParticleSystem
        {
            get { if (particles == null) particles = GetComponent<ParticleSystem>(); return particles; }
            set => particles = value;
        }
    }
}
