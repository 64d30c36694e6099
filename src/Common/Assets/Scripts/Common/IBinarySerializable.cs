using System.IO;

namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// Data that writes itself to and reads itself from a binary stream, field by field.
    /// </summary>
    public interface IBinarySerializable
    {
        void Serialize(BinaryWriter writer);

        void Deserialize(BinaryReader reader);
    }
}
