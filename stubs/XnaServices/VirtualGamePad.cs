// Stand-in for a gamepad: an SDL virtual game controller, which MonoGame reads through SDL like
// a real pad. Tests press its buttons and sticks directly; KeyboardGamePad sets them from keys.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public static class VirtualGamePad
    {
        private const string Sdl = "libSDL2-2.0.so.0";
        private const int GameControllerType = 1;
        private const short AxisMax = 32767;

        /// <summary>
        /// SDL's game controller buttons, in SDL's order.
        /// </summary>
        private static readonly Buttons[] ButtonOrder = new Buttons[]
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        private static IntPtr joystick = IntPtr.Zero;

        [DllImport(Sdl)]
        private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        /// <summary>
        /// Plugs the pad in once the game has started SDL; it is player one's from the next frame.
        /// </summary>
        public static void Attach()
        {
            if (joystick == IntPtr.Zero)
                joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(GameControllerType, 6, ButtonOrder.Length, 0));
        }

        public static void SetButton(Buttons button, bool down)
        {
            SDL_JoystickSetVirtualButton(joystick, Array.IndexOf(ButtonOrder, button), (byte)(down ? 1 : 0));
        }

        /// <summary>
        /// Each axis runs from -1 to 1 with y up, as GamePadState gives it; SDL's y points down.
        /// </summary>
        public static void SetLeftStick(Vector2 value)
        {
            SDL_JoystickSetVirtualAxis(joystick, 0, (short)(value.X * AxisMax));
            SDL_JoystickSetVirtualAxis(joystick, 1, (short)(-value.Y * AxisMax));
        }
    }

    /// <summary>
    /// Sets the virtual pad from the keyboard each frame, on keys that the game reads for nothing
    /// else: the arrows to the left stick, Z to A, X to B, P to Start, Escape to Back.
    /// </summary>
    public class KeyboardGamePad : GameComponent
    {
        private static readonly Keys[] PadKeys = new Keys[] { Keys.Z, Keys.X, Keys.P, Keys.Escape };
        private static readonly Buttons[] PadButtons = new Buttons[] { Buttons.A, Buttons.B, Buttons.Start, Buttons.Back };

        public KeyboardGamePad(Game game) : base(game)
        {
            VirtualGamePad.Attach();
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            for (int i = 0; i < PadKeys.Length; i++)
                VirtualGamePad.SetButton(PadButtons[i], keys.IsKeyDown(PadKeys[i]));
            VirtualGamePad.SetLeftStick(new Vector2(
                (keys.IsKeyDown(Keys.Right) ? 1 : 0) - (keys.IsKeyDown(Keys.Left) ? 1 : 0),
                (keys.IsKeyDown(Keys.Up) ? 1 : 0) - (keys.IsKeyDown(Keys.Down) ? 1 : 0)));
            base.Update(gameTime);
        }
    }
}
