// Stand-in for the XNA Framework 1.0 input: the mouse and keyboard of the game's window, and no game
// pad (its buttons are always released).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released, Pressed }
    /// <summary>
    /// Only Escape is named. Windows Forms key codes are cast straight to this enum, so other keys
    /// are held as unnamed values rather than the full XNA set.
    /// </summary>
    public enum Keys { Escape = 27 }

    public struct MouseState
    {
        public int X, Y;
        public ButtonState LeftButton, RightButton;
    }

    public static class Mouse
    {
        static MouseState state;

        public static MouseState GetState() { return state; }

        internal static void Listen(Control window)
        {
            window.MouseMove += delegate(object s, MouseEventArgs e) { state.X = e.X; state.Y = e.Y; };
            window.MouseDown += delegate(object s, MouseEventArgs e) { Press(e, ButtonState.Pressed); };
            window.MouseUp += delegate(object s, MouseEventArgs e) { Press(e, ButtonState.Released); };
        }

        static void Press(MouseEventArgs e, ButtonState button)
        {
            state.X = e.X;
            state.Y = e.Y;
            if (e.Button == MouseButtons.Left) state.LeftButton = button;
            if (e.Button == MouseButtons.Right) state.RightButton = button;
        }
    }

    public struct KeyboardState
    {
        readonly Keys[] held;

        internal KeyboardState(Keys[] held) { this.held = held; }

        public bool IsKeyDown(Keys key) { return Array.IndexOf(held, key) >= 0; }
    }

    public static class Keyboard
    {
        static readonly List<Keys> held = new List<Keys>();

        public static KeyboardState GetState() { return new KeyboardState(held.ToArray()); }

        internal static void Listen(Control window)
        {
            window.KeyDown += delegate(object s, KeyEventArgs e) { if (!held.Contains((Keys)e.KeyCode)) held.Add((Keys)e.KeyCode); };
            window.KeyUp += delegate(object s, KeyEventArgs e) { held.Remove((Keys)e.KeyCode); };
        }
    }

    public struct GamePadButtons
    {
        public ButtonState Back;
    }

    public struct GamePadState
    {
        public GamePadButtons Buttons;
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }
    }
}
