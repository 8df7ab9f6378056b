/*
 * Runs a stacking stage on a Farseer physics world in which scoops fall one at a time onto a cone
 * that the player slides along a rail. The wind changes at random to a new horizontal value rather
 * than just flipping direction. StartUp sets the goal, scoop count and initial wind, and
 * LoadContent builds the scoop, cone, floor and artifacts. Simulate applies input, steps the
 * world, spawns scoops on a timer and breaks overstressed joints. The collision handlers score
 * each landing and decide the stage once the last scoop has landed, or end it as soon as a scoop
 * touches the floor.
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
    public class Stage8 : GameScreen
    {
        #region Loading Content Variables
        ContentManager content;
        #endregion

        /// <summary>
        /// The player's cone, recreated with every LoadContent.
        /// </summary>
        Cone cone;
        Vector2 screenCenter;
        /// <summary>
        /// Centers of the two bodies in the most recent landing; they feed the score and the joint
        /// length.
        /// </summary>
        Vector2 point1, point2;
        int scoreRatio;
        /// <summary>
        /// updateCount is the number of steps since the last spawn, maxCount is the spawn interval,
        /// and untouchedScoops is the number of scoops still falling.
        /// </summary>
        int updateCount, maxCount, untouchedScoops;

        public Stage8(Game game, string screenName, string nextScreenName, ref ScreenManager manager)
            : base(game, screenName, nextScreenName, ref manager)
        {
        }

        public Stage8(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName,
            string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        {
        }

        public Stage8(Game game, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        {
        }

        public override void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName,
        string nextScreenName, string prevScreenName, ref ScreenManager manager)
        {
            // Starting up specific attributes
            goalScore = 9000;
            // A stage with eight scoops and a goal of 9000, so the total must reach at least 9001.
            numOfScoops = 8;
            maxCount = 120;
            wind = new Vector2(0.3f, 0);
            // The initial gravity is (0.3, 1), and the stored wind lets both resets recreate this
            // same starting gravity.
            world = new World(Vector2.UnitY + wind);
            // Starting up generic attributes
            base.StartUp(countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);
        }

        public override void Initialize()
        {
            // Ninety pixels per simulation unit. LoadContent depends on this ratio for every
            // conversion, so Initialize has to run first.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);

            base.Initialize();
        }

        public override void LoadContent()
        {
            // The content manager survives resets and is created only on the first load.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            screenCenter = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f, Game.GraphicsDevice.Viewport.Height / 2f);

            // A reload restarts the spawn timer from zero.
            updateCount = 0;
            // Only one scoop exists at this point and it has not touched anything yet. The
            // stage is decided when this count of scoops still falling is back to 0, so it has
            // to match them.
            untouchedScoops = 1;

            #region Making Scoop

            scoops = new List<Scoop>();
            // The first scoop is dropped at the center of the screen.
            scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter.X)));
            #endregion

            #region Making Cone
            // The cone spawns 75 pixels above the bottom of the viewport.
            Vector2 coneSpawn = ConvertUnits.ToSimUnits(screenCenter.X, screenCenter.Y * 2 - 75);
            cone = new Cone(content, ref world, coneSpawn);
            #endregion

            // The floor is an edge across the bottom of the viewport. Its Cat1 category marks it
            // for the lose checks in both collision handlers.
            Body floorBody = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(0, screenCenter.Y * 2),
                                                            ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));
            floorBody.Restitution = 0;
            floorBody.CollisionCategories = Category.Cat1;
            floorBody.Friction = 0;

            // The landing handler is attached only to the newest scoop.
            scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);

            // The rail lets the cone move only along X, within 3 simulation units of its spawn,
            // which is 270 pixels either side.
            FixedPrismaticJoint prismaticJoint = new FixedPrismaticJoint(cone.coneBody, coneSpawn, Vector2.UnitX);
            prismaticJoint.LowerLimit = -3;
            prismaticJoint.UpperLimit = 3;
            prismaticJoint.LimitEnabled = true;
            world.AddJoint(prismaticJoint);

            // The initial artifacts are scattered from the screen center.
            Artifact.addDrops(ref world, ConvertUnits.ToSimUnits(screenCenter));

            // Clears elapsed time so that loading time does not go into the first physics step.
            Game.ResetElapsedTime();

            base.LoadContent();
        }

        /// <summary>
        /// Handles a scoop that is still falling. Every contact plays a sound and emits particles.
        /// A floor contact loses the stage. A contact with a Cat4 fixture changes nothing else, and
        /// any other fixture counts as the scoop's landing.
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
                // After this swap, this scoop's later contacts matter only when they hit the
                // floor, so it is scored and jointed once.
                fixtureA.Body.OnCollision -= new OnCollisionEventHandler(scoopBody_OnCollision);


                fixtureA.Body.OnCollision += new OnCollisionEventHandler(scoopBodyCollided_OnCollision);
                // A landing scoop leaves the falling count; the stage can be decided only when
                // this count reaches 0.
                untouchedScoops -= 1;

                // Connects the two bodies to make Scoop Ice cream.
                DistanceJoint distanceJoint = new DistanceJoint(fixtureA.Body, fixtureB.Body, fixtureA.Body.LocalCenter, fixtureB.Body.LocalCenter);
                // Collision stays on between the joined bodies, so the scoop still rests on what
                // it hit.
                distanceJoint.CollideConnected = true;

                // Only the X difference of these centers affects the score.
                point1 = fixtureA.Body.WorldCenter;
                point2 = fixtureB.Body.WorldCenter;

                // Little to no change, equals maximum bonus
                if (Math.Abs(point1.X - point2.X) < 0.01)
                {
                    // A nearly centered landing, within 0.01, earns a flat 10000, which is more
                    // than the goal on its own.
                    scoreRatio = goalScore + 1000;
                }
                else if (Math.Abs(point1.X - point2.X) < 0.05)
                {
                    // The score is 60 divided by the offset, truncated. For example, 0.04 gives
                    // 1500.
                    scoreRatio = (int)(60 / (Math.Abs(point1.X - point2.X)));
                }
                // Normal computation
                else
                {
                    // Wider offsets use the same formula: 0.3 earns 200, and 1.5 earns 40.
                    scoreRatio = (int)(60 / (Math.Abs(point1.X - point2.X)));
                }


                // Each landing adds to Player1's running temporary score.
                ScreenManager.Player1.TempScore = ScreenManager.Player1.TempScore + scoreRatio;

                // The joint keeps the two bodies at the distance they had when they touched.
                distanceJoint.Length = Vector2.Distance(point1, point2);


                world.AddJoint(distanceJoint);
                // It has produced an ice cream with numOfScoops Scoops.
                if (scoops.Count == numOfScoops && untouchedScoops == 0)
                {
                    // Checked only when all eight scoops exist and none are still falling. The
                    // total must exceed 9000, so exactly 9000 loses.
                    if (ScreenManager.Player1.TempScore > goalScore)
                    {
                        DoWin();
                    }
                    else
                        DoLose(LoseReason.InadequateScore);
                }
            }


            // Always returns true, so contacts are resolved by the physics engine as usual.
            return true;
        }

        /// <summary>
        /// Handles scoops that have already landed: reaching the floor still loses the stage, even
        /// after the scoop has been scored.
        /// </summary>
        private bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            return true;
        }
        public override void Simulate(GameTime gameTime)
        {
            // Input and stepping are skipped while inactive, but the base Simulate still runs.
            if (isActive)
            {
                if (ScreenManager.Input.isGamepadConnected(PlayerIndex.One))
                {
                    // Pressing A pushes the cone up, against gravity, which points along positive
                    // Y.
                    if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One))
                        cone.coneBody.ApplyLinearImpulse(new Vector2(0, -20));
                    // The summed thumbstick X values are scaled by 75, up to 150 in one direction.
                    cone.coneBody.ApplyForce(new Vector2((ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X +
                                                    ScreenManager.Input.getRightThumbstickVector(PlayerIndex.One).X) * 75, 0));
                }
                // A held key adds a force of 50 per step, which stacks with any gamepad force.
                if (ScreenManager.Input.isKeyDown(Keys.A) || ScreenManager.Input.isKeyDown(Keys.Left))
                    cone.coneBody.ApplyForce(new Vector2(-50, 0));
                if (ScreenManager.Input.isKeyDown(Keys.D) || ScreenManager.Input.isKeyDown(Keys.Right))
                    cone.coneBody.ApplyForce(new Vector2(50, 0));


                // The physics step uses elapsed seconds; for example, 33 ms becomes 0.033.
                world.Step((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f);
                updateCount++;
                // Every maxCount steps a scoop is added until there are numOfScoops of them. Once
                // the last one has spawned, the counter no longer resets.
                if (updateCount == maxCount && scoops.Count < numOfScoops)
                {
                    updateCount = 0;
                    untouchedScoops++;
                    scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter.X)));
                    // The new scoop is counted as falling and gets the landing handler.
                    scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
                }

                // On a spawn step the counter is 0, so this check and the wind check below both
                // fire on that step too.
                if ((updateCount % 5) == 0)
                {
                    Artifact.addDrops(ref world, ConvertUnits.ToSimUnits(screenCenter));
                }
                // Every 60 steps there is a 70 percent chance that the wind is rerolled.
                if ((updateCount % 60) == 0)
                {
                    Random rand = new Random();
                    int randomChance = rand.Next(100);
                    if (randomChance < 70)
                    {
                        Random windRand = new Random();
                        // The new horizontal gravity is uniform in [-0.3, 0.3); a draw of 0.75
                        // gives 0.15. This replaces the stored starting wind until the next reset.
                        world.Gravity.X = ((float)windRand.NextDouble() * 0.6f - 0.3f);
                    }
                }

                // Removes any scoop joint whose reaction force, computed with this frame's inverse
                // time step, exceeds 375. Such a joint comes apart instead of holding.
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

            // Artifacts are drawn at 0.4 scale, rotated with their bodies.
            foreach (Artifact f in Artifact.GetArtifactList())
            {
                sb.Draw(f.artifactSprite, ConvertUnits.ToDisplayUnits(f.artifactBody.Position),
                    null, Color.White, f.artifactBody.Rotation, f.ArtifactOrigin, 0.4f, SpriteEffects.None, 0f);
            }

            // The cone is drawn without rotation.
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
        /// Creates a new world with the starting wind before Initialize and LoadContent.
        /// LoadContent fills whichever world is current, so the world must be replaced first.
        /// </summary>
        public override void ResetActive()
        {
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            // The artifact list belongs to the Artifact class, so it is reloaded separately after
            // the rebuild.
            Artifact.ReloadList();
            base.ResetActive();
        }

        /// <summary>
        /// Performs the same rebuild as ResetActive and ends in the base passive reset.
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
