/*
 * Runs a stacking stage on a Farseer physics world: the player slides a cone sideways while scoops
 * drop from the top centre and pebbles drop at random. Each step applies input, advances the
 * world, spawns the next object every maxCount steps, shifts the horizontal gravity and removes
 * any distance joint pulled too hard. A scoop's first collision with anything other than the
 * floor, a Cat5 body or the cone scores it by horizontal alignment and joins the two bodies.
 * Touching the floor or a Cat5 body loses; once all numOfScoops scoops are spawned and landed, the
 * score decides win or loss. The resets rebuild the world, then rerun Initialize and LoadContent.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Experiment_626.ScreenManaging;
using System.Collections.Generic;
using Experiment_626.PlayObjects;
using Experiment_626.Toolkit;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics.Contacts;
#endregion

namespace Experiment_626.GameScreens
{
    public class Stage9 : GameScreen
    {
        /// <summary>
        /// Created on the first LoadContent only, so resets reuse the same manager.
        /// </summary>
        ContentManager content;

        Cone cone;
        List<Pebble> pebbles;
        /// <summary>
        /// Hold the world centres of the last scoop and the body it landed on; they feed the score
        /// and the joint length.
        /// </summary>
        Vector2 screenCenter, point1, point2;

        /// <summary>
        /// updateCount counts steps since the last spawn, and maxCount is the spawn interval.
        /// untouchedScoops counts scoops still falling: +1 per spawn, -1 on first landing.
        /// </summary>
        int scoreRatio, updateCount, maxCount, untouchedScoops;


        public Stage9(Game game, string screenName, string nextScreenName, ref ScreenManager manager)
            : base(game, screenName, nextScreenName, ref manager)
        {

        }

        public Stage9(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        {

        }

        public Stage9(Game game, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        {

        }

        /// <summary>
        /// Sets the level's goal, scoop and pebble counts, spawn interval and wind, and builds the
        /// world before the base setup runs.
        /// </summary>
        public override void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
        {
            goalScore = 9000;
            numOfScoops = 8;
            maxCount = 110;
            wind = new Vector2(0.3f, 0);
            numOfPebbles = 4;

            // Gravity starts at (0.3, 1): straight down plus the wind; Simulate later replaces
            // only the X part.
            world = new World(Vector2.UnitY + wind);

            base.StartUp(countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);
        }

        public override void Initialize()
        {
            // Sets the pixel-to-simulation scale that every ToSimUnits and ToDisplayUnits call
            // below depends on.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);

            base.Initialize();
        }


        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            screenCenter = new Vector2(ScreenManager.Game.GraphicsDevice.Viewport.Width / 2f, ScreenManager.Game.GraphicsDevice.Viewport.Height / 2f);

            updateCount = 0;
            // Starts at 1 because the first scoop is created next and has not landed yet.
            untouchedScoops = 1;

            scoops = new List<Scoop>();
            scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter.X)));

            // screenCenter.Y * 2 is the viewport height, so the cone starts 75 pixels above the
            // bottom; at 720 pixels high that is y = 645.
            Vector2 coneBasicPos = ConvertUnits.ToSimUnits(screenCenter.X, screenCenter.Y * 2 - 75);
            cone = new Cone(content, ref world, coneBasicPos);

            Body floorBody = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(0, screenCenter.Y * 2), ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));
            floorBody.Restitution = 0;
            // Cat1 marks the floor; both scoop handlers end the stage on any contact with a Cat1
            // fixture.
            floorBody.CollisionCategories = Category.Cat1;
            floorBody.Friction = 0;

            // A short wall 50 pixels tall rises from the floor on each side of centre, offset by
            // 2.5 times the unit ratio; no category is set on them.
            Body leftEdge = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(screenCenter.X - (2.5f * ConvertUnits.DisplayUnitsToSimUnitsRatio), screenCenter.Y * 2),
                                                                ConvertUnits.ToSimUnits(screenCenter.X - (2.5f * ConvertUnits.DisplayUnitsToSimUnitsRatio), (screenCenter.Y * 2) - 50));
            leftEdge.Restitution = 0;
            leftEdge.Friction = 0;

            Body rightEdge = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(screenCenter.X + (2.5f * ConvertUnits.DisplayUnitsToSimUnitsRatio), screenCenter.Y * 2),
                                                                ConvertUnits.ToSimUnits(screenCenter.X + (2.5f * ConvertUnits.DisplayUnitsToSimUnitsRatio), (screenCenter.Y * 2) - 50));
            rightEdge.Restitution = 0;
            rightEdge.Friction = 0;

            // Only the first scoop is hooked here; Simulate hooks each later scoop as it spawns.
            scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);

            // Keeps the cone on a horizontal line through its start, limited to 3 simulation units
            // either side.
            FixedPrismaticJoint fpj = new FixedPrismaticJoint(cone.coneBody, coneBasicPos, Vector2.UnitX);
            fpj.LowerLimit = -3f;
            fpj.UpperLimit = 3f;
            fpj.LimitEnabled = true;
            world.AddJoint(fpj);

            Artifact.addDrops(ref world, ConvertUnits.ToSimUnits(screenCenter));

            pebbles = new List<Pebble>();

            // Stops the first Simulate step after loading from counting the time spent loading.
            Game.ResetElapsedTime();

            base.LoadContent();
        }

        /// <summary>
        /// Handles a falling scoop's contacts. It returns true so the contact still takes effect.
        /// </summary>
        protected bool scoopBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            ScreenManager.PlayEffectSound((int)soundEffect.Collide);
            // fixtureA belongs to the scoop that fired the event, whatever order the scoops land
            // in.
            ScreenManager.PEngine.EmitterLocation = ConvertUnits.ToDisplayUnits(fixtureA.Body.Position);
            ScreenManager.PEngine.DoParticle();

            // Equality checks mean the fixture must have exactly that one category for a branch to
            // match.
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            else if (fixtureB.CollisionCategories == Category.Cat5)
            {
                DoLose(LoseReason.TouchRock);
            }
            else if (fixtureB.CollisionCategories == Category.Cat4)
            {
                //hit the cone, do nothing
            }
            else
            {
                // Swaps handlers so a landed scoop is scored and counted only once; later contacts
                // only check for losses.
                fixtureA.Body.OnCollision -= new OnCollisionEventHandler(scoopBody_OnCollision);
                fixtureA.Body.OnCollision += new OnCollisionEventHandler(scoopBodyCollided_OnCollision);
                untouchedScoops--;

                // Anchors sit at each body's centre, and CollideConnected keeps the two bodies
                // colliding with each other.
                DistanceJoint dj = new DistanceJoint(fixtureA.Body, fixtureB.Body, fixtureA.Body.LocalCenter, fixtureB.Body.LocalCenter);
                dj.CollideConnected = true;

                point1 = fixtureA.Body.WorldCenter;
                point2 = fixtureB.Body.WorldCenter;

                // The score grows as the horizontal offset between the two centres shrinks. For
                // example, 0.5 scores 60/0.5 = 120, 0.1 scores 600, and 0.04 scores 60/0.04 =
                // 1500. Below 0.01 the score is capped at goalScore + 1000 = 10000, which also
                // avoids dividing by a value near zero.
                if (Math.Abs(point1.X - point2.X) < 0.01f)
                {
                    //goalScore + 1000 is used here because
                    //the user would have to step in place with no
                    //movement.
                    scoreRatio = goalScore + 1000;
                }
                else if (Math.Abs(point1.X - point2.X) < 0.05f)
                {
                    scoreRatio = (int)(60f / Math.Abs(point1.X - point2.X));
                }
                else
                {
                    scoreRatio = (int)(60f / Math.Abs(point1.X - point2.X));
                }

                // Adds to the temporary score; the win test below reads this running total.
                ScreenManager.Player1.TempScore += scoreRatio;

                // Uses the distance at the moment of contact, so the joint holds the pair as they
                // landed instead of pulling them together.
                dj.Length = Vector2.Distance(point1, point2);
                world.AddJoint(dj);

                // Ends the stage only when all 8 scoops exist and none is still falling; a pebble
                // turn or a scoop mid-air delays the check.
                if (scoops.Count == numOfScoops && untouchedScoops == 0)
                {
                    // The comparison is strict, so exactly 9000 still loses.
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
        /// Replaces the first handler after a scoop lands: contacts with other scoops or the cone
        /// are now ignored, and only the floor or Cat5 ends the stage.
        /// </summary>
        private bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                base.DoLose(LoseReason.TouchFloor);
            }
            else if (fixtureB.CollisionCategories == Category.Cat5)
            {
                base.DoLose(LoseReason.TouchRock);
            }

            return true;
        }

        public override void Simulate(GameTime gameTime)
        {
            // Input, physics, spawning and joint checks all pause while the screen is inactive.
            if (isActive)
            {
                if (ScreenManager.Input.isGamepadConnected(PlayerIndex.One))
                {
                    if (ScreenManager.Input.isButtonPressed(Buttons.RightShoulder, PlayerIndex.One))
                        cone.coneBody.ApplyLinearImpulse(new Vector2(0, -20));

                    // Both sticks' X values add together, so two full sticks give a force of up to
                    // 150 either way; keyboard forces of 50 stack on top.
                    cone.coneBody.ApplyForce(new Vector2((ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X + ScreenManager.Input.getRightThumbstickVector(PlayerIndex.One).X) * 75, 0));
                }

                if (ScreenManager.Input.isKeyDown(Keys.A) || ScreenManager.Input.isKeyDown(Keys.Left))
                    cone.coneBody.ApplyForce(new Vector2(-50, 0));

                if (ScreenManager.Input.isKeyDown(Keys.D) || ScreenManager.Input.isKeyDown(Keys.Right))
                    cone.coneBody.ApplyForce(new Vector2(50, 0));

                // Converts milliseconds to seconds; a 16.67 ms frame steps the world by about
                // 0.0167 s.
                world.Step((float)gameTime.ElapsedGameTime.TotalMilliseconds * .001f);

                updateCount++;

                // Runs once updateCount reaches 110 and scoops remain to spawn. A coin flip picks
                // a pebble, but once 4 pebbles exist every spawn is a scoop.
                if (updateCount == maxCount && scoops.Count != numOfScoops)
                {
                    Random rand = new Random();
                    if (rand.Next(2) == 0 && pebbles.Count != numOfPebbles)
                    {
                        updateCount = 0;
                        pebbles.Add(new Pebble(content, ref world, ConvertUnits.ToSimUnits(screenCenter)));
                    }
                    else
                    {
                        updateCount = 0;
                        // The new scoop counts as falling until it lands.
                        untouchedScoops++;
                        scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter.X)));
                        scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
                    }
                }

                // Adds more drops every fifth step; right after a spawn resets updateCount to 0,
                // this fires too.
                if (updateCount % 5 == 0)
                {
                    Artifact.addDrops(ref world, ConvertUnits.ToSimUnits(screenCenter));
                }

                if (updateCount % 60 == 0)
                {
                    // Every 60 steps there is a 70% chance the horizontal gravity is redrawn
                    // uniformly between -0.3 and 0.3; vertical gravity stays at 1.
                    int rand = new Random().Next(100);

                    if (rand < 70)
                    {                       
                        world.Gravity.X = ((float)new Random().NextDouble() * (0.6f)) - 0.3f;
                    }
                }

                // Removes any distance joint whose pull is over 375 in a step, so a stack hit too
                // hard comes apart.
                foreach (Joint j in world.JointList)
                {
                    if (j is DistanceJoint)
                    {
                        // The reaction force needs the inverse timestep; at 16.67 ms that is 60.
                        if (j.GetReactionForce(1 / ((float)gameTime.ElapsedGameTime.TotalMilliseconds * .001f)).Length() > 375)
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
            // Draw order sets layering: drops at the back, then the cone, pebbles, and the scoops
            // on top.
            sb.Begin();

            foreach (Artifact a in Artifact.GetArtifactList())
            {
                // Drops are drawn at 40% size and the other sprites at full size.
                sb.Draw(a.artifactSprite, ConvertUnits.ToDisplayUnits(a.artifactBody.Position), null, Color.White,
                    a.artifactBody.Rotation, a.ArtifactOrigin, 0.4f, SpriteEffects.None, 0f);
            }

            // The cone is drawn with no rotation, whatever its body's angle.
            sb.Draw(Cone.GetTexture(), ConvertUnits.ToDisplayUnits(cone.coneBody.Position), null, Color.White,
                0f, cone.ConeOrigin, 1.0f, SpriteEffects.None, 0f);

            foreach (Pebble peb in pebbles)
            {
                sb.Draw(Pebble.GetTexture(), ConvertUnits.ToDisplayUnits(peb.pebbleBody.Position), null, Color.White,
                    peb.pebbleBody.Rotation, peb.PebbleOrigin, 1.0f, SpriteEffects.None, 0f);
            }

            foreach(Scoop sc in scoops)
            {
                sb.Draw(sc.scoopSprite, ConvertUnits.ToDisplayUnits(sc.scoopBody.Position), null, Color.White,
                    sc.scoopBody.Rotation, sc.ScoopOrigin, 1.0f, SpriteEffects.None, 0f);
            }

            sb.End();

            base.Draw(gameTime, sb);
        }

        public override void ResetActive()
        {
            // Uses the same starting gravity as StartUp, so any wind change made during play is
            // lost on reset.
            world = new World(Vector2.UnitY + wind);
            Initialize();
            // Rebuilds the scoop and pebble lists, walls, cone and joints inside the new world and
            // resets the counters.
            LoadContent();
            Artifact.ReloadList();

            base.ResetActive();
        }

        public override void ResetPassive()
        {
            // Does the same rebuild as ResetActive before handing off to the base passive reset.
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            Artifact.ReloadList();

            base.ResetPassive();
        }
    }
}
