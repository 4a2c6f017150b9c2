/*
 * Gives a static rectangular border a physics body. On load it builds a 400-mass body and a
 * rectangle geometry from the control's size, centred on the control's canvas rectangle. Update
 * copies any change of the body's position back to Canvas.Left and Canvas.Top.
 */
using System;
using System.Windows.Controls;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Collisions;


namespace Boxball
{
    public partial class LeftBorder : UserControl, IPhysicsBody
    {
        public Body Body { get; set; }

        public Geom BodyGeometry { get; set; }

        /// <summary>
        /// X and Y hold the centre last written. Update compares them with the body so it writes
        /// Canvas properties only after the body has moved.
        /// </summary>
        private float X;

        private float Y;

        public LeftBorder()
        {
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(Border_Loaded);
        }

        private void Border_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Body = this.CreateRectangleBody((float)this.Width, (float)this.Height, 400f);
            this.BodyGeometry = this.CreateRectangleBodyGeometry(this.Body, (float)this.Width, (float)this.Height);
            // Canvas.Left is the top-left corner while the body's position is its centre. For
            // example, Left 0 with Width 20 gives X 10.
            this.X = Convert.ToSingle(this.GetValue(Canvas.LeftProperty)) + Convert.ToSingle(this.Width / 2);
            this.Y = Convert.ToSingle(this.GetValue(Canvas.TopProperty)) + Convert.ToSingle(this.Height / 2);
            this.Body.Position = new Vector2(X, Y);
        }

        private Body CreateRectangleBody(float width, float height, float mass)
        {
            // Uses the solid rectangle formula m(w² + h²)/12.
            return new Body { Mass = mass, MomentOfInertia = (mass * ((width * width) + (height * height))) / 12f };
        }

        private Geom CreateRectangleBodyGeometry(Body body, float width, float height)
        {
            Vertices vertices = Vertices.CreateRectangle(width, height);
            Geom geom = new Geom(body, vertices, Vector2.Zero, 0f, 5.8f);
            // Sets the Body property rather than the parameter. From Border_Loaded both are the
            // same object, since Body is assigned first. A restitution of 1.0 returns balls at
            // full speed.
            Body.IsStatic = true;
            geom.RestitutionCoefficient = 1.0f;
            return geom;
        }

        public void Update()
        {
            // Update can run before Loaded has built the body, so it does nothing until then.
            if (this.Body == null)
                return;
            if (this.X != this.Body.Position.X)
            {
                this.X = this.Body.Position.X;
                this.SetValue(Canvas.LeftProperty, Convert.ToDouble(this.X - this.Width / 2));
            }
            if (this.Y != this.Body.Position.Y)
            {
                this.Y = this.Body.Position.Y;
                this.SetValue(Canvas.TopProperty, Convert.ToDouble(this.Y - this.Height / 2));
            }
        }

    }
}
