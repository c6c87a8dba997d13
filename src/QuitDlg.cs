/// <summary>
/// An empty BaseUI subclass; every member it has is inherited.
/// </summary>
public class QuitDlg : BaseUI
{
}
