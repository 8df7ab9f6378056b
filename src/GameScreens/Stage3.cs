using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Experiment_626.ScreenManaging;
using Experiment_626.Toolkit;
using Experiment_626.PlayObjects;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Collision;

namespace Experiment_626.GameScreens
{
    /// <summary>
    /// Scoops drop from the screen centre, and the cone slides sideways on a fixed prismatic joint.
    /// Each scoop's first landing is scored by how far its centre is horizontally from the body it
    /// hits.
    /// </summary>
    public class Stage3 : GameScreen
    {
        ContentManager content;
        Cone cone;
        Vector2 screenCenter;
        Vector2 point1;
        Vector2 point2;

        int scoreRatio;
        int updateCount;
        int maxCount;

        int untouchedScoops;


        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Stage3"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="screenName">Name of the screen.</param>
        /// <param name="nextScreenName">Name of the next screen.</param>
        /// <param name="manager">The manager.</param>
        public Stage3(Game game, string screenName, string nextScreenName, ref ScreenManager manager)
            : base(game, screenName, nextScreenName, ref manager)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Stage3"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="countDown">The count down.</param>
        /// <param name="isPaused">if set to <c>true</c> [is paused].</param>
        /// <param name="isActive">if set to <c>true</c> [is active].</param>
        /// <param name="isDrawn">if set to <c>true</c> [is drawn].</param>
        /// <param name="screenName">Name of the screen.</param>
        /// <param name="nextScreenName">Name of the next screen.</param>
        /// <param name="prevScreenName">Name of the prev screen.</param>
        /// <param name="manager">The manager.</param>
        public Stage3(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn,
            string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Stage3"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="isDrawn">if set to <c>true</c> [is drawn].</param>
        /// <param name="screenName">Name of the screen.</param>
        /// <param name="nextScreenName">Name of the next screen.</param>
        /// <param name="prevScreenName">Name of the prev screen.</param>
        /// <param name="manager">The manager.</param>
        public Stage3(Game game, bool isDrawn, string screenName,
            string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
        {
        }
        #endregion


        /// <summary>
        /// Starts up.
        /// </summary>
        /// <param name="countDown">The count down.</param>
        /// <param name="isPaused">if set to <c>true</c> [is paused].</param>
        /// <param name="isActive">if set to <c>true</c> [is active].</param>
        /// <param name="isDrawn">if set to <c>true</c> [is drawn].</param>
        /// <param name="screenName">Name of the screen.</param>
        /// <param name="nextScreenName">Name of the next screen.</param>
        /// <param name="prevScreenName">Name of the prev screen.</param>
        /// <param name="manager">The manager.</param>
        public override void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn,
            string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
        {
            // The goal is a total above 6000 over 7 scoops, with a new scoop every 150 updates.
            goalScore = 6000;
            numOfScoops = 7;
            maxCount = 150;
            // Gravity is one sim unit per second squared downward, plus the wind vector.
            world = new World(Vector2.UnitY + wind);
            base.StartUp(countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to 
        /// before starting to run. It sets the display units to sim units ratio
        /// and then calls base.Initialize.
        /// </summary>
        public override void Initialize()
        {
            // 90 display pixels equal one sim unit. For example, the centre of an 800x480
            // viewport, (400, 240) px, is about (4.44, 2.67) in sim units.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);
            base.Initialize();
            
        }

        /// <summary>
        /// Loads the content.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");


            screenCenter = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f, Game.GraphicsDevice.Viewport.Height / 2f);

            updateCount = 0;
            // untouchedScoops counts scoops still falling; the landing handler acts on the scoop
            // that touched, whichever it is.
            untouchedScoops = 1;
            scoops = new List<Scoop>();
            scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));

            // The cone starts at the horizontal centre, 75 pixels above the bottom edge. The same
            // point anchors the prismatic joint.
            Vector2 coneSpawn = ConvertUnits.ToSimUnits(screenCenter.X, screenCenter.Y * 2 - 75);
            cone = new Cone(content, ref world, coneSpawn);

            // Create floor below
            Body floor = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(0, screenCenter.Y * 2), ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));
            floor.Restitution = 0f;
            // Category 1 marks the floor. Both collision handlers treat contact with Cat1 as a
            // loss.
            floor.CollisionCategories = Category.Cat1;
            floor.Friction = 0f;

            scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);

            FixedPrismaticJoint joint = new FixedPrismaticJoint(cone.coneBody, coneSpawn, Vector2.UnitX);
            // Limits are in sim units: ±3 allows ±270 pixels of travel from the start point.
            joint.LowerLimit = -3;
            joint.UpperLimit = 3;
            joint.LimitEnabled = true;
            world.AddJoint(joint);

            Game.ResetElapsedTime();
            base.LoadContent();
        }

        /// <summary>
        /// Occurs when [scoop body_ on collision].
        /// </summary>
        /// <param name="fixtureA">The fixture A.</param>
        /// <param name="fixtureB">The fixture B.</param>
        /// <param name="contact">The contact.</param>
        /// <returns></returns>
        protected bool scoopBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            ScreenManager.PlayEffectSound((int)soundEffect.Collide);
            // The sound and particles play on every contact this handler sees, including floor and
            // Cat4 contacts.
            ScreenManager.PEngine.EmitterLocation = ConvertUnits.ToDisplayUnits(fixtureA.Body.Position);
            ScreenManager.PEngine.DoParticle();
            // A floor contact loses. A Cat4 contact is ignored and keeps this handler attached.
            // Any other contact counts as the landing.
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            else if (fixtureB.CollisionCategories != Category.Cat4)
            {
                // The handlers are swapped so a scoop is scored only once. After that, its
                // contacts only check for the floor.
                fixtureA.Body.OnCollision -= new OnCollisionEventHandler(scoopBody_OnCollision);
                fixtureA.Body.OnCollision += new OnCollisionEventHandler(scoopBodyCollided_OnCollision);
                untouchedScoops--;
                // The joint holds the scoop at its present centre-to-centre distance from what it
                // hit. The length is set below, before the joint is added.
                DistanceJoint joint = new DistanceJoint(fixtureA.Body, fixtureB.Body, fixtureA.Body.LocalCenter, fixtureB.Body.LocalCenter);
                joint.CollideConnected = true;

                point1 = fixtureA.Body.WorldCenter;
                point2 = fixtureB.Body.WorldCenter;

                // Worked scores: an offset of 0.005 gives 7000, 0.03 gives 60/0.03 = 2000, and 0.2
                // gives 60/0.2 = 300. Just past 0.05 the score is just under 1200.
                if (Math.Abs(point1.X - point2.X) < 0.01)
                {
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

                joint.Length = Vector2.Distance(point1, point2);
                world.AddJoint(joint);

                // The outcome is decided only once all 7 scoops exist and none is still falling.
                // The score must be strictly above goalScore.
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
            // Returning true keeps the contact active, so the scoop still physically lands.
            return true;
        }

        /// <summary>
        /// Handle after The Scoop has Collided.
        /// </summary>
        /// <param name="fixtureA">The fixture A.</param>
        /// <param name="fixtureB">The fixture B.</param>
        /// <param name="contact">The contact.</param>
        /// <returns></returns>
        private bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                DoLose(LoseReason.TouchFloor);
            }
            return true;
        }

        /// <summary>
        /// Allows the game component to update itself. It moves the cone from
        /// gamepad and keyboard input, steps the physics world, drops new scoops
        /// at regular intervals and breaks stacking joints under too much force.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Update.</param>
        public override void Simulate(GameTime gameTime)
        {
            if (isActive)
            {

                if (ScreenManager.Input.isGamepadConnected(PlayerIndex.One))
                {
                    // Each A press adds an upward impulse of 20. Both stick X values are summed
                    // and scaled by 75, so together they give up to 150.
                    if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One)) cone.coneBody.ApplyLinearImpulse(new Vector2(0, -20f));
                    cone.coneBody.ApplyForce(new Vector2((ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X +
                        ScreenManager.Input.getRightThumbstickVector(PlayerIndex.One).X) * 75, 0));
                }

                if (ScreenManager.Input.isKeyDown(Keys.A) || ScreenManager.Input.isKeyDown(Keys.Left)) cone.coneBody.ApplyForce(new Vector2(-50, 0));
                if (ScreenManager.Input.isKeyDown(Keys.D) || ScreenManager.Input.isKeyDown(Keys.Right)) cone.coneBody.ApplyForce(new Vector2(50, 0));

                // World.Step takes seconds, so elapsed milliseconds are scaled by 0.001.
                world.Step((float)gameTime.ElapsedGameTime.TotalMilliseconds * .001f);

                updateCount++;
                // This is an equality test, so the counter resets only when a scoop spawns. After
                // the last scoop it keeps counting and never matches again.
                if (updateCount == maxCount && scoops.Count < numOfScoops)
                {
                    updateCount = 0;
                    untouchedScoops++;
                    scoops.Add(new Scoop(ref world, ConvertUnits.ToSimUnits(screenCenter)));
                    scoops[scoops.Count - 1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);
                }

                foreach (Joint joint in world.JointList)
                {
                    if (joint is DistanceJoint)
                    {
                        // The reaction force is scaled by the inverse time step. A stacking joint
                        // above 325 is removed, which frees that scoop.
                        if (joint.GetReactionForce(1 / ((float)gameTime.ElapsedGameTime.TotalMilliseconds * .001f)).Length() > 325)
                        {
                            world.RemoveJoint(joint);
                        }
                    }
                }
            }

            base.Simulate(gameTime);
        }

        /// <summary>
        /// This is called when the game component should draw itself.
        /// It will display the cone controlled by the player and
        /// every scoop dropped so far.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Draw.</param>
        /// <param name="sb">Used to draw Textures.</param>
        public override void Draw(GameTime gameTime, SpriteBatch sb)
        {
            sb.Begin();
            sb.Draw(Cone.GetTexture(), ConvertUnits.ToDisplayUnits(cone.coneBody.Position), null, Color.White, 0f, cone.ConeOrigin, 1f, SpriteEffects.None, 0f);

            foreach (Scoop scoop in scoops)
            {
                sb.Draw(scoop.scoopSprite, ConvertUnits.ToDisplayUnits(scoop.scoopBody.Position), null, Color.White, scoop.scoopBody.Rotation, scoop.ScoopOrigin, 1f, SpriteEffects.None, 0f);
            }
            sb.End();
            base.Draw(gameTime, sb);
        }

        /// <summary>
        /// Resets the active.
        /// </summary>
        public override void ResetActive()
        {
            // A new World drops every old body and joint. LoadContent then rebuilds the scoops,
            // cone, floor and slider, reusing the existing ContentManager.
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            base.ResetActive();
        }

        /// <summary>
        /// Resets the passive.
        /// </summary>
        public override void ResetPassive()
        {
            world = new World(Vector2.UnitY + wind);
            Initialize();
            LoadContent();
            base.ResetPassive();
        }
    }


}
