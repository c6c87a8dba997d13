using System;

public class AllCleared : BaseUI
{
    // The banner stays a moment, then gives way to the dialog that fits the win.
    public override void show(object body = null, Action action = null)
    {
        base.show(body, action);
        StartCoroutine(DelayInvoke.start(() =>
        {
            MsgDefine.MsgID next = Game.instance.getGameMode() == Game.GameMode.Daily ? MsgDefine.MsgID.ShowDailyWinDlg
                : Game.instance.IsNewRecord() ? MsgDefine.MsgID.ShowNewRecordDlg : MsgDefine.MsgID.ShowWinDlg;
            hide(() => MsgFacade.sendMsg(next, null));
        }, 1.5f));
    }
}
