/*
 * Runs a timed stacking stage: scoops drop one at a time from the screen centre onto a
 * player-steered cone, and each scoop that lands on the cone or the stack is glued there and
 * scored by how closely it lines up with what it hit. StartUp sets the goal and gravity,
 * Initialize sets the pixel-to-physics scale, and LoadContent builds the cone, floor, posts and
 * first scoop in the current world. Simulate then steps the physics and counts updates. Touching
 * the floor or either post loses at once, and surviving 900 updates wins outright. When the fifth
 * scoop lands, the running score must exceed the goal or the stage is lost.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Experiment_626.ScreenManaging;
using Experiment_626.PlayObjects;
using Experiment_626.Toolkit;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using System.Collections.Generic;

namespace Experiment_626.GameScreens
{
    public class Stage10 : GameScreen
    {
        ContentManager content;

        Cone cone;
        Vector2 screenCenter, point1, point2;

        float prevPosition = 0;
        /// <summary>
        /// Counts active Simulate calls since the last reset. It drives both the 900-update win and
        /// the shrinking goal.
        /// </summary>
        int updateCount = 0;
        /// <summary>
        /// counter tags the first scoop's fixture UserData and is then incremented. Neither
        /// ResetActive nor ResetPassive resets it.
        /// </summary>
        int scoreRatio, counter = 0;

        public Stage10(Game game, string screenName, string nextScreenName, ref ScreenManager manager)
            : base(game, screenName, nextScreenName, ref manager)
        {
        }

        public Stage10(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn,
            string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        { }

        public Stage10(Game game, bool isDrawn,
            string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        { }

        public override void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn,
            string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
        {
            // Integer division lowers the goal by one every 60 updates: at updateCount 0 it is
            // 900/60 + 1 = 16, at 600 it is 300/60 + 1 = 6, and at 899 it is 0 + 1 = 1.
            goalScore = (900 - updateCount) / 60 + 1;
            numOfScoops = 5;
            // Gravity is one unit along +Y (downward on screen) plus the inherited wind vector.
            // The world must exist before LoadContent adds bodies to it.
            world = new World(Vector2.UnitY + wind);

            base.StartUp(countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);
        }

        public override void Initialize()
        {
            // The scale is 90 display pixels per simulation unit. At that scale the posts 250
            // pixels either side of centre sit about 2.78 units away, and the 0.01 scoring
            // threshold is under one pixel.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);

            base.Initialize();
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            screenCenter = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f, Game.GraphicsDevice.Viewport.Height / 2f);
            
            scoops = new List<Scoop>();
            scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));
            // Only this first scoop receives a UserData tag; scoops spawned in the collision
            // handler get none.
            scoops[scoops.Count - 1].scoopBody.FixtureList[0].UserData = counter;
            counter++;
            
            // The cone starts centred horizontally, 75 pixels above the bottom edge. It is not
            // held on a rail, so only the applied forces and the edges limit where it goes.
            cone = new Cone(content, ref world, ConvertUnits.ToSimUnits(screenCenter.X, screenCenter.Y * 2 - 75));
            // With gravity enabled the cone falls onto the floor edge, and the A button impulse is
            // what lifts it.
            cone.coneBody.IgnoreGravity = false;
            // The floor spans the whole bottom edge. The two posts are 50-pixel vertical edges 250
            // pixels either side of centre, rising from the floor.
            Body floor = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(0, screenCenter.Y * 2), ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));
            Body leftPost = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(screenCenter.X - 250, screenCenter.Y * 2 - 50), ConvertUnits.ToSimUnits(screenCenter.X - 250, screenCenter.Y * 2));
            Body rightPost = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(screenCenter.X + 250, screenCenter.Y * 2 - 50), ConvertUnits.ToSimUnits(screenCenter.X + 250, screenCenter.Y * 2));

            floor.Restitution = 0f;
            // Cat1 marks every body whose contact with a scoop means losing: the floor and both
            // posts.
            floor.CollisionCategories = Category.Cat1;
            floor.Friction = 0f;
            leftPost.Restitution = 0f;
            leftPost.CollisionCategories = Category.Cat1;
            leftPost.Friction = 0f;
            rightPost.Restitution = 0f;
            rightPost.CollisionCategories = Category.Cat1;
            rightPost.Friction = 0f;

            // Only the newest scoop carries this handler; a landing swaps it out before the next
            // scoop is spawned.
            scoops[scoops.Count - 1].scoopBody.OnCollision += scoopBody_OnCollision;

            Game.ResetElapsedTime();
            base.LoadContent();
        }

        protected bool scoopBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            ScreenManager.PlayEffectSound((int)soundEffect.Collide);
            // The newest scoop is the only body holding this handler, so the emitter lands where
            // fixtureA's scoop touched.
            ScreenManager.PEngine.EmitterLocation = ConvertUnits.ToDisplayUnits(scoops[scoops.Count - 1].scoopBody.Position);
            ScreenManager.PEngine.DoParticle();

            if (fixtureB.CollisionCategories == Category.Cat1)
                DoLose(LoseReason.TouchFloor);
            else if (fixtureB.CollisionCategories != Category.Cat4)
            {
                // Swapping handlers before spawning the next scoop stops later contacts of a
                // landed scoop from scoring again or spawning extra scoops. After the swap, the
                // scoop only watches for the floor and posts.
                scoops[scoops.Count - 1].scoopBody.OnCollision -= scoopBody_OnCollision;
                scoops[scoops.Count - 1].scoopBody.OnCollision += scoopBodyCollided_OnCollision;
                // Anchoring both bodies at their centres, with the length later set to their
                // current separation, holds the scoop where it landed. CollideConnected lets the
                // two joined bodies still collide with each other.
                DistanceJoint joint = new DistanceJoint(fixtureA.Body, fixtureB.Body, fixtureA.Body.LocalCenter, fixtureB.Body.LocalCenter);
                joint.CollideConnected = true;

                point1 = fixtureA.Body.WorldCenter;
                point2 = fixtureB.Body.WorldCenter;

                // dx is the horizontal offset in simulation units. dx under 0.01 scores goalScore
                // + 1000 (1016 at the start); otherwise the score is 60/dx, so dx = 0.5 gives 120.
                if (System.Math.Abs(point1.X - point2.X) < .01)
                    scoreRatio = goalScore + 1000;
                else if (System.Math.Abs(point1.X - point2.X) < .05)
                    scoreRatio = (int)(60 / System.Math.Abs(point1.X - point2.X));
                else
                    scoreRatio = (int)(60 / System.Math.Abs(point1.X - point2.X));
                
                ScreenManager.Player1.TempScore = ScreenManager.Player1.TempScore + scoreRatio;
                joint.Length = Vector2.Distance(point1, point2);

                world.AddJoint(joint);
                
                // The count includes the scoop that just landed, so with numOfScoops at 5 this
                // decides on the fifth landing. The score must be strictly greater than the goal,
                // so a score equal to the goal loses.
                if (scoops.Count == numOfScoops)
                {
                    if (ScreenManager.Player1.TempScore > goalScore)
                        DoWin();
                    else
                        DoLose(LoseReason.InadequateScore);
                }
                else
                {
                    // Each new scoop spawns at screen centre and is given the first-contact
                    // handler.
                    scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));
                    scoops[scoops.Count - 1].scoopBody.OnCollision += scoopBody_OnCollision;
                }
            }
            return true;
        }

        private bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Landed scoops still lose on contact with the floor or a post, for example when the
            // stack tips over.
            if (fixtureB.CollisionCategories == Category.Cat1)
                DoLose(LoseReason.TouchFloor);
            return true;
        }

        public override void Simulate(GameTime gameTime)
        {
            if (isActive)
            {
                if (ScreenManager.Input.isGamepadConnected(PlayerIndex.One))
                {
                    // Gravity points along +Y, so negative Y is upward and this impulse makes the
                    // cone jump.
                    if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One))
                        cone.coneBody.ApplyLinearImpulse(new Vector2(0f, -20f));
                    // Stick X runs from -1 to 1, giving at most 50 units of force either way, the
                    // same as the keyboard.
                    cone.coneBody.ApplyForce(new Vector2((ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X) * 50, 0f));
                }
                if (ScreenManager.Input.isKeyDown(Keys.A) || ScreenManager.Input.isKeyDown(Keys.Left))
                    cone.coneBody.ApplyForce(new Vector2(-50f, 0f));

                if (ScreenManager.Input.isKeyDown(Keys.D) || ScreenManager.Input.isKeyDown(Keys.Right))
                    cone.coneBody.ApplyForce(new Vector2(50f, 0f));

                // Multiplying elapsed milliseconds by 0.001 gives the step in seconds, so the
                // simulation follows real frame time rather than a fixed step.
                world.Step((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f);

                updateCount++;

                // Reaching 900 active updates wins regardless of score.
                if (updateCount == 900)
                {
                    DoWin();
                }

                // The goal is recomputed each update with the StartUp formula, so a fifth landing
                // is judged against the goal at that moment.
                goalScore = (900 - updateCount) / 60 + 1; 
            }
            base.Simulate(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch sb)
        {
            sb.Begin();

            // The cone is drawn unrotated, while scoops use their body rotation.
            sb.Draw(Cone.GetTexture(), ConvertUnits.ToDisplayUnits(cone.coneBody.Position), null, Color.White, 0f, cone.ConeOrigin, 1f, SpriteEffects.None, 0f);

            foreach (Scoop scoop in scoops)
            {
                sb.Draw(scoop.scoopSprite, ConvertUnits.ToDisplayUnits(scoop.scoopBody.Position), null, Color.White, scoop.scoopBody.Rotation, scoop.ScoopOrigin, 1, SpriteEffects.None, 0);
            }

            sb.End();

            base.Draw(gameTime, sb);
        }

        public override void ResetActive()
        {
            // A fresh world drops every body and joint from the last attempt, and LoadContent then
            // rebuilds them in it. Clearing updateCount restarts the timer and the goal.
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            updateCount = 0;
            base.ResetActive();
        }

        public override void ResetPassive()
        {
            // This is the same rebuild as ResetActive, ending in the base passive reset instead.
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            updateCount = 0;
            base.ResetPassive();
        }
    }
}
