// Stand-in for SQL Server: the TDS side. PRELOGIN (no encryption), LOGIN7, SQL batches and RPC calls
// (sp_executesql with parameters); answers with column metadata, rows, DONE counts and errors.
using System.Net.Sockets;
using System.Numerics;
using System.Text;

class TdsSession
{
    /// <summary>
    /// Replies are always cut into packets of this size, and login announces it whatever size the
    /// client asked for; SQL Server can agree on other sizes.
    /// </summary>
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly Database db;
    byte[] msg;
    int pos;

    public TdsSession(TcpClient client, Database db)
    {
        this.client = client;
        this.stream = client.GetStream();
        this.db = db;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                int type = ReadMessage();
                if (type < 0) break;
                switch (type)
                {
                    case 0x12: Send(PreLogin()); break;
                    case 0x10: Send(Login()); break;
                    case 0x01: Send(Batch()); break;
                    case 0x03: Send(Rpc()); break;
                    case 0x06: var w = new BinaryWriter(new MemoryStream()); Done(w, 0x20, 0); Send(w); break;
                }
            }
        }
        catch (IOException) { }
        client.Close();
    }

    int ReadMessage()
    {
        var body = new MemoryStream();
        var header = new byte[8];
        int type;
        do
        {
            if (!Fill(header)) return -1;
            type = header[0];
            var data = new byte[(header[2] << 8 | header[3]) - 8];
            if (!Fill(data)) return -1;
            body.Write(data);
        } while ((header[1] & 1) == 0);
        msg = body.ToArray();
        pos = 0;
        return type;
    }

    bool Fill(byte[] buffer)
    {
        for (int n = 0, r; n < buffer.Length; n += r)
            if ((r = stream.Read(buffer, n, buffer.Length - n)) == 0) return false;
        return true;
    }

    void Send(BinaryWriter w)
    {
        var data = ((MemoryStream)w.BaseStream).ToArray();
        byte id = 1;
        for (int off = 0; off < data.Length || off == 0; off += PacketSize - 8)
        {
            int len = Math.Min(PacketSize - 8, data.Length - off);
            bool last = off + len >= data.Length;
            stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), 0, 0, id++, 0 });
            stream.Write(data, off, len);
            if (last) break;
        }
    }

    static BinaryWriter PreLogin()
    {
        var w = new BinaryWriter(new MemoryStream());
        // VERSION at 16 (6 bytes), ENCRYPTION at 22 (not supported), MARS at 23 (off), terminator
        w.Write(new byte[] { 0, 0, 16, 0, 6, 1, 0, 22, 0, 1, 4, 0, 23, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2, 0 });
        return w;
    }

    /// <summary>
    /// Any login is accepted without checking user or password, and the reply always names the same
    /// database; SQL Server checks both and uses the database the client asks for.
    /// </summary>
    static BinaryWriter Login()
    {
        var w = new BinaryWriter(new MemoryStream());
        EnvChange(w, 1, "webcrm");
        w.Write((byte)0xE3); w.Write((short)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
        EnvChange(w, 4, PacketSize.ToString());
        const string name = "SQL Server stand-in";
        w.Write((byte)0xAD); w.Write((short)(10 + name.Length * 2));
        w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 }); BVarChar(w, name); w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        Done(w, 0, 0);
        return w;
    }

    static void EnvChange(BinaryWriter w, byte type, string value)
    {
        w.Write((byte)0xE3); w.Write((short)(3 + value.Length * 2)); w.Write(type); BVarChar(w, value); w.Write((byte)0);
    }

    BinaryWriter Batch()
    {
        pos = BitConverter.ToInt32(msg, 0);
        return Execute(Encoding.Unicode.GetString(msg, pos, msg.Length - pos), new Dictionary<string, object>());
    }

    BinaryWriter Rpc()
    {
        pos = BitConverter.ToInt32(msg, 0);
        int nameLen = U16();
        string proc = nameLen == 0xFFFF ? (U16() == 10 ? "sp_executesql" : "") : Str(nameLen * 2, Encoding.Unicode);
        pos += 2;
        var values = new List<KeyValuePair<string, object>>();
        while (pos < msg.Length)
        {
            string name = Str(msg[pos++] * 2, Encoding.Unicode);
            pos++;
            values.Add(new KeyValuePair<string, object>(name.ToLowerInvariant(), Value()));
        }
        bool executeSql = proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase);
        // Only sp_executesql is served; a call to any other procedure by name ends in an error,
        // where SQL Server would run that procedure.
        return Execute(executeSql ? (string)values[0].Value : null, values.Skip(2).ToDictionary(v => v.Key, v => v.Value));
    }

    BinaryWriter Execute(string sql, Dictionary<string, object> pars)
    {
        var results = new List<Result>();
        string error = null;
        lock (db)
        {
            try { db.Execute(sql ?? throw new NotSupportedException("Only sp_executesql calls are served."), pars, results); }
            catch (Exception ex) { error = ex.Message; }
        }
        var w = new BinaryWriter(new MemoryStream());
        for (int i = 0; i < results.Count; i++)
        {
            var r = results[i];
            if (r.Names != null) WriteRows(w, r);
            Done(w, (error != null || i < results.Count - 1 ? 1 : 0) | (r.Count >= 0 ? 0x10 : 0), r.Count, r.Names != null ? 0xC1 : 0xC5);
        }
        if (error != null)
        {
            w.Write((byte)0xAA);
            w.Write((short)(4 + 1 + 1 + 2 + error.Length * 2 + 1 + 1 + 4));
            // Every error goes out with the same fixed number, state and class whatever failed,
            // and with empty server and procedure names; SQL Server sends each error's own values.
            w.Write(50000); w.Write((byte)1); w.Write((byte)16);
            w.Write((short)error.Length); w.Write(Encoding.Unicode.GetBytes(error));
            w.Write((byte)0); w.Write((byte)0); w.Write(1);
            Done(w, 2, 0);
        }
        else if (results.Count == 0) Done(w, 0, 0);
        return w;
    }

    static void WriteRows(BinaryWriter w, Result r)
    {
        w.Write((byte)0x81); w.Write((short)r.Names.Length);
        for (int c = 0; c < r.Names.Length; c++)
        {
            w.Write(0); w.Write((short)1);
            switch (r.Types[c])
            {
                case 'i': w.Write(new byte[] { 0x26, 4 }); break;
                case 'l': w.Write(new byte[] { 0x26, 8 }); break;
                case 'b': w.Write(new byte[] { 0x68, 1 }); break;
                case 'f': w.Write(new byte[] { 0x6D, 8 }); break;
                case 'd': w.Write(new byte[] { 0x6F, 8 }); break;
                case 'm': w.Write(new byte[] { 0x6A, 17, 38, r.Scale(c) }); break;
                default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
            }
            BVarChar(w, r.Names[c]);
        }
        foreach (var row in r.Rows)
        {
            w.Write((byte)0xD1);
            for (int c = 0; c < row.Length; c++)
            {
                object v = row[c];
                bool nul = v is DBNull;
                switch (r.Types[c])
                {
                    case 'i': w.Write((byte)(nul ? 0 : 4)); if (!nul) w.Write((int)v); break;
                    case 'l': w.Write((byte)(nul ? 0 : 8)); if (!nul) w.Write((long)v); break;
                    case 'b': w.Write((byte)(nul ? 0 : 1)); if (!nul) w.Write((bool)v); break;
                    case 'f': w.Write((byte)(nul ? 0 : 8)); if (!nul) w.Write((double)v); break;
                    case 'd':
                        w.Write((byte)(nul ? 0 : 8));
                        if (nul) break;
                        var d = (DateTime)v;
                        w.Write((int)(d.Date - new DateTime(1900, 1, 1)).TotalDays);
                        w.Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    case 'm':
                        w.Write((byte)(nul ? 0 : 17));
                        if (nul) break;
                        var m = (decimal)v;
                        w.Write((byte)(m < 0 ? 0 : 1));
                        var bytes = new BigInteger(decimal.Truncate(Math.Abs(m) * (decimal)Math.Pow(10, r.Scale(c)))).ToByteArray();
                        Array.Resize(ref bytes, 16);
                        w.Write(bytes);
                        break;
                    default:
                        if (nul) { w.Write(ulong.MaxValue); break; }
                        var s = Encoding.Unicode.GetBytes((string)v);
                        w.Write((long)s.Length);
                        if (s.Length > 0) { w.Write(s.Length); w.Write(s); }
                        w.Write(0);
                        break;
                }
            }
        }
    }

    // DONE: status (1 more, 2 error, 0x10 count, 0x20 attention), the command (0xC1 SELECT, 0xC5 UPDATE), the row count
    static void Done(BinaryWriter w, int status, long count, int command = 0)
    {
        w.Write((byte)0xFD); w.Write((short)status); w.Write((short)command); w.Write(count < 0 ? 0 : count);
    }

    static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s));
    }

    int U16() { pos += 2; return BitConverter.ToUInt16(msg, pos - 2); }

    string Str(int bytes, Encoding enc) { pos += bytes; return enc.GetString(msg, pos - bytes, bytes); }

    // A parameter value: TYPE_INFO then the value, for the types SqlClient sends.
    object Value()
    {
        byte t = msg[pos++];
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F:
                {
                    pos++;
                    int len = msg[pos++];
                    pos += len;
                    if (len == 0) return DBNull.Value;
                    if (t == 0x68) return (long)msg[pos - 1];
                    if (t == 0x6D) return len == 4 ? BitConverter.ToSingle(msg, pos - 4) : BitConverter.ToDouble(msg, pos - 8);
                    if (t == 0x6F)
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(msg, pos - 8))
                            .AddMilliseconds(BitConverter.ToUInt32(msg, pos - 4) / 0.3).ToString(Database.DateFormat);
                    return len == 1 ? msg[pos - 1] : len == 2 ? BitConverter.ToInt16(msg, pos - 2) : len == 4 ? BitConverter.ToInt32(msg, pos - 4) : (object)BitConverter.ToInt64(msg, pos - 8);
                }
            case 0x6A: case 0x6C:
                {
                    pos += 2;
                    int scale = msg[pos++], len = msg[pos++];
                    pos += len;
                    if (len == 0) return DBNull.Value;
                    var mag = new BigInteger(msg.AsSpan(pos - len + 1, len - 1), isUnsigned: true);
                    // Decimal and money parameters come back as a double, so digits beyond double
                    // precision are lost, where SQL Server keeps the exact value.
                    return (double)mag / Math.Pow(10, scale) * (msg[pos - len] == 1 ? 1 : -1);
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = U16();
                    var enc = t == 0xE7 || t == 0xEF ? Encoding.Unicode : Encoding.Latin1;
                    if (t != 0xA5 && t != 0xAD) pos += 5;
                    if (max != 0xFFFF)
                    {
                        int len = U16();
                        return len == 0xFFFF ? DBNull.Value : Bytes(len, t, enc);
                    }
                    if (BitConverter.ToUInt64(msg, pos) == ulong.MaxValue) { pos += 8; return DBNull.Value; }
                    pos += 8;
                    var all = new MemoryStream();
                    for (int len; (len = BitConverter.ToInt32(msg, pos)) > 0; pos += len) { pos += 4; all.Write(msg, pos, len); }
                    pos += 4;
                    var data = all.ToArray();
                    return t == 0xA5 || t == 0xAD ? data : enc.GetString(data);
                }
            case 0x63: case 0x23:
                {
                    pos += 4 + 5;
                    int len = BitConverter.ToInt32(msg, pos);
                    pos += 4;
                    return len < 0 ? DBNull.Value : Bytes(len, t, t == 0x63 ? Encoding.Unicode : Encoding.Latin1);
                }
            default:
                // Parameter types not listed above, such as datetime2 or uniqueidentifier, are not
                // read here; SQL Server accepts them.
                throw new NotSupportedException("parameter type 0x" + t.ToString("X2"));
        }
    }

    object Bytes(int len, byte t, Encoding enc)
    {
        pos += len;
        return t == 0xA5 || t == 0xAD ? msg[(pos - len)..pos] : enc.GetString(msg, pos - len, len);
    }
}
