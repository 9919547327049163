using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Timeslip
{
    enum StorageState
    {
        Unknown,
        Started,
        AskedSignIn,
        Storing,
        DontStore
    }

    static class VersionInfo
    {
        public const int MajorVersion = 1;
        public const int MinorVersion = 0;
    }

    static class Global
    {
        public static GraphicsDeviceManager graphics;
        public const int screenWidth = 1280;
        public const int screenHeight = 720;
        // Maps screen pixels (y down) to clip space, for drawing with BasicEffect.
        public static Matrix screenMatrix = Matrix.CreateOrthographicOffCenter(0, screenWidth, screenHeight, 0, 0, 1);
        public static Random rnd = new Random();

        // ticks since the program started, and game time within the current loop of a level
        public static int ticker;
        public static int gametime;
        public const int MAX_GAMETIME = 1536;

        // positions are fixed point: whole pixels are shifted left by this many bits
        public const int pixel = 16;

        // countdowns: a paradox restarts the level, a won level spins the player
        public static int paradox;
        public const int MAX_PARADOX = 100;
        public static int wonlevel;
        public const int MAX_WON_LEVEL = 100;
        public static int wonsecret = -1;

        // the game time at which the plasma relay was destroyed, or -1
        public static int plasmadeathtime = -1;
        public const int MAX_FOCUS_CHANGED = 150;
        public static bool invulnerable;

        public static StorageState storagestate;
        public static StorageDevice device;
        static bool guideopen;

        public static bool Trial { get { return Guide.IsTrialMode; } }

        public static bool EndGame()
        {
            return plasmadeathtime != -1;
        }

        public static bool GuideVisible { get { return Guide.IsVisible; } }

        // Only one guide request may be outstanding at a time.
        public static bool OpenGuide()
        {
            if (Guide.IsVisible || guideopen) return false;
            guideopen = true;
            return true;
        }

        public static void CloseGuide()
        {
            guideopen = false;
        }

        public static float RndFloat()
        {
            return (float)rnd.NextDouble();
        }

        // angles in 4096 units a turn
        public static float DJsin(int angle)
        {
            return (float)Math.Sin(angle * Math.PI / 2048);
        }

        public static float DJcos(int angle)
        {
            return (float)Math.Cos(angle * Math.PI / 2048);
        }

        public static int TendToZero(int value, int amount)
        {
            if (value > amount) return value - amount;
            if (value < -amount) return value + amount;
            return 0;
        }

        // 0 is up and pi/2 is right, with screen y pointing down
        public static float VectorToAngle(Vector2 v)
        {
            return (float)Math.Atan2(v.X, -v.Y);
        }

        public static float VectorToDist(Vector2 v)
        {
            return v.Length();
        }

        public static Vector2 AngleDistToVector(float angle, float dist)
        {
            return new Vector2((float)Math.Sin(angle) * dist, -(float)Math.Cos(angle) * dist);
        }

        public static Vector2 CentreScreen()
        {
            return new Vector2(screenWidth / 2, screenHeight / 2);
        }

        // Glyphs are 32 pixels apart; letters come from the font and digits from the digit strip,
        // and any other character leaves a gap.
        public static void DrawString(SpriteBatch batch, Vector2 pos, string text, Color colour, bool centred)
        {
            if (centred) pos.X -= text.Length * 16;
            foreach (char c in text.ToLowerInvariant())
            {
                if (c >= 'a' && c <= 'z') ContentStore.gfx.font[c - 'a'].Draw(batch, pos, colour);
                else if (c >= '0' && c <= '9') ContentStore.gfx.digits[c - '0'].Draw(batch, pos, colour);
                pos.X += 32;
            }
        }
    }
}
