// Stand-in for SQL Server, not the real server: a small listener on 127.0.0.1 that speaks the part
// of the TDS protocol System.Data.SqlClient uses for the BLL's calls (PRELOGIN without encryption,
// LOGIN7 accepting any login, SQL batches, sp_executesql) and runs each statement on SQLite through
// Microsoft.Data.Sqlite. No transactions, timeouts, encryption or other T-SQL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    public static class TdsServer
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        // dotnet run --project stubs/SqlServer -- PORT DATABASE-FILE SCHEMA-FILE
        public static void Main(string[] args)
        {
            TcpListener listener = Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("SQL Server stand-in listening on " + listener.LocalEndpoint);
            Thread.Sleep(Timeout.Infinite);
        }

        // Opens the SQLite database file, creating it with the schema file when it is missing, and
        // serves 127.0.0.1:port (0 takes a free port) on background threads.
        public static TcpListener Start(int port, string databaseFile, string schemaFile)
        {
            string connectionString = new SqliteConnectionStringBuilder { DataSource = databaseFile }.ToString();
            if (!File.Exists(databaseFile))
            {
                using (var db = new SqliteConnection(connectionString))
                {
                    db.Open();
                    Execute(db, File.ReadAllText(schemaFile), new List<SqliteParameter>(), new BinaryWriter(new MemoryStream()));
                }
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client, connectionString)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Serve(TcpClient client, string connectionString)
        {
            try
            {
                using (client)
                using (var db = new SqliteConnection(connectionString))
                {
                    db.Open();
                    NetworkStream stream = client.GetStream();
                    for (byte[] request; (request = Read(stream, out byte type)) != null;)
                    {
                        var reply = new MemoryStream();
                        var w = new BinaryWriter(reply);
                        // Every PRELOGIN gets this one fixed reply, with only an ENCRYPTION option
                        // and no version, whatever the client offers; SQL Server answers with its
                        // own version and encryption setting.
                        if (type == 0x12) w.Write(new byte[] { 0x01, 0, 6, 0, 1, 0xFF, 0x02 }); // PRELOGIN: ENCRYPTION = not supported
                        else if (type == 0x10) Login(w);
                        else if (type != 0x01 && type != 0x03) continue;
                        else
                        {
                            try { Request(db, type == 0x03, request, w); }
                            catch (Exception e) { reply.SetLength(0); Error(w, e.Message); }
                        }
                        Send(stream, reply.ToArray());
                    }
                }
            }
            catch (IOException) { } // the client went away
        }

        // One message: packets of an 8-byte header and data, up to the one whose status has bit 0x01.
        static byte[] Read(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (stream.ReadAtLeast(header, 8, false) < 8) { type = 0; return null; }
                var data = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(data);
                message.Write(data);
            } while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        static void Send(Stream stream, byte[] reply)
        {
            for (int at = 0; ; at += 7992) // packets of at most 8000 bytes, the packet size the client asks for
            {
                int n = Math.Min(7992, reply.Length - at);
                bool last = at + n == reply.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 0x01 : 0x00), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0 });
                stream.Write(reply, at, n);
                if (last) return;
            }
        }

        /// <summary>
        /// Accepts every login without looking at the user, password or database it names; SQL
        /// Server rejects a bad login with an error and ends the session.
        /// </summary>
        static void Login(BinaryWriter w)
        {
            w.Write(new byte[] { 0xE3, 8, 0, 7, 5 }); // ENVCHANGE: SQL collation
            w.Write(Collation);
            w.Write((byte)0);
            byte[] name = Encoding.Unicode.GetBytes("stand-in");
            w.Write((byte)0xAD); // LOGINACK: TDS 7.4
            w.Write((short)(10 + name.Length));
            w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
            w.Write(name);
            w.Write(new byte[] { 1, 0, 0, 0 });
            Done(w, 0, 0, 0);
        }

        static void Request(SqliteConnection db, bool rpc, byte[] request, BinaryWriter w)
        {
            var r = new BinaryReader(new MemoryStream(request), Encoding.Unicode);
            r.ReadBytes(r.ReadInt32() - 4); // ALL_HEADERS
            var parameters = new List<SqliteParameter>();
            if (!rpc)
            {
                Execute(db, Encoding.Unicode.GetString(r.ReadBytes(request.Length)), parameters, w);
                return;
            }
            // Whatever procedure the RPC names, it is run as sp_executesql: the first parameter is
            // taken as the statement text.
            r.ReadBytes(6); // 0xFFFF, procedure 10 (sp_executesql), option flags
            string sql = (string)Parameter(r, out _);
            Parameter(r, out _); // the declarations: each value brings its own name
            while (r.BaseStream.Position < request.Length)
            {
                object value = Parameter(r, out string name);
                parameters.Add(new SqliteParameter(name, value ?? DBNull.Value));
            }
            Execute(db, sql, parameters, w);
        }

        static object Parameter(BinaryReader r, out string name)
        {
            name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte(); // status
            byte type = r.ReadByte();
            if (type == 0x26) // INTN
            {
                r.ReadByte();
                return r.ReadByte() == 0 ? null : (object)r.ReadInt32();
            }
            if (type == 0x63) // NTEXT
            {
                r.ReadBytes(9);
                return Encoding.Unicode.GetString(r.ReadBytes(r.ReadInt32()));
            }
            if (type != 0xE7) throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
            ushort max = r.ReadUInt16(); // NVARCHAR
            r.ReadBytes(5);
            if (max != 0xFFFF)
            {
                ushort length = r.ReadUInt16();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            if (r.ReadInt64() == -1) return null; // NVARCHAR(MAX), sent in chunks
            var text = new MemoryStream();
            for (int length; (length = r.ReadInt32()) != 0;) text.Write(r.ReadBytes(length));
            return Encoding.Unicode.GetString(text.ToArray());
        }

        // Runs T-SQL on SQLite, rewriting the two forms SQLite lacks, and writes each result set as
        // column metadata and rows, then a DONE with the rows affected.
        static void Execute(SqliteConnection db, string sql, List<SqliteParameter> parameters, BinaryWriter w)
        {
            sql = Regex.Replace(sql, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)\s+primary\s+key\b", "integer primary key", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^(\s*delete)\s+(?!from\b)", "$1 from ", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            using var command = new SqliteCommand(sql, db);
            command.Parameters.AddRange(parameters);
            using SqliteDataReader reader = command.ExecuteReader();
            bool results = false;
            do
            {
                if (reader.FieldCount == 0) continue;
                results = true;
                var isInt = new bool[reader.FieldCount];
                w.Write((byte)0x81); // COLMETADATA
                w.Write((short)reader.FieldCount);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Only two column types are ever reported, INTN(4) or NVARCHAR(MAX), chosen
                    // from SQLite's type name, where SQL Server reports each column's declared
                    // type.
                    isInt[i] = reader.GetDataTypeName(i).StartsWith("int", StringComparison.OrdinalIgnoreCase);
                    w.Write(0);
                    w.Write((short)1); // nullable
                    if (isInt[i]) w.Write(new byte[] { 0x26, 4 }); // INTN(4)
                    else { w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); } // NVARCHAR(MAX)
                    w.Write((byte)reader.GetName(i).Length);
                    w.Write(Encoding.Unicode.GetBytes(reader.GetName(i)));
                }
                long rows = 0;
                for (; reader.Read(); rows++)
                {
                    w.Write((byte)0xD1); // ROW
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        if (isInt[i] && reader.IsDBNull(i)) w.Write((byte)0);
                        else if (isInt[i]) { w.Write((byte)4); w.Write(reader.GetInt32(i)); }
                        else if (reader.IsDBNull(i)) w.Write(-1L);
                        else
                        {
                            byte[] text = Encoding.Unicode.GetBytes(reader.GetString(i));
                            w.Write((long)text.Length);
                            if (text.Length > 0) { w.Write(text.Length); w.Write(text); }
                            w.Write(0);
                        }
                    }
                }
                Done(w, 0x11, rows, 0xC1); // COUNT, MORE; SELECT
            } while (reader.NextResult());
            bool counted = !results && Regex.IsMatch(sql, @"^\s*(insert|update|delete)\b", RegexOptions.IgnoreCase);
            Done(w, counted ? 0x10 : 0, counted ? reader.RecordsAffected : 0, 0);
        }

        static void Done(BinaryWriter w, int status, long count, int command)
        {
            w.Write((byte)0xFD);
            w.Write((short)status);
            w.Write((short)command);
            w.Write(count);
        }

        static void Error(BinaryWriter w, string message)
        {
            w.Write((byte)0xAA);
            w.Write((short)(14 + message.Length * 2));
            // Every failure is reported as error 50000, class 16, with SQLite's message, unlike
            // SQL Server, which gives each error its own number and severity.
            w.Write(50000); // number, as for a user-defined error
            w.Write(new byte[] { 1, 16 }); // state, class
            w.Write((short)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write(new byte[] { 0, 0, 1, 0, 0, 0 }); // no server or procedure name, line 1
            Done(w, 0x02, 0, 0);
        }
    }
}
