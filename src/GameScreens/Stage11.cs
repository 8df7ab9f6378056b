/*
 * Runs a stacking stage in which scoops drop one at a time from the screen center onto a cone that
 * the player slides left and right near the bottom. StartUp sets the stage constants and the
 * world. LoadContent builds the bodies and the first scoop. Simulate reads input, steps the
 * physics, spawns another scoop every maxCount updates and removes overstressed distance joints.
 * The collision handlers score each landing by how closely the scoop lines up horizontally with
 * what it struck, pin it there with a distance joint, and end the stage once every scoop has
 * landed or a scoop touches the floor or mud.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;

using Experiment_626.ScreenManaging;
using Experiment_626.PlayObjects;
using Experiment_626.Toolkit;

namespace Experiment_626.GameScreens
{
    public class Stage11 : GameScreen
    {
        /// <summary>
        /// Created on the first LoadContent only and kept across resets, so each rebuild of the
        /// cone loads through the same manager.
        /// </summary>
        ContentManager content;

        Cone cone;

        Vector2 screenCenter;

        /// <summary>
        /// World centers of a landing scoop and the body it struck, taken in the collision handler
        /// for scoring and for the joint length.
        /// </summary>
        Vector2 point1, point2;
        int scoreRatio;
        /// <summary>
        /// updateCount counts Simulate calls since the last spawn, and a new scoop appears when it
        /// reaches maxCount.
        /// </summary>
        int updateCount, maxCount;
        int untouchedScoops;


        public Stage11(Game game, string screenName, string nextScreenName, ref ScreenManager manager) : base(game, screenName, nextScreenName, ref manager) { }
        public Stage11(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager) { }
        public Stage11(Game game, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager) : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager) { }

        public override void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
        {
            goalScore = 6000;
            numOfScoops = 7;
            maxCount = 150;
            // Center of the mud patch in display units, drawn uniformly from [535, 745). It is
            // rolled only here, so ResetActive and ResetPassive rebuild the mud in the same place.
            mudPossition = (float)new Random().NextDouble() * 210f + 535f;

            // Gravity is one unit along +Y, which is screen down, plus the inherited wind.
            world = new World(Vector2.UnitY + wind);

            base.StartUp(countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);

        }

        public override void Initialize()
        {
            // Every ToSimUnits and ToDisplayUnits call depends on this ratio, so it is set before
            // the reset path's LoadContent builds bodies.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);
            base.Initialize();
        }

        public override void LoadContent()
        {
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            screenCenter = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f, Game.GraphicsDevice.Viewport.Height / 2f);

            updateCount = 0;
            // Tracks the scoops not yet landed.
            untouchedScoops = 1;


            scoops = new List<Scoop>();
            // The first scoop spawns at the screen center, which is why untouchedScoops starts at
            // 1.
            scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));

            // The cone sits 75 display units above the bottom edge, horizontally centered.
            Vector2 start = ConvertUnits.ToSimUnits(screenCenter.X, screenCenter.Y * 2 - 75);
            cone = new Cone(content, ref world, start);

            // The floor spans the full screen width along the bottom edge, and Cat1 is the
            // category that both collision handlers treat as a losing touch.
            Body floor = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(0, screenCenter.Y * 2), ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));
            floor.Restitution = 0f;
            floor.CollisionCategories = Category.Cat1;
            floor.Friction = 0;

            // The mud edge lies on the same line as the floor, as wide as the Mud texture and
            // centered on mudPossition. It is also Cat1, so a scoop landing in the mud loses just
            // as on the floor.
            Body mud = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(mudPossition - ScreenManager.GameTextures["Mud"].Width / 2, screenCenter.Y * 2), ConvertUnits.ToSimUnits(mudPossition + ScreenManager.GameTextures["Mud"].Width / 2, screenCenter.Y * 2));
            mud.Restitution = 0f;
            mud.CollisionCategories = Category.Cat1;
            mud.Friction = 100;

            scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);

            // Restricts the cone to sliding along X, at most 3 sim units either side of its start,
            // which is 270 display units at the ratio of 90.
            FixedPrismaticJoint xMove = new FixedPrismaticJoint(cone.coneBody, start, Vector2.UnitX);
            xMove.LowerLimit = -3f;
            xMove.UpperLimit = 3f;
            xMove.LimitEnabled = true;
            world.AddJoint(xMove);

            // Keeps the first Step after a load or reset from counting the time spent building the
            // stage.
            Game.ResetElapsedTime();
            base.LoadContent();

        }

        /// <summary>
        /// Handles a scoop that has not landed yet, with fixtureA taken as the scoop and fixtureB
        /// as what it hit. A Cat4 contact only plays sound and particles. Any other non-Cat1
        /// contact counts as a landing. Returning true lets every contact proceed.
        /// </summary>
        protected bool scoopBody_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            ScreenManager.PlayEffectSound((int)soundEffect.Collide);
            ScreenManager.PEngine.EmitterLocation = ConvertUnits.ToDisplayUnits(fixtureA.Body.Position);
            ScreenManager.PEngine.DoParticle();

            // If the scoop hits the floor, the stage is lost.
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            else if (fixtureB.CollisionCategories != Category.Cat4)
            {
                // Swapping handlers keeps a landed scoop from scoring or adding joints again on
                // later contacts, while a floor touch still loses.
                fixtureA.Body.OnCollision -= new OnCollisionEventHandler(scoopBody_OnCollision);
                fixtureA.Body.OnCollision += new OnCollisionEventHandler(scoopBodyCollided_OnCollision);
                untouchedScoops--;

                // Create the distance joint between the two scoops.
                DistanceJoint joint = new DistanceJoint(fixtureA.Body, fixtureB.Body, fixtureA.Body.LocalCenter, fixtureB.Body.LocalCenter);
                // The joined bodies keep colliding instead of passing through each other.
                joint.CollideConnected = true;

                point1 = fixtureA.Body.WorldCenter;
                point2 = fixtureB.Body.WorldCenter;

                // dx is in sim units. dx 0.02 scores 3000, dx 0.5 scores 120, and under 0.01
                // scores goalScore + 1000.
                if (Math.Abs(point1.X - point2.X) < 0.01)
                {
                    // A near-exact landing earns 7000 when goalScore is 6000, which clears the
                    // goal on its own.
                    scoreRatio = goalScore + 1000;
                }
                else if (Math.Abs(point1.X - point2.X) < 0.05)
                {
                    scoreRatio = (int)(60 / Math.Abs(point1.X - point2.X));
                }
                else
                {
                    scoreRatio = (int)(60 / Math.Abs(point1.X - point2.X));
                }

                ScreenManager.Player1.TempScore += scoreRatio;

                // Keeps the current distance between the two bodies.
                joint.Length = Vector2.Distance(point1, point2);

                // Add the joint to the world.
                world.AddJoint(joint);

                // The stage ends only after all numOfScoops scoops exist and none is still
                // falling. A win needs TempScore strictly above goalScore, so exactly 6000 loses.
                if (scoops.Count == numOfScoops && untouchedScoops == 0)
                {
                    if (ScreenManager.Player1.TempScore > goalScore)
                    {
                        DoWin();
                    }
                    else
                    {
                        DoLose(LoseReason.InadequateScore);
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Handles scoops that have already landed, where only a Cat1 touch matters.
        /// </summary>
        private bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            return true;
        }

        public override void Simulate(GameTime gameTime)
        {
            if (isActive)
            {
                // The X button gives an upward impulse of 20, since negative Y is up, and the left
                // stick's X scales a horizontal force of up to ±50.
                if (ScreenManager.Input.isGamepadConnected(PlayerIndex.One))
                {
                    if (ScreenManager.Input.isButtonPressed(Buttons.X, PlayerIndex.One))
                        cone.coneBody.ApplyLinearImpulse(new Vector2(0, -20));

                    cone.coneBody.ApplyForce(new Vector2(ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X * 50, 0));
                }

                // The keyboard adds ±50, so holding both directions cancels out.
                if (ScreenManager.Input.isKeyDown(Keys.A) || ScreenManager.Input.isKeyDown(Keys.Left))
                {
                    cone.coneBody.ApplyForce(new Vector2(-50, 0));
                }
                if (ScreenManager.Input.isKeyDown(Keys.D) || ScreenManager.Input.isKeyDown(Keys.Right))
                {
                    cone.coneBody.ApplyForce(new Vector2(50, 0));
                }

                // Elapsed milliseconds times 0.001 gives the step length in seconds.
                world.Step((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f);

                updateCount++;
                // A new scoop appears at the center every 150 updates until numOfScoops exist.
                // With 7 scoops, the last one spawns 900 updates after the load. Each spawn raises
                // untouchedScoops so the end check waits for it.
                if (updateCount == maxCount && scoops.Count != numOfScoops)
                {
                    updateCount = 0;
                    untouchedScoops++;
                    scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));
                    scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
                    
                }

                // A distance joint whose reaction force exceeds 375 is removed, so that scoop
                // falls free. GetReactionForce takes the inverse step time, which is about 60 at
                // 60 updates per second.
                foreach (Joint j in world.JointList)
                {
                    if (j is DistanceJoint)
                    {
                        if (j.GetReactionForce(1 / ((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f)).Length() > 375)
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

            // Draw the cone
            sb.Draw(Cone.GetTexture(), ConvertUnits.ToDisplayUnits(cone.coneBody.Position), null, Color.White, 0f, cone.ConeOrigin, 1f, SpriteEffects.None, 0);

            //Draw the scoops
            foreach (Scoop scoop in scoops)
            {
                // Scoops are drawn with their body rotation, while the cone above is always drawn
                // unrotated.
                sb.Draw(scoop.scoopSprite, ConvertUnits.ToDisplayUnits(scoop.scoopBody.Position), null, Color.White, scoop.scoopBody.Rotation, scoop.ScoopOrigin, 1f, SpriteEffects.None, 0);
            }

            Vector2 origin = new Vector2(ScreenManager.GameTextures["Mud"].Width / 2, ScreenManager.GameTextures["Mud"].Height / 2);

            // The origin is at the texture center, so placing the sprite half its height above the
            // bottom puts the mud's lower edge flush with the screen bottom.
            sb.Draw(ScreenManager.GameTextures["Mud"], new Vector2(mudPossition, screenCenter.Y*2-ScreenManager.GameTextures["Mud"].Height/2), null, Color.White, 0, origin, 1f, SpriteEffects.None, 0);
            
            sb.End();

            base.Draw(gameTime, sb);
        }

        public override void ResetActive()
        {
            // Builds a fresh world and reruns Initialize and LoadContent, so every body, joint and
            // scoop is recreated while the StartUp constants and mudPossition carry over.
            world = new World(Vector2.UnitY + wind);
            Initialize();
            this.LoadContent();
            base.ResetActive();
        }
        public override void ResetPassive()
        {
            // Does the same rebuild as ResetActive before the base passive reset.
            world = new World(Vector2.UnitY + wind);
            Initialize();
            this.LoadContent();
            base.ResetPassive();
        }
    }
}
