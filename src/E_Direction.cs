/// <summary>
/// A horizontal direction, either Left or Right, with no other values.
/// </summary>
public enum E_Direction
{
    Left,
    Right
}
