namespace Timeslip
{
    /// <summary>
    /// Shots, from a fixed ring of 32 reused objects like Dust. A shot flies until it hits a wall,
    /// a target, an enemy or any run of the player.
    /// </summary>
    class Ball : GameObject
    {
        static Ball[] list;
        static int nextball;

        // targets shot since the last time slip
        public static int targetshit;

        int frame;

        public static Ball[] Init()
        {
            list = new Ball[32];
            for (int i = 0; i < list.Length; i++)
                list[i] = new Ball();
            return list;
        }

        public static void CreateNew(Vector pos, bool facingright)
        {
            Ball b = list[nextball++];
            if (nextball == list.Length) nextball = 0;
            b.Start(pos, facingright);
        }

        public Ball()
        {
            tex = ContentStore.gfx.ball[0];
            size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            flags |= Flags.Disabled;
        }

        void Start(Vector pos, bool facingright)
        {
            this.pos = pos;
            vector = new Vector(facingright ? 16 << Global.pixel : -(16 << Global.pixel), 0);
            frame = 0;
            flags &= ~Flags.Disabled;
        }

        public override void Update(LevelInfo info)
        {
            if ((flags & Flags.Disabled) != 0) return;

            if (MoveVector(info) != Direction.None)
            {
                // look one step past the edge that stopped the shot for a target
                if (info.map.ShootTarget(pos + new Vector(vector.x > 0 ? 1 : -1, 0), size))
                    targetshit++;
                flags |= Flags.Disabled;
                return;
            }

            for (int i = 0; i < info.objects.Count; i++)
            {
                Nasty nasty = info.objects[i] as Nasty;
                if (nasty != null && !nasty.Dead && Hit(nasty))
                {
                    nasty.BeenShot(vector.x > 0);
                    flags |= Flags.Disabled;
                    return;
                }
            }
            info.player.HitByBall(this);

            if (++frame == 8) frame = 0;
            tex = ContentStore.gfx.ball[(vector.x > 0 ? 0 : 8) + frame];
        }

        public override bool TimeSlip()
        {
            flags |= Flags.Disabled;
            return base.TimeSlip();
        }
    }
}
