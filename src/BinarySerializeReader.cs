/*
 * Decodes values in sequence from a byte buffer: Deserialize stores the buffer and resets the
 * offset, then each Read decodes at the offset and moves past it, so reads must follow the order
 * values were written.
 */
using System;
using System.Text;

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
        // A string is an int byte count followed by that many UTF-8 bytes.
        var len = ReadInt();
        var value = Encoding.UTF8.GetString(m_buffer, m_offset, len);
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
