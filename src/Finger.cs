/// <summary>
/// A touch's screen point.
/// </summary>
public class Finger
{
    public float x;
    public float y;
}
