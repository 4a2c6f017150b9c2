/*
 * Swaps roles when the trigger fires on a ball with role Friend. It walks the other children of
 * that ball's parent Canvas and finds the first Ball whose role is Active. That sibling becomes
 * Friend and the invoked ball becomes Active.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interactivity;

namespace Boxball.CodeBase
{
    public class SetActiveBallAction : TriggerAction<DependencyObject>
    {
        public SetActiveBallAction()
            : base()
        {
        }

        protected override void Invoke(object o)
        {
            Ball ball = this.AssociatedObject as Ball;
            if (ball != null && ball.Role == ballRole.Friend)
            {
                Canvas childGameCanvas = ball.Parent as Canvas;
                if (childGameCanvas != null)
                {
                    foreach (UIElement childElement in childGameCanvas.Children)
                    {
                        Ball childSiblingBall = childElement as Ball;
                        if (childSiblingBall != null && childSiblingBall.Role == ballRole.Active)
                        {
                            childSiblingBall.Role = ballRole.Friend;
                            ball.Role = ballRole.Active;
                            // Stopping after the first match means at most one swap per
                            // invocation. If no sibling is Active, neither role changes.
                            break;
                        }
                    }
                }
            }

        }
    }
}
