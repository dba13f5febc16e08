/// <summary>
/// The point of an element's width that GUIAdjuster places at its viewport target.
/// </summary>
public enum E_Pivot
{
    Center,
    LeftCenter,
    RightCenter
}
