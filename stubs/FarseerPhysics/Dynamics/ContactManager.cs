// Stand-in for the Farseer physics engine's ContactManager (FarseerPhysics.Dynamics): finds touching fixtures and raises the contact events.
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics
{
    public class ContactManager
    {
        public CollisionFilterDelegate ContactFilter;
        public BeginContactDelegate BeginContact;
        public EndContactDelegate EndContact;
        public PreSolveDelegate PreSolve;
        public PostSolveDelegate PostSolve;
        public BroadphaseDelegate OnBroadphaseCollision;

        private readonly World _world;
        private readonly List<FixtureProxy> _proxies = new List<FixtureProxy>();
        private readonly Dictionary<(Fixture, int, Fixture, int), Contact> _contactsByPair = new Dictionary<(Fixture, int, Fixture, int), Contact>();
        private readonly List<Contact> _pass = new List<Contact>();
        private int _stamp;

        private static readonly System.Comparison<FixtureProxy> ByLeftSide = (a, b) =>
            a.AABB.LowerBound.X != b.AABB.LowerBound.X ? a.AABB.LowerBound.X.CompareTo(b.AABB.LowerBound.X) : a.ProxyId.CompareTo(b.ProxyId);

        internal ContactManager(World world)
        {
            _world = world;
            ContactList = new List<Contact>();
        }

        // In creation order.
        public List<Contact> ContactList { get; private set; }

        // Pairs whose boxes overlap and that pass the filters keep or get a contact; the others lose theirs. Then every contact is updated.
        internal void Collide()
        {
            _stamp++;
            _proxies.Clear();
            // Every step rebuilds one proxy per fixture child from its exact box, unlike Farseer,
            // which keeps proxies in a dynamic tree with enlarged boxes and moves one only when
            // its fixture leaves that box; here a contact ends in the first step its exact boxes
            // stop overlapping or its pair fails the filters.
            for (int i = 0; i < _world.BodyList.Count; i++)
            {
                List<Fixture> fixtures = _world.BodyList[i].FixtureList;
                for (int j = 0; j < fixtures.Count; j++)
                {
                    for (int child = 0; child < fixtures[j].Shape.ChildCount; child++)
                    {
                        FixtureProxy proxy = new FixtureProxy();
                        fixtures[j].GetAABB(out proxy.AABB, child);
                        proxy.ChildIndex = child;
                        proxy.Fixture = fixtures[j];
                        proxy.ProxyId = _proxies.Count;
                        _proxies.Add(proxy);
                    }
                }
            }
            // Sweeps along x: only boxes whose x ranges overlap are compared.
            _proxies.Sort(ByLeftSide);
            for (int i = 0; i < _proxies.Count; i++)
            {
                FixtureProxy proxyA = _proxies[i];
                for (int j = i + 1; j < _proxies.Count && _proxies[j].AABB.LowerBound.X <= proxyA.AABB.UpperBound.X; j++)
                {
                    FixtureProxy proxyB = _proxies[j];
                    if (AABB.TestOverlap(ref proxyA.AABB, ref proxyB.AABB))
                    {
                        FindPair(proxyA, proxyB);
                    }
                }
            }
            _pass.Clear();
            _pass.AddRange(ContactList);
            for (int i = 0; i < _pass.Count; i++)
            {
                Contact contact = _pass[i];
                if (contact.Destroyed)
                {
                    continue;
                }
                if (contact.Stamp != _stamp)
                {
                    Destroy(contact);
                    continue;
                }
                contact.Update(this);
            }
        }

        private void FindPair(FixtureProxy proxyA, FixtureProxy proxyB)
        {
            // The contact's first fixture holds the chain, else the polygon, as the narrow phase expects.
            if (proxyB.Fixture.Shape.ShapeType > proxyA.Fixture.Shape.ShapeType)
            {
                FixtureProxy swap = proxyA;
                proxyA = proxyB;
                proxyB = swap;
            }
            Fixture fixtureA = proxyA.Fixture;
            Fixture fixtureB = proxyB.Fixture;
            if (fixtureA.Body == fixtureB.Body || fixtureB.Shape.ShapeType == ShapeType.Chain || !ShouldCollide(fixtureA, fixtureB))
            {
                return;
            }
            (Fixture, int, Fixture, int) key = (fixtureA, proxyA.ChildIndex, fixtureB, proxyB.ChildIndex);
            Contact contact;
            if (!_contactsByPair.TryGetValue(key, out contact))
            {
                ReturnBool enabled = new ReturnBool();
                enabled.value = true;
                if (fixtureA.BeforeCollision != null)
                {
                    fixtureA.BeforeCollision(fixtureA, fixtureB, ref enabled);
                }
                if (fixtureB.BeforeCollision != null)
                {
                    fixtureB.BeforeCollision(fixtureB, fixtureA, ref enabled);
                }
                if (!enabled.value)
                {
                    return;
                }
                contact = new Contact(fixtureA, proxyA.ChildIndex, fixtureB, proxyB.ChildIndex);
                _contactsByPair.Add(key, contact);
                ContactList.Add(contact);
                if (OnBroadphaseCollision != null)
                {
                    OnBroadphaseCollision(ref proxyA, ref proxyB);
                }
            }
            contact.Stamp = _stamp;
        }

        // At least one body is dynamic, no joint joins the bodies, the category masks match and the contact filter agrees.
        private bool ShouldCollide(Fixture fixtureA, Fixture fixtureB)
        {
            Body bodyA = fixtureA.Body;
            Body bodyB = fixtureB.Body;
            if (bodyA.BodyType != BodyType.Dynamic && bodyB.BodyType != BodyType.Dynamic)
            {
                return false;
            }
            // Any joint between the two bodies blocks the pair, unlike Farseer, which does so only
            // for joints whose CollideConnected is false.
            for (int i = 0; i < bodyA.Joints.Count; i++)
            {
                if (bodyA.Joints[i].BodyA == bodyB || bodyA.Joints[i].BodyB == bodyB)
                {
                    return false;
                }
            }
            if (!Fixture.ShouldCollide(fixtureA, fixtureB))
            {
                return false;
            }
            ReturnBool enabled = new ReturnBool();
            enabled.value = true;
            if (ContactFilter != null)
            {
                ContactFilter(fixtureA, fixtureB, ref enabled);
            }
            return enabled.value;
        }

        // A touching contact reports its separation as it goes.
        internal void Destroy(Contact contact)
        {
            contact.Destroyed = true;
            _contactsByPair.Remove((contact.FixtureA, contact.ChildIndexA, contact.FixtureB, contact.ChildIndexB));
            ContactList.Remove(contact);
            if (contact.IsTouching)
            {
                contact.IsTouching = false;
                contact.RaiseSeparation(this);
            }
        }

        // Ends the contacts of one fixture, or of the whole body when fixture is null.
        internal void DestroyContacts(Body body, Fixture fixture)
        {
            Contact[] contacts = ContactList.ToArray();
            for (int i = 0; i < contacts.Length; i++)
            {
                Contact contact = contacts[i];
                bool involved = fixture != null
                    ? contact.FixtureA == fixture || contact.FixtureB == fixture
                    : contact.FixtureA.Body == body || contact.FixtureB.Body == body;
                if (involved && !contact.Destroyed)
                {
                    Destroy(contact);
                }
            }
        }

        // Touching, enabled contacts report after the bodies moved; there is no solver, so every impulse is zero.
        internal void ReportAfterCollision()
        {
            _pass.Clear();
            _pass.AddRange(ContactList);
            for (int i = 0; i < _pass.Count; i++)
            {
                Contact contact = _pass[i];
                if (!contact.Destroyed && contact.IsTouching && contact.Enabled)
                {
                    contact.ReportAfterCollision(this);
                }
            }
        }
    }
}
