/*
 * Fills Move, Rotation and Fire from InputManager each time update is called.
 */
namespace ThrowIO
{
    public class PlayerController : PlayerInput
    {
        public override void update(float deltaTime)
        {
            base.update(deltaTime);

            Move = InputManager.Move;
            Rotation = InputManager.Rotation;
            Fire = InputManager.Fire;
        }
    }
}
