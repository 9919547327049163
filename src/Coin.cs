namespace Timeslip
{
    /// <summary>
    /// Coins stay collected through time slips.
    /// </summary>
    class Coin : GameObject
    {
        int frame;

        public Coin(Vector pos)
        {
            tex = ContentStore.gfx.coins[0];
            size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            // centred in its tile
            this.pos = pos + new Vector(Map.TILE - size.x, Map.TILE - size.y) / 2;
        }

        public bool Collected
        {
            get { return (flags & Flags.Disabled) != 0; }
            set
            {
                if (value && !Collected) Sound.PlaySound("collect");
                if (value) flags |= Flags.Disabled;
                else flags &= ~Flags.Disabled;
            }
        }

        public override void Update(LevelInfo info)
        {
            if (++frame == 48) frame = 0;
            tex = ContentStore.gfx.coins[frame / 4];
        }
    }
}
