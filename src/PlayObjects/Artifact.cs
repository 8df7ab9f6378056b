/*
 * Water-drop objects that start at the top of the screen with a random sprite and a random
 * horizontal offset. All drops live in one static list that addDrops creates lazily and ReloadList
 * replaces. When a drop's collision handler fires, it disposes the drop's body and removes the
 * drop from that list. InitTextures must run before any drop is built, because the constructor
 * indexes the sprite list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Content;
using Experiment_626.Toolkit;
using FarseerPhysics.Factories;


namespace Experiment_626.PlayObjects
{
    class Artifact
    {
        Vector2 artifactOrigin;
        public Texture2D artifactSprite { get; set; }
        public Body artifactBody { get; set; }
        static List<Texture2D> spriteList;
        public Vector2 ArtifactOrigin
        {
            get
            {
                
                return artifactOrigin;
            }
        }

        Vector2 artifactStartPosition;
        static List<Artifact> artifacts = null;

        public Artifact(ref World world, Vector2 screenCenter)
        {
            // Picks one of the four loaded drop sprites. Both random values come from generators
            // seeded with the current millisecond.
            artifactSprite = spriteList[new Random(DateTime.Now.Millisecond).Next(4)];
            // The offset lies in [-4, 4) and is subtracted from the centre X. The start Y is
            // always 0.
            float rand = (float)(new Random(DateTime.Now.Millisecond).NextDouble() * 8 - 4);
            artifactStartPosition = new Vector2(screenCenter.X - rand,
                0);

            // A circle with a radius of 2 pixels in sim units and a density of 2000.
            artifactBody = BodyFactory.CreateCircle(world,
                ConvertUnits.ToSimUnits(2),
                2000,
                artifactStartPosition);
            artifactBody.BodyType = BodyType.Dynamic;
            artifactBody.CollidesWith = Category.None;
            artifactBody.Restitution = 0;
            artifactBody.OnCollision += new OnCollisionEventHandler(artifactBody_OnCollision);

            artifactOrigin = new Vector2(artifactSprite.Width / 2f, artifactSprite.Height / 2f);
        }

        /// <summary>
        /// Disposes the body and removes this drop from the shared list, which keeps the list in
        /// step with the world.
        /// </summary>
        bool artifactBody_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            fixtureA.Body.Dispose();
            artifacts.Remove(this);
            return true;
        }

        public static void InitTextures(ContentManager Content)
        {
            spriteList = new List<Texture2D>();
            spriteList.Add(Content.Load<Texture2D>("img/water_drop_1"));
            spriteList.Add(Content.Load<Texture2D>("img/water_drop_2"));
            spriteList.Add(Content.Load<Texture2D>("img/water_drop_3"));
            spriteList.Add(Content.Load<Texture2D>("img/water_drop_4"));
        }

        /// <summary>
        /// Creates the shared list on first use, then appends one new drop.
        /// </summary>
        public static void addDrops(ref World world, Vector2 screenCenter)
        {
            if (artifacts == null)
                artifacts = new List<Artifact>();
            artifacts.Add(new Artifact(ref world, screenCenter));
        }

        public static List<Artifact> GetArtifactList()
        {
            return artifacts;
        }

        /// <summary>
        /// Replaces the list without disposing the bodies of drops still in it.
        /// </summary>
        public static void ReloadList()
        {
            artifacts = new List<Artifact>();
        }


    }
}
