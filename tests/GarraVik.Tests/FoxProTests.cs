/*
 * Writes a small dBase table into a fresh temporary folder and reads it back with
 * FunctionClass.GetData(folder, sql), which treats the folder as the database and each .dbf file
 * in it as a table. Dbf lays out the header, the field descriptors, the fixed-width records and
 * the end marker. The test then checks column names, typed values, table names in any case, column
 * choice and order, and the error texts for a missing table or column.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

public class FoxProTests
{
    // A dBase table file: fields (name, type, length, decimals), records given as their field texts, '*' first marks deleted.
    static byte[] Dbf(string[][] fields, string[] records)
    {
        // The deletion-flag byte comes first in each record; with the four fields here that is 1 +
        // 10 + 8 + 8 + 1 = 28.
        int recordLength = 1 + fields.Sum(f => int.Parse(f[2]));
        var dbf = new MemoryStream();
        var w = new BinaryWriter(dbf);
        w.Write(new byte[] { 0x03, 126, 12, 13 });
        w.Write(records.Length);
        // The header is 32 bytes, each field descriptor adds 32 more, and one terminator byte
        // follows: 33 + 32 × 4 = 161 here.
        w.Write((short)(33 + 32 * fields.Length));
        w.Write((short)recordLength);
        w.Write(new byte[20]);
        foreach (var f in fields) {
            // Each descriptor holds 11 name bytes, the type letter, 4 reserved bytes, the length,
            // the decimals and 14 reserved bytes, 32 in all.
            w.Write(Encoding.ASCII.GetBytes(f[0].PadRight(11, '\0')));
            w.Write((byte)f[1][0]);
            w.Write(new byte[4]);
            w.Write(new[] { byte.Parse(f[2]), byte.Parse(f[3]) });
            w.Write(new byte[14]);
        }
        w.Write((byte)0x0D);
        // Every record is padded with spaces to the full record length, so records sit at fixed
        // offsets.
        foreach (var r in records) w.Write(Encoding.ASCII.GetBytes(r.PadRight(recordLength)));
        w.Write((byte)0x1A);
        return dbf.ToArray();
    }

    [Fact]
    public void GetDataReadsAFoxProTableThroughTheOdbcDriver()
    {
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, "callers.dbf"), Dbf(
            new[] { new[] { "NAME", "C", "10", "0" }, new[] { "AMOUNT", "N", "8", "2" }, new[] { "JOINED", "D", "8", "0" }, new[] { "ACTIVE", "L", "1", "0" } },
            new[] { " Asha         12.5020261213T", "*Ravi         -3.00        F" }));
        var fc = new FunctionClass();

        var all = fc.GetData(folder, "SELECT * FROM callers");
        Assert.Equal(new[] { "NAME", "AMOUNT", "JOINED", "ACTIVE" }, all.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // Character fields keep their trailing spaces up to their length of 10, N fields come back
        // as decimal, D fields as DateTime and L fields as bool.
        Assert.Equal(new object[] { "Asha      ", 12.5m, new DateTime(2026, 12, 13), true }, all.Rows[0].ItemArray);
        // The second record carries the '*' deletion mark yet is still returned, and its blank
        // date field reads as DBNull.
        Assert.Equal(new object[] { "Ravi      ", -3m, DBNull.Value, false }, all.Rows[1].ItemArray);

        var some = fc.GetData(folder, "select active, name from CALLERS");
        Assert.Equal(new object[] { true, "Asha      " }, some.Rows[0].ItemArray);
        Assert.Equal(2, some.Rows.Count);

        Assert.Contains("nowhere.dbf", Assert.ThrowsAny<Exception>(() => fc.GetData(folder, "SELECT * FROM nowhere")).Message);
        Assert.Contains("phone", Assert.ThrowsAny<Exception>(() => fc.GetData(folder, "SELECT phone FROM callers")).Message);
    }
}
