/*
 * A stacking stage in which scoops drop one at a time from above the screen centre and the player
 * slides a cone sideways to catch them. The newest scoop carries a landing handler. When it first
 * touches anything other than the floor (Cat1) or Cat4 bodies, the handler ties it with a distance
 * joint to what it hit, adds an offset-based score, swaps itself for a floor-only handler and
 * spawns the next scoop. When the sixth scoop lands, the stage ends in a win or a loss. Simulate
 * steps the world and drops any distance joint whose reaction force exceeds 375, and both resets
 * rebuild the world before reloading.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Experiment_626.ScreenManaging;
using Experiment_626.Toolkit;
using Experiment_626.PlayObjects;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Common;

namespace Experiment_626.GameScreens
{
    public class Stage2 : GameScreen
    {
        /// <summary>
        /// Created once on the first load and reused by later reloads.
        /// </summary>
        ContentManager content;
        Cone cone;
        /// <summary>
        /// Centre of the viewport in pixels, not sim units; it is converted wherever it is used for
        /// a body position.
        /// </summary>
        Vector2 screenCenter;

        public Stage2(Game game, string screenName, string nextScreenName, ref ScreenManager manager)
            : base(game, screenName, nextScreenName, ref manager)
        {
        }

        public Stage2(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        {
        }

        public Stage2(Game game, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        {

        }
        public override void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
        {
            // These stage values are set before base.StartUp runs. Gravity is one sim unit per
            // second squared downward (+Y) plus the wind vector.
            goalScore = 6000;
            numOfScoops = 6;
            world = new World(Vector2.UnitY + wind);
            base.StartUp(countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);
        }

        public override void Initialize()
        {
            // 90 display pixels per sim unit, so a 900-pixel-wide viewport spans 10 sim units.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);
            base.Initialize();
        }


        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            screenCenter = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f, Game.GraphicsDevice.Viewport.Height / 2f);
            
            // A fresh list on every load means a reset starts again with a single falling scoop.
            scoops = new List<Scoop>();
            scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));

            // The cone sits 75 pixels above the bottom edge of the viewport.
            Vector2 coneSpawn = ConvertUnits.ToSimUnits(screenCenter.X, screenCenter.Y * 2 - 75);
            cone = new Cone(content, ref world, coneSpawn);
            
            // The floor is an edge along the bottom of the viewport. Its Cat1 category is what
            // both collision handlers test to trigger a loss.
            Body floor = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(0, screenCenter.Y * 2), 
                ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));
            floor.Restitution = 0;
            floor.CollisionCategories = Category.Cat1;
            floor.Friction = 0;
            // Only the newest scoop carries the landing handler. Earlier scoops have already had
            // theirs swapped out.
            scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
            

            // Keeps the cone on a horizontal line through its spawn point, at most 3 sim units
            // (270 pixels) to either side.
            FixedPrismaticJoint joint = new FixedPrismaticJoint(cone.coneBody, coneSpawn, Vector2.UnitX);
            joint.LowerLimit = -3;
            joint.UpperLimit = 3;
            joint.LimitEnabled = true;
            world.AddJoint(joint);

            // Without this, the first frame after loading would count the time spent loading and
            // step the world by that much.
            Game.ResetElapsedTime();
            base.LoadContent();
        }

        /// <summary>
        /// fixtureA is the newest scoop's own fixture. Returning true keeps every contact active,
        /// so the scoop still bounces off whatever it hit.
        /// </summary>
        protected bool scoopBody_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            // The sound and particles fire on every contact, including floor and Cat4 contacts, at
            // the scoop's position converted back to pixels.
            ScreenManager.PlayEffectSound((int)soundEffect.Collide); // play sound effect
            ScreenManager.PEngine.EmitterLocation = ConvertUnits.ToDisplayUnits(scoops[scoops.Count - 1].scoopBody.Position);
            ScreenManager.PEngine.DoParticle();
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
                return true;
            }
            else if (fixtureB.CollisionCategories != Category.Cat4)
            {

                // Unsubscribing with a new delegate instance works because delegates compare equal
                // when they share a target and method. After this swap, later hits on this scoop
                // can only cause a floor loss.
                scoops[scoops.Count - 1].scoopBody.OnCollision -= new OnCollisionEventHandler(scoopBody_OnCollision);
                scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBodyCollided_OnCollision);

                // Anchors are the bodies' local centres, and the length is set below to the
                // current centre distance, so the pair stays at its landing spacing.
                DistanceJoint joint = new DistanceJoint(
                    fixtureA.Body,
                    fixtureB.Body,
                    fixtureA.Body.LocalCenter,
                    fixtureB.Body.LocalCenter);

                // The joined bodies keep colliding with each other, so they still push apart
                // instead of overlapping.
                joint.CollideConnected = true;
                point1 = fixtureA.Body.WorldCenter;
                point2 = fixtureB.Body.WorldCenter;
                // Score falls with horizontal offset in sim units: 0.02 gives 60 / 0.02 = 3000,
                // 0.1 gives 60 / 0.1 = 600; both sides of 0.05 use 60, so a landing further off
                // never scores more than a closer one.
                if (Math.Abs(point1.X - point2.X) < 0.01)
                    scoreRatio = goalScore + 1000;
                else if (Math.Abs(point1.X - point2.X) < 0.05)
                    scoreRatio = (int)(60 / Math.Abs(point1.X - point2.X));
                else
                    scoreRatio = (int)(60 / Math.Abs(point1.X - point2.X));
                // Points build up across landings in the player's TempScore.
                ScreenManager.Player1.TempScore += scoreRatio;
                joint.Length = Vector2.Distance(point1, point2);
                world.AddJoint(joint);

                // The outcome is decided only when the sixth scoop lands. For example, a TempScore
                // of 6000 loses, because it must be strictly greater than goalScore.
                if (scoops.Count == numOfScoops)
                {
                    if (ScreenManager.Player1.TempScore > goalScore)
                    {
                        DoWin();
                    }
                    else
                        DoLose(LoseReason.InadequateScore);
                }
                else
                {
                    // The next scoop gets the landing handler, and only that scoop listens for its
                    // first landing.
                    scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));
                    scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
                }

                return true;
            }
            // A contact with a Cat4 body leaves the landing handler attached, so the scoop can
            // still land later.
            return true;
        }

        /// <summary>
        /// Attached to scoops that have already landed. It only checks for the floor, so any later
        /// contact with it still loses the stage.
        /// </summary>
        bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            return true;
        }

        private Vector2 point1;
        private Vector2 point2;
        private int scoreRatio;
        public override void Simulate(GameTime gameTime)
        {
            // While the screen is inactive, neither input nor physics advances.
            if(isActive)
            {
                if (ScreenManager.Input.isGamepadConnected(PlayerIndex.One))
                {

                    // Negative Y points up because gravity is +Y, so the A button makes the cone
                    // hop.
                    if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One))
                        cone.coneBody.ApplyLinearImpulse(new Vector2(0, -20));

                        // Both sticks' X values are added, so two full deflections give a force of
                        // 100, twice the keyboard's 50.
                        cone.coneBody.ApplyForce(
                            new Vector2((ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X 
                            + ScreenManager.Input.getRightThumbstickVector(PlayerIndex.One).X) * 50, 0));
                }
                if (ScreenManager.Input.isKeyDown(Keys.A) || ScreenManager.Input.isKeyDown(Keys.Left))
                        cone.coneBody.ApplyForce(new Vector2(-50, 0));

                    if (ScreenManager.Input.isKeyDown(Keys.D) || ScreenManager.Input.isKeyDown(Keys.Right))
                        cone.coneBody.ApplyForce(new Vector2(50, 0));

                // The elapsed milliseconds are turned into seconds, so a 60 fps frame steps the
                // world by about 0.0167 s.
                world.Step((float)gameTime.ElapsedGameTime.TotalMilliseconds * .001f);

                foreach (Joint j in world.JointList)
                {
                    if (j is DistanceJoint)
                    {
                        // The reaction force takes the inverse time step. A joint pulled harder
                        // than 375 is removed, which lets the scoops it joined come apart.
                        if (j.GetReactionForce(1.0f / ((float)gameTime.ElapsedGameTime.TotalMilliseconds * .001f)).Length() > 375f)
                        {
                            world.RemoveJoint(j);
                        }
                    }
                }
            }

            base.Simulate(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch sb)
        {
            sb.Begin();
            // The cone is drawn without rotation, while scoops below use their bodies' rotation.
            // All positions are converted from sim units to pixels.
            sb.Draw(Cone.GetTexture(), ConvertUnits.ToDisplayUnits(cone.coneBody.Position), null, Color.White, 0, cone.ConeOrigin, 1f, SpriteEffects.None, 0);
            foreach (Scoop scoop in scoops)
            {
                sb.Draw(scoop.scoopSprite, ConvertUnits.ToDisplayUnits(scoop.scoopBody.Position), null, Color.White, scoop.scoopBody.Rotation, scoop.ScoopOrigin, 1f, SpriteEffects.None, 0);
            }
            sb.End();
            base.Draw(gameTime, sb);
        }


        public override void ResetActive()
        {
            // A new world discards every old body and joint. Initialize and LoadContent then
            // rebuild the scene inside it.
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            base.ResetActive();
        }

        public override void ResetPassive()
        {
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            base.ResetPassive();
        }
    }
}
