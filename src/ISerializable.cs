/// <summary>
/// Lets an object write itself to a byte array and read itself back through paired writer and
/// reader interfaces.
/// </summary>
public interface ISerializable
{
    void Serialize(ISerializeWriter pWriter);
    void Deserialize(ISerializeReader pReader);
}

public interface ISerializeWriter
{
    void WriteInt(int pValue);
    void WriteString(string pValue);
    void WriteSingle(float pValue);
    byte[] Serialize();
}

public interface ISerializeReader
{
    void Deserialize(byte[] pValue);
    int ReadInt();
    string ReadString();
    float ReadSingle();
}
