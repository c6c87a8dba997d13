public class WinDlg : BaseUI
{
    // Closing the win screen deals the next game.
    public void onClose()
    {
        hide();
        Game.instance.StartGame();
    }
}
