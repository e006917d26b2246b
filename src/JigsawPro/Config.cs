namespace JigsawPro
{
    /// <summary>
    /// Puzzle settings shared by the level picker and the board: the mode and the picked level.
    /// </summary>
    public class Config
    {
        public static Config sharedConfig = new Config();

        public GameMode GameMode = GameMode.Classic;
        public int CurrentTheme;
        public int CurrentLevel;
        public int NLevelsInTheme;
    }
}
