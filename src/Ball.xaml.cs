/*
 * A circular physics ball drawn as a UserControl. The constructor builds a Farseer body and a
 * circle geometry. On Loaded the control saves its canvas position and role as its start state and
 * centres the body on itself. Update copies the body's centre into Canvas.Left/Top, and
 * SetToDefault restores the start position and role and pushes the ball with a force that depends
 * on its role. Setting Bonus shows a marker whose storyboard clears it when done.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;

namespace Boxball
{
    public partial class Ball : UserControl, IPhysicsBody, IDefaultState
    {
        /// <summary>
        /// Last body centre written to the canvas. Update compares against these so Canvas
        /// properties are set only after the body moves.
        /// </summary>
        private float X;
        private float Y;

        public static readonly DependencyProperty BallRoleProperty = DependencyProperty.Register("Role", typeof(ballRole), typeof(Ball), new PropertyMetadata(ballRole.Enemy));

        [System.ComponentModel.Category("Ball role"), System.ComponentModel.Description("Sets ball view from ballRole enum.")]
        public ballRole Role
        {
            get
            {
                return role;
            }
            set
            {
                // Every assignment repaints the gradient, so the colours follow the role.
                role = value;
                SetBallView(role);
            }
        }
        private ballRole role;

        private float startX;
        private float startY;

        /// <summary>
        /// Start state saved on Loaded and restored by SetToDefault.
        /// </summary>
        private ballRole startRole;

        private bool bonus;
        public bool Bonus
        {
            get
            {
                return bonus;
            }
            set
            {
                bonus = value;
                if (bonus)
                {
                    BonusPath.Visibility = System.Windows.Visibility.Visible;
                    // When ShowBonusStoryboard completes, its handler sets Bonus back to false, so
                    // the marker shows only for one run of the animation.
                    ShowBonusStoryboard.Begin();
                }
                else
                {
                    BonusPath.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }


        public Body Body { get; set; }

        public Geom BodyGeometry { get; set; }

        public Ball()
        {
            InitializeComponent();
            // The body is a 50x50 square of mass 5 for inertia, with a circle of radius 25 as its
            // geometry. Its position is set only on Loaded, once the canvas position is known.
            Body = CreateBody(50f, 50f, 5f);
            BodyGeometry = CreateGeometry(Body, 25f);
            this.Loaded += new RoutedEventHandler(Ball_Loaded);
        }

        private void Ball_Loaded(object sender, RoutedEventArgs e)
        {
            startX = Convert.ToSingle(this.GetValue(Canvas.LeftProperty));
            startY = Convert.ToSingle(this.GetValue(Canvas.TopProperty));
            startRole = Role;
            
            // The body position is the control's centre, e.g. Left 100 and Width 50 give X = 125.
            Body.Position = new Vector2(Convert.ToSingle(this.GetValue(Canvas.LeftProperty)) + Convert.ToSingle(Width / 2), Convert.ToSingle(this.GetValue(Canvas.TopProperty)) + Convert.ToSingle(Height / 2));
            // Subscribing here makes the end of the bonus animation reset Bonus.
            ShowBonusStoryboard.Completed+=new EventHandler(ShowBonusStoryboard_Completed);
        }

        void ShowBonusStoryboard_Completed(object sender, EventArgs e)
        {
            Bonus = false;
        }

        public void SetBallView(ballRole _role)
        {
            // Any other role leaves the gradient colours unchanged.
            switch (_role)
            {
                case ballRole.Active:
                    Stop1.Color = Color.FromArgb(255, 255, 140, 140);
                    Stop2.Color = Color.FromArgb(255, 172, 0, 0);
                    break;
                case ballRole.Enemy:
                    Stop1.Color = Color.FromArgb(170, 178, 179, 255);
                    Stop2.Color = Color.FromArgb(170, 0, 12, 208);
                    break;
                case ballRole.Friend:
                    Stop1.Color = Color.FromArgb(170, 255, 249, 178);
                    Stop2.Color = Color.FromArgb(170, 208, 192, 0);
                    break;
            }
        }

        #region IPhysicsBody Members

        public void Update()
        {
            if (Body == null)
            {
                return;
            }

            if (X != Body.Position.X)
            {
                X = Body.Position.X;
                // Converts the centre back to the top-left corner: X 125 with Width 50 gives Left
                // 100.
                this.SetValue(Canvas.LeftProperty, Convert.ToDouble((X - (Width / 2))));
            }

            if (Y != Body.Position.Y)
            {
                Y = Body.Position.Y;
                this.SetValue(Canvas.TopProperty, Convert.ToDouble((Y - (Height / 2))));
            }
        }

        private Body CreateBody(float width, float height, float mass)
        {
            Body body = new Body();
            body.Mass = mass;
            // Moment of inertia of a solid rectangle, m(w²+h²)/12. With mass 5 and a 50x50 size
            // this is 5·5000/12 ≈ 2083.3.
            body.MomentOfInertia = (mass * (width * width + height * height)) / 12f;
            return body;
        }

        private Geom CreateGeometry(Body body, float radius)
        {
            // The circle is a 10-vertex polygon of radius 25, half the 50-unit size used for the
            // body.
            Vertices circleVertices = Vertices.CreateCircle(radius, 10);
            Geom circleGeom = new Geom(body, circleVertices, Vector2.Zero, 0f, 3.8f);
            // Restitution 1 makes collisions fully elastic, so bounces do not slow the ball.
            circleGeom.RestitutionCoefficient = 1f;
            return circleGeom;
        }

        

        #endregion


        #region IDefaultState Members

        public void SetToDefault()
        {
            Role = startRole;
            Body.Position = new Vector2(startX + Convert.ToSingle(Width / 2), startY + Convert.ToSingle(Height / 2));

            // Canvas Y grows downward, so negative Y points up. Active balls are pushed right and
            // down, Enemy balls right and up, and any other role right and down with a smaller X
            // force than Active.
            if (Role == ballRole.Active)
            {
                Body.ApplyForce(new Vector2(80000, 40000));
            }
            else if (Role == ballRole.Enemy)
            {
                Body.ApplyForce(new Vector2(20000, -50000));
            }
            else
            {
                Body.ApplyForce(new Vector2(40000, 40000));
            }
        }
        #endregion
    }
}
