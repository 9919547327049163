using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Timeslip
{
    /// <summary>
    /// Plays one level: builds it from its file, runs its ticks and draws it.
    /// </summary>
    class Level
    {
        public enum UpdateAction
        {
            None,       // keep playing
            Won,
            WonSecret,
            Exit,       // back to the level map
            Quit,       // end the program
            Finished    // the credits are over: back to the title screen
        }

        // the message that the '?' tiles of each level show, by level number
        static readonly int[] hints = { -1, 17, 20, -1, 9, -1, -1, -1, 12, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 16, 21 };
        // the dying relay and the credits after the end sequence
        const int ENDTIME = 200 + 4680 + 100;
        const int FASTFORWARD = 4;

        int level;
        LevelInfo info;
        Plasma plasma;
        SpriteBatch batch;
        Swirl swirl;
        PauseMenu pausemenu;
        bool hinted;
        int slips;
        bool doorhinted;
        int endcount;

        public Level(int level)
        {
            this.level = level;
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            Start();
        }

        /// <summary>
        /// Builds the level afresh from its file, at the start and after a paradox.
        /// </summary>
        void Start()
        {
            Global.gametime = 0;
            Global.paradox = 0;
            Global.wonlevel = 0;
            Global.wonsecret = -1;
            Global.plasmadeathtime = -1;
            Ball.targetshit = 0;
            swirl = null;
            hinted = false;
            doorhinted = false;
            slips = 0;
            endcount = 0;

            info = new LevelInfo();
            info.map = new Map(level);
            info.objects = new List<GameObject>();
            info.doors = new List<Door>();
            info.exits = new List<Exit>();
            info.coins = new List<Coin>();
            plasma = null;
            List<Vector> cradles = new List<Vector>();

            // first, so that each tick records the player before anything looks for it
            info.player = new Player(level);
            info.objects.Add(info.player);

            for (int y = 0; y < info.map.Height; y++)
            {
                for (int x = 0; x < info.map.Width; x++)
                {
                    char c = info.map[x, y];
                    Vector pos = new Vector(x * Map.TILE, y * Map.TILE);
                    switch (c)
                    {
                        case '$':
                            Coin coin = new Coin(pos);
                            info.coins.Add(coin);
                            info.objects.Add(coin);
                            break;
                        case 'E':
                        case 'x':
                        case 'y':
                        case 'z':
                            Exit exit = new Exit(pos, c == 'E' ? -1 : c - 'x');
                            info.exits.Add(exit);
                            info.objects.Add(exit);
                            break;
                        case 'G':
                        case 'H':
                            info.objects.Add(new Goblin(pos, c == 'G'));
                            break;
                        case 'R':
                            info.objects.Add(new Robot(pos));
                            break;
                        case 'W':
                        case 'w':
                            info.objects.Add(new Stinger(pos, 80, 24, c == 'W'));
                            break;
                        case 'O':
                            info.objects.Add(new ElectricSphere(pos));
                            break;
                        case 'K':
                            info.objects.Add(new SpikeBall(pos));
                            break;
                        case 'B':
                            info.objects.Add(new Bouncer(pos));
                            break;
                        case 'P':
                            plasma = new Plasma(pos);
                            info.objects.Add(plasma);
                            break;
                        case 'C':
                            cradles.Add(pos);
                            break;
                        default:
                            if (c >= '0' && c <= '9') info.doors.Add(new Door(c - '0', x, y));
                            break;
                    }
                }
            }
            for (int i = 0; i < cradles.Count; i++)
                info.objects.Add(new Cradle(cradles[i], i, plasma));

            info.objects.AddRange(Dust.Init());
            info.objects.AddRange(Star.Init());
            info.objects.AddRange(Blood.Init());
            info.objects.AddRange(Ball.Init());

            info.targetcoins = info.coins.Count;
            if (info.targetcoins > 0) Message.NumCoins(info.targetcoins);
            else Message.Clear();

            // the first tick, so that every run has been recorded for the tick that is drawn
            info.Update();
        }

        public UpdateAction Update()
        {
            if (pausemenu != null)
            {
                switch (pausemenu.Update())
                {
                    case PauseMenu.Option.Return:
                        pausemenu = null;
                        break;
                    case PauseMenu.Option.ExitMenu:
                        return UpdateAction.Exit;
                    case PauseMenu.Option.QuitLibrary:
                        return UpdateAction.Quit;
                    default:
                        if (Input.ButtonHit(Input.GameButton.MenuBack)) pausemenu = null;
                        break;
                }
                return UpdateAction.None;
            }
            if (Input.ButtonHit(Input.GameButton.MenuBack))
            {
                pausemenu = new PauseMenu();
                return UpdateAction.None;
            }

            int ticks = Input.ButtonHit(Input.GameButton.FastFwd) ? FASTFORWARD : 1;
            for (int i = 0; i < ticks; i++)
            {
                UpdateAction action = Tick();
                if (action != UpdateAction.None) return action;
            }
            return UpdateAction.None;
        }

        UpdateAction Tick()
        {
            Message.Update();
            if (swirl != null && swirl.Update()) swirl = null;

            // a paradox freezes the world while the sprites grow and turn, then starts again
            if (Global.paradox > 0)
            {
                if (--Global.paradox == 0) Start();
                return UpdateAction.None;
            }

            if (Global.wonlevel > 0)
            {
                if (--Global.wonlevel == 0) return Won();
                return UpdateAction.None;
            }

            // The end sequence replays every run up to the tick the relay died, then only the
            // dying relay and the credits move.
            if (Global.EndGame())
            {
                if (Global.gametime < Global.plasmadeathtime)
                {
                    Global.gametime++;
                    info.Update();
                }
                else
                {
                    info.UpdateEndBits();
                    if (++endcount == ENDTIME)
                    {
                        SaveGame.Complete[level] = true;
                        SaveGame.Save();
                        return UpdateAction.Finished;
                    }
                }
                return UpdateAction.None;
            }

            if (++Global.gametime == Global.MAX_GAMETIME) TimeSlip();
            info.Update();
            if (plasma != null && plasma.Dead)
            {
                Global.plasmadeathtime = Global.gametime;
                info.player.EndSequence = true;
                TimeSlip();
                info.Update();
                return UpdateAction.None;
            }
            CheckHints();
            return UpdateAction.None;
        }

        void TimeSlip()
        {
            Global.gametime = 0;
            info.TimeSlip();
            swirl = new Swirl();
            if (level == 1 && slips == 0) Message.StartMessage(18);
            slips++;
        }

        void CheckHints()
        {
            if (!hinted && hints[level] != -1 && info.map.OnTile(info.player.Pos, info.player.Size, '?'))
            {
                hinted = true;
                Message.StartMessage(hints[level]);
            }
            // on the first level, once an earlier run holds the door open
            if (level == 1 && slips > 0 && !doorhinted && info.doors.Exists(door => door.Active))
            {
                doorhinted = true;
                Message.StartMessage(19);
            }
        }

        UpdateAction Won()
        {
            SaveGame.Complete[level] = true;
            if (Global.wonsecret != -1) SaveGame.Secrets[Global.wonsecret] = true;
            SaveGame.Save();
            return Global.wonsecret != -1 ? UpdateAction.WonSecret : UpdateAction.Won;
        }

        public void Draw()
        {
            Global.graphics.GraphicsDevice.Clear(Color.Black);
            info.Draw();
            info.player.DrawHUD(batch);
            Clock.Draw();
            if (plasma != null) plasma.DrawHUD();
            Message.Draw();
            if (swirl != null) swirl.Draw();
            if (pausemenu != null) pausemenu.Draw();
        }
    }
}
