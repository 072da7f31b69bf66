// Stand-in for Microsoft SQL Server: it speaks just the TDS 7.4 that Mono's System.Data.SqlClient
// uses (PRELOGIN without encryption, LOGIN7, SQL batches, RPC sp_executesql, transaction-manager
// requests, attention) and runs the statements in SQLite through SqlRunner. Not a real server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public class TdsServer : IDisposable
    {
        readonly string databaseFile;
        TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();
        volatile bool stopped;
        static readonly bool Log = Environment.GetEnvironmentVariable("SQLSTANDIN_LOG") == "1";

        public TdsServer(string databaseFile, string schemaFile)
        {
            this.databaseFile = Path.GetFullPath(databaseFile);
            if (!File.Exists(this.databaseFile) || new FileInfo(this.databaseFile).Length == 0)
                SqlRunner.CreateDatabase(this.databaseFile, schemaFile);
        }

        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "tds-accept" }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Dispose()
        {
            stopped = true;
            try { listener?.Stop(); } catch { }
            lock (clients) { foreach (var c in clients) try { c.Close(); } catch { } clients.Clear(); }
        }

        public static void Main(string[] args)
        {
            if (args.Length != 3) { Console.Error.WriteLine("usage: SqlServerStandIn.exe PORT DATABASEFILE SCHEMAFILE"); Environment.Exit(2); }
            var server = new TdsServer(args[1], args[2]);
            int port = server.Start(int.Parse(args[0]));
            Console.WriteLine("listening on 127.0.0.1:" + port);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
        }

        void AcceptLoop()
        {
            while (!stopped)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); } catch { break; }
                lock (clients) clients.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true, Name = "tds-conn" }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                using (var conn = new Connection(client.GetStream(), databaseFile)) conn.Run();
            }
            catch (Exception e) { if (Log && !stopped) Console.Error.WriteLine("tds: " + e); }
            finally
            {
                lock (clients) clients.Remove(client);
                try { client.Close(); } catch { }
            }
        }

        // One client connection: reads requests, answers with token streams.
        class Connection : IDisposable
        {
            readonly Stream net;
            readonly string databaseFile;
            SqlRunner db;
            int packetSize = 4096;
            long txCounter;
            byte[] txDescriptor = new byte[8];
            // SQL_Latin1_General_CP1_CI_AS
            static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

            public Connection(Stream net, string databaseFile) { this.net = net; this.databaseFile = databaseFile; }

            public void Dispose() { db?.Dispose(); }

            public void Run()
            {
                while (true)
                {
                    byte type, status;
                    byte[] msg = ReadMessage(out type, out status);
                    if (msg == null) return;
                    // Here a reset only rolls back the open transaction, while SQL Server's reset
                    // also clears other session state such as temporary tables and SET options.
                    if ((status & 0x08) != 0 && db != null) db.Rollback();   // reset connection (0x10 keeps the transaction)
                    var w = new TokenWriter();
                    switch (type)
                    {
                        case 18: PreLogin(w); break;
                        case 16: Login(msg, w); break;
                        case 1: Batch(msg, w); break;
                        case 3: Rpc(msg, w); break;
                        case 14: TransactionManager(msg, w); break;
                        case 6: w.Done(0xFD, 0x20, 0, 0); break;   // attention: acknowledge
                        default: Error(w, "unsupported TDS packet type " + type); w.Done(0xFD, 0x02, 0, 0); break;
                    }
                    Send(w.ToArray());
                }
            }

            byte[] ReadMessage(out byte type, out byte status)
            {
                type = 0; status = 0;
                var body = new MemoryStream();
                var head = new byte[8];
                bool first = true;
                while (true)
                {
                    if (!ReadFull(head, 8)) return null;
                    if (first) { type = head[0]; status = head[1]; first = false; }
                    int len = (head[2] << 8) | head[3];
                    var data = new byte[len - 8];
                    if (!ReadFull(data, data.Length)) return null;
                    body.Write(data, 0, data.Length);
                    if ((head[1] & 0x01) != 0) return body.ToArray();
                }
            }

            bool ReadFull(byte[] buf, int count)
            {
                int got = 0;
                while (got < count)
                {
                    int n = net.Read(buf, got, count - got);
                    if (n <= 0) return false;
                    got += n;
                }
                return true;
            }

            void Send(byte[] payload)
            {
                int max = packetSize - 8, pos = 0;
                byte packetId = 1;
                do
                {
                    int n = Math.Min(max, payload.Length - pos);
                    var p = new byte[n + 8];
                    p[0] = 4;
                    p[1] = (byte)(pos + n >= payload.Length ? 1 : 0);
                    p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                    p[4] = 0; p[5] = 0x33;
                    p[6] = packetId++;
                    Buffer.BlockCopy(payload, pos, p, 8, n);
                    net.Write(p, 0, p.Length);
                    pos += n;
                } while (pos < payload.Length);
                net.Flush();
            }

            /// <summary>
            /// Unlike SQL Server, which can negotiate TLS after PRELOGIN, this never offers
            /// encryption, so every session runs unencrypted.
            /// </summary>
            void PreLogin(TokenWriter w)
            {
                // options: VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS; then data
                byte[][] data = { new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
                byte[] ids = { 0, 1, 2, 3, 4 };
                int offset = ids.Length * 5 + 1;
                foreach (var idx in ids)
                {
                    w.Byte(idx); w.UShortBE(offset); w.UShortBE(data[idx].Length);
                    offset += data[idx].Length;
                }
                w.Byte(0xFF);
                foreach (var d in data) w.Bytes(d);
            }

            /// <summary>
            /// The user name and password in LOGIN7 are never read, so any login succeeds here,
            /// whereas SQL Server checks the credentials and refuses a bad login.
            /// </summary>
            void Login(byte[] msg, TokenWriter w)
            {
                int requested = BitConverter.ToInt32(msg, 8);
                if (requested >= 512 && requested <= 32767) packetSize = requested;
                int dbOff = BitConverter.ToUInt16(msg, 68), dbLen = BitConverter.ToUInt16(msg, 70);
                // With no database name this reports "exam", where SQL Server would switch to the
                // login's default database.
                string database = dbLen > 0 ? Encoding.Unicode.GetString(msg, dbOff, dbLen * 2) : "exam";
                // Whatever database name is asked for, every connection opens the one database
                // file given at start, unlike SQL Server, which opens the named database or fails
                // the login.
                db = new SqlRunner(databaseFile);

                w.EnvChange(1, database, "master");
                w.EnvChangeBytes(7, Collation, new byte[0]);
                w.EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
                var ack = new TokenWriter();
                ack.Byte(1);                                      // interface: T-SQL
                ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });  // TDS 7.4
                ack.BVarChar("Microsoft SQL Server");
                ack.Bytes(new byte[] { 12, 0, 0x07, 0xD0 });
                w.Byte(0xAD); w.UShort(ack.Length); w.Bytes(ack.ToArray());
                w.Done(0xFD, 0, 0, 0);
            }

            static int SkipAllHeaders(byte[] msg)
            {
                return msg.Length >= 4 ? BitConverter.ToInt32(msg, 0) : 0;
            }

            void Batch(byte[] msg, TokenWriter w)
            {
                int start = SkipAllHeaders(msg);
                string sql = Encoding.Unicode.GetString(msg, start, msg.Length - start);
                RunStatements(sql, null, w, false);
            }

            void Rpc(byte[] msg, TokenWriter w)
            {
                var r = new RequestReader(msg, SkipAllHeaders(msg));
                int nameLen = r.UShort();
                string proc = nameLen == 0xFFFF ? "#" + r.UShort() : r.Chars(nameLen);
                r.UShort();   // option flags
                var args = new List<KeyValuePair<string, object>>();
                while (!r.End && r.Peek() != 0x80 && r.Peek() != 0xFF)
                {
                    string name = r.Chars(r.Byte());
                    if (name != "" && name[0] != '@') name = "@" + name;
                    r.Byte();   // status flags
                    args.Add(new KeyValuePair<string, object>(name, r.TypedValue()));
                }
                // Only sp_executesql, by name or by procedure id 10, is run. Any other procedure
                // name gets a not-found error here, even ones SQL Server provides.
                if ((proc == "#10" || proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) && args.Count >= 1)
                {
                    string sql = Convert.ToString(args[0].Value);
                    var ps = args.GetRange(Math.Min(2, args.Count), Math.Max(0, args.Count - 2));
                    bool ok = RunStatements(sql, ps, w, true);
                    w.Byte(0x79); w.Int(ok ? 0 : -6);   // RETURNSTATUS
                    w.Done(0xFE, (ushort)(ok ? 0 : 0x02), 0xE0, 0);
                }
                else
                {
                    Error(w, "Could not find stored procedure '" + proc + "'.");
                    w.Done(0xFE, 0x02, 0xE0, 0);
                }
            }

            void TransactionManager(byte[] msg, TokenWriter w)
            {
                var r = new RequestReader(msg, SkipAllHeaders(msg));
                int request = r.UShort();
                try
                {
                    if (request == 5)   // begin
                    {
                        db.Begin();
                        txDescriptor = BitConverter.GetBytes(Interlocked.Increment(ref txCounter) + 1);
                        w.EnvChangeBytes(8, txDescriptor, new byte[0]);
                    }
                    else if (request == 7) { db.Commit(); w.EnvChangeBytes(9, new byte[0], txDescriptor); }
                    else if (request == 8) { db.Rollback(); w.EnvChangeBytes(10, new byte[0], txDescriptor); }
                    else if (request == 9) { /* save point: accepted, not kept */ }
                    else { Error(w, "unsupported transaction request " + request); w.Done(0xFD, 0x02, 0, 0); return; }
                    w.Done(0xFD, 0, 0, 0);
                }
                catch (Exception e) { Error(w, e.Message); w.Done(0xFD, 0x02, 0, 0); }
            }

            // Runs each statement; answers its result set or count. False when one failed.
            bool RunStatements(string sql, List<KeyValuePair<string, object>> ps, TokenWriter w, bool inProc)
            {
                byte doneToken = inProc ? (byte)0xFF : (byte)0xFD;
                var statements = SqlRunner.SplitStatements(sql);
                if (statements.Count == 0 && !inProc) w.Done(0xFD, 0, 0, 0);
                for (int i = 0; i < statements.Count; i++)
                {
                    bool last = i == statements.Count - 1;
                    ushort more = (ushort)(last && !inProc ? 0 : 0x01);
                    if (Log) Console.Error.WriteLine("tds sql: " + statements[i]);
                    StatementResult res;
                    try { res = db.Execute(statements[i], ps); }
                    catch (Exception e)
                    {
                        if (Log) Console.Error.WriteLine("tds error: " + e.Message);
                        Error(w, e.Message.Replace("SQLite error\n", "").Replace("SQLite error\r\n", ""));
                        w.Done(doneToken, (ushort)(0x02 | (inProc ? 0x01 : 0)), 0, 0);
                        return false;
                    }
                    if (res.Result != null)
                    {
                        WriteResult(w, res.Result);
                        w.Done(doneToken, (ushort)(more | 0x10), 0xC1, res.Result.Rows.Count);
                    }
                    else if (res.RecordsAffected >= 0) w.Done(doneToken, (ushort)(more | 0x10), res.CurCmd, res.RecordsAffected);
                    else w.Done(doneToken, more, 0, 0);
                }
                return true;
            }

            static void WriteResult(TokenWriter w, ResultSet rs)
            {
                w.Byte(0x81); w.UShort(rs.Names.Length);
                for (int i = 0; i < rs.Names.Length; i++)
                {
                    w.Int(0);          // user type
                    w.UShort(0x0001);  // flags: nullable
                    switch (rs.Kinds[i])
                    {
                        case ColKind.Int: w.Byte(0x26); w.Byte(4); break;
                        case ColKind.BigInt: w.Byte(0x26); w.Byte(8); break;
                        case ColKind.Float: w.Byte(0x6D); w.Byte(8); break;
                        case ColKind.DateTime: w.Byte(0x6F); w.Byte(8); break;
                        default: w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(Collation); break;   // nvarchar(max)
                    }
                    w.BVarChar(rs.Names[i]);
                }
                foreach (var row in rs.Rows)
                {
                    w.Byte(0xD1);
                    for (int i = 0; i < row.Length; i++)
                    {
                        object v = row[i];
                        switch (rs.Kinds[i])
                        {
                            case ColKind.Int:
                                if (v == null) w.Byte(0); else { w.Byte(4); w.Int((int)(long)v); }
                                break;
                            case ColKind.BigInt:
                                if (v == null) w.Byte(0); else { w.Byte(8); w.Bytes(BitConverter.GetBytes((long)v)); }
                                break;
                            case ColKind.Float:
                                if (v == null) w.Byte(0); else { w.Byte(8); w.Bytes(BitConverter.GetBytes((double)v)); }
                                break;
                            case ColKind.DateTime:
                                if (v == null) w.Byte(0);
                                else
                                {
                                    var d = (DateTime)v;
                                    int days = (int)(d.Date - new DateTime(1900, 1, 1)).TotalDays;
                                    long ticks = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                                    if (ticks >= 300L * 86400) { days++; ticks = 0; }
                                    w.Byte(8); w.Int(days); w.Int((int)ticks);
                                }
                                break;
                            default:   // PLP: total length, one chunk, terminator
                                if (v == null) { w.Bytes(BitConverter.GetBytes(ulong.MaxValue)); break; }
                                byte[] b = Encoding.Unicode.GetBytes((string)v);
                                w.Bytes(BitConverter.GetBytes((ulong)b.Length));
                                if (b.Length > 0) { w.Int(b.Length); w.Bytes(b); }
                                w.Int(0);
                                break;
                        }
                    }
                }
            }

            static void Error(TokenWriter w, string message)
            {
                var e = new TokenWriter();
                // Every error goes out as number 50000, state 1, severity 16, whatever went wrong,
                // unlike SQL Server, which sends the number and severity of the actual error.
                e.Int(50000); e.Byte(1); e.Byte(16);
                e.UShort(message.Length); e.Bytes(Encoding.Unicode.GetBytes(message));
                e.BVarChar("SqlServerStandIn"); e.BVarChar(""); e.Int(1);
                w.Byte(0xAA); w.UShort(e.Length); w.Bytes(e.ToArray());
            }
        }

        class TokenWriter
        {
            readonly MemoryStream ms = new MemoryStream();
            public int Length { get { return (int)ms.Length; } }
            public byte[] ToArray() { return ms.ToArray(); }
            public void Byte(int b) { ms.WriteByte((byte)b); }
            public void Bytes(byte[] b) { ms.Write(b, 0, b.Length); }
            public void UShort(int v) { Byte(v); Byte(v >> 8); }
            public void UShortBE(int v) { Byte(v >> 8); Byte(v); }
            public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
            public void BVarChar(string s) { Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

            public void Done(byte token, ushort status, ushort curCmd, long count)
            {
                Byte(token); UShort(status); UShort(curCmd); Bytes(BitConverter.GetBytes(count));
            }

            public void EnvChange(int type, string newValue, string oldValue)
            {
                Byte(0xE3); UShort(3 + 2 * (newValue.Length + oldValue.Length));
                Byte(type); BVarChar(newValue); BVarChar(oldValue);
            }

            public void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue)
            {
                Byte(0xE3); UShort(3 + newValue.Length + oldValue.Length);
                Byte(type); Byte(newValue.Length); Bytes(newValue); Byte(oldValue.Length); Bytes(oldValue);
            }
        }

        // Reads an RPC or transaction request: little-endian numbers, UTF-16 names, typed values.
        class RequestReader
        {
            readonly byte[] b;
            int pos;
            public RequestReader(byte[] b, int pos) { this.b = b; this.pos = pos; }
            public bool End { get { return pos >= b.Length; } }
            public int Peek() { return b[pos]; }
            public int Byte() { return b[pos++]; }
            public int UShort() { int v = BitConverter.ToUInt16(b, pos); pos += 2; return v; }
            public int Int() { int v = BitConverter.ToInt32(b, pos); pos += 4; return v; }
            public byte[] Take(int n) { var r = new byte[n]; Buffer.BlockCopy(b, pos, r, 0, n); pos += n; return r; }
            public string Chars(int n) { string s = Encoding.Unicode.GetString(b, pos, n * 2); pos += n * 2; return s; }

            // TYPE_INFO then the value, for the types a client is likely to send.
            public object TypedValue()
            {
                int type = Byte();
                switch (type)
                {
                    case 0x30: return (long)Byte();                                   // tinyint
                    case 0x32: return (long)Byte();                                   // bit
                    case 0x34: return (long)BitConverter.ToInt16(Take(2), 0);         // smallint
                    case 0x38: return (long)Int();                                    // int
                    case 0x7F: return BitConverter.ToInt64(Take(8), 0);               // bigint
                    case 0x3B: return (double)BitConverter.ToSingle(Take(4), 0);      // real
                    case 0x3E: return BitConverter.ToDouble(Take(8), 0);              // float
                    case 0x3D: return DateTimeValue(Take(8));                         // datetime
                    case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
                        {
                            Byte();   // max length
                            int len = Byte();
                            if (len == 0) return null;
                            byte[] v = Take(len);
                            if (type == 0x6D) return len == 4 ? (double)BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                            if (type == 0x6F) return len == 8 ? DateTimeValue(v) : (object)new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2));
                            if (type == 0x24) return new Guid(v).ToString();
                            if (type == 0x6E) return len == 4 ? BitConverter.ToInt32(v, 0) / 10000.0 : ((long)BitConverter.ToInt32(v, 0) << 32 | BitConverter.ToUInt32(v, 4)) / 10000.0;
                            long n = 0;
                            for (int i = len - 1; i >= 0; i--) n = (n << 8) | v[i];
                            if (len > 1 && len < 8) { int shift = 64 - 8 * len; n = (n << shift) >> shift; }
                            return n;
                        }
                    case 0x6A: case 0x6C:   // decimal / numeric
                        {
                            Byte(); Byte(); int scale = Byte();
                            int len = Byte();
                            if (len == 0) return null;
                            int sign = Byte();
                            byte[] m = Take(len - 1);
                            decimal d = 0;
                            for (int i = m.Length - 1; i >= 0; i--) d = d * 256 + m[i];
                            for (int i = 0; i < scale; i++) d /= 10;
                            return (double)(sign == 1 ? d : -d);
                        }
                    case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                        {
                            int max = UShort();
                            bool text = type != 0xA5 && type != 0xAD;
                            if (text) Take(5);   // collation
                            byte[] v;
                            if (max == 0xFFFF) v = Plp();
                            else { int len = UShort(); v = len == 0xFFFF ? null : Take(len); }
                            return Decode(type, v);
                        }
                    case 0x63: case 0x23: case 0x22:   // ntext, text, image
                        {
                            Int();
                            if (type != 0x22) Take(5);
                            int len = Int();
                            return Decode(type, len < 0 ? null : Take(len));
                        }
                    default:
                        throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
                }
            }

            static object Decode(int type, byte[] v)
            {
                if (v == null) return null;
                if (type == 0xE7 || type == 0xEF || type == 0x63) return Encoding.Unicode.GetString(v);
                if (type == 0xA5 || type == 0xAD || type == 0x22) return v;
                return Encoding.GetEncoding(1252).GetString(v);
            }

            byte[] Plp()
            {
                ulong total = BitConverter.ToUInt64(Take(8), 0);
                if (total == ulong.MaxValue) return null;
                var ms = new MemoryStream();
                while (true)
                {
                    int chunk = Int();
                    if (chunk == 0) break;
                    ms.Write(b, pos, chunk); pos += chunk;
                }
                return ms.ToArray();
            }

            static DateTime DateTimeValue(byte[] v)
            {
                return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(BitConverter.ToUInt32(v, 4) / 0.3);
            }
        }
    }
}
