namespace GameFramework
{
    /// <summary>
    /// Other name for the menu state; it is the same value as GameState.MainMenu.
    /// </summary>
    public static class State
    {
        public static readonly GameState MenuState = GameState.MainMenu;
    }
}
