namespace Timeslip
{
    /// <summary>
    /// Drifts back and forth between walls. Shots do not hurt it.
    /// </summary>
    class ElectricSphere : Nasty
    {
        int frame;

        public ElectricSphere(Vector pos)
        {
            this.pos = pos;
            startpos = pos;
            tex = ContentStore.gfx.elec[0];
            size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            TimeSlip();
        }

        public override void Update(LevelInfo info)
        {
            if (dead) return;
            if ((MoveVector(info) & (Direction.Left | Direction.Right)) != 0)
                vector.x = -vector.x;

            if (++frame == 12) frame = 0;
            tex = ContentStore.gfx.elec[frame / 4];
            base.Update(info);
        }

        public override void BeenShot(bool fromleft)
        {
        }

        public override bool TimeSlip()
        {
            bool ret = base.TimeSlip();
            vector = new Vector(3 << Global.pixel, 0);
            return ret;
        }
    }
}
