/// <summary>
/// Declares the four click-phase callbacks a touchable GUI element gets: began, ended, canceled and
/// resumed.
/// </summary>
public interface IGUIClickable
{
    void OnClickBegan();
    void OnClickEnded();
    void OnClickCanceled();
    void OnClickResumed();
}
