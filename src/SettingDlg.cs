public class SettingDlg : BaseUI
{
    // The switches' Toggles pass their new state.
    public void OnAllWinning(bool on)
    {
        LocalDB.updateAllwinning(on);
    }

    public void OnAutoPrompt(bool on)
    {
        LocalDB.updateAutoPrompt(on);
    }
}
