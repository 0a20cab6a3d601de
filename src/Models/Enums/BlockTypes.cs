/*
 * Block kinds; Unknown comes first, so it is the default value.
 */
namespace Models.Enums
{
    public enum BlockTypes
    {
        Unknown,
        BombBlock,
        FuryBlock,
        GhostBlock,
        SlowBlock,
        WinnerBlock,
        GameOverBlock
    }
}
