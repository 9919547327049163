namespace Timeslip
{
    /// <summary>
    /// Bounces up and down on the spot, squashing as it lands.
    /// </summary>
    class Bouncer : Nasty
    {
        int frame;

        public Bouncer(Vector pos)
        {
            this.pos = pos;
            startpos = pos;
            tex = ContentStore.gfx.bouncer[0];
            size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            TimeSlip();
        }

        public override void Update(LevelInfo info)
        {
            if (dead) return;
            if ((vector.y += 32768) > 0x100000) vector.y = 0x100000;
            Direction d = MoveVector(info);
            if ((d & Direction.Down) != 0)
            {
                vector.y = -(10 << Global.pixel);
                frame = 0;
            }
            else if ((d & Direction.Up) != 0) vector.y = 0;

            // the squash plays out over the first frames after landing
            if (frame < 47) frame++;
            tex = ContentStore.gfx.bouncer[frame / 4];
            base.Update(info);
        }

        public override bool TimeSlip()
        {
            hp = 24;
            frame = 0;
            return base.TimeSlip();
        }
    }
}
