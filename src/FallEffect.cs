using UnityEngine;

/// <summary>
/// Makes a bubble that left the grid fall, and destroys it once it has fallen off the board.
/// </summary>
public class FallEffect : MonoBehaviour
{
    public float speed = 20.0f; // units a second
    private bool _falling;

    public void Remove()
    {
        _falling = true;
    }

    void Update()
    {
        if (_falling)
        {
            transform.MoveBy(0, -speed * Time.deltaTime, 0);
            if (transform.position.y < -2.0f * G.rows * G.radius)
            {
                Destroy(gameObject);
            }
        }
    }
}
