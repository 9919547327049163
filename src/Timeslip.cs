using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Timeslip
{
    class Goblin : Nasty
    {
        int walkframe;
        bool startfacingright;
        bool facingright;

        public Goblin(Vector pos, bool facingright)
        {
            this.pos = pos;
            startpos = pos;
            tex = ContentStore.gfx.goblin[0];
            size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            startfacingright = facingright;
            this.facingright = facingright;
            TimeSlip();
        }

        public override void Update(LevelInfo info)
        {
            Vector old = pos;
            if (dead) return;
            int test;
            if (info.map.Collide(pos, size, Direction.Right, out test))
            {
                Blood.CreateNew(Centre, 4);
                Kill();
            }

            vector.x = facingright ? 4 << Global.pixel : -(4 << Global.pixel);
            vector.y = 1 << Global.pixel;

            Direction d = MoveVector(info);

            if ((d & Direction.Down) == 0)
            {
                facingright = !facingright;
                pos = old;
            }
            else
            {
                if ((d & Direction.Right) != 0) facingright = false;
                if ((d & Direction.Left) != 0) facingright = true;
            }

            walkframe++;
            if (walkframe == 32) walkframe = 0;
            int frameoffset = facingright ? 0 : 8;
            tex = ContentStore.gfx.goblin[frameoffset + walkframe / 4];
            base.Update(info);
        }
        public override bool TimeSlip()
        {
            facingright = startfacingright;
            hp = 5;
            return base.TimeSlip();
        }
    }

    class Swirl
    {
        SpriteBatch batch;
        int count;
        Vector3[] stars;

        public Swirl()
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            count = 192;
            stars = new Vector3[256];
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].X = Global.rnd.Next(256) - 128;
                stars[i].Y = Global.rnd.Next(256) - 128;
                stars[i].Z = Global.rnd.Next(4096) + 4096;
            }
        }

        public bool Update()
        {
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].Z -= 64;
                if (stars[i].Z < 0) stars[i].Z += 4096;
            }
            return --count == 0;
        }

        public void Draw()
        {
            if (count > 10 && count < 16) return;
            if (count > 30 && count < 36) return;
            GameTex tex = ContentStore.gfx.swirl[0];
            float ticker = (192 - count) / 48f;
            float angle = -MathHelper.ToRadians(count * 16);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            tex.Draw(batch, Global.CentreScreen(), Color.White, angle, tex.Centre, ticker, SpriteEffects.None, 0);
            batch.End();

            tex = ContentStore.gfx.redstar[0];
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            for (int i = 0; i < stars.Length; i++)
            {
                if (stars[i].Z >= 4096) continue;
                Vector2 pos = Global.CentreScreen();
                pos.X += 256 * stars[i].X / stars[i].Z;
                pos.Y += 256 * stars[i].Y / stars[i].Z;
                ticker = (4096 - stars[i].Z) / 3072f;
                tex.Draw(batch, pos, Color.White, 0, tex.Centre, ticker, SpriteEffects.None, 0);
            }
            batch.End();
        }
    }

    class Robot : Nasty
    {
        private enum State
        {
            Standing,
            TurningLeft,
            TurningRight,
            Moving,
        }

        State state;
        int frame;
        int delay;
        int movedelay;

        public Robot(Vector pos)
        {
            pos.y += 16 << Global.pixel;
            this.pos = pos;
            startpos = pos;
            tex = ContentStore.gfx.robot[0];
            size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            TimeSlip();
        }

        public override void Update(LevelInfo info)
        {
            if (dead) return;
            if (state == State.Standing)
            {
                if (delay-- == 0)
                {
                    delay = 4;
                    if (frame == 0)
                    {
                        state = State.TurningLeft;
                        frame = 22;
                    }
                    else
                    {
                        state = State.TurningRight;
                        frame = 26;
                    }
                }
                else if (info.player.CanSee(pos, frame == 0))
                {
                    state = State.Moving;
                    delay = 2;
                    movedelay = 256;
                }
            }
            if (state == State.TurningLeft || state == State.TurningRight)
            {
                if (delay-- == 0)
                {
                    bool turnover = false;
                    delay = 4;
                    if (state == State.TurningLeft)
                    {
                        if (frame++ == 26)
                        {
                            frame = 11;
                            turnover = true;
                        }
                    }
                    if (state == State.TurningRight)
                    {
                        if (frame-- == 22)
                        {
                            frame = 0;
                            turnover = true;
                        }
                    }
                    if (turnover)
                    {
                        state = State.Standing;
                        delay = 192;
                    }
                }
            }
            if (state == State.Moving)
            {
                if (--delay == 0)
                {
                    delay = 2;
                    if (frame < 11)
                    {
                        if (vector.x <= 32768) frame = 0;
                        else if (vector.x <= 65536) frame = 1;

                        else if (vector.x <= 98304) frame = 2;
                        else if (vector.x <= 131072) frame = 3;
                        else if (++frame == 11) frame = 3;
                    }
                    else
                    {
                        if (vector.x >= -32768) frame = 11;
                        else if (vector.x >= -65536) frame = 12;
                        else if (vector.x >= -98304) frame = 13;
                        else if (vector.x >= -131072) frame = 14;
                        else if (++frame == 22) frame = 14;
                    }
                }
                if (movedelay > 0) movedelay--;
                if (frame < 11 && movedelay > 0)
                {
                    if ((vector.x += 1 << Global.pixel - 4) > 8 << Global.pixel) vector.x = 8 << Global.pixel;
                }
                if (frame >= 11 && movedelay > 0)
                {
                    if (( vector.x -= 1 << Global.pixel - 4 ) < -(8 << Global.pixel)) vector.x = -(8 << Global.pixel);
                }
                if (movedelay == 0)
                {
                    vector.x = Global.TendToZero(vector.x, 1 << Global.pixel - 4);
                    if (vector.x == 0)
                    {
                        if (frame < 11) frame = 0;
                        else frame = 11;
                        state = State.Standing;
                        delay = 192;
                    }
                }

                Vector old = pos;
                vector.y = 1 << Global.pixel;
                Direction d = MoveVector(info);
                if ((d & Direction.Down) == 0)
                {
                    pos = old;
                    if (vector.x > 0)
                    {
                        vector.x = -vector.x;
                        frame += 11;
                    }
                    else
                    {
                        vector.x = -vector.x;
                        frame -= 11;
                    }
                }
                else
                {
                    if ((d & Direction.Right) != 0)
                    {
                        vector.x = -vector.x;
                        frame += 11;
                    }
                    if ((d & Direction.Left) != 0)
                    {
                        vector.x = -vector.x;
                        frame -= 11;
                    }
                }
            }
            tex = ContentStore.gfx.robot[frame];
            base.Update(info);
        }
        public override bool TimeSlip()
        {
            state = State.Standing;
            frame = 0;
            delay = 128;
            hp = 48;
            return base.TimeSlip();
        }
    }

    class PlayGame : ISubMenu
    {
        static Marker[] markers;
        static Vector2 centrepos;
        static Marker markerselect;
        static bool checkmove;
        float lineoffset;

        static PlayGame()
        {
            markers = new Marker[]
            {
            new Marker(1, new Vector2(0, 0)),
            new Marker(2, new Vector2(150, 0)),
            new Marker(3, new Vector2(300, 0)),
            new Marker(4, new Vector2(450, 0)),
            new Marker(5, new Vector2(600, 0)),
            new Marker(6, new Vector2(750, 0)),
            new Marker(7, new Vector2(900, 0)),
            new Marker(8, new Vector2(1050, 0)),
            new Marker(9, new Vector2(1200, 0)),
            new Marker(10, new Vector2(1125, 150)),
            new Marker(11, new Vector2(1350, 0)),
            new Marker(12, new Vector2(1500, 0)),
            new Marker(13, new Vector2(1650, 0)),
            new Marker(14, new Vector2(1800, 0)),
            new Marker(15, new Vector2(1950, 0)),
            new Marker(16, new Vector2(2100, 0)),
            new Marker(17, new Vector2(2250, 0)),
            new Marker(18, new Vector2(1725, -150)),
            new Marker(19, new Vector2(1875, -150)),
            new Marker(20, new Vector2(2025, -150)),
            new Marker(21, new Vector2(2175, 150)),
            new Marker(22, new Vector2(2400, 0)),
            new Marker(23, new Vector2(2550, 0)),
            };
            centrepos = Vector2.Zero;
            markers[0].Connect(markers[1]);
            markers[1].Connect(markers[2]);
            markers[2].Connect(markers[3]);
            markers[3].Connect(markers[4]);
            markers[4].Connect(markers[5]);
            markers[5].Connect(markers[6]);
            markers[6].Connect(markers[7]);
            markers[6].Connect(markers[9]);
            markers[7].Connect(markers[8]);
            markers[8].Connect(markers[10]);
            markers[9].Connect(markers[10]);
            markers[10].Connect(markers[11]);
            markers[11].Connect(markers[12]);
            markers[11].Connect(markers[17]);
            markers[12].Connect(markers[13]);
            markers[13].Connect(markers[14]);
            markers[14].Connect(markers[15]);
            markers[14].Connect(markers[20]);
            markers[15].Connect(markers[16]);
            markers[16].Connect(markers[21]);

            markers[17].Connect(markers[18]);
            markers[18].Connect(markers[19]);
            markers[19].Connect(markers[16]);
            markers[20].Connect(markers[21]);
            markers[21].Connect(markers[22]);
            markerselect = markers[0];
        }

        public PlayGame(Level.UpdateAction action)
        {
            markerselect = markerselect.FindNext(action);
        }

        public SubMenuAction? Update()
        {
            Vector2 stickpos = Input.Thumbstick(true);
            stickpos.Y = -stickpos.Y;
            bool isup = Input.ButtonHit(Input.GameButton.MenuUp, true, false, false);
            bool isdown = Input.ButtonHit(Input.GameButton.MenuDown, true, false, false);
            bool isleft = Input.ButtonHit(Input.GameButton.MenuLeft, true, false, false);
            bool isright = Input.ButtonHit(Input.GameButton.MenuRight, true, false, false);
            
            if (checkmove)
            {
                float? padangle = null;
                float error = 0.5f;

                if (stickpos != Vector2.Zero) padangle = Global.VectorToAngle(stickpos);
                else
                {
                    if (isup && isright) padangle = MathHelper.PiOver4;
                    else if (isup && isleft) padangle = -MathHelper.PiOver4;
                    else if (isdown && isright) padangle = MathHelper.PiOver4 * 3;
                    else if (isdown && isleft) padangle = -MathHelper.PiOver4 * 3;
                    else if (isup) padangle = 0;
                    else if (isdown) padangle = MathHelper.Pi;
                    else if (isleft) padangle = -MathHelper.PiOver2;
                    else if (isright) padangle = MathHelper.PiOver2;
                    error = MathHelper.PiOver2 - 0.1f;
                }

                if (padangle != null)
                {
                    Marker movemarker = markerselect.FindBestConnection(padangle.Value, error);
                    if (movemarker != null)
                    {
                        Sound.PlaySound("collect");
                        markerselect = movemarker;
                        checkmove = false;
                    }
                }
            }
            else if (stickpos == Vector2.Zero && !isup && !isdown && !isleft && !isright) checkmove = true;

            markerselect.MoveTowards(ref centrepos);
            for (int i = 0; i < markers.Length; i++)
            {
                markers[i].Update(markers[i] == markerselect);
            }
            if (Input.ButtonHit(Input.GameButton.MenuSelect, true, true, true) && markerselect.Open)
            {
                if (markerselect.Trial)
                {
#if !RENDERBMPS
                    Microsoft.Xna.Framework.GamerServices.SignedInGamer gamer = Input.GetGamer();
                    if (gamer != null && gamer.Privileges.AllowPurchaseContent) Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace(Input.player);
#endif
                }
                else
                {
                    Sound.PlaySound("fire");
                    return new SubMenuAction(SubMenuAction.Action.StartLevel, markerselect.level);
                }
            }

            if ((lineoffset -= 1 / 50f) < 0) lineoffset++;
            return null;
        }

        public void Render(SpriteBatch batch, Color tint)
        {
            for (int i = 0; i < markers.Length; i++)
            {
                markers[i].Render(centrepos, batch, tint, markers[i] == markerselect);
            }
            for (int i = 0; i < markers.Length; i++)
            {
                markers[i].RenderHUD(centrepos, batch, tint, markers[i] == markerselect);
            }
            if (markerselect.Trial)
            {
                Global.DrawString(batch, new Vector2(Global.screenWidth / 2, Global.screenHeight - 248), "This level is only available", tint, true);
                Global.DrawString(batch, new Vector2(Global.screenWidth / 2, Global.screenHeight - 216), "in the full game", tint, true);
            }

            string selectstring = Input.ButtonString(Input.GameButton.MenuSelect);
            string backstring = Input.ButtonString(Input.GameButton.MenuBack);
            
            Global.DrawString(batch, new Vector2(Global.screenWidth / 2, Global.screenHeight - 160), "PRESS " + selectstring + " TO START", tint, true);
            Global.DrawString(batch, new Vector2(Global.screenWidth / 2, Global.screenHeight - 128), "PRESS " + backstring + " TO RETURN", tint, true);
        }
        public void Finalise()
        {
        }

        class Marker
        {
            class Connection
            {
                public Marker from;
                public Marker to;
                public bool forwards;

                public Connection(Marker from, Marker to, bool forwards) { this.from = from; this.to = to; this.forwards = forwards; }
                public bool Visible() { return Secret == -1 || SaveGame.Secrets[Secret]; }

                int Secret
                {
                    get
                    {
                        if (from.Secret != -1) return from.Secret;
                        if (to.Secret != -1) return to.Secret;
                        return -1;
                    }
                }
            }

            public int level;
            static VertexPositionTexture[] linepts = new VertexPositionTexture[4];

            List<Connection> connects;
            public Vector2 pos;
            float infoalpha;

            public Marker(int level, Vector2 pos)
            {
                this.pos = pos;
                this.level = level;
                connects = new List<Connection>();
            }

            public void MoveTowards(ref Vector2 pos)
            {
                pos = pos + (this.pos - pos) / 8;
            }

            public void Connect(Marker connection)
            {
                connects.Add(new Connection(this, connection, true));
                connection.connects.Add(new Connection(connection, this, false));
            }

            public Vector2 ScrPos(Vector2 offset)
            {
                return Global.CentreScreen() + (pos - offset);
            }

            public Marker FindBestConnection(float padangle, float error)
            {
                float min = float.MaxValue;
                Marker movemarker = null;

                for (int i = 0; i < connects.Count; i++)
                {
                    if (!connects[i].Visible()) continue;
                    float direct = Global.VectorToAngle(connects[i].to.pos - pos);
                    float diff = Math.Abs(MathHelper.WrapAngle(direct - padangle));
                    if (diff < error && diff < min)
                    {
                        min = diff;
                        movemarker = connects[i].to;
                    }
                }

                return movemarker;
            }

            public Marker FindNext(Level.UpdateAction action)
            {
                for (int i = 0; i < connects.Count; i++)
                {
                    if (!connects[i].Visible()) continue;
                    if (connects[i].forwards)
                    {
                        if (action == Level.UpdateAction.WonSecret && connects[i].to.Secret != -1)
                        {
                            return connects[i].to;
                        }
                        else if (action == Level.UpdateAction.Won)
                        {
                            return connects[i].to;
                        }
                    }
                }
                return this;
            }

            public bool Open
            {
                get
                {
                    if (!Visible) return false;
                    
                    // level 1 is always open
                    if (level == 1) return true;

                    // if we have found the secret, open it up
                    if ((level == 10 && SaveGame.Secrets[0])
                     || (level == 18 && SaveGame.Secrets[1])
                     || (level == 21 && SaveGame.Secrets[2]))
                    {
                        return true;
                    }

                    for (int i = 0; i < connects.Count; i++)
                    {
                        if (!connects[i].forwards && SaveGame.Complete[connects[i].to.level]) return true;
                    }
                    return false;
                }
            }

            public bool Visible { get { return Secret == -1 || SaveGame.Secrets[Secret]; } }
            public int Secret
            {
                get
                {
                    if (level == 10) return 0;
                    if (level == 18 || level == 19 || level == 20) return 1;
                    if (level == 21) return 2;
                    return -1;
                }
            }
            public bool Trial { get { return level > 2 && Global.Trial; } }

            public void Update(bool selected)
            {
                if (selected)
                {
                    if ((infoalpha += 0.1f) > 1) infoalpha = 1;
                }
                else
                {
                    if ((infoalpha -= 0.1f) < 0) infoalpha = 0;
                }
            }

            public void Render(Vector2 offset, SpriteBatch batch, Color tint, bool active)
            {
                GameTex tex;
                bool complete = true;
                if (!Visible) return;
                for (int i = 0; i < connects.Count; i++)
                {
                    if (connects[i].forwards == false) continue;
                    if (connects[i].Visible())
                    {
                        float linepos = 0;
                        if (active && Open && connects[i].to.Open) linepos = -(Global.ticker % 50) * 0.02f;
                        DrawLine(centrepos, connects[i].to, linepos, tint.A / 255.0f);
                    }
                    if (!connects[i].to.Open) complete = false;
                }

                if (active)
                {
                    tex = ContentStore.mapmarker[3];
                    tex.Draw(batch, ScrPos(offset), tint, Global.ticker * 0.02f, tex.Centre, 1, SpriteEffects.None, 0);
                }

                if (!Open) tex = ContentStore.mapmarker[2];
                else if (complete) tex = ContentStore.mapmarker[1];
                else tex = ContentStore.mapmarker[0];

                tex.Draw(batch, ScrPos(offset), tint, 0, tex.Centre, 1, SpriteEffects.None, 0);
            }

            public void RenderHUD(Vector2 offset, SpriteBatch batch, Color tint, bool active)
            {
                if (Open)
                {
                    GameTex tex = ContentStore.screenshots[level];
                    tint.A = (byte)(tint.A * infoalpha);
                    offset.Y += 100;
                    tex.Draw(batch, ScrPos(offset), tint, 0, tex.Centre, 1, SpriteEffects.None, 0);
                }
            }

            private void DrawLine(Vector2 offset, Marker to, float linepos, float alpha)
            {
                Vector2 startpos = ScrPos(offset);
                Vector2 endpos = to.ScrPos(offset);
                float angle = Global.VectorToAngle(endpos - startpos);
                float dist = Global.VectorToDist(endpos - startpos);

                Texture2D tex = ContentStore.mapline.Tex;
                float leftangle = angle - MathHelper.PiOver2;
                float rightangle = angle + MathHelper.PiOver2;
                float halfthickness = tex.Height / 2;

                Vector2 left = new Vector2((float)Math.Sin(leftangle) * halfthickness, -(float)Math.Cos(leftangle) * halfthickness);
                Vector2 right = new Vector2((float)Math.Sin(rightangle) * halfthickness, -(float)Math.Cos(rightangle) * halfthickness);

                linepts[0].Position = new Vector3(startpos + left, 0);
                linepts[1].Position = new Vector3(endpos + left, 0);
                linepts[2].Position = new Vector3(startpos + right, 0);
                linepts[3].Position = new Vector3(endpos + right, 0);

                linepts[0].TextureCoordinate = new Vector2(linepos, 0);
                linepts[1].TextureCoordinate = new Vector2(linepos + dist / tex.Width, 0);
                linepts[2].TextureCoordinate = new Vector2(linepos, 1);
                linepts[3].TextureCoordinate = new Vector2(linepos + dist / tex.Width, 1);

                Geometry.DrawTexRect(linepts, tex, alpha);
            }
        }
    }
}
