public class TrophyRoomDlg : BaseUI
{
}
