/// <summary>
/// Kind of a road piece. Tap pieces are UP and every value after it; NORMAL, START and END come
/// before UP and are never tapped.
/// </summary>
public enum MapType
{
    NORMAL,
    START,
    END,
    UP,
    RIGHT,
    LEFT,
    DOWN,
    LEFTUP,
    RIGHTUP
}
