/// <summary>
/// The board's sizes and the shot's speed.
/// </summary>
public static class G
{
    public const int rows = 11;
    public const int cols = 8;
    public const float radius = 1.0f;
    public const float bubbleSpeed = 0.4f; // distance a shot moves each frame
    public const float shootingMinAngle = 15.0f; // degrees off horizontal
}
