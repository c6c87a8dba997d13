/// <summary>
/// Inherits everything from BaseUI and declares no members of its own.
/// </summary>
public class GameOptionDlg : BaseUI
{
}
