using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Timeslip
{
    /// <summary>
    /// Keyboard and game pad state, read once a tick by Update.
    /// </summary>
    static class Input
    {
        public enum GameButton
        {
            Left,
            Right,
            Jump,
            Fire,
            FastFwd,
            MenuUp,
            MenuDown,
            MenuLeft,
            MenuRight,
            MenuSelect,
            MenuBack
        }

        public static PlayerIndex player = PlayerIndex.One;

        // by GameButton; the first entry of each is the one ButtonString names
        static readonly Keys[][] keys =
        {
            new[] { Keys.Left },
            new[] { Keys.Right },
            new[] { Keys.Z, Keys.Up, Keys.Space },
            new[] { Keys.X, Keys.LeftControl },
            new[] { Keys.F },
            new[] { Keys.Up },
            new[] { Keys.Down },
            new[] { Keys.Left },
            new[] { Keys.Right },
            new[] { Keys.Enter, Keys.Space },
            new[] { Keys.Escape },
        };
        static readonly Buttons[][] buttons =
        {
            new[] { Buttons.DPadLeft, Buttons.LeftThumbstickLeft },
            new[] { Buttons.DPadRight, Buttons.LeftThumbstickRight },
            new[] { Buttons.A },
            new[] { Buttons.X, Buttons.RightShoulder },
            new[] { Buttons.Y, Buttons.RightTrigger },
            new[] { Buttons.DPadUp },
            new[] { Buttons.DPadDown },
            new[] { Buttons.DPadLeft },
            new[] { Buttons.DPadRight },
            new[] { Buttons.A, Buttons.Start },
            new[] { Buttons.B, Buttons.Back },
        };
        // the menu directions on the left thumbstick
        static readonly Buttons[] sticks =
        {
            0, 0, 0, 0, 0,
            Buttons.LeftThumbstickUp, Buttons.LeftThumbstickDown,
            Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight,
            0, 0,
        };

        static KeyboardState keyboard, oldkeyboard;
        static GamePadState pad, oldpad;

        public static void Update()
        {
            oldkeyboard = keyboard;
            oldpad = pad;
            keyboard = Keyboard.GetState();
            pad = GamePad.GetState(player);
        }

        /// <summary>
        /// In-game buttons count while held, menu buttons once a press.
        /// </summary>
        public static bool ButtonHit(GameButton button)
        {
            bool menu = button >= GameButton.MenuUp;
            return ButtonHit(button, true, menu, menu);
        }

        /// <summary>
        /// usekeys: the keyboard counts as well as the pad; newpress: only the tick the button goes
        /// down counts, else every tick it is held; usestick: the left thumbstick counts as the
        /// menu directions.
        /// </summary>
        public static bool ButtonHit(GameButton button, bool usekeys, bool newpress, bool usestick = false)
        {
            bool down = IsDown(button, keyboard, pad, usekeys, usestick);
            return down && !(newpress && IsDown(button, oldkeyboard, oldpad, usekeys, usestick));
        }

        static bool IsDown(GameButton button, KeyboardState k, GamePadState p, bool usekeys, bool usestick)
        {
            if (usekeys)
            {
                foreach (Keys key in keys[(int)button])
                    if (k.IsKeyDown(key)) return true;
            }
            foreach (Buttons b in buttons[(int)button])
                if (p.IsButtonDown(b)) return true;
            return usestick && sticks[(int)button] != 0 && p.IsButtonDown(sticks[(int)button]);
        }

        /// <summary>
        /// With deadzone, small pushes read as zero, so that a resting stick is exactly zero.
        /// </summary>
        public static Vector2 Thumbstick(bool deadzone = false)
        {
            Vector2 stick = pad.ThumbSticks.Left;
            if (deadzone && stick.Length() < 0.5f) return Vector2.Zero;
            return stick;
        }

        public static string ButtonString(GameButton button)
        {
            if (pad.IsConnected) return buttons[(int)button][0].ToString().ToLowerInvariant();
            return keys[(int)button][0].ToString().ToLowerInvariant();
        }

        public static SignedInGamer GetGamer()
        {
            return Gamer.SignedInGamers[player];
        }

        public static bool PlayerSignedIn(PlayerIndex index)
        {
            return Gamer.SignedInGamers[index] != null;
        }
    }
}
