/// <summary>
/// A rectangle given by its left-bottom corner. Setting top moves the whole rectangle.
/// </summary>
public class LBRect
{
    public float x;
    public float y;
    public float width;
    public float height;

    public LBRect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public float left { get { return x; } }
    public float right { get { return x + width; } }
    public float bottom { get { return y; } }
    public float top
    {
        get { return y + height; }
        set { y = value - height; }
    }
}
