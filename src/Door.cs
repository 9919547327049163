namespace Timeslip
{
    /// <summary>
    /// One door tile. It stays open while Active, which a switch or the level's targets set
    /// afresh every tick.
    /// </summary>
    class Door
    {
        int x;
        int y;

        public Door(int id, int x, int y)
        {
            Id = id;
            this.x = x;
            this.y = y;
        }

        public int Id { get; private set; }
        public bool Active { get; set; }

        public void Update(Map map)
        {
            map[x, y] = Active ? ' ' : (char)('0' + Id);
        }

        public void TimeSlip()
        {
            Active = false;
        }
    }
}
