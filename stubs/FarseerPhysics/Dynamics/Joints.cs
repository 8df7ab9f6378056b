// Stands in for FarseerPhysics' joints, handing them on to Aether.Physics2D.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    public abstract class Joint
    {
        internal readonly nkast.Aether.Physics2D.Dynamics.Joints.Joint Aether;

        protected Joint(nkast.Aether.Physics2D.Dynamics.Joints.Joint aether)
        {
            Aether = aether;
        }

        public bool CollideConnected
        {
            set { Aether.CollideConnected = value; }
        }

        public Vector2 GetReactionForce(float invDt)
        {
            return Aether.GetReactionForce(invDt);
        }
    }

    /// <summary>
    /// Keeps two bodies' anchors, given in each body's own coordinates, at Length apart.
    /// </summary>
    public class DistanceJoint : Joint
    {
        public DistanceJoint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB)
            : base(new nkast.Aether.Physics2D.Dynamics.Joints.DistanceJoint(bodyA.Aether, bodyB.Aether, localAnchorA, localAnchorB, false))
        {
        }

        public float Length
        {
            set { ((nkast.Aether.Physics2D.Dynamics.Joints.DistanceJoint)Aether).Length = value; }
        }
    }

    /// <summary>
    /// Lets the body slide only along the axis through a fixed world point, the limits measured
    /// from there. Aether joins it to a static body of its own.
    /// </summary>
    public class FixedPrismaticJoint : Joint
    {
        public FixedPrismaticJoint(Body body, Vector2 worldAnchor, Vector2 axis)
            : base(new nkast.Aether.Physics2D.Dynamics.Joints.PrismaticJoint(Ground(body.World), body.Aether, worldAnchor, axis, true))
        {
        }

        static nkast.Aether.Physics2D.Dynamics.Body Ground(World world)
        {
            nkast.Aether.Physics2D.Dynamics.Body ground = new nkast.Aether.Physics2D.Dynamics.Body();
            world.Add(ground);
            return ground;
        }

        public float LowerLimit
        {
            set { ((nkast.Aether.Physics2D.Dynamics.Joints.PrismaticJoint)Aether).LowerLimit = value; }
        }

        public float UpperLimit
        {
            set { ((nkast.Aether.Physics2D.Dynamics.Joints.PrismaticJoint)Aether).UpperLimit = value; }
        }

        public bool LimitEnabled
        {
            set { ((nkast.Aether.Physics2D.Dynamics.Joints.PrismaticJoint)Aether).LimitEnabled = value; }
        }
    }
}
