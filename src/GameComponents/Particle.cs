/*
 * Holds one sprite particle's motion, spin, tint, scale and lifetime, advances it one tick per
 * Update call and draws it centred on its position with a SpriteBatch. Update lowers TTL by one on
 * each call, so whoever owns the particle decides when a spent one is dropped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Experiment_626.GameComponents
{
    public class Particle
    {
        private Texture2D texture;
        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }
        private Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        private Vector2 velocity;
        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
        private float angle;
        public float Angle
        {
            get { return angle; }
            set { angle = value; }
        }
        private float angularVelocity;
        public float AngularVelocity
        {
            get { return angularVelocity; }
            set { angularVelocity = value; }
        }
        private Color color;
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
        private float size;
        public float Size
        {
            get { return size; }
            set { size = value; }
        }
        private int ttl;
        public int TTL
        {
            get { return ttl; }
            set { ttl = value; }
        }

        public Particle(Texture2D texture, Vector2 position, Vector2 velocity,
            float angle, float angularVelocity, Color color, float size, int ttl)
        {
            this.Texture = texture;
            this.Position = position;
            this.Velocity = velocity;
            this.Angle = angle;
            this.AngularVelocity = angularVelocity;
            this.Color = color;
            this.Size = size;
            this.TTL = ttl;
        }

        /// <summary>
        /// Each call is one tick: TTL drops by one and Angle grows by AngularVelocity whatever the
        /// frame time. Position gets Velocity plus a small diagonal drift of elapsed milliseconds /
        /// 2000 on both axes, so a 16 ms frame adds 0.008 to X and to Y.
        /// </summary>
        public void Update(GameTime gametime)
        {
            TTL--;
            Position += (Velocity + new Vector2((float)gametime.ElapsedGameTime.TotalMilliseconds / 2000f, (float)gametime.ElapsedGameTime.TotalMilliseconds / 2000f));
            Angle += AngularVelocity;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Rectangle sourceRectangle = new Rectangle(0, 0, Texture.Width, Texture.Height);
            // The origin is the texture centre, halved as integers so a 5-pixel-wide texture gives
            // 2. This makes Angle and Size rotate and scale about Position instead of the top-left
            // corner, and Color * 0.8f draws the particle at 80% of its tint.
            Vector2 origin = new Vector2(Texture.Width / 2, Texture.Height / 2);

            spriteBatch.Draw(Texture, Position, sourceRectangle, Color * 0.8f,
                Angle, origin, Size, SpriteEffects.None, 0f);
        }
    }
}
