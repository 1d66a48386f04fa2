using System;

public class BinarySerializeReader : ISerializeReader
{
    private byte[] m_buffer;
    private int m_offset;

    public void Deserialize(byte[] pValue)
    {
        m_buffer = pValue;
        m_offset = 0;
    }

    public int ReadInt()
    {
        // BitConverter follows the host's byte order.
        var value = BitConverter.ToInt32(m_buffer, m_offset);
        m_offset += sizeof(int);
        return value;
    }

    public string ReadString()
    {
        var len = ReadInt();
        // ToString gives hyphenated hex: bytes 41 42 become "41-42", not decoded text.
        var value = BitConverter.ToString(m_buffer, m_offset, len);
        m_offset += len;
        return value;
    }
    
    public float ReadSingle()
    {
        var value = BitConverter.ToSingle(m_buffer, m_offset);
        m_offset += sizeof(float);
        return value;
    }
}
