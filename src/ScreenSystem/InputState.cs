using Microsoft.Xna.Framework.Input;

namespace Restibo.ScreenSystem
{
    /// <summary>
    /// This frame's and the last frame's keyboard and mouse, so screens can tell presses from
    /// holds.
    /// </summary>
    public class InputState
    {
        public KeyboardState KeyboardState, LastKeyboardState;
        public MouseState MouseState, LastMouseState;

        public virtual void Update()
        {
            LastKeyboardState = KeyboardState;
            LastMouseState = MouseState;
            KeyboardState = Keyboard.GetState();
            MouseState = Mouse.GetState();
        }
    }
}
