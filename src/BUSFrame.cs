using System.IO;

/// <summary>
/// One frame of the bus wire, the same fields for every kind, little-endian. Client to bus: I register,
/// O is-online, S subscribe, P setting, M message, A acknowledgement; bus to client: R reply, M routed
/// message, H heartbeat.
/// </summary>
internal sealed class BUSFrame
{
    public char Kind;
    public int Seq;
    public uint Command;
    public string SourceID;
    public string TargetID;
    public string Message;
    public byte[] BLOB;
    public int Code;

    /// <summary>
    /// The whole frame in one buffer, so that it goes out in one write.
    /// </summary>
    public byte[] ToBytes()
    {
        var buffer = new MemoryStream();
        var writer = new BinaryWriter(buffer);
        writer.Write((byte)Kind);
        writer.Write(Seq);
        writer.Write(Command);
        writer.Write(SourceID ?? "");
        writer.Write(TargetID ?? "");
        writer.Write(Message ?? "");
        writer.Write(BLOB == null ? -1 : BLOB.Length);
        writer.Write(BLOB ?? new byte[0]);
        writer.Write(Code);
        return buffer.ToArray();
    }

    public static BUSFrame Read(BinaryReader reader)
    {
        var frame = new BUSFrame
        {
            Kind = (char)reader.ReadByte(),
            Seq = reader.ReadInt32(),
            Command = reader.ReadUInt32(),
            SourceID = reader.ReadString(),
            TargetID = reader.ReadString(),
            Message = reader.ReadString(),
        };
        int length = reader.ReadInt32();
        frame.BLOB = length < 0 ? null : reader.ReadBytes(length);
        frame.Code = reader.ReadInt32();
        return frame;
    }
}
