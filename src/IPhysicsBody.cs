using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace Boxball
{
    /// <summary>
    /// An element that takes part in the physics: the page adds its body and geometry to the
    /// simulator and calls Update each frame to copy the body's place back to the canvas.
    /// </summary>
    public interface IPhysicsBody
    {
        Body Body { get; set; }

        Geom BodyGeometry { get; set; }

        void Update();
    }
}
