public class HighScoreDlg : BaseUI
{
}
