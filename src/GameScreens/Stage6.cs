/*
 * Runs a physics stacking stage in which scoops and pebbles drop from the screen centre onto a
 * cone that the player slides sideways. Each scoop's first contact scores by how closely it lines
 * up horizontally with what it hit. StartUp sets the goal, the counts and the Farseer world.
 * LoadContent then builds the first scoop, the cone, the floor, two short side walls and a joint
 * that keeps the cone to horizontal travel. Simulate reads input, steps the world, spawns new
 * drops on a timer and breaks overstressed joints. The collision handlers end the stage in a loss
 * on floor or rock contact, or decide win or lose once every scoop has landed.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using Experiment_626.Toolkit;
using Experiment_626.ScreenManaging;
using Experiment_626.PlayObjects;

namespace Experiment_626.GameScreens
{
    public class Stage6 : GameScreen
    {
        /// <summary>
        /// Created once and kept across resets, because LoadContent only creates it when it is
        /// null.
        /// </summary>
        private ContentManager content;

        private Cone cone;
        private List<Pebble> pebbles;

        /// <summary>
        /// point1 and point2 hold the world centres of the last scoop and the body it landed on.
        /// They feed the score and the joint length.
        /// </summary>
        private Vector2 screenCenter, point1, point2;
        int scoreRatio;
        /// <summary>
        /// updateCount counts Simulate steps since the last spawn. maxCount is the number of steps
        /// between spawns.
        /// </summary>
        int updateCount, maxCount;

        /// <summary>
        /// The count of spawned scoops that have not yet made their first landing. The final
        /// win-or-lose check waits for it to reach 0.
        /// </summary>
        int untouchedScoops;

        public Stage6(Game game, string screenName,
           string nextScreenName, ref ScreenManager manager)
            : base(game, screenName, nextScreenName, ref manager)
        { }

        public Stage6(Game game, int countDown, bool isPaused,
            bool isActive, bool isDrawn, string screenName, string nextScreenName, 
            string prevScreenName, ref ScreenManager manager)
           : base(game, countDown, isPaused, isActive,
           isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        { }

        public Stage6(Game game, bool isDrawn, string screenName,
           string nextScreenName, string prevScreenName, ref ScreenManager manager)
           : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        { }


        public override void StartUp(int countDown, bool isPaused, bool isActive,
          bool isDrawn, string screenName, string nextScreenName, 
          string prevScreenName, ref ScreenManager manager)
        {
            // With a goal of 10000, a single near-perfect landing, scored as goalScore + 1000 =
            // 11000, already exceeds the goal.
            goalScore = 10000;
            numOfScoops = 10;
            maxCount = 100;
            numOfPebbles = 3;
            // Gravity is one sim unit per second squared downward, since +Y points down on screen,
            // plus the inherited wind vector.
            world = new World(Vector2.UnitY + wind);

            base.StartUp(countDown, isPaused, isActive, isDrawn,
                screenName, nextScreenName, prevScreenName, ref manager);
        }

        public override void Initialize()
        {
            // Sets the pixel-to-simulation ratio used by every ToSimUnits and ToDisplayUnits call
            // in LoadContent. It runs in Initialize, before LoadContent.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);
            base.Initialize();
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            screenCenter = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f,
                Game.GraphicsDevice.Viewport.Height / 2f);

            // Restarts the spawn timer, so the next drop comes maxCount steps after loading.
            updateCount = 0;

            // Matches the single scoop added below; it counts the scoops that have not yet landed.
            untouchedScoops = 1;

            // Replacing the list drops the scoops of an earlier run from drawing and scoring. The
            // reset methods create a new world before calling this.
            scoops = new List<Scoop>();
            scoops.Add(new Scoop(ref world,
                ConvertUnits.ToSimUnits(screenCenter)));

            // The cone starts horizontally centred, 75 pixels above the bottom edge of the
            // viewport.
            Vector2 pos = ConvertUnits.ToSimUnits(screenCenter.X,
                                        screenCenter.Y * 2 - 75f);
            cone = new Cone(content, ref world, pos);

            // The floor spans the bottom edge. Its Cat1 category is what both collision handlers
            // treat as a loss.
            Body floor = BodyFactory.CreateEdge(world,
            ConvertUnits.ToSimUnits(0, screenCenter.Y * 2),
            ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));

            floor.Restitution = 0.0f;
            floor.CollisionCategories = Category.Cat1;
            floor.Friction = 0f;

            // Two vertical walls, each 50 pixels tall, stand at the bottom edge on either side of
            // the centre. Each is offset by 3.75 times DisplayUnitsToSimUnitsRatio pixels, with no
            // friction or bounce.
            Body bucketEdge1 = BodyFactory.CreateEdge(world,
                ConvertUnits.ToSimUnits(screenCenter.X - 3.75f * ConvertUnits.DisplayUnitsToSimUnitsRatio,
                                    screenCenter.Y * 2),
                ConvertUnits.ToSimUnits(screenCenter.X - 3.75f * ConvertUnits.DisplayUnitsToSimUnitsRatio,
                                    screenCenter.Y * 2 - 50f));

            bucketEdge1.Restitution = 0.0f;
            bucketEdge1.Friction = 0f;

            Body bucketEdge2 = BodyFactory.CreateEdge(world,
                ConvertUnits.ToSimUnits(screenCenter.X + 3.75f * ConvertUnits.DisplayUnitsToSimUnitsRatio,
                                    screenCenter.Y * 2),
                ConvertUnits.ToSimUnits(screenCenter.X + 3.75f * ConvertUnits.DisplayUnitsToSimUnitsRatio,
                                    screenCenter.Y * 2 - 50f));

            bucketEdge2.Restitution = 0.0f;
            bucketEdge2.Friction = 0f;

            scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);

            // Constrains the cone to slide along the X axis through its start point, at most 3 sim
            // units either way.
            FixedPrismaticJoint pj = new FixedPrismaticJoint(cone.coneBody, pos, Vector2.UnitX);
            pj.LowerLimit = -3;
            pj.UpperLimit = 3;
            pj.LimitEnabled = true;
            world.AddJoint(pj);

            pebbles = new List<Pebble>();

            // Discards the time spent loading, so the first world step does not receive one very
            // large elapsed time.
            Game.ResetElapsedTime();
            base.LoadContent();
        }

        /// <summary>
        /// Runs on each contact of a scoop that has not yet landed. Sound and particles fire for
        /// every such contact, including ones that end up ignored. Returning true lets the contact
        /// proceed.
        /// </summary>
        protected bool scoopBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            ScreenManager.PlayEffectSound((int)soundEffect.Collide);
            ScreenManager.PEngine.EmitterLocation = ConvertUnits.ToDisplayUnits(fixtureA.Body.Position);
            ScreenManager.PEngine.DoParticle();
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            else if (fixtureB.CollisionCategories == Category.Cat5)
            {
                DoLose(LoseReason.TouchRock);
            }
            else if (fixtureB.CollisionCategories != Category.Cat4)
            {
                // After landing, the scoop only checks for floor or rock contacts, and one scoop
                // fewer is still falling.
                fixtureA.Body.OnCollision -= scoopBody_OnCollision;
                fixtureA.Body.OnCollision += scoopBodyCollided_OnCollision;
                untouchedScoops--;

                // Ties the scoop to what it landed on at their current centre distance.
                // CollideConnected keeps the two bodies colliding with each other.
                DistanceJoint joint = new DistanceJoint(fixtureA.Body, fixtureB.Body,
                fixtureA.Body.LocalCenter, fixtureB.Body.LocalCenter);
                joint.CollideConnected = true;

                point1 = fixtureA.Body.WorldCenter;
                point2 = fixtureB.Body.WorldCenter;

                // Score by horizontal offset dx in sim units. For dx 0.005 the score is goalScore
                // + 1000 = 11000. For dx 0.02 it is 60 / 0.02 = 3000. For dx 0.1 it is 60 / 0.1 =
                // 600.
                if (Math.Abs(point1.X - point2.X) < 0.01)
                {
                    scoreRatio = goalScore + 1000;
                }
                else if (Math.Abs(point1.X - point2.X) < 0.05)
                {
                    scoreRatio = (int)(60f / Math.Abs(point1.X - point2.X));
                }
                else
                {
                    scoreRatio = (int)(60f / Math.Abs(point1.X - point2.X));
                }
                // Scores add up across landings in TempScore. LoseScreen later shows them as "Your
                // Score".
                ScreenManager.Player1.TempScore += scoreRatio;

                joint.Length = Vector2.Distance(point1, point2);
                world.AddJoint(joint);

                // The result is decided only after all numOfScoops scoops have spawned and none
                // are still falling. For example, the tenth scoop's landing brings untouchedScoops
                // from 1 to 0.
                if (scoops.Count == numOfScoops && untouchedScoops == 0)
                {
                    // The comparison is strict, so a total of exactly 10000 counts as a loss.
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
        /// Handles contacts after a scoop has landed. It has no effects and no scoring, only the
        /// floor and rock loss checks.
        /// </summary>
        private bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            else if (fixtureB.CollisionCategories == Category.Cat5)
            {
                DoLose(LoseReason.TouchRock);
            }
            return true;
        }
        public override void Simulate(GameTime gameTime)
        {
            // When the screen is inactive, input and physics are skipped, so the world stays
            // frozen.
            if (isActive)
            {
                if (ScreenManager.Input.isGamepadConnected(PlayerIndex.One))
                {
                    // Because +Y is down, the negative impulse pushes the cone upward.
                    if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One))
                        cone.coneBody.ApplyLinearImpulse(new Vector2(0, -20));
                    // Both thumbsticks' X values are summed and scaled by 75. With both sticks
                    // fully right, the force is 150 to the right.
                    cone.coneBody.ApplyForce(new Vector2(
                        (ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X +
                        ScreenManager.Input.getRightThumbstickVector(PlayerIndex.One).X) * 75, 0));
                }
                if (ScreenManager.Input.isKeyDown(Keys.A) || ScreenManager.Input.isKeyDown(Keys.Left))
                    cone.coneBody.ApplyForce(new Vector2(-50, 0));
                if (ScreenManager.Input.isKeyDown(Keys.D) || ScreenManager.Input.isKeyDown(Keys.Right))
                    cone.coneBody.ApplyForce(new Vector2(50, 0));


                // Converts milliseconds to seconds. A 16.67 ms frame steps the world by about
                // 0.0167 s.
                world.Step((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f);

                updateCount++;
                // Spawning stops once numOfScoops scoops exist. After that, updateCount counts
                // past maxCount and never equals it again.
                if (updateCount == maxCount && scoops.Count != numOfScoops)
                {
                    Random rand = new Random();
                    // A pebble or a scoop is chosen with equal chance. After numOfPebbles pebbles,
                    // a pebble roll spawns a scoop instead.
                    switch (rand.Next(2))
                    {
                        case 0:
                            if (pebbles.Count != numOfPebbles)
                            {
                                updateCount = 0;
                                pebbles.Add(new Pebble(content, ref world,
                                    ConvertUnits.ToSimUnits(screenCenter)));
                            }
                            else
                            {
                                updateCount = 0;
                                // The new scoop counts as falling until it lands.
                                untouchedScoops++;
                                scoops.Add(new Scoop(ref world,
                                  ConvertUnits.ToSimUnits(screenCenter)));
                                scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
                            }
                            break;
                        case 1:
                            updateCount = 0;
                            untouchedScoops++;
                            scoops.Add(new Scoop(ref world,
                                    ConvertUnits.ToSimUnits(screenCenter)));
                            scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
                            break;
                    }
                }

                // Breaks any distance joint whose reaction force exceeds 450. The force is
                // computed with the inverse of the frame time, about 60 for a 16.67 ms frame, so
                // tall or badly balanced stacks come apart.
                foreach (Joint joint in world.JointList)
                {
                    if (joint is DistanceJoint)
                    {
                        if (joint.GetReactionForce((
                            1.0f/((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f))).Length() > 450f)
                        {
                            world.RemoveJoint(joint);
                        }
                    }
                }
            }
            base.Simulate(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch sb)
        {
            sb.Begin();

            // The cone is drawn with zero rotation, matching the joint that holds it to horizontal
            // sliding.
            sb.Draw(Cone.GetTexture(),
                    ConvertUnits.ToDisplayUnits(cone.coneBody.Position),
                    null,
                    Color.White, 0f, cone.ConeOrigin,
                    1f,
                    SpriteEffects.None,
                    0.0f);

            foreach (Scoop scoop in scoops)
            {
                sb.Draw(scoop.scoopSprite,
                        ConvertUnits.ToDisplayUnits(scoop.scoopBody.Position),
                        null,
                        Color.White, scoop.scoopBody.Rotation, scoop.ScoopOrigin,
                        1f,
                        SpriteEffects.None,
                        0.0f);
            }

            foreach (Pebble pebble in pebbles)
            {
                sb.Draw(Pebble.GetTexture(),
                    ConvertUnits.ToDisplayUnits(pebble.pebbleBody.Position),
                    null,
                    Color.White, pebble.pebbleBody.Rotation, pebble.PebbleOrigin,
                    1f,
                    SpriteEffects.None,
                    0.0f);
            }
            sb.End();
            base.Draw(gameTime, sb);
        }
        /// <summary>
        /// Creating the world first makes Initialize and LoadContent build the stage into a fresh
        /// world. The old bodies and joints stay with the discarded world.
        /// </summary>
        public override void ResetActive()
        {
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
