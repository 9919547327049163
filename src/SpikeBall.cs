namespace Timeslip
{
    /// <summary>
    /// Sits still until shot, then rolls away from the shot until it meets a wall. Shots do not
    /// hurt it.
    /// </summary>
    class SpikeBall : Nasty
    {
        const int RADIUS = 16 << Global.pixel;

        public SpikeBall(Vector pos)
        {
            tex = ContentStore.gfx.spike[0];
            size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            // standing on the floor of its tile
            pos.y += Map.TILE - size.y;
            this.pos = pos;
            startpos = pos;
            TimeSlip();
        }

        public override void Update(LevelInfo info)
        {
            if (dead) return;
            if ((vector.y += 32768) > 0x100000) vector.y = 0x100000;
            Direction d = MoveVector(info);
            if ((d & (Direction.Up | Direction.Down)) != 0) vector.y = 0;
            if ((d & (Direction.Left | Direction.Right)) != 0) vector.x = 0;
            // rolls without slipping
            angle += vector.x / (float)RADIUS;
            base.Update(info);
        }

        public override void BeenShot(bool fromleft)
        {
            vector.x = fromleft ? 4 << Global.pixel : -(4 << Global.pixel);
        }

        public override bool TimeSlip()
        {
            angle = 0;
            return base.TimeSlip();
        }
    }
}
