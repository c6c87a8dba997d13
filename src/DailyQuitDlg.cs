// Asks before leaving a daily game; it only opens and closes.
public class DailyQuitDlg : BaseUI
{
}
