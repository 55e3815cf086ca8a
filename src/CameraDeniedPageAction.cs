/// <summary>
/// Choices on the camera-denied page: back, quit, right or wrong button.
/// </summary>
public enum CameraDeniedPageAction
{
    Back,
    Quit,
    RightButton,
    WrongButton
}
