/// <summary>
/// Refill colours, numbered as BoxController.BoxColor's playable colours (0 to 5), since the
/// level XML gives the number and the code casts it both ways.
/// </summary>
public enum color_map
{
    red = 0,
    green = 1,
    yellow = 2,
    blue = 3,
    deep_blue = 4,
    pink = 5
}
