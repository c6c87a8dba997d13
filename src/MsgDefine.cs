public class MsgDefine
{
    // The messages Game.handleMsg answers; None means no dialog is open for Escape to close.
    public enum MsgID
    {
        None,
        ShowGameOptionDlg,
        ShowHelpDlg,
        ShowHighScoreDlg,
        ShowSettingDlg,
        ShowStatisticsDlg,
        ShowWinDlg,
        ShowNewRecordDlg,
        ShowDailyDlg,
        HideDailyDlg,
        ShowTrophyRoomDlg,
        ShowDailyQuitDlg,
        ShowDailyOptionDlg,
        HideDailyOptionDlg,
        LoadingVictory,
        ShowDailyWinDlg,
        HideDailyWinDlg,
        LoadingRanking,
        ShowRankListDlg,
        ShowNoValidDlg,
        ShowInputNameDlg,
        ShowGetNewCardDlg,
        ShowQuitDlg,
        ShowEvaluateDlg
    }
}
