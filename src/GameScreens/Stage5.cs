/*
 * Runs a scoop-stacking stage like Stage11, adding falling pebbles as a hazard and two short walls
 * near the bottom. StartUp sets the goal, the scoop and pebble counts, and the world. LoadContent
 * builds the floor, walls, cone and first scoop. Simulate reads input, steps the physics, and
 * every maxCount updates spawns either a pebble or a scoop, then drops overstressed distance
 * joints. The collision handlers score each scoop's landing by horizontal alignment and join it to
 * what it hit. They end the stage as lost on a Cat1 or Cat5 touch, or as won or lost once all
 * scoops have landed.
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

using Experiment_626.ScreenManaging;
using Experiment_626.PlayObjects;
using Experiment_626.Toolkit;


namespace Experiment_626.GameScreens
{
    public class Stage5 : GameScreen
    {
        ContentManager content;

        // The cone object
        Cone cone;

        // The pebble objects
        List<Pebble> pebbles;

        Vector2 screenCenter;

        /// <summary>
        /// World centers of a landing scoop and the body it struck, used for scoring and for the
        /// joint length.
        /// </summary>
        Vector2 point1, point2;

        /// <summary>
        /// Points from the latest landing, which are added to the player's TempScore.
        /// </summary>
        int scoreRatio;

        /// <summary>
        /// updateCount counts Simulate calls since the last spawn, and maxCount is the number of
        /// calls between spawns.
        /// </summary>
        int updateCount, maxCount;
        int untouchedScoops;
        public Stage5(Game game, string screenName, string nextScreenName, ref ScreenManager manager) : base(game, screenName, nextScreenName, ref manager) { }
        public Stage5(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager) { }
        public Stage5(Game game, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager) : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager) { }

        public override void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
        {
            // The player needs more than 9000 points over 10 scoops, with at most 3 pebbles
            // dropped among them.
            goalScore = 9000;
            numOfScoops = 10;
            maxCount = 120;
            numOfPebbles = 3;

            // Gravity is one unit along +Y plus the inherited wind, and the world exists before
            // base.StartUp runs.
            world = new World(Vector2.UnitY + wind);

            base.StartUp(countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);

        }

        public override void Initialize()
        {
            // All unit conversions in this stage depend on this ratio, so it is set before the
            // reset path's LoadContent builds bodies.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);
            base.Initialize();
        }

        public override void LoadContent()
        {
            if (content == null)
            {
                // Created only on the first load and reused by every reset.
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            screenCenter = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f, Game.GraphicsDevice.Viewport.Height / 2f);
            
            updateCount = 0;
            // Counts scoops that have not yet landed on the stack. It starts at 1 for the scoop
            // added just below.
            untouchedScoops = 1;

            scoops = new List<Scoop>();
            scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));

            // The cone sits 75 display units above the bottom edge, horizontally centered.
            Vector2 start = ConvertUnits.ToSimUnits(screenCenter.X, screenCenter.Y * 2 - 75);
            cone = new Cone(content, ref world, start);

            // The floor spans the full width along the bottom, and any scoop touching Cat1 ends
            // the stage as TouchFloor.
            Body floor = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(0, screenCenter.Y * 2), ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));
            floor.Restitution = 0;
            floor.CollisionCategories = Category.Cat1;
            floor.Friction = 0;

            // Each wall is 50 display units tall and stands on the bottom edge, offset 3.75 times
            // DisplayUnitsToSimUnitsRatio display units either side of center. No collision
            // category is set on the walls here.
            Body LeftWall = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(screenCenter.X - 3.75f * ConvertUnits.DisplayUnitsToSimUnitsRatio, screenCenter.Y * 2), ConvertUnits.ToSimUnits(screenCenter.X - 3.75f * ConvertUnits.DisplayUnitsToSimUnitsRatio, screenCenter.Y * 2-50));
            LeftWall.Restitution = 0f;
            LeftWall.Friction = 0;

            Body RightWall = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(screenCenter.X + 3.75f * ConvertUnits.DisplayUnitsToSimUnitsRatio, screenCenter.Y * 2), ConvertUnits.ToSimUnits(screenCenter.X + 3.75f * ConvertUnits.DisplayUnitsToSimUnitsRatio, screenCenter.Y * 2-50));
            RightWall.Restitution = 0f;
            RightWall.Friction = 0;

            // Only scoops still carrying this handler can score and attach.
            scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);

            // Restricts the cone to sliding along X, at most 3 sim units either side of its start.
            FixedPrismaticJoint xMove = new FixedPrismaticJoint(cone.coneBody, start, Vector2.UnitX);
            xMove.LowerLimit = -3f;
            xMove.UpperLimit = 3f;
            xMove.LimitEnabled = true;
            world.AddJoint(xMove);

            // Each load starts with no pebbles, because the list is replaced along with the rest
            // of the stage.
            pebbles = new List<Pebble>();
            Game.ResetElapsedTime();
            base.LoadContent();

        }

        /// <summary>
        /// Handles a scoop that has not landed, with fixtureA taken as the scoop and fixtureB as
        /// what it hit. Cat1 is checked before Cat5, and both lose. A Cat4 contact only plays sound
        /// and particles. Any other contact counts as a landing and is scored. Returning true lets
        /// every contact proceed.
        /// </summary>
        protected bool scoopBody_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            ScreenManager.PlayEffectSound((int)soundEffect.Collide);
            // The effect is placed at the scoop that collided.
            ScreenManager.PEngine.EmitterLocation = ConvertUnits.ToDisplayUnits(fixtureA.Body.Position);
            ScreenManager.PEngine.DoParticle();

            // If the scoop hits the floor, the stage is lost.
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
                // Swapping to the landed handler means this scoop scores and gets a joint only
                // once, while later floor or rock touches still lose.
                fixtureA.Body.OnCollision -= new OnCollisionEventHandler(scoopBody_OnCollision);
                fixtureA.Body.OnCollision += new OnCollisionEventHandler(scoopBodyCollided_OnCollision);
                untouchedScoops--;

                // Create the distance joint between the two scoops.
                DistanceJoint joint = new DistanceJoint(fixtureA.Body, fixtureB.Body, fixtureA.Body.LocalCenter, fixtureB.Body.LocalCenter);
                // The joined bodies keep colliding rather than overlapping.
                joint.CollideConnected = true;

                point1 = fixtureA.Body.WorldCenter;
                point2 = fixtureB.Body.WorldCenter;

                // Score grows as horizontal misalignment shrinks, with dx in sim units. dx 0.02
                // gives 60/0.02 = 3000. dx 0.1 gives 60/0.1 = 600. dx 1 gives 60.
                if (Math.Abs(point1.X - point2.X) < 0.01)
                {
                    // A landing within 0.01 is worth 10000, which exceeds the 9000 goal by itself.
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

                // TempScore only ever grows here, so each landing adds to the total.
                ScreenManager.Player1.TempScore += scoreRatio;

                // Keeps the current distance between the two bodies.
                joint.Length = Vector2.Distance(point1, point2);

                // Add the joint to the world.
                world.AddJoint(joint);

                // The stage is decided only when all 10 scoops exist and none is still falling. A
                // win requires TempScore strictly above goalScore, so exactly 9000 loses.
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
        /// For landed scoops, a floor touch still loses as TouchFloor and a Cat5 touch as
        /// TouchRock.
        /// </summary>
        private bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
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
            if (isActive)
            {
                // The X button gives an upward impulse of 20. The X values of both sticks are
                // summed and scaled by 75, so with both pushed fully one way the force reaches
                // ±150.
                if (ScreenManager.Input.isGamepadConnected(PlayerIndex.One))
                {
                    if (ScreenManager.Input.isButtonPressed(Buttons.X, PlayerIndex.One))
                        cone.coneBody.ApplyLinearImpulse(new Vector2(0, -20));

                    cone.coneBody.ApplyForce(new Vector2((ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X + ScreenManager.Input.getRightThumbstickVector(PlayerIndex.One).X) * 75, 0));
                }

                // The keyboard adds ±50, and holding both directions cancels out.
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
                // When the spawn time comes, a coin flip picks a pebble while fewer than
                // numOfPebbles exist, and otherwise a scoop is added. A pebble also resets
                // updateCount, so it delays the next scoop by a full 120 updates. Pebbles never
                // count toward numOfScoops or untouchedScoops. Once all scoops exist, no more
                // pebbles spawn either.
                if (updateCount == maxCount && scoops.Count != numOfScoops)
                {
                    Random rand = new Random();
                    bool addPebble = rand.Next(0, 2) == 0 && pebbles.Count != numOfPebbles;
                    if (addPebble)
                    {
                        updateCount = 0;
                        pebbles.Add(new Pebble(content, ref world, ConvertUnits.ToSimUnits(screenCenter)));
                    }
                    else
                    {
                        updateCount = 0;
                        untouchedScoops++;
                        scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));
                        scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
                    }
                }

                // A distance joint whose reaction force exceeds 400 is removed, so its scoop falls
                // free. GetReactionForce takes the inverse step time, about 60 at 60 updates per
                // second.
                foreach (Joint j in world.JointList)
                {
                    if (j is DistanceJoint)
                    {
                        if(j.GetReactionForce(1/((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f)).Length() > 400)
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

            //Draw the pebbles and scoops
            foreach (Pebble pebble in pebbles)
            {
                sb.Draw(Pebble.GetTexture(), ConvertUnits.ToDisplayUnits(pebble.pebbleBody.Position), null, Color.White, pebble.pebbleBody.Rotation, pebble.PebbleOrigin, 1f, SpriteEffects.None, 0);
            }
            foreach (Scoop scoop in scoops)
            {
                // Scoops are drawn with their body rotation, while the cone is always drawn
                // unrotated.
                sb.Draw(scoop.scoopSprite, ConvertUnits.ToDisplayUnits(scoop.scoopBody.Position), null, Color.White, scoop.scoopBody.Rotation, scoop.ScoopOrigin, 1f, SpriteEffects.None, 0);
            }

            sb.End();

            base.Draw(gameTime, sb);
        }

        public override void ResetActive()
        {
            // Builds a fresh world and reruns Initialize and LoadContent, so the bodies, joints,
            // scoops and pebbles are all recreated while the StartUp constants carry over.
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
