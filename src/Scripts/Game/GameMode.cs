/// <summary>
/// The screen the game is in, set through Game.SetMode.
/// </summary>
public enum GameMode
{
    MainMenu,
    Intro,
    World,
    Adventure
}
