/// <summary>
/// Steps of a squat round in GameViewScreen, in the order they run.
/// </summary>
public enum GameStage
{
    initiate,
    transition,
    warmup,
    changeBackground,
    countDown,
    started,
    done
}
