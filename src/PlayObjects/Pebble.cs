/*
 * Creates a dynamic Farseer rounded-box body for a pebble at the top of the screen, placed at a
 * random horizontal offset from the centre, and keeps one pebble texture shared by all pebbles for
 * drawing. InitTexture must run before any Pebble is built, because the constructor reads the
 * texture's size to set the draw origin.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Experiment_626.Toolkit;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

namespace Experiment_626.PlayObjects
{
    class Pebble
    {
        private Vector2 pebbleOrigin;
        private Vector2 pebbleStartPosition;
        private static Texture2D pebbleSprite;

        private Body body;
        public Body pebbleBody
        {
            get { return body; }
            set { body = value; }
        }

        public Vector2 PebbleOrigin
        {
            get { return pebbleOrigin; }
        }

        public Pebble(ContentManager Content, ref World world, Vector2 screenCenter)
        {
            Random rand = new Random();

            // The offset lies in [-2, 2) and is redrawn while it is within 0.54 of the value
            // stored in Scoop.prevPosition, so consecutive pebbles never start at almost the same
            // X. The accepted value is then stored for the next pebble.
            float offset = (float)((rand.NextDouble() * 4 - 2));
            while(Scoop.prevPosition < offset + 0.54f && Scoop.prevPosition > offset - 0.54f)
                offset = (float)((rand.NextDouble() * 4 - 2));
            

            Scoop.prevPosition = offset;
            pebbleStartPosition = new Vector2(screenCenter.X - offset, 0);

            pebbleBody = BodyFactory.CreateRoundedRectangle(world, ConvertUnits.ToSimUnits(37.5f), ConvertUnits.ToSimUnits(37.5f), .1f, .1f, 2, 1, pebbleStartPosition);
            pebbleBody.BodyType = BodyType.Dynamic;
            pebbleBody.CollisionCategories = Category.Cat5;
            // Restitution 0 means the pebble does not bounce on contact.
            pebbleBody.Restitution = 0;
            pebbleBody.Friction = 0.5f;

            pebbleOrigin = new Vector2(pebbleSprite.Width / 2f, pebbleSprite.Height / 2f);
        }

        public static void InitTexture(ContentManager Content)
        {
            pebbleSprite = Content.Load<Texture2D>("img/pebble1");
        }

        public static Texture2D GetTexture()
        {
            return pebbleSprite;
        }
    }
}
