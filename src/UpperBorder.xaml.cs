/*
 * A fixed rectangular wall at the top of the physics world. On Loaded it creates a static
 * rectangle body and geometry sized from the control's Width and Height and places the body at the
 * control's centre. Update copies any change of the body centre back into Canvas.Left/Top. Before
 * Loaded, Body is null and Update returns at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;

namespace Boxball
{
    public partial class UpperBorder : UserControl, IPhysicsBody
    {
        /// <summary>
        /// Last centre written to the canvas. Update compares against these to skip Canvas property
        /// writes when nothing moved.
        /// </summary>
        private float X;
        private float Y;

        public Body Body { get; set; }

        public Geom BodyGeometry { get; set; }

        #region Border Code

        public UpperBorder()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Border_Loaded);
        }

        private void Border_Loaded(object sender, RoutedEventArgs e)
        {
            // Built on Loaded because the size comes from Width and Height. Body and BodyGeometry
            // stay null until then.
            Body = CreateRectangleBody((float)(Width), (float)(Height), 400f);
            BodyGeometry = CreateRectangleBodyGeometry(Body, (float)Width, (float)(Height));
            // Starting at the centre, e.g. Top 0 and Height 20 give Y = 10, keeps the first Update
            // from repositioning the control.
            X = Convert.ToSingle(this.GetValue(Canvas.LeftProperty)) + Convert.ToSingle(Width / 2);
            Y = Convert.ToSingle(this.GetValue(Canvas.TopProperty)) + Convert.ToSingle(Height / 2);
            Body.Position = new Vector2(X, Y);
        }

        private Body CreateRectangleBody(float width, float height, float mass)
        {
            Body rect = new Body();
            rect.Mass = mass;
            // Rectangle moment of inertia m(w²+h²)/12 with mass 400.
            rect.MomentOfInertia = (mass * (width * width + height * height)) / 12;
            return rect;
        }

        private Geom CreateRectangleBodyGeometry(Body body, float width, float height)
        {
            Vertices rectangle = Vertices.CreateRectangle(width, height);
            Geom rectGeom = new Geom(body, rectangle, Vector2.Zero, 0, 5.8f);
            // This reads the Body property rather than the body parameter, so it depends on
            // Border_Loaded assigning Body before this call.
            Body.IsStatic = true;
            // Full restitution sends a ball back at its incoming normal speed.
            rectGeom.RestitutionCoefficient = 1f;
            return rectGeom;
        }

        public void Update()
        {
            if (Body == null)
            {
                return;
            }

            if (X != Body.Position.X)
            {
                X = Body.Position.X;
                // Centre-to-corner conversion: a centre X of 400 with Width 800 gives Left 0.
                this.SetValue(Canvas.LeftProperty, Convert.ToDouble((X - (Width / 2))));
            }

            if (Y != Body.Position.Y)
            {
                Y = Body.Position.Y;
                this.SetValue(Canvas.TopProperty, Convert.ToDouble((Y - (Height / 2))));
            }
        }
        #endregion
    }
}
