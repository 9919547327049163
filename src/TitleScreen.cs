/*
 * Runs the title screen: a background of 128 bouncing clocks and star sprays from four bouncing
 * emitters, a five-item main menu that slides aside when a submenu opens, and the first-use
 * sign-in and storage-device flow. The caller runs Update and Draw every frame. Update returns -1
 * to stay, the level number when the active ISubMenu asks to start a level, and 0 when it asks to
 * quit. The first menu choice only starts the storage flow; CheckSignInAndStorage acts on the
 * selection once the player has picked or declined a device. Submenus fade in and out through
 * submenualpha and are finalised once faded out.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Diagnostics;

namespace Timeslip
{
    /// <summary>
    /// A menu label that eases toward a target position; TitleScreen skips disabled items in
    /// navigation, layout and drawing.
    /// </summary>
    class MenuItem
    {
        private string name;
        private Vector2 targetpos;
        private Vector2 pos;
        private float movespeed;
        public bool enabled;

        public MenuItem(string name, Vector2 pos)
        {
            this.name = name;
            this.pos = pos;
            this.targetpos = this.pos;
            this.enabled = true;
        }
        public void MoveTo(Vector2 pos, float? movespeed)
        {
            // With a speed, this sets the target for easing; with null, it snaps both the position
            // and the target.
            if (movespeed.HasValue)
            {
                targetpos = pos;
                this.movespeed = movespeed.Value;
            }
            else
            {
                targetpos = this.pos = pos;
            }
        }
        public void Update()
        {
            // Moves the given fraction of the remaining distance each tick: at 0.2, a 100-pixel
            // gap shrinks to 80, then 64. movespeed starts at 0, so the item stays put until
            // MoveTo is called with a speed.
            pos += (targetpos - pos) * movespeed;
        }
        public void Render(SpriteBatch batch, bool selected)
        {
            Color col;
            if (selected) col = Color.White;
            else col = Color.Gray;
            Global.DrawString(batch, pos, name, col, true);
        }
    }
    class TitleScreen
    {
        // internal
        private SpriteBatch batch;

        // menu
        private MenuItem[] mainmenu;
        /// <summary>
        /// insubmenu is true while submenu takes input. submenu stays non-null during the fade-out
        /// after leaving, until it is finalised.
        /// </summary>
        private int selected;
        private bool insubmenu;
        private ISubMenu submenu;
        /// <summary>
        /// The 0..1 opacity used when rendering submenu.
        /// </summary>
        private float submenualpha;
        /// <summary>
        /// Angles of the two title hands drawn by DrawTitleHands.
        /// </summary>
        private float hand0ang;
        private float hand1ang;               

        // bouncing objects
        class Bouncy
        {
            protected Vector2 pos;
            protected Vector2 vector;

            public Vector2 Pos { get { return pos; } }

            /// <summary>
            /// Starts at a random on-screen point with a speed of 2..4 pixels per tick on each axis
            /// and random signs.
            /// </summary>
            public Bouncy()
            {
                pos.X = Global.rnd.Next(Global.screenWidth);
                pos.Y = Global.rnd.Next(Global.screenHeight);
                vector.X = 2 + 2 * Global.RndFloat();
                vector.Y = 2 + 2 * Global.RndFloat();

                if (Global.rnd.Next(2) == 0) vector.X = -vector.X;
                if (Global.rnd.Next(2) == 0) vector.Y = -vector.Y;
            }

            public virtual void Update()
            {
                // update x
                pos += vector;
                // When an axis leaves the screen, that axis's step is undone and its speed
                // reversed, so the object bounces off the edge.
                if (pos.X < 0 || pos.X > Global.screenWidth)
                {
                    pos.X -= vector.X;
                    vector.X = -vector.X;
                }
                if (pos.Y < 0 || pos.Y > Global.screenHeight)
                {
                    pos.Y -= vector.Y;
                    vector.Y = -vector.Y;
                }
            }
        }
        /// <summary>
        /// A title-screen spark, separate from the pooled in-game Star.
        /// </summary>
        class Star
        {
            // input
            private Vector2 pos;
            private Vector2 vector;

            // internal
            float angle;
            public Star()
            {
                // Parked below the screen until the first Start.
                pos.Y = Global.screenHeight * 2;
            }
            public void Start(Vector2 pos)
            {
                this.pos = pos;
                // Drifts 0..3 pixels sideways and launches 2..4 pixels upward; the 0.2 per tick
                // added in Update pulls it back down.
                vector.X = 3 * Global.RndFloat();
                vector.Y = -(2 + 2 * Global.RndFloat());

                if (Global.rnd.Next(2) == 0) vector.X = -vector.X;
            }
            public void Update()
            {
                // update angle
                angle += 0.1f;

                // update pos
                pos += vector;
                vector.Y += 0.2f;
            }
            public void Draw(SpriteBatch batch, Color color)
            {
                GameTex tex = ContentStore.gfx.star[0];
                tex.Draw(batch, pos, color, angle, tex.Centre);
            }
        }
        /// <summary>
        /// A Bouncy with a clock face and a hand that turns 0.1..0.2 radians per tick in either
        /// direction.
        /// </summary>
        class BouncyClock : Bouncy
        {
            private float hands;
            private float handchange;

            public BouncyClock()
            {
                hands = MathHelper.TwoPi * Global.RndFloat();
                handchange = 0.1f + 0.1f * Global.RndFloat();
                if (Global.rnd.Next(2) == 0) handchange = -handchange;
            }

            public override void Update()
            {
                hands += handchange;
                base.Update();
            }
            /// <summary>
            /// Faces draw inside the caller's sprite batch; Draw calls DrawHands separately,
            /// between batches.
            /// </summary>
            public void DrawFaces(SpriteBatch batch, Color color)
            {
                Clock.DrawFace(batch, pos, color);
            }
            public void DrawHands()
            {
                Clock.DrawHand(pos, hands);
            }
        }         
        /// <summary>
        /// 128 clocks, 4 emitters and a ring of 256 stars reused through nextstar.
        /// </summary>
        private BouncyClock[] clocks;
        private Bouncy[] staremmitters;
        private Star[] stars;
        private int nextstar;

        // error message
        private string errstr0;
        /// <summary>
        /// errstr0 and errstr1 are shown while errorcount is above zero; Update counts it down once
        /// per tick.
        /// </summary>
        private string errstr1;
        private int errorcount;

        // SignIn and Storage device detection
        IAsyncResult storageResult;

        /// <summary>
        /// An action other than None opens PlayGame at once, with the menu snapped into submenu
        /// layout at full opacity.
        /// </summary>
        public TitleScreen(Level.UpdateAction action)
        {
            // local instance
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            
            // init hands
            hand0ang = MathHelper.TwoPi * Global.RndFloat();
            hand1ang = MathHelper.TwoPi * Global.RndFloat();
            
            // init bouncing objects
            clocks = new BouncyClock[128];
            for (int i = 0; i < clocks.Length; ++i)
                clocks[i] = new BouncyClock();

            staremmitters = new Bouncy[4];
            for (int i = 0; i < staremmitters.Length; ++i)
                staremmitters[i] = new Bouncy();

            stars = new Star[256];
            for (int i = 0; i < stars.Length; ++i)
                stars[i] = new Star();

            // main menu
            mainmenu = new MenuItem[5];
            // RestPos reads enabled on earlier items, so Quit is placed after Unlock is disabled
            // and closes the gap. With a centre y of 360, the items sit at 296, 328, 360, 392 and
            // 424, and Quit moves to 392 outside the trial.
            mainmenu[0] = new MenuItem("Play game", RestPos(0));
            mainmenu[1] = new MenuItem("Options", RestPos(1));
            mainmenu[2] = new MenuItem("More Games", RestPos(2));
            mainmenu[3] = new MenuItem("Unlock full game", RestPos(3));
            if (!Global.Trial) mainmenu[3].enabled = false;
            mainmenu[4] = new MenuItem("Quit", RestPos(4));

            // when coming from a level
            if (action != Level.UpdateAction.None)
            {
                insubmenu = true;
                submenu = new PlayGame(action);
                SubMenu(0, true);
            }            
        }
        public int Update()
        {
            // update hands
            if (Global.invulnerable)
            {
                // The second hand turns five times as fast as the first, and both reverse
                // direction while Global.invulnerable is set.
                hand0ang += 0.01f;
                hand1ang += 0.05f;
            }
            else
            {
                hand0ang -= 0.01f;
                hand1ang -= 0.05f;
            }

            // update star emmitters
            for (int i = 0; i < staremmitters.Length; ++i)
            {
                staremmitters[i].Update();
                // Each emitter fires on even ticks, so the 256-star ring is fully recycled every
                // 128 ticks.
                if ((Global.ticker % 2) == 0)
                    EmitStar(staremmitters[i].Pos);
            }
            for (int i = 0; i < stars.Length; ++i)
                stars[i].Update();

            // update background clocks
            for (int i = 0; i < clocks.Length; ++i)
                clocks[i].Update();

            // selections
            if (insubmenu)
            {
                // update submenu alpha
                if ((submenualpha += 0.05f) > 1) submenualpha = 1;
                // Only StartLevel and Quit leave the title screen; null or any other action keeps
                // it open.
                SubMenuAction? action = submenu.Update();
                if (action != null)
                {
                    if (action.Value.action == SubMenuAction.Action.StartLevel)
                        return action.Value.level;
                    else if (action.Value.action == SubMenuAction.Action.Quit)
                        return 0;
                }

                // Back returns the items to their rest layout but keeps submenu so it can fade
                // out.
                if (Input.ButtonHit(Input.GameButton.MenuBack, true, true, true))
                {
                    Sound.PlaySound("fire");
                    UnSubMenu();
                    insubmenu = false;
                }
            }
            else
            {
                // update submenu alpha
                if (submenu != null)
                {
                    // Fades at 0.1 per tick, so the submenu keeps rendering for about ten ticks
                    // before it is finalised.
                    if ((submenualpha -= 0.1f) < 0)
                    {
                        // move sub menu away and kill it

                        submenu.Finalise();
                        submenu = null;
                    }
                }

                // Covers the full game being bought while on this screen: Unlock is hidden, the
                // items are laid out again and the selection resets so it cannot rest on the
                // hidden item.
                if (mainmenu[3].enabled && !Global.Trial)
                {
                    // if full version, disable menu item
                    mainmenu[3].enabled = false;
                    UnSubMenu();
                    selected = 0;
                }

                if (Input.ButtonHit(Input.GameButton.MenuUp, true, true, true))
                {
                    Sound.PlaySound("collect");
                    do
                    {
                        // Steps with wrap-around and skips disabled items, so Up from Play game
                        // lands on Quit.
                        if (selected-- == 0)
                            selected = mainmenu.Length - 1;
                    }
                    while (!mainmenu[selected].enabled);
                }
                if (Input.ButtonHit(Input.GameButton.MenuDown, true, true, true))
                {
                    Sound.PlaySound("collect");
                    do
                    {
                        if (++selected == mainmenu.Length)
                            selected = 0;
                    }
                    while (!mainmenu[selected].enabled);
                }
                if (Input.ButtonHit(Input.GameButton.MenuSelect, true, true, true))
                {
                    Sound.PlaySound("fire");

                    // The first selection only sets Started; the chosen item is acted on below
                    // once CheckSignInAndStorage finishes.
                    if (Global.storagestate == StorageState.Unknown)
                    {
                        // first time here
                        Global.storagestate = StorageState.Started;
                    }
                    else
                    {
                        SelectedOption();
                    }
                }
            }

            // see if a player has signed in
            if (Global.storagestate != StorageState.Unknown && (Global.storagestate != StorageState.Storing
                && Global.storagestate != StorageState.DontStore && CheckSignInAndStorage() == true))
            {
                SelectedOption();
            }

            // update all mainmenu items
            for (int i = 0; i < mainmenu.Length; ++i)
                mainmenu[i].Update();

            // update errorcount
            if (errorcount > 0) errorcount--;

            // -1 means stay on the title screen.
            return -1;
        }
        private void SelectedOption()
        {
            switch (selected)
            {
                case 0: // play game      
                    insubmenu = true;
                    submenu = new PlayGame(Level.UpdateAction.None);
                    break;
                case 1: // options
                    insubmenu = true;
                    submenu = new Options();
                    break;
                case 2: // more games
                    // Opens an external web page through the system shell.
                    LaunchBrowser(
                        "http://www.evlatec.example");
                    break;
                case 3: // unlock full
                    SignedInGamer gamer = Input.GetGamer();
                    // Without a signed-in profile that may purchase content, a two-line message
                    // shows for 200 ticks instead; otherwise the purchase screen opens for
                    // Input.player.
                    if (gamer == null || !gamer.Privileges.AllowPurchaseContent)
                    {
                        errstr0 = "A valid profile must be";
                        errstr1 = "used to purchase the game";
                        errorcount = 200;
                    }
                    else
                    {
                        Guide.ShowMarketplace(Input.player);                        
                    }
                    break;
                case 4: // quit                    
                    insubmenu = true;
                    submenu = new SureQuit();
                    break;
            }
            // Items 0, 1 and 4 set insubmenu, so the menu slides aside; items 2 and 3 leave the
            // layout unchanged.
            if (insubmenu)
                SubMenu(selected, false);
        }
        private void LaunchBrowser(string url)
        {
            try
            {
                // UseShellExecute lets the system open the URL with its default handler, and any
                // exception is ignored so the menu carries on.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception) { }
        }
        private void SubMenu(int item, bool force)
        {
            for (int i = 0; i < mainmenu.Length; ++i)
            {
                Vector2 pos = Global.CentreScreen();
                float movespeed = 0.1f;

                // The chosen item rises to y 96 at speed 0.1, while items above and below leave
                // past the top or bottom edge at 0.2.
                if (i == item)
                    pos.Y = 96;
                else if (i < item)
                {
                    pos.Y = -32;
                    movespeed = 0.2f;
                }
                else
                {
                    pos.Y = Global.screenHeight + 32;
                    movespeed = 0.2f;
                }

                // force snaps every item and shows the submenu fully; otherwise the submenu fades
                // in from 0.
                if (force)
                    mainmenu[i].MoveTo(pos, null);
                else
                    mainmenu[i].MoveTo(pos, movespeed);
            }
            if (force)
                submenualpha = 1;
            else
                submenualpha = 0;
        }
        private bool CheckSignInAndStorage()
        {
            // Called once per tick. Returns true only when the flow ends, either with a device
            // chosen and the save loaded, or with storage given up.
            if (Global.storagestate == StorageState.Unknown
                || Global.storagestate == StorageState.DontStore
                || Global.storagestate == StorageState.Storing)
                return false;

            // Waits while the guide overlay is showing.
            if (Global.GuideVisible) return false;
            
            // see if a player has signed in
            if (!Input.PlayerSignedIn(Input.player))
            {
                // Still not signed in after being asked once, so storage is dropped and the menu
                // choice goes ahead.
                if (Global.storagestate == StorageState.AskedSignIn)
                {
                    // never ask again
                    Global.storagestate = StorageState.DontStore;
                    return true;
                }
                
                // When OpenGuide returns false, nothing changes and the next tick tries again.
                if (Global.OpenGuide())
                {
                    Global.storagestate = StorageState.AskedSignIn;
                    Guide.ShowSignIn(1, false);
                    Global.CloseGuide();                    
                }
                return false;
            }

            // see if a storage device has been found
            if (storageResult == null)
            {
                if (Global.OpenGuide())
                {
                    // The device selector runs asynchronously; the guide stays open until the
                    // result is collected below.
                    storageResult = StorageDevice.BeginShowSelector(Input.player, null, null);
                }
                return false;
            }
            else if (storageResult.IsCompleted)
            {
                // if user cancels, storage device = null
                Global.device = StorageDevice.EndShowSelector(storageResult);

                // check storage device to see if there is any save game to load
                if (Global.device != null)
                {
                    Global.storagestate = StorageState.Storing;
                    // Storing is set, then any existing save game is loaded from the chosen
                    // device.
                    SaveGame.Load();
                }
                else
                {
                    Global.storagestate = StorageState.DontStore;
                }
                Global.CloseGuide();
                
                // Cleared so that any later pass starts a fresh selector.
                storageResult = null;                
                return true;
            }

            return false;
        }
        private void UnSubMenu()
        {
            for (int i = 0; i < mainmenu.Length; ++i)
            {
                mainmenu[i].MoveTo(RestPos(i), 0.2f);
            }
        }
        private Vector2 RestPos(int item)
        {
            // Stacks enabled items 32 pixels apart, starting 64 pixels above centre; disabled
            // items take no space.
            Vector2 pos = Global.CentreScreen();
            pos.Y -= 64;

            for (int i = 0; i < item; ++i)
                if (mainmenu[i].enabled)
                    pos.Y += 32;

            return pos;
        }
        private void EmitStar(Vector2 pos)
        {
            // The index is incremented before use, so the first emit uses slot 1 and slot 0 is
            // first used after the other 255.
            if (++nextstar == stars.Length) nextstar = 0;
            stars[nextstar].Start(pos);
        }
        public void Draw()
        {
            // draw background
            Global.graphics.GraphicsDevice.Clear(Color.Black);
            // Stars and clock faces are drawn at quarter brightness behind everything else.
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            for (int i = 0; i < stars.Length; ++i)
                stars[i].Draw(batch, new Color(0.25f, 0.25f, 0.25f, 1));
            batch.End();

            // draw background clocks face
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            for (int i = 0; i < clocks.Length; ++i)
                clocks[i].DrawFaces(batch, new Color(0.25f, 0.25f, 0.25f, 1));
            batch.End();

            // draw background clock hands
            for (int i = 0; i < clocks.Length; ++i)
                clocks[i].DrawHands();
            
            // draw title screen
            if (ContentStore.NewGfx)
            {
                // With the new graphics, the title image is drawn centred; otherwise
                // DrawTitleHands draws two rotating copies of the same texture.
                GameTex tex = ContentStore.gfx.title[0];
                batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                tex.Draw(batch, Global.CentreScreen(), Color.White, 0, tex.Centre);
                batch.End();                
            }
            else
            {
                DrawTitleHands();
            }

            // draw menu
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // draw version
            string s = "v" + VersionInfo.MajorVersion + "." + VersionInfo.MinorVersion.ToString("00");
            // s reads "v", the major version, a dot and the minor version padded to two digits, so
            // 1 and 5 give "v1.05"; it is drawn 100 pixels in from the bottom-left corner.
            Vector2 pos = new Vector2(100, Global.screenHeight - 100);
            Global.DrawString(batch, pos, s, Color.White, false);

            // draw errorstr
            if (errorcount > 0)
            {
                Global.DrawString(batch, new Vector2(Global.screenWidth / 2, Global.screenHeight - 192),
                    errstr0, Color.White, true);
                Global.DrawString(batch, new Vector2(Global.screenWidth / 2, Global.screenHeight - 160),
                    errstr1, Color.White, true);
            }

            // Disabled items are not drawn; the selected item is white and the others grey.
            for (int i = 0; i < mainmenu.Length; ++i)
                if (mainmenu[i].enabled)
                    mainmenu[i].Render(batch, selected == i);

            // The submenu is drawn with submenualpha, including during its fade-out after
            // insubmenu is cleared.
            if (submenu != null)
                submenu.Render(batch, new Color(1, 1, 1, submenualpha));

            batch.End();
        }
        private void DrawTitleHands()
        {
            GameTex hands = ContentStore.gfx.title[0];
            // The origin sits at the texture's left-middle, so each copy rotates about the screen
            // centre like a clock hand. The first copy is half size and follows hand0ang; the
            // second is full size and follows hand1ang.
            Vector2 origin = new Vector2(0, hands.Height / 2f);
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            hands.Draw(batch, Global.CentreScreen(), Color.White, hand0ang, origin, 0.5f);
            hands.Draw(batch, Global.CentreScreen(), Color.White, hand1ang, origin);
            batch.End();
        }
    }
}
