namespace Timeslip
{
    /// <summary>
    /// Blood drops, from a fixed ring of 64 reused objects like Dust. A drop flies up, falls and
    /// sticks where it lands, then fades.
    /// </summary>
    class Blood : GameObject
    {
        static Blood[] list;
        static int nextblood;

        int lifetime;

        public static Blood[] Init()
        {
            list = new Blood[64];
            for (int i = 0; i < list.Length; i++)
                list[i] = new Blood();
            return list;
        }

        public static void CreateNew(Vector pos, int count)
        {
            while (count-- > 0)
            {
                Blood b = list[nextblood++];
                if (nextblood == list.Length) nextblood = 0;
                b.Start(pos);
            }
        }

        public Blood()
        {
            tex = ContentStore.gfx.blood[0];
            size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            flags |= Flags.Disabled;
        }

        void Start(Vector pos)
        {
            tex = ContentStore.gfx.blood[Global.rnd.Next(8)];
            this.pos = pos - size / 2;
            vector.x = (Global.rnd.Next(32768) - 16384) << 4;
            vector.y = -((Global.rnd.Next(32768) << 3) + (2 << Global.pixel));
            lifetime = 150;
            flags &= ~Flags.Disabled;
        }

        public override void Update(LevelInfo info)
        {
            if ((flags & Flags.Disabled) != 0) return;

            if ((vector.y += 32768) > 0x100000) vector.y = 0x100000;
            if (MoveVector(info) != Direction.None) vector = Vector.Zero;

            if (--lifetime == 0) flags |= Flags.Disabled;
        }

        public override bool TimeSlip()
        {
            flags |= Flags.Disabled;
            return base.TimeSlip();
        }
    }
}
