/*
 * Builds a dynamic, gravity-free physics body for a cone from a 150 by 135 pixel box and a thin
 * 150 by 15 strip along one edge. The box is in collision category 4 and the strip in category 2,
 * so collisions can tell that edge from the rest. All cones share one static sprite, which
 * InitTexture must load before any cone is constructed.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;

using Experiment_626.Toolkit;

namespace Experiment_626.PlayObjects
{
    class Cone
    {
        public Body coneBody { get; set; }
        Vector2 coneOrigin;

        static Texture2D coneSprite;

        #region Properties
        public Vector2 ConeOrigin
        {
            get { return coneOrigin; }
        }
        #endregion

        public Cone( ContentManager Content, ref World world, Vector2 conePosition )
        {
            coneBody = BodyFactory.CreateRectangle( world, ConvertUnits.ToSimUnits( 150 ), ConvertUnits.ToSimUnits( 135 ), 10f, conePosition );
            // ElementAt(0) is the box just created; the strip added below becomes index 1.
            coneBody.FixtureList.ElementAt(0).CollisionCategories = Category.Cat4;
            coneBody.BodyType = BodyType.Dynamic;
            coneBody.Restitution = 0f;
            coneBody.Friction = 0.5f;
            coneBody.IgnoreGravity = true;

            Vertices vertLeft = PolygonTools.CreateRectangle( ConvertUnits.ToSimUnits( 75 ), ConvertUnits.ToSimUnits( 7.5f ) );
            // Half-extents of 75 by 7.5 give a 150 by 15 strip, and shifting it 67.5, half the box
            // height, puts it flush with that edge.
            vertLeft.Translate( new Vector2( 0, ConvertUnits.ToSimUnits( -67.5f ) ) );
            PolygonShape bottomShape = new PolygonShape( vertLeft, 60f );
            coneBody.CreateFixture( bottomShape );

            coneBody.FixtureList.ElementAt( 1 ).CollisionCategories = Category.Cat2;

            // Reads the static sprite, so it throws if InitTexture has not run yet.
            coneOrigin = new Vector2( coneSprite.Width / 2f, coneSprite.Height / 2f );
        }

        public static void InitTexture( ContentManager Content )
        {
            coneSprite = Content.Load<Texture2D>( "img/ConeBig" );
        }

        public static Texture2D GetTexture()
        {
            return coneSprite;
        }
    }
}
