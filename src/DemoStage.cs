/// <summary>
/// Steps of the squat demo: wait for Idle, front squat, turn, side squat, end.
/// </summary>
public enum DemoStage
{
    checking,
    init,
    frontView,
    changing,
    sideView,
    end
}
