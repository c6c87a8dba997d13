/// <summary>
/// Declares nothing beyond BaseUI, so all its behavior comes from there.
/// </summary>
public class NoValidMoveDlg : BaseUI
{
}
