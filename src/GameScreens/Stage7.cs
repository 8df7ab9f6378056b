/*
 * Runs one ice-cream stacking stage on a Farseer physics world. StartUp fixes the stage's goal
 * score, scoop count and sideways wind, and LoadContent builds the first scoop, a cone on a
 * horizontal rail and a floor edge. Simulate turns input into forces on the cone, steps the world,
 * spawns a new scoop every maxCount steps and flips the wind's direction at random. The scoop
 * collision handlers add to the player's score when a scoop lands, and end the stage when a scoop
 * touches the floor or once every scoop has landed. Both resets rebuild the world and then rerun
 * Initialize and LoadContent in that order.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Experiment_626.PlayObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Experiment_626.Toolkit;
using FarseerPhysics.Factories;
using Experiment_626.ScreenManaging;
using FarseerPhysics.Dynamics.Contacts;

namespace Experiment_626.GameScreens
{
    public class Stage7 : GameScreen
    {
        #region Loading Content Variables
        ContentManager content;
        #endregion
        
        /// <summary>
        /// The cone is the only body the player moves, and it is rebuilt on every LoadContent.
        /// </summary>
        Cone cone;
        Vector2 screenCenter;
        /// <summary>
        /// World centers of the two bodies from the latest scoop landing, used as scratch for the
        /// score.
        /// </summary>
        Vector2 point1, point2;
        int scoreRatio;
        /// <summary>
        /// updateCount counts Simulate steps since the last spawn; maxCount is the gap between
        /// spawns; untouchedScoops counts spawned scoops that have not yet landed on anything.
        /// </summary>
        int updateCount, maxCount, untouchedScoops;

        public Stage7(Game game, string screenName, string nextScreenName, ref ScreenManager manager)
            : base(game, screenName, nextScreenName, ref manager)
        {
        }

        public Stage7(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName,
            string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        {
        }

        public Stage7(Game game, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        {
        }

        public override void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName,
        string nextScreenName, string prevScreenName, ref ScreenManager manager)
        {
            // Starting up specific attributes
            goalScore = 8000;
            numOfScoops = 8;
            // maxCount is the number of Simulate steps between scoop spawns.
            maxCount = 120;
            wind = new Vector2(0.3f, 0);
            // Gravity starts as (0.3, 1), which pulls down with a small rightward wind; both
            // resets rebuild the world from the same stored wind.
            world = new World(Vector2.UnitY + wind);
            // Starting up generic attributes
            base.StartUp(countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);
        }

        public override void Initialize()
        {
            // Ninety display pixels per simulation unit. This must be set before LoadContent,
            // which converts screen sizes into simulation units with this ratio.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);

            base.Initialize();
        }

        public override void LoadContent()
        {
            // The content manager is created once and kept across resets, so a reload does not
            // make a new one.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            screenCenter = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f, Game.GraphicsDevice.Viewport.Height / 2f);

            // Zeroing the step counter restarts the spawn timer on every reload.
            updateCount = 0;
            // untouchedScoops counts scoops that have not landed yet; each still watches for its
            // own landing.
            untouchedScoops = 1;
            
            #region Making Scoop

            scoops = new List<Scoop>();
            // The first scoop is spawned at the horizontal center; Simulate adds the later ones.
            scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter.X)));
            #endregion

            #region Making Cone
            // Twice the screen center is the full viewport, so the cone sits 75 pixels above the
            // bottom edge.
            Vector2 coneSpawn = ConvertUnits.ToSimUnits(screenCenter.X, screenCenter.Y * 2 - 75);
            cone = new Cone(content, ref world, coneSpawn);
            #endregion

            // A floor edge runs along the bottom of the viewport. Its Cat1 category is what both
            // collision handlers test to detect a scoop reaching the ground.
            Body floorBody = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(0, screenCenter.Y * 2),
                                                            ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));
            floorBody.Restitution = 0;
            floorBody.CollisionCategories = Category.Cat1;
            floorBody.Friction = 0;

            // Only the newest scoop gets the landing handler, and it is swapped out on that
            // scoop's first landing.
            scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
            
            // The cone can slide only along X, up to 3 simulation units either side of its spawn,
            // which is 270 pixels at the 90 ratio.
            FixedPrismaticJoint prismaticJoint = new FixedPrismaticJoint(cone.coneBody, coneSpawn, Vector2.UnitX);
            prismaticJoint.LowerLimit = -3;
            prismaticJoint.UpperLimit = 3;
            prismaticJoint.LimitEnabled = true;
            world.AddJoint(prismaticJoint);
            
            // Scatters the first batch of artifacts from the screen center; Simulate adds more
            // every five steps.
            Artifact.addDrops(ref world, ConvertUnits.ToSimUnits(screenCenter));
            
            // Resetting elapsed time keeps the first step from covering the time spent loading.
            Game.ResetElapsedTime();

            base.LoadContent();
        }

        /// <summary>
        /// Runs for a scoop that has not landed yet. Every contact plays the collide sound and
        /// emits particles at the scoop. A floor contact loses the stage, and a contact with a Cat4
        /// fixture is passed over so the scoop keeps waiting. Any other contact counts as the
        /// scoop's landing.
        /// </summary>
        protected bool scoopBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            ScreenManager.PlayEffectSound((int)soundEffect.Collide);
            ScreenManager.PEngine.EmitterLocation =
                    ConvertUnits.ToDisplayUnits(fixtureA.Body.Position);
            ScreenManager.PEngine.DoParticle();

            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            // no more scoop logic since this is no longer the most recent one
            // makes sure joint can only be done once
            else if (fixtureB.CollisionCategories != Category.Cat4)
            {
                // Swapping the handlers makes the landing logic run once per scoop; after this,
                // only floor contacts matter for it.
                fixtureA.Body.OnCollision -= new OnCollisionEventHandler(scoopBody_OnCollision);

                fixtureA.Body.OnCollision += new OnCollisionEventHandler(scoopBodyCollided_OnCollision);

                untouchedScoops -= 1;

                // Connects the two bodies to make Scoop Ice cream.
                DistanceJoint distanceJoint = new DistanceJoint(fixtureA.Body, fixtureB.Body, fixtureA.Body.LocalCenter, fixtureB.Body.LocalCenter);
                // The joined bodies still collide with each other, so the scoop keeps resting on
                // what it landed on.
                distanceJoint.CollideConnected = true;


                // The score depends only on the horizontal offset between the two centers, in
                // simulation units.
                point1 = fixtureA.Body.WorldCenter;
                point2 = fixtureB.Body.WorldCenter;



                // Little to no change, equals maximum bonus
                if (Math.Abs(point1.X - point2.X) < 0.01)
                {
                    // Offsets under 0.01 get a flat goalScore + 1000, here 9000. At exactly 0.01
                    // the formula would already give 6000.
                    scoreRatio = goalScore + 1000;
                }
                else if (Math.Abs(point1.X - point2.X) < 0.05)
                {
                    // The score is 60 divided by the offset, truncated. An offset of 0.03 gives
                    // 2000, so a well-centered scoop is worth far more.
                    scoreRatio = (int)(60 / (Math.Abs(point1.X - point2.X)));
                }
                // Normal computation
                else
                {
                    // The same formula applies to wider offsets: 0.5 apart earns 120, and 2 apart
                    // earns 30.
                    scoreRatio = (int)(60 / (Math.Abs(point1.X - point2.X)));
                }
                // Landing scores accumulate on Player1's temporary score.
                ScreenManager.Player1.TempScore = ScreenManager.Player1.TempScore + scoreRatio;

                // Fixing the length at the current distance holds the two bodies at their landing
                // gap.
                distanceJoint.Length = Vector2.Distance(point1, point2);

                world.AddJoint(distanceJoint);
                // It has produced an ice cream with numOfScoops Scoops.
                if (scoops.Count == numOfScoops && untouchedScoops == 0)
                {
                    // The stage is decided only on a landing made with all scoops spawned and none
                    // still falling. The total must be strictly above goalScore, so exactly 8000
                    // loses.
                    if (ScreenManager.Player1.TempScore > goalScore)
                    {
                        DoWin();
                    }
                    else
                        DoLose(LoseReason.InadequateScore);
                }
            }

            // Returning true lets the physics engine resolve every contact normally.
            return true;
        }

        /// <summary>
        /// Handles scoops that have already landed. It watches only for the floor, so a scoop
        /// knocked off the stack still ends the stage.
        /// </summary>
        private bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            return true;
        }
        /// <summary>
        /// Input and physics run only while the screen is active; the base Simulate runs either
        /// way.
        /// </summary>
        public override void Simulate(GameTime gameTime)
        {
            if (isActive)
            {
                if (ScreenManager.Input.isGamepadConnected(PlayerIndex.One))
                {
                    // Button A gives an upward impulse, because gravity points along positive Y
                    // and negative Y is therefore up.
                    if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One))
                        cone.coneBody.ApplyLinearImpulse(new Vector2(0, -20));
                    // The X values of both thumbsticks are added, so the force can reach 150 with
                    // both pushed fully one way.
                    cone.coneBody.ApplyForce(new Vector2((ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X +
                                                    ScreenManager.Input.getRightThumbstickVector(PlayerIndex.One).X) * 75, 0));
                }
                // The keyboard applies a force of 50 each step while a key is held, on top of any
                // gamepad force.
                if (ScreenManager.Input.isKeyDown(Keys.A) || ScreenManager.Input.isKeyDown(Keys.Left))
                    cone.coneBody.ApplyForce(new Vector2(-50, 0));
                if (ScreenManager.Input.isKeyDown(Keys.D) || ScreenManager.Input.isKeyDown(Keys.Right))
                    cone.coneBody.ApplyForce(new Vector2(50, 0));


                // The world is stepped by the frame's elapsed seconds; for example, 16.7 ms
                // becomes 0.0167.
                world.Step((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f);
                updateCount++;
                // A scoop spawns each time the counter reaches maxCount until numOfScoops exist.
                // After that, the counter keeps growing and never resets.
                if (updateCount == maxCount && scoops.Count < numOfScoops)
                {
                    updateCount = 0;
                    // new Scoop also adds one more untouched Scoops
                    untouchedScoops += 1;
                    // Each new scoop starts untouched and gets the landing handler, which matches
                    // the increment above.
                    scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter.X)));
                    scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
                }

                // The counter is reset to 0 on a spawn step, so this check and the next one also
                // fire on that step.
                if ((updateCount % 5) == 0)
                {
                    Artifact.addDrops(ref world, ConvertUnits.ToSimUnits(screenCenter));
                }
                if ((updateCount % 60) == 0)
                {
                    // Every 60 steps there is a 70 percent chance that the wind's horizontal
                    // direction flips between +0.3 and -0.3.
                    Random rand = new Random();
                    int randomChance = rand.Next(100);
                    if (randomChance < 70)
                    {
                        world.Gravity.X *= -1;
                    }
                }

                // A scoop joint is removed when its reaction force, computed with this frame's
                // inverse time step, exceeds 375. This lets a scoop that is pulled too hard break
                // off the stack.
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

            // Artifacts are drawn at 40 percent scale with their body rotation.
            foreach (Artifact f in Artifact.GetArtifactList())
            {
                sb.Draw(f.artifactSprite, ConvertUnits.ToDisplayUnits(f.artifactBody.Position),
                    null, Color.White, f.artifactBody.Rotation, f.ArtifactOrigin, 0.4f, SpriteEffects.None, 0f);
            }

            // The cone is drawn with rotation 0, whatever its body's angle.
            sb.Draw(Cone.GetTexture(), ConvertUnits.ToDisplayUnits(cone.coneBody.Position),
                null, Color.White, 0, cone.ConeOrigin, 1f, SpriteEffects.None, 0f);
            foreach (Scoop s in scoops)
            {
                sb.Draw(s.scoopSprite, ConvertUnits.ToDisplayUnits(s.scoopBody.Position),
                        null, Color.White, s.scoopBody.Rotation, s.ScoopOrigin, 1f, SpriteEffects.None, 0f);
            }

            sb.End();

            base.Draw(gameTime, sb);
        }

        /// <summary>
        /// Builds a fresh world with the starting wind, then reruns Initialize and LoadContent. The
        /// order matters because LoadContent adds its bodies to whichever world is current.
        /// </summary>
        public override void ResetActive()
        {
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            // The artifact list is kept by the Artifact class itself rather than by this screen,
            // so it is reloaded after the world is rebuilt.
            Artifact.ReloadList();
            base.ResetActive();
        }

        /// <summary>
        /// Performs the same rebuild as ResetActive and differs only in which base reset it calls.
        /// </summary>
        public override void ResetPassive()
        {
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            Artifact.ReloadList();
            base.ResetPassive();
        }
    }
}
