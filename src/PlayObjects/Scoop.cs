/*
 * Scoop bodies: rounded squares with a randomly chosen flavour sprite, spawned at the top of the
 * screen (Y 0). The position constructor shifts each spawn a random distance from the given centre
 * X and avoids landing too near the previous spawn, which is tracked in a static field shared by
 * all scoops. The other constructor builds a smaller scoop at an exact X. Both place scoops in
 * Cat3 and let them collide with everything but Cat4. InitTextures must run before either
 * constructor, since both index the sprite list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using Experiment_626.Toolkit;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;

namespace Experiment_626.PlayObjects
{
    public class Scoop
    {
        Vector2 scoopOrigin;
        public Vector2 ScoopOrigin
        {
            get
            {
                return scoopOrigin;
            }
        }

        public Texture2D scoopSprite { get; set; }
        static List<Texture2D> spriteList;
        /// <summary>
        /// Holds the offset of the most recent spawn from the position constructor. It is shared
        /// across all scoops and screens.
        /// </summary>
        public static float prevPosition = 0;

        Vector2 scoopStartPosition;

        public Body scoopBody { get; set; }

        public Scoop(ref World world, Vector2 screenCenter)
        {
            // Picks one of the three flavour sprites.
            scoopSprite = spriteList[new Random().Next(3)];
            float rand = (float)(new Random().NextDouble() * 4 - 2);
            // Re-rolls while the new offset lies within 0.54 of the previous one. For example,
            // after 1.0, any value strictly between 0.46 and 1.54 is rejected, so consecutive
            // spawns sit at least 0.54 sim units apart horizontally.
            while (rand < (prevPosition + .54) && rand > (prevPosition - .54))
                rand = (float)(new Random().NextDouble() * 4 - 2);
            prevPosition = rand;
            scoopStartPosition = new Vector2(screenCenter.X - rand,
                0);

            // A 69-pixel square (about 0.77 sim units at 90 pixels per unit) with corner radius
            // 0.1, 2 corner segments and density 1.
            scoopBody = BodyFactory.CreateRoundedRectangle(world,
                ConvertUnits.ToSimUnits(69),
                ConvertUnits.ToSimUnits(69),
                .1f,
                .1f,
                2,
                1.0f,
                scoopStartPosition);//CreateRoundedRectangle
            scoopBody.BodyType = BodyType.Dynamic;
            scoopBody.CollisionCategories = Category.Cat3;
            // Cat4 bodies pass straight through scoops.
            scoopBody.CollidesWith =  Category.All &~ Category.Cat4;
            scoopBody.Restitution = 0;
            scoopBody.Friction = .5f;

            scoopOrigin = new Vector2(scoopSprite.Width / 2f, scoopSprite.Height / 2f);
        }


        /// <summary>
        /// Spawns at exactly the given X, with no random offset, and leaves prevPosition unchanged.
        /// The scoop is 46.67 pixels wide.
        /// </summary>
        public Scoop(ref World world, float screenCenterX)
        {
            scoopSprite = spriteList[new Random().Next(3)];
            scoopStartPosition = new Vector2(screenCenterX,
                0);

            scoopBody = BodyFactory.CreateRoundedRectangle(world,
                ConvertUnits.ToSimUnits(46.66667f),
                ConvertUnits.ToSimUnits(46.66667f),
                .1f,
                .1f,
                2,
                1.0f,
                scoopStartPosition);//CreateRoundedRectangle
            scoopBody.BodyType = BodyType.Dynamic;
            scoopBody.CollisionCategories = Category.Cat3;
            scoopBody.CollidesWith =  Category.All &~ Category.Cat4;
            scoopBody.Restitution = 0;
            scoopBody.Friction = .5f;

            scoopOrigin = new Vector2(scoopSprite.Width / 2f, scoopSprite.Height / 2f);
        }

        public static void InitTextures(ContentManager Content)
        {
            // Loads the sprites only once, so later calls keep the existing list.
            if (spriteList == null)
            {
                spriteList = new List<Texture2D>();
                spriteList.Add(Content.Load<Texture2D>("img/scoop_choc"));
                spriteList.Add(Content.Load<Texture2D>("img/scoop_strawberry"));
                spriteList.Add(Content.Load<Texture2D>("img/scoop_vani"));
            }
        }


        /// <summary>
        /// Returns the first scoop whose body is the same reference as bodyRef, or null if none
        /// matches. The list itself is not modified.
        /// </summary>
        public static void removeScoopFromBody(ref List<Scoop> scooplist, ref Body bodyRef, out Scoop result)
        {
            foreach (Scoop item in scooplist)
            {
                if (item.scoopBody == bodyRef)
                {
                    result = item;
                    return;
                }
            }
            result = null;
        }



    }
}
