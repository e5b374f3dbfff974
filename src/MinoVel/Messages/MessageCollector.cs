/*
 * Stores every reported message in arrival order, in a list that callers can read and modify.
 */
using System;
using System.Collections.Generic;

namespace MinoVel.Messages;

public sealed class MessageCollector : IProgress<IMessage>
{
    readonly List<IMessage> messages = new List<IMessage>();
    public List<IMessage> Messages
    {
        get => messages;
    }

    public void Report(IMessage value) => Messages.Add(value);
}
