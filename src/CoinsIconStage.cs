/// <summary>
/// Stamp state for HomeViewCoinsIcon; update also pops the icon's scale.
/// </summary>
public enum CoinsIconStage
{
    off,
    on,
    update
}
