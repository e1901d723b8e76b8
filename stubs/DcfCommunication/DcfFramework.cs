// A plain stand-in for the link to the running design application, which is not here. The
// environment variable RALNEREN_CLIENTS names a folder; each folder inside it is one running
// client, its name the client id. The first client answers requests from the lines of its
// manufacturers.txt ("Name;Flag;Flag"), and a sent product lands in a client's Project or
// UserDatabase folder as a new numbered .uld file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DcfCommunication.Abstracts;

namespace DcfCommunication
{
    public class DcfFramework : IDcfFramework
    {
        private const string ValidRequest = "ManufValidRequest";
        private const string FeatureRequest = "ManufFeatureRequest";

        private static IDcfFramework _defaultInstance;

        public static IDcfFramework DefaultInstance => _defaultInstance ?? (_defaultInstance = new DcfFramework());

        public IWrappedMessage CreateMessageForManufValidRequest(string manufacturer)
            => new WrappedMessage(ValidRequest, new WrappedMessagePart("ManufName", manufacturer));

        public IWrappedMessage CreateMessageForManufFeatureRequest(string manufacturer)
            => new WrappedMessage(FeatureRequest, new WrappedMessagePart("ManufName", manufacturer));

        public IWrappedMessage CreateMessageForSendingUlds(byte[] uld, string target)
            => new WrappedMessage(target) { Data = uld };

        public IWrappedMessage SendMessageWithReply(IWrappedMessage message)
        {
            var client = GetRalnerenClientIds().FirstOrDefault();
            if (client == null || !(message is WrappedMessage request) || !request.TryGetPart("ManufName", out var asked))
            {
                return null;
            }

            asked.TryGetString(out var name);
            var listPath = Path.Combine(ClientsFolder, client, "manufacturers.txt");
            var listed = File.Exists(listPath)
                ? File.ReadAllLines(listPath).Where(l => l.Trim().Length > 0).Select(l => l.Split(';').Select(s => s.Trim()).ToArray()).ToList()
                : new List<string[]>();

            if (request.Kind == ValidRequest)
            {
                var isValid = listed.Any(l => l[0] == name);
                return new WrappedMessage(ValidRequest, new WrappedMessagePart("ManufName", name, new WrappedMessagePart("Valid", isValid.ToString())));
            }

            return new WrappedMessage(FeatureRequest, listed.Select(l => new WrappedMessagePart("ManufName", l[0],
                l.Skip(1).Select(flag => new WrappedMessagePart("Flag", flag)).ToArray())).ToArray());
        }

        public bool SendMessage(IWrappedMessage message, IEnumerable<string> clientIds)
        {
            var sent = (WrappedMessage)message;
            var allWritten = true;
            foreach (var clientId in clientIds)
            {
                try
                {
                    var clientFolder = Path.Combine(ClientsFolder, clientId);
                    if (!Directory.Exists(clientFolder))
                    {
                        allWritten = false;
                        continue;
                    }

                    var targetFolder = Directory.CreateDirectory(Path.Combine(clientFolder, sent.Kind)).FullName;
                    var number = Directory.GetFiles(targetFolder, "*.uld").Length + 1;
                    while (File.Exists(Path.Combine(targetFolder, number + ".uld")))
                    {
                        number++;
                    }

                    File.WriteAllBytes(Path.Combine(targetFolder, number + ".uld"), sent.Data);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
                {
                    allWritten = false;
                }
            }

            return allWritten;
        }

        /// <summary>
        /// The client folders' names in order; none when RALNEREN_CLIENTS is unset or its folder
        /// is missing.
        /// </summary>
        public IEnumerable<string> GetRalnerenClientIds()
        {
            var folder = ClientsFolder;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return Enumerable.Empty<string>();
            }

            return Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        private static string ClientsFolder => Environment.GetEnvironmentVariable("RALNEREN_CLIENTS");

        public void Dispose()
        {
        }
    }

    public class PluginHelper : IPluginHelper
    {
        private static IPluginHelper _defaultInstance;

        public static IPluginHelper DefaultInstance => _defaultInstance ?? (_defaultInstance = new PluginHelper());

        public string GetCorrectManufacturerName(string manufacturer) => manufacturer?.Trim();
    }

    /// <summary>
    /// A message of one kind: named parts, or the bytes it carries.
    /// </summary>
    internal class WrappedMessage : IWrappedMessage
    {
        private readonly WrappedMessagePart[] _parts;

        public WrappedMessage(string kind, params WrappedMessagePart[] parts)
        {
            Kind = kind;
            _parts = parts;
        }

        public string Kind { get; }
        public byte[] Data { get; set; }

        public bool TryGetPart(string name, out IWrappedMessagePart part)
        {
            part = GetParts(name).FirstOrDefault();
            return part != null;
        }

        public IEnumerable<IWrappedMessagePart> GetParts(string name) => _parts.Where(p => p.Name == name);
    }

    internal class WrappedMessagePart : IWrappedMessagePart
    {
        private readonly string _value;
        private readonly WrappedMessagePart[] _parts;

        public WrappedMessagePart(string name, string value, params WrappedMessagePart[] parts)
        {
            Name = name;
            _value = value;
            _parts = parts;
        }

        public string Name { get; }

        public bool TryGetString(out string value)
        {
            value = _value;
            return value != null;
        }

        public bool TryGetBoolPart(string name, out bool value)
        {
            value = false;
            var part = _parts.FirstOrDefault(p => p.Name == name);
            return part != null && bool.TryParse(part._value, out value);
        }

        public IEnumerable<string> GetStrings(string name) => _parts.Where(p => p.Name == name).Select(p => p._value);
    }
}
