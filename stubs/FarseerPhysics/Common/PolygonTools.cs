// Stands in for FarseerPhysics' Vertices, PolygonTools and PolygonShape, on Aether.Physics2D's own.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public class Vertices : nkast.Aether.Physics2D.Common.Vertices
    {
        internal Vertices(IEnumerable<Vector2> vertices)
            : base(vertices)
        {
        }
    }

    public static class PolygonTools
    {
        public static Vertices CreateRectangle(float halfWidth, float halfHeight)
        {
            return new Vertices(nkast.Aether.Physics2D.Common.PolygonTools.CreateRectangle(halfWidth, halfHeight));
        }
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public class PolygonShape : nkast.Aether.Physics2D.Collision.Shapes.PolygonShape
    {
        public PolygonShape(FarseerPhysics.Common.Vertices vertices, float density)
            : base(vertices, density)
        {
        }
    }
}
