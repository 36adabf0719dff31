/// <summary>
/// Holds two nested enums: one lists UI states, the other lists booster item kinds.
/// </summary>
public class Configurations
{
    public Configurations()
    {
    }

    public enum State
    {
        NOTHING, DELAY, SHOPPING, GETFREECOIN, FULLSCREEN, MOREAPP, WARNING, SETTING,
        PLAYING
    }

    public enum BoosterItem
    {
        RAINBOW, SUPERAIM, SUPERSWAP, DRAGONEGG
    }
}
