// Stands in for the interfaces of the link to the running design application, which is not here.
using System;
using System.Collections.Generic;

namespace DcfCommunication.Abstracts
{
    public interface IDcfFramework : IDisposable
    {
        IWrappedMessage CreateMessageForManufValidRequest(string manufacturer);
        IWrappedMessage CreateMessageForManufFeatureRequest(string manufacturer);
        IWrappedMessage CreateMessageForSendingUlds(byte[] uld, string target);

        /// <summary>
        /// The first running client's reply, or null when none runs.
        /// </summary>
        IWrappedMessage SendMessageWithReply(IWrappedMessage message);

        /// <summary>
        /// True when the message reached every given client.
        /// </summary>
        bool SendMessage(IWrappedMessage message, IEnumerable<string> clientIds);

        IEnumerable<string> GetRalnerenClientIds();
    }

    public interface IWrappedMessage
    {
        bool TryGetPart(string name, out IWrappedMessagePart part);
        IEnumerable<IWrappedMessagePart> GetParts(string name);
    }

    public interface IWrappedMessagePart
    {
        bool TryGetString(out string value);
        bool TryGetBoolPart(string name, out bool value);
        IEnumerable<string> GetStrings(string name);
    }

    public interface IPluginHelper
    {
        string GetCorrectManufacturerName(string manufacturer);
    }
}
