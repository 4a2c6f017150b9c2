/*
 * A trigger action that, when its trigger fires, applies the force (X_Force, Y_Force) to the
 * physics body of the Ball it is attached to. Any other kind of attached object is ignored.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace Boxball.CodeBase
{
    public class ApplyForceAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty X_ForceProperty = DependencyProperty.Register("X_Force", typeof(int), typeof(ApplyForceAction), new PropertyMetadata(0));
        public static readonly DependencyProperty Y_ForceProperty = DependencyProperty.Register("Y_Force", typeof(int), typeof(ApplyForceAction), new PropertyMetadata(0));

        private int x_Force;
        [System.ComponentModel.Category("Force"), System.ComponentModel.Description("Sets the force.")]
        public int X_Force
        {
            get
            {
                return x_Force;
            }
            set
            {
                x_Force = value;
            }
        }

        private int y_Force;
        [System.ComponentModel.Category("Force"), System.ComponentModel.Description("Sets the force.")]
        public int Y_Force
        {
            get
            {
                return y_Force;
            }
            set
            {
                y_Force = value;
            }
        }

        public ApplyForceAction()
        {
        }
        protected override void Invoke(object o)
        {
            // AssociatedObject is the element the action is attached to. If it is not a Ball, the
            // cast gives null and Invoke does nothing.
            Ball target = AssociatedObject as Ball;
            if (target != null)
            {
                // The integer components become the force vector. With X_Force 0 and Y_Force
                // -50000 the ball is pushed upward, because canvas Y grows downward.
                target.Body.ApplyForce(new FarseerGames.FarseerPhysics.Mathematics.Vector2(X_Force, Y_Force));
            }
        }

    }
}
