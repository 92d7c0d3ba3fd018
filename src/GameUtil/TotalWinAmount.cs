namespace GameUtil
{
    /// <summary>
    /// A round's win split by section; the sections a game lacks stay 0.
    /// </summary>
    public class TotalWinAmount
    {
        public int singleWin;
        public int doubleWin;
        public int tripleWin;
        public int andarWin;
        public int baharWin;
    }
}
