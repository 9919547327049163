/*
 * Loads every texture, song and video the game uses through one ContentManager. LoadContent must
 * run before anything reads the assets. It fills the static shared sprites and media, then builds
 * two instances from the "gfx/" and "gfx_original/" folders that hold the same set of sprite
 * strips. The static gfx points at one of these, and game code reads sprites through it. Switching
 * NewGfx therefore swaps every such sprite at once by reference, without loading anything again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Timeslip
{
	class ContentStore
	{
		/// <summary>
		/// The active sprite set; it stays null until LoadContent runs, and NewGfx only moves it
		/// between the two instances built there.
		/// </summary>
		public static ContentStore gfx;
		static ContentStore gfx_new;
		static ContentStore gfx_orig;

		public GameTexStrip title;
		public GameTexStrip nums;
		public GameTexStrip maingfx;
		public GameTexStrip backgr;
		public GameTexStrip snail;
		public GameTexStrip coins;
		public GameTexStrip platform;
		public GameTexStrip clock;
		public GameTexStrip swirl;
		public GameTexStrip redstar;
		public GameTexStrip ball;
		public GameTexStrip digits;
		public GameTexStrip radar;
		public GameTexStrip star;
		public GameTexStrip dust;
		public GameTexStrip font;
		public GameTexStrip goblin;
		public GameTexStrip elec;
		public GameTexStrip stinger;
		public GameTexStrip bouncer;
		public GameTexStrip spike;
		public GameTexStrip robot;
		public GameTexStrip cradle;
		public GameTexStrip plasma;
		public GameTexStrip blood;

		/// <summary>
		/// Static members are shared by both graphics sets and load once, whatever the NewGfx
		/// setting.
		/// </summary>
		public static Song music;
		public static Video bombsway;
		public static Video bombsclimb;

		public static GameTexStrip controls;
		public static GameTexStrip keys;
		public static GameTexStrip help;
		public static GameTexStrip blackscreen;
		public static GameTexStrip pausemenu;
		public static GameTexStrip surequit;
		public static GameTexStrip mapmarker;
		public static GameTexStrip mapline;
		public static GameTexStrip screenshots;

		public static bool NewGfx
		{
			get { return gfx == gfx_new; }
			set
			{
				// Only the reference changes, so a GameTex value already fetched keeps its old
				// texture until it is fetched again through gfx.
				if(value) gfx = gfx_new; else gfx = gfx_orig;
			}
		}

		public static void LoadContent(ContentManager content)
		{
			// media
			music = content.Load<Song>("music");
			bombsway = content.Load<Video>("video/BombsWay");
			bombsclimb = content.Load<Video>("video/TheTowerBombsClimb");

			// misc
			controls = new GameTexStrip(content, "gfx_common/controls");
			keys = new GameTexStrip(content, "gfx_common/keys");
			help = new GameTexStrip(content, "gfx_common/help");
			blackscreen = new GameTexStrip(content, "gfx_common/blackscreen");
			pausemenu = new GameTexStrip(content, "gfx_common/pausemenu", 1, 4);
			surequit = new GameTexStrip(content, "gfx_common/surequit");
			mapmarker = new GameTexStrip(content, "gfx_common/mapmarker", 2, 2);
			mapline = new GameTexStrip(content, "gfx_common/mapline");
			// A negative pair means a 4 by 6 grid whose frames each lose a 2-pixel border in
			// GameTexStrip.
			screenshots = new GameTexStrip(content, "gfx_common/screenshots", -4, -6);

			// gfx stuff
			gfx_new = new ContentStore(content, "gfx/");
			gfx_orig = new ContentStore(content, "gfx_original/");
			// The updated set is active by default until NewGfx is set false.
			gfx = gfx_new;
		}

		/// <summary>
		/// Both instances use the same asset names under a different prefix, so each folder must
		/// hold every one of them; the prefix is joined straight onto the name, hence the trailing
		/// slash.
		/// </summary>
		public ContentStore(ContentManager content, string prefix)
		{
			title = new GameTexStrip(content, prefix + "title");
			nums = new GameTexStrip(content, prefix + "nums", 4, 3);
			// For example -12, -13 cuts maingfx into 12 columns by 13 rows with gaps, while a
			// positive pair such as nums 4, 3 cuts a plain 4 by 3 grid.
			maingfx = new GameTexStrip(content, prefix + "maingfx", -12, -13);
			backgr = new GameTexStrip(content, prefix + "backgr");
			snail = new GameTexStrip(content, prefix + "snail", -4, -6);
			coins = new GameTexStrip(content, prefix + "coins", -4, -3);
			platform = new GameTexStrip(content, prefix + "platform", -3, -2);
			clock = new GameTexStrip(content, prefix + "clock");
			swirl = new GameTexStrip(content, prefix + "swirl");
			redstar = new GameTexStrip(content, prefix + "redstar");
			ball = new GameTexStrip(content, prefix + "ball", -8, -2);
			digits = new GameTexStrip(content, prefix + "digits", -4, -3);
			radar = new GameTexStrip(content, prefix + "radar", 4, 3);
			star = new GameTexStrip(content, prefix + "star");
			dust = new GameTexStrip(content, prefix + "dust", 4, 2);
			font = new GameTexStrip(content, prefix + "font", -6, -5);
			goblin = new GameTexStrip(content, prefix + "goblin", 4, 4);
			elec = new GameTexStrip(content, prefix + "elec", 2, 2);
			stinger = new GameTexStrip(content, prefix + "stinger", 3, 4);
			bouncer = new GameTexStrip(content, prefix + "bouncer", -4, -3);
			spike = new GameTexStrip(content, prefix + "spike");
			robot = new GameTexStrip(content, prefix + "robot", -11, -3);
			cradle = new GameTexStrip(content, prefix + "cradle", 4, 1);
			plasma = new GameTexStrip(content, prefix + "plasma", 6, 1);
			blood = new GameTexStrip(content, prefix + "blood", -4, -2);
		}
	}
}
