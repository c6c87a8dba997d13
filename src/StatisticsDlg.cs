public class StatisticsDlg : BaseUI
{
}
