public class SettingDlg : BaseUI
{
}
