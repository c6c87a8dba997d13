// Options of a daily game; it only opens and closes.
public class DailyOptionDlg : BaseUI
{
}
