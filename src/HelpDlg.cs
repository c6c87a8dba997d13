/// <summary>
/// Empty subclass of BaseUI; its showing and hiding come from BaseUI.
/// </summary>
public class HelpDlg : BaseUI
{
}
