namespace TALNETRO
{
    /// <summary>
    /// A ticket pot; PotId is null or empty while no pot is active.
    /// </summary>
    public class Pot
    {
        public string PotId;
    }

    /// <summary>
    /// The current pot and the average tickets the server reports for it.
    /// </summary>
    public class Pots
    {
        private static Pots _instance;

        public static Pots Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Pots();
                return _instance;
            }
        }

        private readonly Pot _currentPot = new Pot();

        /// <summary>
        /// Never null: with no active pot it is a pot without an id.
        /// </summary>
        public Pot CurrentPot
        {
            get { return _currentPot; }
        }

        public long AvgTicket { get; set; }
    }
}
