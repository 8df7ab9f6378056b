// Stands in for FarseerPhysics' BodyFactory: builds static bodies with Aether.Physics2D shapes.
using Microsoft.Xna.Framework;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common.Decomposition;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        public static Body CreateEdge(World world, Vector2 start, Vector2 end)
        {
            Body body = new Body(world, Vector2.Zero);
            body.CreateFixture(new EdgeShape(start, end));
            return body;
        }

        public static Body CreateRectangle(World world, float width, float height, float density, Vector2 position)
        {
            Body body = new Body(world, position);
            body.CreateFixture(new PolygonShape(nkast.Aether.Physics2D.Common.PolygonTools.CreateRectangle(width / 2, height / 2), density));
            return body;
        }

        /// <summary>
        /// The outline has more corners than one polygon may hold, so it is split into convex
        /// fixtures.
        /// </summary>
        public static Body CreateRoundedRectangle(World world, float width, float height, float xRadius, float yRadius, int segments, float density, Vector2 position)
        {
            Body body = new Body(world, position);
            nkast.Aether.Physics2D.Common.Vertices outline = nkast.Aether.Physics2D.Common.PolygonTools.CreateRoundedRectangle(width, height, xRadius, yRadius, segments);
            foreach (nkast.Aether.Physics2D.Common.Vertices part in Triangulate.ConvexPartition(outline, TriangulationAlgorithm.Earclip))
                body.CreateFixture(new PolygonShape(part, density));
            return body;
        }

        public static Body CreateCircle(World world, float radius, float density, Vector2 position)
        {
            Body body = new Body(world, position);
            body.CreateFixture(new CircleShape(radius, density));
            return body;
        }
    }
}
