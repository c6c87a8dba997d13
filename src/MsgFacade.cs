using System;
using System.Collections.Generic;

public class MsgFacade
{
    private static List<MsgMediator> mediators = new List<MsgMediator>();

    public static void registorMediator(MsgMediator mediator)
    {
        mediators.Add(mediator);
    }

    // Every registered mediator hears every message and picks the ones it knows.
    public static void sendMsg(MsgDefine.MsgID id, object body, Action action = null)
    {
        for (int i = 0; i < mediators.Count; i++)
        {
            mediators[i].handleMsg(id, body, action);
        }
    }
}
