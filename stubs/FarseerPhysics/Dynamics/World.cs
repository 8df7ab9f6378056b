// Stands in for FarseerPhysics' World: the game's physics world, handed on to Aether.Physics2D.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics
{
    public class World
    {
        /// <summary>
        /// A field, as the stages change its parts in place; each Step hands it on to Aether.
        /// </summary>
        public Vector2 Gravity;

        internal readonly nkast.Aether.Physics2D.Dynamics.World Aether;
        readonly List<Joint> joints = new List<Joint>();

        public World(Vector2 gravity)
        {
            Gravity = gravity;
            Aether = new nkast.Aether.Physics2D.Dynamics.World(gravity);
        }

        /// <summary>
        /// A copy, so a joint can be removed while the list is enumerated.
        /// </summary>
        public List<Joint> JointList
        {
            get { return new List<Joint>(joints); }
        }

        public void Step(float dt)
        {
            Aether.Gravity = Gravity;
            Aether.Step(dt);
        }

        public void AddJoint(Joint joint)
        {
            joints.Add(joint);
            // Inside Step, which runs the collision handlers, Aether is locked: what they make
            // joins at the start of the next step.
            if (Aether.IsLocked)
                Aether.AddAsync(joint.Aether);
            else
                Aether.Add(joint.Aether);
        }

        public void RemoveJoint(Joint joint)
        {
            if (!joints.Remove(joint))
                return;
            if (Aether.IsLocked)
                Aether.RemoveAsync(joint.Aether);
            else
                Aether.Remove(joint.Aether);
        }

        internal void Add(nkast.Aether.Physics2D.Dynamics.Body body)
        {
            if (Aether.IsLocked)
                Aether.AddAsync(body);
            else
                Aether.Add(body);
        }

        internal void Remove(nkast.Aether.Physics2D.Dynamics.Body body)
        {
            if (Aether.IsLocked)
                Aether.RemoveAsync(body);
            else
                Aether.Remove(body);
        }
    }
}
