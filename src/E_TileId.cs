/// <summary>
/// Seven tile ids: segments 0 to 5, plus a mirrored segment 3.
/// </summary>
public enum E_TileId
{
    Segment0,
    Segment1,
    Segment2,
    Segment3,
    Segment4,
    Segment5,
    Segment3_mirror
}
