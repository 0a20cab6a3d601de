namespace GameFramework
{
    /// <summary>
    /// Where the game loop stands: in the menu, playing, or over. A restart returns to MainMenu.
    /// </summary>
    public enum GameState
    {
        MainMenu,
        Playing,
        GameOver
    }
}
