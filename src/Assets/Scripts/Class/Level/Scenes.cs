/// <summary>
/// The game's two scenes, title and main.
/// </summary>
public enum Scenes
{
    Title,
    Main,
}
