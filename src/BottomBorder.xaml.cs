/*
 * A fixed rectangular wall at the bottom of the physics world. On Loaded it builds a rectangle
 * body and geometry from the control's Width and Height, marks the body static and centres it on
 * the control's canvas position. Update mirrors any change of the body centre back into
 * Canvas.Left/Top. Before Loaded, Body is null and Update does nothing.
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
    public partial class BottomBorder : UserControl, IPhysicsBody
    {
        private float X;
        private float Y;

        #region IPhysicsBody Members

        public Body Body { get; set; }

        public Geom BodyGeometry { get; set; }
        #endregion

        #region Border Code

        public BottomBorder()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Border_Loaded);
        }

        private void Border_Loaded(object sender, RoutedEventArgs e)
        {
            // The body needs the control's Width and Height, so it is built here rather than in
            // the constructor. Until this runs, Body and BodyGeometry are null.
            Body = CreateRectangleBody((float)(Width), (float)(Height), 400f);
            BodyGeometry = CreateRectangleBodyGeometry(Body, (float)Width, (float)(Height));
            // X and Y start at the centre, e.g. Left 0 and Width 800 give X = 400, so the next
            // Update sees no change and does not move the control.
            X = Convert.ToSingle(this.GetValue(Canvas.LeftProperty)) + Convert.ToSingle(Width / 2);
            Y = Convert.ToSingle(this.GetValue(Canvas.TopProperty)) + Convert.ToSingle(Height / 2);
            Body.Position = new Vector2(X, Y);
        }

        private Body CreateRectangleBody(float width, float height, float mass)
        {
            Body rect = new Body();
            rect.Mass = mass;
            // Rectangle moment of inertia m(w²+h²)/12 for mass 400.
            rect.MomentOfInertia = (mass * (width * width + height * height)) / 12;
            return rect;
        }

        private Geom CreateRectangleBodyGeometry(Body body, float width, float height)
        {
            Vertices rectangle = Vertices.CreateRectangle(width, height);
            Geom rectGeom = new Geom(body, rectangle, Vector2.Zero, 0, 5.8f);
            // This uses the Body property, not the body parameter, so Border_Loaded must assign
            // Body before calling this method.
            Body.IsStatic = true;
            // Restitution 1 makes the wall return a ball's full speed along the impact normal.
            rectGeom.RestitutionCoefficient = 1f;
            return rectGeom;
        }

        #region IPhysicsBody Members

        public void Update()
        {
            if (Body == null)
            {
                return;
            }

            // Centre-to-corner conversion: X 400 with Width 800 gives Left 0.
            if (X != Body.Position.X)
            {
                X = Body.Position.X;
                this.SetValue(Canvas.LeftProperty, Convert.ToDouble((X - (Width / 2))));
            }

            if (Y != Body.Position.Y)
            {
                Y = Body.Position.Y;
                this.SetValue(Canvas.TopProperty, Convert.ToDouble((Y - (Height / 2))));
            }
        }
        #endregion

        #endregion
    }
}
