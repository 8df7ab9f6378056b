/*
 * Emits and animates a simple particle burst. DoParticle arms a burst, and each Update then spawns
 * ten randomized particles at EmitterLocation while the burst timer is positive. Update also
 * advances every live particle and drops those whose TTL has reached zero. Draw renders whatever
 * is left inside its own sprite batch. Emission and lifetime are separate, so particles outlive
 * the burst until their own TTL runs out.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Experiment_626.GameComponents
{
    public class ParticleEngine
    {
        private System.Random random;
        public Vector2 EmitterLocation { get; set; }
        private List<Particle> particles;
        private List<Texture2D> textures;
        private float burstLength;
        /// <summary>
        /// Counts down by 0.1 per Update and keeps going below zero; only whether it is positive
        /// matters for emission.
        /// </summary>
        float burstTimeLeft;

        /// <summary>
        /// Update takes 0.1 off the burst per call, so burstLength = 1 gives about ten emitting
        /// updates.
        /// </summary>
        public ParticleEngine( List<Texture2D> textures, Vector2 location, float burstLength )
        {
            EmitterLocation = location;
            this.textures = textures;
            this.particles = new List<Particle>();
            this.burstLength = burstLength;
            burstTimeLeft = 0;
            random = new System.Random();
        }

        public void Update( GameTime gametime )
        {
            int total = 10;
            if ( burstTimeLeft > 0 )
                for ( int i = 0; i < total; i++ )
                {
                    particles.Add( GenerateNewParticle() );
                }
            for ( int particle = 0; particle < particles.Count; particle++ )
            {
                particles[particle].Update( gametime );
                if ( particles[particle].TTL <= 0 )
                {
                    particles.RemoveAt( particle );
                    // Stepping the index back after RemoveAt keeps the particle that shifted into
                    // this slot from being skipped.
                    particle--;
                }
            }
            burstTimeLeft -= 0.1f;
        }

        public void DoParticle()
        {
            burstTimeLeft = burstLength;
        }

        public void RemoveAllParticle()
        {
            // Only stops further spawning; particles already in the list keep updating until their
            // TTL runs out.
            burstTimeLeft = 0;
        }

        private Particle GenerateNewParticle()
        {
            // Needs a non-empty texture list, because Next(0) returns 0, which is then out of
            // range.
            Texture2D texture = textures[random.Next( textures.Count )];
            Vector2 position = EmitterLocation;
            // NextDouble()*2-1 maps [0,1) onto [-1,1), so each velocity component lies in [-9, 9)
            // and the spin in [-0.1, 0.1).
            Vector2 velocity = new Vector2(
                    9 * (float)( random.NextDouble() * 2 - 1 ),
                    9 * (float)( random.NextDouble() * 2 - 1 ) );
            float angle = 0;
            float angularVelocity = 0.1f * (float)( random.NextDouble() * 2 - 1 );
            // Each channel ranges from 0.3 to just under 1.3, so no channel starts at zero.
            Color color = new Color(
                    0.3f + (float)random.NextDouble(),
                    0.3f + (float)random.NextDouble(),
                    0.3f + (float)random.NextDouble() );
            float size = (float)random.NextDouble();
            // Lifetime is 10 to 29 inclusive.
            int ttl = 10 + random.Next( 20 );

            return new Particle( texture, position, velocity, angle,
                            angularVelocity, color, size, ttl );
        }

        public void Draw( SpriteBatch spriteBatch )
        {
            // Begins and ends its own batch, so callers must not already be inside a Begin.
            spriteBatch.Begin();
            for ( int index = 0; index < particles.Count; index++ )
            {
                particles[index].Draw( spriteBatch );
            }
            spriteBatch.End();
        }
    }
}
