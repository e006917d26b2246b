/*
 * Puzzle modes held in Config.sharedConfig.GameMode, which defaults to Classic.
 */
namespace JigsawPro
{
    public enum GameMode
    {
        ColorBlock,
        Classic,
        CakeMode
    }
}
