/*
 * Controls the player's snail and its echoes. Each tick Update applies input, gravity and
 * collision, then stores a copy of the player in the newest recording, while every older recording
 * replays its copy for the same gametime. Echoes fire, press switches, and cause a paradox by
 * touching enemies, balls or the live player. TimeSlip starts a new recording for the next run. In
 * the end sequence Update skips movement and moves the camera between randomly chosen echoes, then
 * to the Plasma object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Timeslip
{
    class Player : GameObject
    {
        /// <summary>
        /// One row per level, indexed by level - 1, holding the start position as two tile counts.
        /// </summary>
        private static byte[,] startpos =
        {
            {6, 57}, {10, 9}, {5, 53}, {8, 41}, {4, 8}, {4, 29},
            {6, 10}, {42, 32}, {34, 36}, {9, 7}, {58, 18}, {35, 19},
            {33, 55}, {2, 10}, {17, 57}, {27, 46}, {34, 60}, {18, 53},
            {58, 60}, {40, 7}, {32, 59}, {6, 9}, {7, 58}
        };

        private PlayerFlags playerflags = PlayerFlags.FacingRight;
        private int level;
        private int jumpdelay;
        private int frame;
        private int framechange;
        /// <summary>
        /// One recording per run; the last entry is the one being written in this run.
        /// </summary>
        private List<Echoes> echoes;
        private int firedelay;
        /// <summary>
        /// In normal play an offset from the player's centre for the camera; once the end sequence
        /// starts, an absolute camera position.
        /// </summary>
        Vector viewoffset;
        int? endfocus;   // If this object is null, then we aren't in the end sequence.
        /// <summary>
        /// Marks which echoes the end sequence has already focused on; endnext counts ticks until
        /// the next switch.
        /// </summary>
        bool[] endfocused;
        int endnext;

        public Player(int level)
        {
            // Multiplication binds tighter than the shift, so a tile count n becomes (n * 40) <<
            // Global.pixel, the same scaled units as size below.
            this.pos = new Vector(Player.startpos[level - 1, 0] * 40 << Global.pixel, Player.startpos[level - 1, 1] * 40 << Global.pixel);
            this.vector = new Vector();
            this.tex = ContentStore.gfx.snail[0];
            this.size = new Vector(this.tex.Value.Width << Global.pixel, this.tex.Value.Height << Global.pixel);
            this.effects = SpriteEffects.None;

            this.echoes = new List<Echoes>();
            this.echoes.Add(new Echoes());

            this.level = level;
            // Ticks to wait before the first shot is allowed; later shots wait 4 ticks.
            this.firedelay = 50;
        }

        /// <summary>
        /// Snapshot used for recordings: copies position, sprite and flags but no echoes, so its
        /// Draw falls back to the plain GameObject draw.
        /// </summary>
        public Player(Player obj)
        {
            this.tex = obj.tex;
            this.flags = obj.flags;
            this.pos = obj.pos;
            this.size = obj.size;
            this.vector = obj.vector;
            this.effects = obj.effects;
            this.playerflags = obj.playerflags;
        }

        public bool Firing
        {
            get { return (playerflags & PlayerFlags.Firing) != 0; }
        }
        public bool FacingRight
        {
            get { return (playerflags & PlayerFlags.FacingRight) != 0; }
        }

        public override void Update(LevelInfo info)
        {
            if (endfocus != null)
            {
                Vector focus = this.viewoffset;
                // In the last MAX_FOCUS_CHANGED ticks before Global.plasmadeathtime the camera
                // follows the Plasma object, the last one in the list if there are several;
                // otherwise it follows the chosen echo.
                if (Global.gametime > Global.plasmadeathtime - Global.MAX_FOCUS_CHANGED)
                {
                    for (int i = 0; i < info.objects.Count; i++)
                    {
                        if (info.objects[i] is Plasma)
                            focus = info.objects[i].Centre;
                    }
                }
                else
                    focus = this.echoes[this.endfocus.Value].GetCentre();
                // Moves a sixty-fourth of the remaining distance each tick, so the camera eases
                // toward the focus.
                this.viewoffset += (focus - this.viewoffset) / 64;
                info.map.SetCamera(this.viewoffset);
                Sound.SetListener(this.viewoffset);
                // Post-decrement: when endnext is 0 this switches echo, and FocusNewEcho resets
                // the countdown.
                if (this.endnext-- == 0)
                    this.FocusNewEcho();
                for (int i = 0; i < this.echoes.Count; i++)
                    this.echoes[i].CheckFiring(info);
                return;
            }

            Vector oldpos = this.pos;

            this.CheckFire();
            // Friction comes first, so a held direction adds 32768 per tick against it, capped at
            // 0x80000 either way.
            this.vector.x = Global.TendToZero(this.vector.x, 16384);
            if (!Global.EndGame())
            {
                if (Input.ButtonHit(Input.GameButton.Left))
                {
                    if ((this.vector.x -= 32768) < -0x80000)
                        this.vector.x = -0x80000;
                }
                else if (Input.ButtonHit(Input.GameButton.Right))
                {
                    if ((this.vector.x += 32768) > 0x80000)
                        this.vector.x = 0x80000;
                }

                // jumpdelay is set to 6 on landing and counts down, so a jump is still accepted
                // for a few ticks after leaving the ground.
                if (Input.ButtonHit(Input.GameButton.Jump, true, true) &&
                    this.jumpdelay > 0)
                {
                    Sound.PlaySound("jump");
                    this.vector.y = -0xc0000;
                }

                // The right stick biases the camera: full deflection targets 384 horizontally and
                // 256 vertically, with stick up looking up, reached a sixteenth of the way per
                // tick.
                Vector viewbias = new Vector(Input.Thumbstick());
                viewbias.x = viewbias.x * 384;
                viewbias.y = -viewbias.y * 256;
                this.viewoffset += (viewbias - viewoffset) / 16;
            }

            // GRAVITY
            if(info.map.OnUpdraft(this.pos, this.size))
            {
                // Updrafts push upward by 24576 per tick, up to 0x100000; elsewhere gravity adds
                // 32768 per tick, down to the same cap.
                if ((this.vector.y -= 24576) < -0x100000)
                    this.vector.y = -0x100000;
            }
            else
            {
                if ((this.vector.y += 32768) > 0x100000)
                    this.vector.y = 0x100000;
            }
            if (jumpdelay > 0)
                jumpdelay--;
            Direction dirn = this.MoveVector(info);
            Vector movedpos = this.pos;
            {
                if ((dirn & Direction.Left) != 0 ||
                    (dirn & Direction.Right) != 0)
                {
                    // We are trying to walk into a wall.
                    // Try jumping at the wall

                    Vector oldvector = this.vector;
                    // Step-up: try moving straight up by 0x80000; if that is blocked, keep the
                    // position from the first move.
                    this.vector = new Vector(0, -0x80000);
                    Direction dirn2 = this.MoveVector(info);
                    if (dirn2 != Direction.None)
                        this.pos = movedpos;
                    else
                    {
                        // Then retry the horizontal move from the raised spot. If it is clear, the
                        // snail keeps the raised position and the wall bits are cleared from dirn,
                        // so its x speed is not zeroed below.
                        this.vector = new Vector(oldvector.x, 0);
                        dirn2 = this.MoveVector(info);
                        if (dirn2 != 0)
                            this.pos = movedpos;
                        else
                            dirn &= ~(Direction.Left | Direction.Right);
                    }
                    this.vector = oldvector;
                }
            }
            // Landing dust scales with fall speed: 4 particles at the 0x100000 cap, 2 at 0x90000,
            // none at or below 0x40000.
            if ((dirn & Direction.Down) != 0)
            {
                Vector dustpos = this.pos + new Vector(this.size.x / 2, this.size.y);
                if (this.vector.y == 0x100000)
                    Dust.CreateNew(dustpos, 1);
                if (this.vector.y > 0xc0000)
                    Dust.CreateNew(dustpos, 1);
                if (this.vector.y > 0x80000)
                    Dust.CreateNew(dustpos, 1);
                if (this.vector.y > 0x40000)
                    Dust.CreateNew(dustpos, 1);
                jumpdelay = 6;
            }
            if ((dirn & Direction.Down) != 0 ||
                (dirn & Direction.Up) != 0)
                this.vector.y = 0;
            if ((dirn & Direction.Left) != 0 || (dirn & Direction.Right) != 0)
                this.vector.x = 0;
            // Touching a trampoline always bounces the snail; holding jump gives the higher
            // launch.
            if (info.map.OnTrampoline(this.pos, this.size))
            {
                Sound.PlaySound("jump");
                if (Input.ButtonHit(Input.GameButton.Jump))
                    this.vector.y = -0x140000;
                else
                    this.vector.y = -0x40000;
            }

            // FRAME ANIMATION 
            if (this.frame < 16)
            {
                // Walking frames 0..15 advance one step per 0x200000 of horizontal distance,
                // looping to 0; a large move can advance several frames in one tick.
                this.framechange -= Math.Abs(this.pos.x - oldpos.x);
                while(this.framechange < 0)
                {
                    this.framechange += 0x200000;
                    this.frame++;
                    if (this.frame == 16)
                        this.frame = 0;
                }
            }
            else if(--this.framechange == 0)
            {
                // Frames 16..22 are the turn. Every 2 ticks it counts down from 22 to 16 when
                // turning right, or up from 16 to 22 when turning left, then drops back to walking
                // frame 0.
                this.framechange = 2;
                if ((this.playerflags & PlayerFlags.FacingRight) != 0)
                {
                    if (this.frame-- == 16)
                        this.frame = 0;
                }
                else
                {
                    if (this.frame++ == 22)
                        this.frame = 0;
                }
            }
            // Reversing direction during a walking frame starts the turn sequence at its far end;
            // the facing flag changes at once.
            if(this.vector.x > 0)
            {
                if ((this.playerflags & PlayerFlags.FacingRight) == 0 && this.frame < 16)
                {
                    this.framechange = 2;
                    this.frame = 22;
                }
                this.playerflags |= PlayerFlags.FacingRight;
            }
            if(this.vector.x < 0)
            {
                if ((this.playerflags & PlayerFlags.FacingRight) != 0 && this.frame < 16)
                {
                    this.framechange = 2;
                    this.frame = 16;
                }
                this.playerflags &= ~PlayerFlags.FacingRight;
            }
            // Only walking frames are mirrored for facing left; turn frames are drawn as they are.
            if (this.frame < 16 && (this.playerflags & PlayerFlags.FacingRight) == 0)
                this.effects = SpriteEffects.FlipHorizontally;
            else
                this.effects = SpriteEffects.None;
            this.tex = ContentStore.gfx.snail[this.frame];

            // Recording happens before the checks below, so the newest echo reads this tick's
            // Firing flag and position just as the older ones do.
            this.echoes[this.echoes.Count - 1].Add(this);
            this.CheckHitCoins(info.objects);
            this.CheckSwitches(info);
            if (!Global.EndGame())
                this.CheckExits(info);
            // Every echo, including the newest, fires its own balls. The newest is skipped for
            // player contact because it is the player itself.
            for (int i = 0; i < this.echoes.Count; i++)
            {
                this.echoes[i].CheckFiring(info);
                if (!Global.EndGame())
                {
                    this.echoes[i].CheckHitNasties(info, i == this.echoes.Count - 1);
                    if (i != this.echoes.Count - 1)
                        this.echoes[i].CheckHitPlayer(this);
                }
            }
            Sound.SetListener(this.Centre);
            info.map.SetCamera(this.Centre + this.viewoffset);
        }

        private void CheckFire()
        {
            // Firing lasts one tick: it is cleared here and set only on a press after the delay.
            this.playerflags &= ~PlayerFlags.Firing;
            // Delay between Echoes starting to fire.
            if (this.firedelay > 0)
            {
                this.firedelay--;
                return;
            }
            if (Input.ButtonHit(Input.GameButton.Fire))
            {
                this.firedelay = 4;
                this.playerflags |= PlayerFlags.Firing;
            }
        }

        private void CheckHitCoins(List<GameObject> objects)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                Coin coin = objects[i] as Coin;
                if (coin != null)
                {
                    if (this.Hit(coin))
                        coin.Collected = true;
                }
            }
        }

        private void CheckSwitches(LevelInfo info)
        {
            // Doors are reset every tick and stay open only while a condition holds this tick: a
            // per-level ball target count, or any echo standing on a switch.
            for (int i = 0; i < info.doors.Count; i++)
                info.doors[i].Active = false;
            if (Ball.targetshit == 3 && level == 4)
                ActivateDoor(info, 0);
            if (Ball.targetshit == 4 && level == 6)
                ActivateDoor(info, 0);
            if (Ball.targetshit == 4 && level == 10)
                this.ActivateDoor(info, 0);
            if (Ball.targetshit == 3 && level == 11)
                this.ActivateDoor(info, 4);
            if (Ball.targetshit == 8 && level == 16)
                this.ActivateDoor(info, 7);
            for (int i = 0; i < this.echoes.Count; i++)
            {
                int id = this.echoes[i].OnSwitch(info.map);
                this.ActivateDoor(info, id);
            }
        }

        private void CheckExits(LevelInfo info)
        {
            for (int i = 0; i < info.exits.Count; i++)
            {
                // The player must overlap the exit and have its bottom exactly level with the
                // exit's bottom.
                if (this.Hit(info.exits[i]) &&
                    this.pos.y + this.size.y == info.exits[i].Pos.y + info.exits[i].Size.y)
                {
                    if (info.CountCoins() < info.targetcoins)
                    {
                        // The not-enough-coins message is shown once per Player, since this flag
                        // is not cleared anywhere here.
                        if ((this.playerflags & PlayerFlags.MoreCoinMess) == 0)
                        {
                            this.playerflags |= PlayerFlags.MoreCoinMess;
                            Message.StartMessage(1);
                        }
                    }
                    else
                    {
                        Global.wonsecret = info.exits[i].Secret;
                        // Setting wonlevel to its maximum starts the spin drawn by
                        // GameObject.Draw.
                        Global.wonlevel = Global.MAX_WON_LEVEL;
                        Sound.PlaySound("complete");
                    }
                }
            }
        }

        private void ActivateDoor(LevelInfo info, int id)
        {
            // An id of -1 means no door and is skipped; every door sharing an id opens.
            if (id == -1)
                return;
            for (int i = 0; i < info.doors.Count; i++)
            {
                if (info.doors[i].Id == id)
                    info.doors[i].Active = true;
            }
        }

        public void HitByBall(Ball ball)
        {
            if (Global.EndGame())
                return;
            for (int i = 0; i < this.echoes.Count; i++)
                this.echoes[i].CheckHitBall(ball, i == this.echoes.Count - 1);
        }

        public override void Draw(Map map, SpriteBatch batch)
        {
            if (echoes == null)
                base.Draw(map, batch);
            else
            {
                for (int i = 0; i < this.echoes.Count; i++)
                    this.echoes[i].Draw(map, batch);
            }
        }
        public void DrawHUD(SpriteBatch batch)
        {
            // The radar animation has 12 frames, each shown for 4 ticks.
            GameTex t = ContentStore.gfx.radar[Global.ticker / 4 % 12];
            Vector2 p = new Vector2(Global.screenWidth / 2, Global.screenHeight - 128);
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            t.Draw(batch, p, Color.White, 0, t.Centre, 1.0f, SpriteEffects.None, 0.0f);
            batch.End();
            t = ContentStore.gfx.snail[0];
            // Skips the last recording, which is the live player. Each past echo within range gets
            // a line from the radar centre and an icon placed at a tenth of its offset.
            for (int i = 0; i < this.echoes.Count - 1; i++)
            {
                Vector epos = this.echoes[i].GetCentre();
                int dist = Math.Abs(this.Centre.x - epos.x) +
                           Math.Abs(this.Centre.y - epos.y);
                // Range uses Manhattan distance; the icon scale falls linearly from 1 at distance
                // 0.
                if (dist < 0x6000000)
                {
                    float scale = (2048 - (dist >> Global.pixel)) / 2048f;
                    Vector2 point = p + (epos - this.Centre).Convert * 0.1f;
                    Color color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                    Geometry.DrawColorLine(p, point, new Color(0.0f, 0.0f, 0.0f, 0.5f), new Color(1.0f, 1.0f, 1.0f, 0.5f));
                    batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    t.Draw(batch, point, color, 0, t.Centre, scale, SpriteEffects.None, 0.0f);
                    batch.End();
                }
            }
        }

        public bool CanSee(Vector lookerpos, bool right)
        {
            for (int i = 0; i < this.echoes.Count; i++)
            {
                if (this.echoes[i].CanSee(lookerpos, right))
                    return true;
            }
            return false;
        }

        public bool EndSequence
        {
            get { return this.endfocus != null; }
            // Any assignment starts the end sequence: the first echo is picked, and viewoffset
            // becomes absolute by adding the centre, because the end branch of Update passes
            // viewoffset to SetCamera directly.
            set
            {
                this.endfocused = new bool[this.echoes.Count];
                this.FocusNewEcho();
                this.viewoffset += this.Centre;
            }
        }
        /// <summary>
        /// Picks at random among echoes not yet focused and marks the pick; once all have been
        /// shown, it picks any echo without marking. With 3 echoes and only echo 1 seen, it picks 0
        /// or 2.
        /// </summary>
        private void FocusNewEcho()
        {
            List<int> choice = new List<int>();
            for (int i = 0; i < this.endfocused.Length; i++)
            {
                if (!this.endfocused[i])
                    choice.Add(i);
            }
            if (choice.Count == 0)
            {
                this.endfocus = Global.rnd.Next(this.endfocused.Length);
            }
            else
            {
                this.endfocus = choice[Global.rnd.Next(choice.Count)];
                this.endfocused[this.endfocus.Value] = true;
            }
            this.endnext = Global.MAX_FOCUS_CHANGED;

        }

        public override bool TimeSlip()
        {
            // No new recording is started during the end sequence.
            if (this.endfocus == null)
                this.echoes.Add(new Echoes());
            return base.TimeSlip();
        }

        private enum PlayerFlags
        {
            None = 0,
            FacingRight = 1,
            Firing = 2,
            MoreCoinMess = 4
        }

        /// <summary>
        /// One run's recording: a Player snapshot per gametime tick. Every method reads the slot
        /// for the current Global.gametime, so a snapshot must have been stored at that tick.
        /// </summary>
        private class Echoes
        {
            private Player[] echoes;

            public Echoes()
            {
                this.echoes = new Player[Global.MAX_GAMETIME];
            }

            public Vector GetCentre()
            {
                return this.echoes[Global.gametime].Centre;
            }
            public void Add(Player obj)
            {
                this.echoes[Global.gametime] = new Player(obj);
            }
            public void Draw(Map map, SpriteBatch batch)
            {
                this.echoes[Global.gametime].Draw(map, batch);
            }

            public int OnSwitch(Map map)
            {
                Player p = this.echoes[Global.gametime];
                return map.OnSwitch(p.Pos, p.Size);
            }

            public void CheckFiring(LevelInfo info)
            {
                Player p = this.echoes[Global.gametime];
                if (p.Firing)
                {
                    // The ball starts 0xc0000 below the snapshot's top and ahead of it: 0x280000
                    // right of its left edge when facing right, 0x100000 left of it otherwise.
                    Vector pos = p.Pos + new Vector(0, 0xc0000);
                    if (p.FacingRight)
                        pos.x += 0x280000;
                    else
                        pos.x -= 0x100000;
                    Ball.CreateNew(pos, p.FacingRight);
                    Sound.PlaySound("fire", p.Centre);
                }
            }

            public void CheckHitNasties(LevelInfo info, bool current)
            {
                Player p = this.echoes[Global.gametime];
                if (Global.invulnerable)
                    return;
                // Any contact with an enemy starts a paradox and shows a message chosen by enemy
                // type; some types have separate text for the live player and for a past echo.
                for (int i = 0; i < info.objects.Count; i++)
                {
                    Nasty nasty = info.objects[i] as Nasty;
                    if (nasty != null &&
                        p.Hit(nasty))
                    {
                        Global.paradox = Global.MAX_PARADOX;
                        if (nasty is Goblin)
                        {
                            if (current)
                                Message.StartMessage(5);
                            else
                                Message.StartMessage(6);
                        }
                        if (nasty is ElectricSphere)
                            Message.StartMessage(7);
                        if (nasty is Stinger)
                            Message.StartMessage(8);
                        if (nasty is SpikeBall)
                        {
                            if (current)
                                Message.StartMessage(10);
                            else
                                Message.StartMessage(11);
                        }
                        if (nasty is Robot)
                        {
                            if (current)
                                Message.StartMessage(13);
                            else
                                Message.StartMessage(14);
                        }
                        if (nasty is Bouncer)
                            Message.StartMessage(15);
                        if (nasty is Cradle)
                            Message.StartMessage(22);
                        if (nasty is Plasma)
                            Message.StartMessage(23);
                        if (nasty is BouncyBall)
                            Message.StartMessage(7);
                    }
                }
            }
            
            public void CheckHitPlayer(Player player)
            {
                Player p = this.echoes[Global.gametime];
                if (Global.invulnerable)
                    return;
                if (p.Hit(player))
                {
                    // An older echo touching the live player is also a paradox.
                    Global.paradox = Global.MAX_PARADOX;
                    Message.StartMessage(2);
                }
            }

            public void CheckHitBall(Ball ball, bool current)
            {
                Player p = this.echoes[Global.gametime];
                if (Global.invulnerable)
                    return;
                if (p.Hit(ball))
                {
                    Global.paradox = Global.MAX_PARADOX;
                    if (current)
                        Message.StartMessage(3);
                    else
                        Message.StartMessage(4);
                }
            }

            public bool CanSee(Vector lookerpos, bool right)
            {
                Player p = this.echoes[Global.gametime];
                // Sees the snapshot only within 0x500000 vertically and strictly between 0 and
                // 0x1400000 horizontally, on the side the looker faces.
                if (Math.Abs(p.Pos.y - lookerpos.y) < 0x500000)
                {
                    if (right)
                    {
                        if (p.Pos.x - lookerpos.x > 0 && p.Pos.x - lookerpos.x < 0x1400000)
                            return true;
                    }
                    else
                    {
                        if (p.Pos.x - lookerpos.x < 0 && p.Pos.x - lookerpos.x > -0x1400000)
                            return true;
                    }
                }
                return false;
            }
        }
    }
}
