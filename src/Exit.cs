namespace Timeslip
{
    class Exit : GameObject
    {
        int secret;

        /// <summary>
        /// secret is -1 for the level's normal exit, else the index of the secret it finds.
        /// </summary>
        public Exit(Vector pos, int secret)
        {
            this.pos = pos;
            this.secret = secret;
            tex = ContentStore.gfx.maingfx[10];
            size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
        }

        public int Secret { get { return secret; } }
    }
}
