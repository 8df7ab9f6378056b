// Stands in for FarseerPhysics' Body and BodyType, handing the body on to Aether.Physics2D.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType
    {
        Static = 0,
        Dynamic = 2
    }

    /// <summary>
    /// Called when a fixture of the body starts touching another body: fixtureA is the body's own
    /// fixture and fixtureB the other body's.
    /// </summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public class Body : IDisposable
    {
        internal readonly World World;
        internal readonly nkast.Aether.Physics2D.Dynamics.Body Aether;
        readonly List<Fixture> fixtures = new List<Fixture>();

        public event OnCollisionEventHandler OnCollision;

        /// <summary>
        /// A new body is static and joins the world at once, or after the step that made it.
        /// </summary>
        internal Body(World world, Vector2 position)
        {
            World = world;
            Aether = new nkast.Aether.Physics2D.Dynamics.Body();
            Aether.Position = position;
            Aether.OnCollision += (own, other, contact) =>
                OnCollision == null || OnCollision((Fixture)own.Tag, (Fixture)other.Tag, new Contact());
            world.Add(Aether);
        }

        public Vector2 Position
        {
            get { return Aether.Position; }
        }

        public float Rotation
        {
            get { return Aether.Rotation; }
        }

        public Vector2 WorldCenter
        {
            get { return Aether.WorldCenter; }
        }

        public Vector2 LocalCenter
        {
            get { return Aether.LocalCenter; }
        }

        public BodyType BodyType
        {
            set { Aether.BodyType = (nkast.Aether.Physics2D.Dynamics.BodyType)value; }
        }

        public bool IgnoreGravity
        {
            set { Aether.IgnoreGravity = value; }
        }

        public List<Fixture> FixtureList
        {
            get { return fixtures; }
        }

        // The setters below apply to every fixture of the body.
        public float Restitution
        {
            set { foreach (Fixture f in fixtures) f.Aether.Restitution = value; }
        }

        public float Friction
        {
            set { foreach (Fixture f in fixtures) f.Aether.Friction = value; }
        }

        public Category CollisionCategories
        {
            set { foreach (Fixture f in fixtures) f.CollisionCategories = value; }
        }

        public Category CollidesWith
        {
            set { foreach (Fixture f in fixtures) f.Aether.CollidesWith = (nkast.Aether.Physics2D.Dynamics.Category)value; }
        }

        public Fixture CreateFixture(nkast.Aether.Physics2D.Collision.Shapes.Shape shape)
        {
            Fixture fixture = new Fixture(this, Aether.CreateFixture(shape));
            fixtures.Add(fixture);
            return fixture;
        }

        public void ApplyForce(Vector2 force)
        {
            Aether.ApplyForce(force);
        }

        public void ApplyLinearImpulse(Vector2 impulse)
        {
            Aether.ApplyLinearImpulse(impulse);
        }

        /// <summary>
        /// Takes the body out of its world.
        /// </summary>
        public void Dispose()
        {
            World.Remove(Aether);
        }
    }
}
