using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Writes what BinarySerializeReader reads: ints and floats in the host's byte order, and strings
/// as their UTF-8 byte count followed by the bytes.
/// </summary>
public class BinarySerializeWriter : ISerializeWriter
{
    private List<byte> m_buffer = new List<byte>();

    public void WriteInt(int pValue)
    {
        m_buffer.AddRange(BitConverter.GetBytes(pValue));
    }

    public void WriteString(string pValue)
    {
        var bytes = Encoding.UTF8.GetBytes(pValue);
        WriteInt(bytes.Length);
        m_buffer.AddRange(bytes);
    }

    public void WriteSingle(float pValue)
    {
        m_buffer.AddRange(BitConverter.GetBytes(pValue));
    }

    public byte[] Serialize()
    {
        return m_buffer.ToArray();
    }
}
