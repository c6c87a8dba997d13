/// <summary>
/// A dialog that only inherits BaseUI, adding no fields or methods.
/// </summary>
public class DailogDlg : BaseUI
{
}
