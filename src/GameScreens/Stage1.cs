/*
 * Runs a stacking stage: scoops spawn at the screen centre and fall onto a cone that the player
 * slides sideways, and each scoop that lands is joined to what it hit and scored by how centred it
 * is. StartUp sets the goal, the scoop count and a new physics world before the base setup,
 * Initialize sets the pixel-to-metre ratio, and LoadContent builds the first scoop, the cone, the
 * floor and the cone's sideways rail. The newest scoop's collision handler drives play: it adds
 * the next scoop, or ends the stage with a win or loss once the set count is reached. Simulate
 * turns input into forces, steps the world and breaks overstrained links, and both resets rebuild
 * the world and repeat Initialize and LoadContent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Experiment_626.GameComponents;
using Experiment_626.PlayObjects;
using Experiment_626.ScreenManaging;
using Experiment_626.Toolkit;
using FarseerPhysics.Dynamics;             // body, fixture
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;            // CreateEdge
using System.Collections.Generic;          // List<>

namespace Experiment_626.GameScreens
{
     public class Stage1 : GameScreen
    {
         private ContentManager content;
         private Cone cone;
         private ParticleEngine PEngine;
         /// <summary>
         /// Floor edge along the bottom of the viewport; its Cat1 category is what both collision
         /// handlers test to detect a lost scoop.
         /// </summary>
         private Body edgeBottom;
         Vector2 screenCenter;
         Vector2 point1;
         Vector2 point2;
         /// <summary>
         /// Points from the latest scoring contact, overwritten each time and then added to the
         /// player's TempScore.
         /// </summary>
         int scoreRatio;
         float counter = 0;

         public Stage1(Game game, string screenName, string nextScreenName, ref ScreenManager manager)
             : base(game, screenName, nextScreenName, ref manager)
         { }

         public Stage1(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
             : base(game, countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
         { }

         public Stage1(Game game, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
             : base(game, isDrawn, screenName, nextScreenName, prevScreenName, ref manager)
         { }

         public override void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
         {
             // A win needs TempScore strictly above 4000 once five scoops have landed.
             this.goalScore = 4000;
             this.numOfScoops = 5;
             // Gravity is one unit along +Y, which is down on screen, plus the wind vector.
             this.world = new World(Vector2.UnitY + wind);
             base.StartUp( countDown,  isPaused,  isActive,  isDrawn,  screenName,  nextScreenName,  prevScreenName, ref manager);
         }
         public override void Initialize()
         {
            // 90 pixels per simulation metre, used by every unit conversion in this screen; a
            // 1280-pixel-wide viewport is about 14.2 metres.
            ConvertUnits.SetDisplayUnitToSimUnitRatio(90f);
            base.Initialize();
        }
        public override void LoadContent()
        {
            // Kept across resets, so repeated LoadContent calls reuse one ContentManager.
            if(content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Create the screen
            screenCenter = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f, Game.GraphicsDevice.Viewport.Height / 2f);
            this.scoops = new List<Scoop>();
            this.scoops.Add(new Scoop(ref this.world, ConvertUnits.ToSimUnits(screenCenter)));

            // The cone is horizontally centred, 75 pixels above the bottom of the viewport.
            Vector2 coneSpawn = ConvertUnits.ToSimUnits(screenCenter.X, (screenCenter.Y * 2)-75);
            cone = new Cone(content, ref this.world, coneSpawn);

            // The edge spans the full viewport width at its bottom, so a scoop that misses the
            // cone lands on it.
            edgeBottom = BodyFactory.CreateEdge(world, ConvertUnits.ToSimUnits(0, screenCenter.Y * 2),
                                                    ConvertUnits.ToSimUnits(screenCenter.X * 2, screenCenter.Y * 2));
            edgeBottom.Restitution = 0;

            edgeBottom.CollisionCategories = Category.Cat1;
             edgeBottom.Friction = 0f;

             // Only the newest scoop listens with this handler; the handler later moves it to the
             // next scoop.
             scoops[scoops.Count-1].scoopBody.OnCollision += new OnCollisionEventHandler(scoopBody_OnCollision);

             // The rail runs along world X through the spawn point; limits of -3 and 3 metres let
             // the cone slide at most 270 pixels either side.
             FixedPrismaticJoint prismaticJoint = new FixedPrismaticJoint(cone.coneBody, coneSpawn, Vector2.UnitX);
             prismaticJoint.LowerLimit = -3;
             prismaticJoint.UpperLimit = 3;
             prismaticJoint.LimitEnabled = true;

             this.world.AddJoint(prismaticJoint);

             // Resetting elapsed time keeps loading time out of the first simulation step.
             Game.ResetElapsedTime();
             base.LoadContent();
        }

        //============================Event functions
        protected bool scoopBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
             // Sound and particles fire on every contact of the newest scoop, including Cat4
             // contacts that otherwise do nothing.
             ScreenManager.PlayEffectSound((int)soundEffect.Collide);
            ScreenManager.PEngine.EmitterLocation = ConvertUnits.ToDisplayUnits(scoops[scoops.Count - 1].scoopBody.Position);
            ScreenManager.PEngine.DoParticle();
            // A floor hit loses the stage without scoring or spawning another scoop.
            if (fixtureB.CollisionCategories == Category.Cat1){
                    DoLose(LoseReason.TouchFloor);
            }
            else{
            // Contacts with Cat4 fixtures are skipped, so the scoop keeps waiting for a scoring
            // contact.
            if(fixtureB.CollisionCategories != Category.Cat4){

            // re-assign collided object to collision with first collision
            this.scoops[scoops.Count-1].scoopBody.OnCollision -= scoopBody_OnCollision;
            // Swapping handlers makes each scoop score once; afterwards it only reacts to the
            // floor.
            this.scoops[scoops.Count - 1].scoopBody.OnCollision += scoopBodyCollided_OnCollision;


            // Anchors are the body centres in local coordinates; the length is set below to the
            // current centre distance, so the scoop is held where it landed.
            DistanceJoint joint = new DistanceJoint(fixtureA.Body, fixtureB.Body, fixtureA.Body.LocalCenter, fixtureB.Body.LocalCenter);
            joint.CollideConnected = true;

            // Figure out the Score Ratio
            point1 = fixtureA.Body.WorldCenter;
            point2 = fixtureB.Body.WorldCenter;
            // Score grows as the horizontal offset between the two centres shrinks, in simulation
            // units. With an offset of 0.5, 60 / 0.5 gives 120; with 0.04, 60 / 0.04 gives 1500;
            // under 0.01 the fixed goalScore + 1000 gives 5000.
            if (Math.Abs(point1.X - point2.X) < .01)
            {
                scoreRatio = goalScore+1000;
            }
            else
            {
                if (Math.Abs(point1.X - point2.X) < .05)
                {
                    scoreRatio = (int)(60 / Math.Abs(point1.X - point2.X));
                }
                else
                    scoreRatio = (int)(60 / Math.Abs(point1.X - point2.X));
            }
            ScreenManager.Player1.TempScore += scoreRatio;
            joint.Length = (Vector2.Distance(point1, point2));

            this.world.AddJoint(joint);

            // check if the prev scoop was the final scoop
            if (this.scoops.Count == this.numOfScoops)
            {
                
                    // This check runs after the joint is added and before another scoop spawns, so
                    // the fifth landing ends the stage; a TempScore of exactly 4000 still loses.
                    if (ScreenManager.Player1.TempScore > this.goalScore){
                        DoWin();
                        return true;
                    }
                    else{
                        DoLose(LoseReason.InadequateScore);
                        return true;
                    }
                
            }

            // The next scoop spawns at the centre and takes over the first-contact handler.
            this.scoops.Add(new Scoop(ref this.world, ConvertUnits.ToSimUnits(screenCenter)));
            this.scoops[scoops.Count-1].scoopBody.OnCollision += scoopBody_OnCollision;

            }
            
        }

        // Returning true leaves the contact enabled, so Farseer still resolves the collision
        // physically.
        return true;
 }

      // the scoop collided with something on the screen
      private bool scoopBodyCollided_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // After a scoop has scored, only a later floor contact matters; other contacts are
            // left to the physics.
            if (fixtureB.CollisionCategories == Category.Cat1)
            {
                // If the scoop fell on the ground the scoop collides with the floor
                DoLose(LoseReason.TouchFloor);
            }

            return true;
        }

        public override void Simulate(GameTime gameTime)
        {
            // Input and stepping happen only while the screen is active; base.Simulate runs either
            // way.
            if (isActive)
            {
                if (ScreenManager.Input.isGamepadConnected(PlayerIndex.One))
                {
                    if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One))
                        cone.coneBody.ApplyLinearImpulse(new Vector2(0, -20));
                    // Both sticks' X values are added before scaling by 60, so tilting both
                    // together doubles the force.
                    cone.coneBody.ApplyForce(new Vector2((ScreenManager.Input.getLeftThumbstickVector(PlayerIndex.One).X + ScreenManager.Input.getRightThumbstickVector(PlayerIndex.One).X) *60, 0));
                }

                // Holding left and right keys together applies -50 and 50, which cancel.
                if (ScreenManager.Input.isKeyDown(Keys.A) || ScreenManager.Input.isKeyDown(Keys.Left))
                    cone.coneBody.ApplyForce(new Vector2(-50, 0));
                if (ScreenManager.Input.isKeyDown(Keys.D) || ScreenManager.Input.isKeyDown(Keys.Right))
                    cone.coneBody.ApplyForce(new Vector2(50, 0));
                           

            // Milliseconds times .001 gives the step in seconds, so the simulation follows real
            // frame time.
            world.Step((float)gameTime.ElapsedGameTime.TotalMilliseconds * .001f);

            foreach (Joint j in world.JointList)
            {
                if (j is DistanceJoint)
                {
                // The reaction force is taken with the inverse of the same step; a distance joint
                // pulling harder than 375 is removed and its scoop falls free, where a floor
                // contact ends the stage.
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

  
                sb.Begin();

                // The cone is drawn unrotated at its body position, while scoops use their body
                // rotation.
                sb.Draw(Cone.GetTexture(), ConvertUnits.ToDisplayUnits(cone.coneBody.Position), null, Color.White, 0f, cone.ConeOrigin, 1f, SpriteEffects.None, 0f);
                foreach (Scoop s in this.scoops)
                {
                    sb.Draw(s.scoopSprite, ConvertUnits.ToDisplayUnits(s.scoopBody.Position), null, Color.White, s.scoopBody.Rotation, s.ScoopOrigin, 1f, SpriteEffects.None, 0f);
                }
                sb.End();

                base.Draw(gameTime, sb);

        }

    public override void ResetActive()
    {
        // A fresh world drops every body and joint from the previous attempt; LoadContent then
        // rebuilds the scoop list, cone, floor and rail in it.
        this.world = new World(Vector2.UnitY + wind);
        Initialize();
        LoadContent();
        base.ResetActive();
    }
    public override void ResetPassive()
    {
        // Same rebuild as ResetActive, followed by the base passive reset.
        this.world = new World(Vector2.UnitY + wind);
        Initialize();
        LoadContent();
        base.ResetPassive();
    }
}
}
