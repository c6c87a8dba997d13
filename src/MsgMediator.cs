/*
 * Contract for a receiver of messages: an id, a body and an action.
 */
using System;

public interface MsgMediator
{
    void handleMsg(MsgDefine.MsgID msgId, object body, Action action);
}
