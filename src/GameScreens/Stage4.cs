/*
 * Runs a stacking stage with a timed spawner. The cone slides on a horizontal rail, and a new
 * scoop appears at screen centre every 120 updates until eight exist. Each scoop that lands on the
 * cone or the stack is glued there with a distance joint and scored by alignment. StartUp sets the
 * goal, the scoop limit and gravity, and LoadContent builds the rail-bound cone, the floor and the
 * first scoop and resets the spawn counters. Simulate steps the physics, spawns scoops and removes
 * any glue joint under too much strain. The stage is decided once all eight scoops exist and none
 * is still falling; the total must then exceed 8000.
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
using System;
using System.Collections.Generic;

namespace Experiment_626.GameScreens
{
    public class Stage4 : GameScreen
    {
        ContentManager content;

        Cone cone;
        Vector2 screenCenter, point1, point2;

        /// <summary>
        /// untouchedScoops counts spawned scoops that have not yet touched the stack, in whatever
        /// order they land.
        /// </summary>
        int scoreRatio, updateCount, maxCount, untouchedScoops;

        public Stage4(Game game, string screenName, string nextScreenName, ref ScreenManager manager)
            : base(game, screenName, nextScreenName, ref manager)
        {
        }

        public Stage4(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn,
            string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        { }

        public Stage4(Game game, bool isDrawn,
            string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        { }

        public override void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn,
            string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
        {
            // A dead-centre landing scores goalScore + 1000 = 9000, which alone passes the goal.
            // Off-centre landings need to be close: eight landings of roughly 1000 each total
            // about 8000, which does not exceed it.
            goalScore = 8000;
            numOfScoops = 8;
            // This is the number of Simulate updates between scoop spawns.
            maxCount = 120;
            world = new World(Vector2.UnitY + wind);

            base.StartUp(countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);
        }

        public override void Initialize()
        {
            // The scale is 90 pixels per simulation unit, which also sets the pixel size of the
            // rail limits in LoadContent.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);

            base.Initialize();
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            screenCenter = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f, Game.GraphicsDevice.Viewport.Height / 2f);

            // Resetting these here restarts the spawn timer on every load. untouchedScoops starts
            // at 1 for the scoop added next.
            updateCount = 0;
            untouchedScoops = 1;
            scoops = new List<Scoop>();
            scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));
            
            cone = new Cone(content, ref world, ConvertUnits.ToSimUnits(screenCenter.X, screenCenter.Y * 2 - 75));
            // Only the floor is Cat1 here. There are no posts, and the rail limits bound the cone
            // instead.
            Body floor = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(0, screenCenter.Y * 2), ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));
            
            floor.Restitution = 0f;
            floor.CollisionCategories = Category.Cat1;
            floor.Friction = 0f;
            
            scoops[scoops.Count - 1].scoopBody.OnCollision += scoopBody_OnCollision;

            // The rail anchors the cone at its start point and lets it move only along X. Limits
            // of ±3 units are ±270 pixels at 90 pixels per unit.
            FixedPrismaticJoint prismaticJoint = new FixedPrismaticJoint(cone.coneBody, ConvertUnits.ToSimUnits(screenCenter.X, screenCenter.Y * 2 - 75), Vector2.UnitX);
            prismaticJoint.LowerLimit = -3;
            prismaticJoint.UpperLimit = 3;
            prismaticJoint.LimitEnabled = true;
            world.AddJoint(prismaticJoint);

            Game.ResetElapsedTime();
            base.LoadContent();
        }

        /// <summary>
        /// Runs the first time a falling scoop touches something. Touching the floor
        /// loses. Cat4 contacts are ignored and the handler stays attached. Any other contact glues
        /// the scoop in place with a joint, scores the landing and swaps in the floor-only handler.
        /// </summary>
        protected bool scoopBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            ScreenManager.PlayEffectSound((int)soundEffect.Collide);
            // Particles appear at fixtureA's scoop, the one that made contact.
            ScreenManager.PEngine.EmitterLocation = ConvertUnits.ToDisplayUnits(fixtureA.Body.Position);
            ScreenManager.PEngine.DoParticle();
            if (fixtureB.CollisionCategories == Category.Cat1)
                DoLose(LoseReason.TouchFloor);
            else if (fixtureB.CollisionCategories != Category.Cat4)
            {
                // fixtureA belongs to the scoop that touched, so that scoop is the one that lands.
                fixtureA.Body.OnCollision -= scoopBody_OnCollision;
                fixtureA.Body.OnCollision += scoopBodyCollided_OnCollision;
                // Only landings decrement this count. A scoop that hits the floor ends the stage
                // without changing it.
                untouchedScoops--;
                DistanceJoint joint = new DistanceJoint(fixtureA.Body, fixtureB.Body, fixtureA.Body.LocalCenter, fixtureB.Body.LocalCenter);
                joint.CollideConnected = true;

                point1 = fixtureA.Body.WorldCenter;
                point2 = fixtureB.Body.WorldCenter;

                // Score falls with the horizontal offset dx in sim units. Under 0.01 scores
                // goalScore + 1000. dx = 0.02 gives 60/0.02 = 3000. dx = 0.1 gives 60/0.1 = 600.
                if (Math.Abs(point1.X - point2.X) < .01)
                    scoreRatio = goalScore + 1000;
                else if (Math.Abs(point1.X - point2.X) < .05)
                    scoreRatio = (int)(60 / Math.Abs(point1.X - point2.X));
                else
                    scoreRatio = (int)(60 / Math.Abs(point1.X - point2.X));

                ScreenManager.Player1.TempScore = ScreenManager.Player1.TempScore + scoreRatio;
                // Fixing the joint length at the current centre distance keeps the scoop where it
                // landed, and CollideConnected lets the joined pair still collide.
                joint.Length = Vector2.Distance(point1, point2);

                world.AddJoint(joint);

                // Scoops spawn on a timer, so the eighth can exist while earlier ones are still
                // falling. For example, Count 8 with untouchedScoops 1 waits for that last
                // landing.
                if (scoops.Count == numOfScoops && untouchedScoops == 0)
                {
                    if (ScreenManager.Player1.TempScore > goalScore)
                        DoWin();
                    else
                        DoLose(LoseReason.InadequateScore);
                }
            }
            return true;
        }

        private bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Landed scoops, including ones whose glue joint has since been removed, still lose on
            // floor contact.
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
                    if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One))
                        cone.coneBody.ApplyLinearImpulse(new Vector2(0f, -20f));
                    // Both sticks add together, so full right on both gives (1 + 1) × 75 = 150
                    // units of force, three times the keyboard's 50.
                    cone.coneBody.ApplyForce(new Vector2((ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X +
                        ScreenManager.Input.getRightThumbstickVector(PlayerIndex.One).X) * 75, 0f));
                }
                if (ScreenManager.Input.isKeyDown(Keys.A) || ScreenManager.Input.isKeyDown(Keys.Left))
                    cone.coneBody.ApplyForce(new Vector2(-50f, 0f));
               
                if (ScreenManager.Input.isKeyDown(Keys.D) || ScreenManager.Input.isKeyDown(Keys.Right))
                    cone.coneBody.ApplyForce(new Vector2(50f, 0f));

                world.Step((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f);
                updateCount++;
                // Once eight scoops exist, updateCount keeps growing past 120, so this branch
                // never runs again.
                if (updateCount == maxCount && scoops.Count != numOfScoops)
                {
                    updateCount = 0;
                    // The new scoop counts as falling until its first landing decrements the
                    // count.
                    untouchedScoops++;
                    scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));
                    scoops[scoops.Count - 1].scoopBody.OnCollision += scoopBody_OnCollision;
                }
                // Passing 1/dt as the inverse step turns each distance joint's reaction into a
                // force. Above 350 the glue is removed and the scoop is free; its handler stays
                // the floor-only one, so it cannot score again.
                foreach (Joint j in world.JointList)
                    if (j is DistanceJoint)
                        if (j.GetReactionForce(1 / ((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f)).Length() > 350f)
                            world.RemoveJoint(j);
            }

            base.Simulate(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch sb)
        {
            sb.Begin();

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
            // A new world drops every body, joint and handler from the last attempt. LoadContent
            // rebuilds them and also resets updateCount and untouchedScoops.
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            
            base.ResetActive();
        }

        public override void ResetPassive()
        {
            // This is the same rebuild as ResetActive, ending in the base passive reset instead.
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            
            base.ResetPassive();
        }
    }
}
