/*
 * Base for level objects: an axis-aligned box (pos, size) in integer units where y grows downward,
 * with a velocity vector, sprite and flags. MoveVector splits the velocity into per-axis probe
 * strips and asks Move where each one stops. Move combines the map's answer with each solid
 * object's Collide. ObjMove lets a moving object carry this one along. Draw renders the sprite
 * through Map, adding a spin for the player when a level is won and a zoom during a paradox.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Timeslip
{
    class GameObject
    {
        protected GameTex? tex;
        protected Flags flags;
        protected Vector pos;
        protected Vector size;
        protected Vector vector;
        protected float angle;
        protected SpriteEffects effects;

        public GameObject()
        {
        }
        public Vector Pos
        {
            get { return this.pos; }
        }
        public Vector Size
        {
            get { return this.size; }
        }
        public Vector Centre
        {
            get { return this.pos + this.size / 2; }
        }
        public bool Solid
        {
            get { return (flags & Flags.Solid) != 0; }
        }

        /// <summary>
        /// Strict overlap test: boxes that only touch along an edge do not hit.
        /// </summary>
        public bool Hit(GameObject obj)
        {
            return this.pos.x + this.size.x > obj.pos.x &&
                   this.pos.x < obj.pos.x + obj.size.x &&
                   this.pos.y + this.size.y > obj.pos.y &&
                   this.pos.y < obj.pos.y + obj.size.y;
        }

        public bool Hit(Vector objpos, Vector objsize)
        {
            return this.pos.x < objpos.x + objsize.x &&
                   this.pos.x + this.Size.x > objpos.x &&
                   this.pos.y < objpos.y + objsize.y &&
                   this.pos.y + this.Size.y > objpos.y;
        }

        /// <summary>
        /// True when the given box's horizontal span overlaps this object's, ignoring y; HorLineUp
        /// is the same test on y.
        /// </summary>
        public bool VerLineUp(Vector pos, Vector size)
        {
            return pos.x + size.x > this.pos.x &&
                   pos.x < this.pos.x + this.size.x;
        }

        public bool HorLineUp(Vector pos, Vector size)
        {
            return pos.y + size.y > this.pos.y &&
                   pos.y < this.pos.y + this.size.y;
        }

        public virtual void Update(LevelInfo info)
        {
        }

        public virtual void Draw(Map map, SpriteBatch batch)
        {
            if ((flags & Flags.Disabled) != 0)
                return;
            if (this.tex != null)
            {
                Vector2 scale = Vector2.One;
                float paradoxangle = 0;
                bool mirrored = (effects == SpriteEffects.FlipHorizontally);
                // When the level is won, the player's horizontal scale follows Global.DJsin of a
                // value that grows with the square of elapsed won ticks; 2 ticks in gives 2*2*3 =
                // 12. A negative result flips the sprite rather than scaling it negatively.
                if (Global.wonlevel > 0 && this is Player)
                {
                    int spinangle = (Global.MAX_WON_LEVEL - Global.wonlevel) * (Global.MAX_WON_LEVEL - Global.wonlevel) * 3;
                    scale.X = Global.DJsin(spinangle);
                    mirrored = (scale.X < 0);
                    if (mirrored)
                        scale.X = -scale.X;
                }
                // Paradox replaces the whole scale, overriding the spin scale but keeping its
                // mirroring; 30 ticks into a paradox the sprite is 1 + 30/300 = 1.1 times size,
                // and it turns faster as the squared term grows.
                if (Global.paradox > 0)
                {
                    scale = new Vector2(1.0f + (Global.MAX_PARADOX - Global.paradox) / 300.0f);
                    paradoxangle = 160 * (Global.MAX_PARADOX - Global.paradox) * (Global.MAX_PARADOX - Global.paradox) / (float)0x80000;
                }
                map.DrawOnMap(batch, this.tex.Value, this.Centre,
                              this.angle + paradoxangle, this.tex.Value.Centre, scale,
                              mirrored);
            }
        }

        /// <summary>
        /// Moves this object by the displacement obj made from oldobjpos to its current Pos. The
        /// velocity is borrowed for MoveVector and restored before returning. Returns true if
        /// either case below moved it.
        /// </summary>
        public bool ObjMove(LevelInfo info, Vector oldobjpos, GameObject obj)
        {
            Vector oldvector = this.vector;
            Vector oldpos = this.pos;
            bool ret = false;

            this.vector = obj.Pos - oldobjpos;
            if (this.VerLineUp(obj.Pos, obj.Size))
            {
                // obj came up through this object's bottom edge this tick, so it pushes this
                // object; the push is undone if the two still overlap afterwards.
                if (oldobjpos.y >= this.pos.y + this.size.y &&
                    obj.pos.y < this.pos.y + this.size.y)
                {
                    this.MoveVector(info);
                    if (this.Hit(obj.Pos, obj.Size))
                        this.pos = oldpos;
                    ret = true;
                }
            }
            // This object stood exactly on obj's old top with horizontal overlap, so it rides
            // along.
            if (this.pos.x + this.Size.x > oldobjpos.x &&
                this.pos.x < oldobjpos.x + obj.Size.x &&
                this.pos.y + this.Size.y == oldobjpos.y)
            {
                this.MoveVector(info);
                ret = true;
            }
            this.vector = oldvector;

            return ret;
        }

        /// <summary>
        /// Moves each axis on its own, x before y, probing the strip the velocity would sweep; a
        /// rightward move probes from the right edge, vector.x wide. Move returns the edge where
        /// movement stops, so right and down moves subtract size to rebuild pos. Returns the
        /// blocked directions as combined flags.
        /// </summary>
        protected Direction MoveVector(LevelInfo info)
        {
            Direction ret = Direction.None;
            if (this.vector.x > 0)
            {
                int newpos;
                if (this.Move(info, new Vector(this.pos.x + this.size.x, this.pos.y), new Vector(this.vector.x, this.size.y),
                              Direction.Right, out newpos))
                    ret |= Direction.Right;
                this.pos.x = newpos - this.size.x;
            }
            if (this.vector.x < 0)
            {
                int newpos;
                if (this.Move(info, new Vector(this.pos.x + this.vector.x, this.pos.y), new Vector(-this.vector.x, this.size.y),
                              Direction.Left, out newpos))
                    ret |= Direction.Left;
                this.pos.x = newpos;
            }
            if (this.vector.y > 0)
            {
                int newpos;
                if (this.Move(info, new Vector(this.pos.x, this.pos.y + this.size.y), new Vector(this.size.x, this.vector.y),
                              Direction.Down, out newpos))
                    ret |= Direction.Down;
                this.pos.y = newpos - this.size.y;
            }
            if (this.vector.y < 0)
            {
                int newpos;
                if (this.Move(info, new Vector(this.pos.x, this.pos.y + this.vector.y), new Vector(this.size.x, -this.vector.y),
                              Direction.Up, out newpos))
                    ret |= Direction.Up;
                this.pos.y = newpos;
            }
            return ret;
        }

        /// <summary>
        /// newpos comes from the map first. Solid objects only block downward moves, so things land
        /// on them but pass through them sideways and from below.
        /// </summary>
        protected bool Move(LevelInfo info, Vector pos, Vector size, Direction dirn, out int newpos)
        {
            bool hit = info.map.Collide(pos, size, dirn, out newpos);
            int newpos2;
            for (int i = 0; i < info.objects.Count; i++)
            {
                if (info.objects[i].Solid)
                {
                    if (info.objects[i].Collide(pos, size, dirn, out newpos2))
                    {
                        if (dirn == Direction.Down)
                        {
                            hit = true;
                            // With several surfaces below, the smallest y, the highest surface,
                            // wins: a map floor at 500 and an object top at 460 stop the fall at
                            // 460.
                            if (newpos2 < newpos)
                                newpos = newpos2;
                        }
                    }
                }
            }
            return hit;
        }

        /// <summary>
        /// Reports where a probe box moving in dirn would stop against this box: the face it meets,
        /// which is the bottom for Up, top for Down, left for Right and right for Left. The probe
        /// must overlap on the other axis and straddle that face. newpos is 0 when nothing is hit.
        /// </summary>
        public virtual bool Collide(Vector pos, Vector size, Direction dirn, out int newpos)
        {
            bool ret = false;
            newpos = 0;
            if (dirn == Direction.Up && this.VerLineUp(pos, size))
            {
                if (pos.y + size.y >= this.pos.y + this.Size.y &&
                    pos.y < this.pos.y + this.Size.y)
                {
                    newpos = this.pos.y + this.Size.y;
                    ret = true;
                }
            }
            if (dirn == Direction.Down && this.VerLineUp(pos, size))
            {
                if (pos.y + size.y > this.pos.y &&
                    pos.y <= this.pos.y)
                {
                    newpos = this.pos.y;
                    ret = true;
                }
            }
            if (dirn == Direction.Right && this.HorLineUp(pos, size))
            {
                if (pos.x + size.x > this.pos.x &&
                    pos.x <= this.pos.x)
                {
                    newpos = this.pos.x;
                    ret = true;
                }
            }
            if (dirn == Direction.Left && this.HorLineUp(pos, size))
            {
                if (pos.x + size.x >= this.pos.x + this.Size.x &&
                    pos.x < this.pos.x + this.Size.x)
                {
                    newpos = this.pos.x + this.Size.x;
                    ret = true;
                }
            }
            return ret;
        }

        public virtual bool TimeSlip()
        {
            return false;
        }

        protected enum Flags
        {
            None = 0,
            Solid = 1,
            Disabled = 2
        }
    }
}
