// Stand-in for MsgPack-CLI (MsgPack.MessagePackObject, MsgPack.Unpacking, MsgPack.Serialization's
// MessagePackSerializer and SerializationContext): reading and writing hand on to the MessagePack package.
using System;
using System.IO;

namespace MsgPack
{
    /// <summary>
    /// One unpacked MessagePack object; ToString gives it as JSON text (a map as a JSON object, a string
    /// as a quoted JSON string).
    /// </summary>
    public struct MessagePackObject
    {
        readonly string json;

        internal MessagePackObject(string json)
        {
            this.json = json;
        }

        public override string ToString()
        {
            return json ?? "null";
        }
    }

    public static class Unpacking
    {
        /// <summary>
        /// Reads one object from the stream's current position and leaves a seekable stream just past it.
        /// </summary>
        public static MessagePackObject UnpackObject(Stream source)
        {
            if (source == null) throw new ArgumentNullException("source");
            long start = source.CanSeek ? source.Position : 0;
            MemoryStream rest = new MemoryStream();
            source.CopyTo(rest);
            ReadOnlyMemory<byte> bytes = new ReadOnlyMemory<byte>(rest.GetBuffer(), 0, (int)rest.Length);
            if (bytes.Length == 0) throw new EndOfStreamException("No MessagePack object in the stream.");
            global::MessagePack.MessagePackReader reader = new global::MessagePack.MessagePackReader(bytes);
            StringWriter writer = new StringWriter();
            global::MessagePack.MessagePackSerializer.ConvertToJson(ref reader, writer, null);
            if (source.CanSeek) source.Position = start + reader.Consumed;
            return new MessagePackObject(writer.ToString());
        }
    }
}

namespace MsgPack.Serialization
{
    public class SerializationContext
    {
    }

    public static class MessagePackSerializer
    {
        public static MessagePackSerializer<T> Get<T>()
        {
            return new MessagePackSerializer<T>();
        }
    }

    public class MessagePackSerializer<T>
    {
        internal MessagePackSerializer()
        {
        }

        /// <summary>
        /// Writes the value as MessagePack at the stream's position (a string as a MessagePack str).
        /// </summary>
        public void Pack(Stream stream, T objectTree)
        {
            global::MessagePack.MessagePackSerializer.Serialize(stream, objectTree, global::MessagePack.Resolvers.ContractlessStandardResolver.Options);
        }
    }
}
