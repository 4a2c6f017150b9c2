// Small working replacement of Farseer Physics 2 (FarseerGames.FarseerPhysics), which no registry serves:
// bodies that move under forces, convex shapes that test for overlap, and bounces along the contact
// normal. Nothing rotates.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;

namespace FarseerGames.FarseerPhysics.Mathematics
{
    public struct Vector2
    {
        public float X;

        public float Y;

        public Vector2(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }

        public static Vector2 Zero
        {
            get { return new Vector2(0f, 0f); }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 operator *(Vector2 a, float factor)
        {
            return new Vector2(a.X * factor, a.Y * factor);
        }

        internal float Dot(Vector2 other)
        {
            return (this.X * other.X) + (this.Y * other.Y);
        }
    }
}

namespace FarseerGames.FarseerPhysics.Dynamics
{
    public class Body
    {
        internal Vector2 Velocity;

        internal Vector2 Force;

        public float Mass { get; set; } = 1f;

        public float MomentOfInertia { get; set; }

        public Vector2 Position { get; set; }

        public bool IsStatic { get; set; }

        internal float InverseMass
        {
            get { return this.IsStatic ? 0f : 1f / this.Mass; }
        }

        /// <summary>
        /// The force acts for the next step only.
        /// </summary>
        public void ApplyForce(Vector2 force)
        {
            this.Force += force;
        }

        public void ResetDynamics()
        {
            this.Velocity = Vector2.Zero;
            this.Force = Vector2.Zero;
        }
    }
}

namespace FarseerGames.FarseerPhysics.Collisions
{
    public class Vertices : List<Vector2>
    {
        /// <summary>
        /// A regular polygon round the centre.
        /// </summary>
        public static Vertices CreateCircle(float radius, int numberOfEdges)
        {
            var vertices = new Vertices();
            for (int i = 0; i < numberOfEdges; i++)
            {
                double angle = 2 * Math.PI * i / numberOfEdges;
                vertices.Add(new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle))));
            }

            return vertices;
        }

        public static Vertices CreateRectangle(float width, float height)
        {
            float x = width / 2;
            float y = height / 2;
            return new Vertices { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
        }
    }

    public class Geom
    {
        internal readonly Body Body;

        private readonly Vertices vertices;

        private readonly Vector2 offset;

        public Geom(Body body, Vertices vertices, Vector2 offset, float rotationOffset, float collisionGridCellSize)
        {
            this.Body = body;
            this.vertices = vertices;
            this.offset = offset;
        }

        public float RestitutionCoefficient { get; set; }

        /// <summary>
        /// Whether the two shapes overlap now; shapes that only touch do not.
        /// </summary>
        public bool Collide(Geom geometry)
        {
            Vector2 normal;
            return this.Overlap(geometry, out normal);
        }

        /// <summary>
        /// Separating axes: the shapes overlap when their shadows overlap on both coordinate axes and
        /// on the normal of every edge. The normal of least overlap, pointed from this shape to the
        /// other, is the contact normal.
        /// </summary>
        internal bool Overlap(Geom other, out Vector2 normal)
        {
            Vector2[] mine = this.Corners();
            Vector2[] others = other.Corners();
            var axes = new List<Vector2> { new Vector2(1f, 0f), new Vector2(0f, 1f) };
            foreach (Vector2[] shape in new[] { mine, others })
            {
                for (int i = 0; i < shape.Length; i++)
                {
                    Vector2 edge = shape[(i + 1) % shape.Length] - shape[i];
                    axes.Add(new Vector2(-edge.Y, edge.X) * (1f / (float)Math.Sqrt(edge.Dot(edge))));
                }
            }

            normal = Vector2.Zero;
            float least = float.MaxValue;
            foreach (Vector2 axis in axes)
            {
                (float Min, float Max) a = Project(mine, axis);
                (float Min, float Max) b = Project(others, axis);
                float overlap = Math.Min(a.Max, b.Max) - Math.Max(a.Min, b.Min);
                if (overlap <= 0f)
                {
                    return false;
                }

                if (overlap < least)
                {
                    least = overlap;
                    normal = axis;
                }
            }

            if ((other.Body.Position - this.Body.Position).Dot(normal) < 0f)
            {
                normal = normal * -1f;
            }

            return true;
        }

        private Vector2[] Corners()
        {
            var corners = new Vector2[this.vertices.Count];
            for (int i = 0; i < corners.Length; i++)
            {
                corners[i] = this.vertices[i] + this.offset + this.Body.Position;
            }

            return corners;
        }

        /// <summary>
        /// The shadow of a shape on an axis.
        /// </summary>
        private static (float Min, float Max) Project(Vector2[] shape, Vector2 axis)
        {
            (float Min, float Max) shadow = (float.MaxValue, float.MinValue);
            foreach (Vector2 corner in shape)
            {
                float along = corner.Dot(axis);
                shadow = (Math.Min(shadow.Min, along), Math.Max(shadow.Max, along));
            }

            return shadow;
        }
    }
}

namespace FarseerGames.FarseerPhysics
{
    public class PhysicsSimulator
    {
        private readonly Vector2 gravity;

        private readonly List<Body> bodies = new List<Body>();

        private readonly List<Geom> geometries = new List<Geom>();

        public PhysicsSimulator(Vector2 gravity)
        {
            this.gravity = gravity;
        }

        public void Add(Body body)
        {
            this.bodies.Add(body);
        }

        public void Add(Geom geometry)
        {
            this.geometries.Add(geometry);
        }

        /// <summary>
        /// Forces and gravity become velocities and the moving bodies move; then two shapes of
        /// different bodies that overlap while they approach bounce apart. The step changes only their
        /// velocities, so a contact still shows to Collide until the next step moves them.
        /// </summary>
        public void Update(float dt)
        {
            foreach (Body body in this.bodies)
            {
                if (!body.IsStatic)
                {
                    body.Velocity += ((body.Force * body.InverseMass) + this.gravity) * dt;
                    body.Force = Vector2.Zero;
                    body.Position += body.Velocity * dt;
                }
            }

            for (int i = 0; i < this.geometries.Count; i++)
            {
                for (int j = i + 1; j < this.geometries.Count; j++)
                {
                    Bounce(this.geometries[i], this.geometries[j]);
                }
            }
        }

        /// <summary>
        /// An impulse along the contact normal, with the two shapes' mean restitution.
        /// </summary>
        private static void Bounce(Geom a, Geom b)
        {
            Vector2 normal;
            float inverseMasses = a.Body.InverseMass + b.Body.InverseMass;
            if (a.Body == b.Body || inverseMasses == 0f || !a.Overlap(b, out normal))
            {
                return;
            }

            float approach = (b.Body.Velocity - a.Body.Velocity).Dot(normal);
            if (approach < 0f)
            {
                float impulse = -(1f + ((a.RestitutionCoefficient + b.RestitutionCoefficient) / 2f)) * approach / inverseMasses;
                a.Body.Velocity -= normal * (impulse * a.Body.InverseMass);
                b.Body.Velocity += normal * (impulse * b.Body.InverseMass);
            }
        }
    }
}
