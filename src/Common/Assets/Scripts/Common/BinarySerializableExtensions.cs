/*
 * Frames collections for the message types' Serialize and Deserialize methods. A writer method and
 * its reader counterpart must be called in the same order on both sides, since the format carries
 * no field tags or type names. Each element writes itself through IBinarySerializable, and readers
 * create elements with new T() before filling them. ToBytes and FromBytes wrap a whole object in a
 * MemoryStream.
 */
using System.Collections.Generic;
using System.IO;

namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// Writes and reads lists, int-keyed maps, optional items and whole byte arrays of
    /// IBinarySerializable data. Lists and maps start with an Int32 count; an optional item starts
    /// with a Boolean that says whether it is there.
    /// </summary>
    public static class BinarySerializableExtensions
    {
        public static void WriteList<T>(this BinaryWriter writer, List<T> items) where T : IBinarySerializable
        {
            writer.Write(items.Count);
            foreach (var item in items)
            {
                item.Serialize(writer);
            }
        }

        public static List<T> ReadList<T>(this BinaryReader reader) where T : IBinarySerializable, new()
        {
            // The count comes first, so a count of 0 yields an empty list, and a stream that ends
            // early throws EndOfStreamException.
            var count = reader.ReadInt32();
            var items = new List<T>();
            for (var i = 0; i < count; i++)
            {
                var item = new T();
                item.Deserialize(reader);
                items.Add(item);
            }
            return items;
        }

        public static void WriteMap<T>(this BinaryWriter writer, Dictionary<int, T> map) where T : IBinarySerializable
        {
            writer.Write(map.Count);
            foreach (var pair in map)
            {
                // Each entry is the Int32 key followed by the value's own bytes; for example, a
                // map {5: a} writes 1, then 5, then the bytes of a.
                writer.Write(pair.Key);
                pair.Value.Serialize(writer);
            }
        }

        public static Dictionary<int, T> ReadMap<T>(this BinaryReader reader) where T : IBinarySerializable, new()
        {
            var count = reader.ReadInt32();
            var map = new Dictionary<int, T>();
            for (var i = 0; i < count; i++)
            {
                var key = reader.ReadInt32();
                var item = new T();
                item.Deserialize(reader);
                // Add throws ArgumentException if the stream holds the same key twice.
                map.Add(key, item);
            }
            return map;
        }

        public static void WriteOptional(this BinaryWriter writer, IBinarySerializable item)
        {
            // A null item writes only false, and a reader must use ReadOptional to consume it.
            writer.Write(item != null);
            if (item != null)
            {
                item.Serialize(writer);
            }
        }

        public static T ReadOptional<T>(this BinaryReader reader) where T : class, IBinarySerializable, new()
        {
            if (!reader.ReadBoolean())
            {
                return null;
            }

            var item = new T();
            item.Deserialize(reader);
            return item;
        }

        public static byte[] ToBytes(this IBinarySerializable data)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    data.Serialize(writer);
                }
                // The writer is disposed first so its buffered bytes reach the stream; ToArray
                // still works on the disposed MemoryStream.
                return stream.ToArray();
            }
        }

        public static T FromBytes<T>(byte[] bytes) where T : IBinarySerializable, new()
        {
            var data = new T();
            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                data.Deserialize(reader);
            }
            return data;
        }
    }
}
