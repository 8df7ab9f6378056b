// Stands in for FarseerPhysics' Fixture, Category and Contact, handing them on to Aether.Physics2D.
using System;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// The same bits as Aether's categories. A new fixture is in Cat1 and collides with All.
    /// </summary>
    [Flags]
    public enum Category
    {
        None = 0,
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
        Cat4 = 8,
        Cat5 = 16,
        All = int.MaxValue
    }

    public class Fixture
    {
        internal readonly nkast.Aether.Physics2D.Dynamics.Fixture Aether;

        internal Fixture(Body body, nkast.Aether.Physics2D.Dynamics.Fixture aether)
        {
            Body = body;
            Aether = aether;
            aether.Tag = this;
        }

        public Body Body { get; private set; }

        public object UserData { get; set; }

        public Category CollisionCategories
        {
            get { return (Category)Aether.CollisionCategories; }
            set { Aether.CollisionCategories = (nkast.Aether.Physics2D.Dynamics.Category)value; }
        }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// Only passed through to the collision handlers.
    /// </summary>
    public class Contact
    {
        internal Contact()
        {
        }
    }
}
