/*
 * Checks FunctionClass helpers that need no database: date text, number and phone parsing, text
 * shaping, time spans, colours, and DataTable sorting, filtering and numbering. Each test stands
 * alone on plain inputs. Bad input is expected to give 0, an empty string or false rather than an
 * exception.
 */
using System.Data;
using System.Drawing;
using Xunit;

public class HelperTests
{
    readonly FunctionClass fc = new FunctionClass();

    [Fact]
    public void DatesTurnDayMonthYearIntoMonthDayYear()
    {
        // Day/month/year text comes back as month/day/year, with the first two parts swapped.
        Assert.Equal("12/13/2026", fc.DateToMDY("13/12/2026"));
        // Empty parts give an empty string.
        Assert.Equal("", fc.DateToMDY("//"));
        Assert.Equal("12/13/2026", fc.ConvertMdy("13/12/2026"));
        Assert.Equal("", fc.ConvertMdy(""));
        // The time part is dropped, and a two-digit year is refused with an empty string.
        Assert.Equal("12/13/2026", fc.DateToMDYDate("13/12/2026 08:30 AM"));
        Assert.Equal("", fc.DateToMDYDate("1/1/26"));
    }

    [Fact]
    public void IsDateAcceptsOnlyRealDayMonthYearDates()
    {
        Assert.True(fc.IsDate("13/12/2026 08:30 AM"));
        // A day that does not exist in its month is refused, as are dashes and blank text.
        Assert.False(fc.IsDate("31/02/2026"));
        Assert.False(fc.IsDate("13-12-2026"));
        Assert.False(fc.IsDate(" "));
    }

    [Fact]
    public void NumbersAreReadOnlyFromDigitsAndFallBackToZero()
    {
        Assert.True(fc.IsDecimal("-12.50"));
        Assert.False(fc.IsDecimal("12,5x"));
        Assert.Equal(-12.5m, fc.StringToDecimal("-12.5"));
        // Any text that is not a number gives 0, including an empty string and a lone minus sign.
        Assert.Equal(0m, fc.StringToDecimal("12a"));
        Assert.Equal(0m, fc.StringToDecimal(""));
        Assert.Equal(0m, fc.StringToDecimal("-"));
        // Outer spaces are trimmed, but a space inside the digits or a decimal point gives 0.
        Assert.Equal(42, fc.StringToInt(" 42 "));
        Assert.Equal(0, fc.StringToInt("4 2"));
        Assert.Equal(0, fc.StringToInt(""));
        Assert.Equal(0, fc.StringToInt("1.5"));
        // Hex digits may be lower case and need no prefix.
        Assert.Equal(255, fc.HexToInt("ff"));
    }

    [Fact]
    public void PhoneNumbersAreCheckedAndCleaned()
    {
        // A leading plus sign and outer spaces are allowed, but 17 digits is too long and a dash
        // is refused.
        Assert.True(fc.IsPhoneNo(" +919876543210 "));
        Assert.False(fc.IsPhoneNo("12345678901234567"));
        Assert.False(fc.IsPhoneNo("98765-43210"));
        Assert.False(fc.IsPhoneNo(""));
        // A mobile number has exactly ten digits, and one starting with 6 is refused.
        Assert.True(fc.IsMobileNo("9876543210"));
        Assert.False(fc.IsMobileNo("98765432101"));
        Assert.False(fc.IsMobileNo("6876543210"));
        // Spaces and dashes are removed; a plus sign followed by only two digits leaves nothing.
        Assert.Equal("9876543210", fc.StringToPhoneNo(" 98765-43210 "));
        Assert.Equal("", fc.StringToPhoneNo("+91"));
        Assert.Equal("", fc.StringToPhoneNo(" "));
    }

    [Fact]
    public void StringToBoolGivesOneOrZero()
    {
        Assert.Equal("1", fc.StringToBool("1"));
        // Only "1" or "true", in any case and with outer spaces, give "1"; anything else, even
        // "yes", gives "0".
        Assert.Equal("1", fc.StringToBool(" TRUE "));
        Assert.Equal("0", fc.StringToBool("False"));
        Assert.Equal("0", fc.StringToBool("yes"));
        Assert.Equal("0", fc.StringToBool(""));
    }

    [Fact]
    public void TextHelpers()
    {
        // A start at the end of the text gives an empty string, and a length running past the end
        // is cut short.
        Assert.Equal("", fc.SubString("abc", 3, 1));
        Assert.Equal("bc", fc.SubString("abc", 1, 5));
        Assert.Equal("b", fc.SubString("abc", 1, 1));
        // Numbers are padded with zeros to the width, and wider numbers are kept whole.
        Assert.Equal("007", fc.CharSlNo(7, 3));
        Assert.Equal("1234", fc.CharSlNo(1234, 3));
        // Outer spaces are trimmed, words are joined by single spaces, and each word gets one
        // capital letter with the rest in lower case.
        Assert.Equal("Hello Big World", fc.FirstLetterToUpper("  hELLO  big world"));
        Assert.Equal("bold and plain", fc.StripTags("<b>bold</b> and <i class='x'>plain</i>"));
        Assert.Equal("cba", fc.ReverseString("abc"));
        // Encryption reverses the text and maps each character c to 155 - c, so 'c' (99) becomes
        // 56, the digit '8'.
        Assert.Equal("" + (char)(155 - 'c') + (char)(155 - 'b') + (char)(155 - 'a'), fc.EncryptString("abc"));
        // The hash is written as upper-case hex byte pairs joined by dashes.
        Assert.Equal("C6-C0-96-87", fc.GetHash("secret"));
    }

    [Fact]
    public void SecondsAndHoursConvertBothWays()
    {
        Assert.Equal("00:00:00", fc.SecToHour(0));
        // 3725 seconds is 1 × 3600 + 2 × 60 + 5, and a negative count keeps its sign in front.
        Assert.Equal("01:02:05", fc.SecToHour(3725));
        Assert.Equal("-00:01:01", fc.SecToHour(-61));
        Assert.Equal(3725, fc.HourToSec("01:02:05"));
        Assert.Equal(0, fc.HourToSec("00:00:00"));
        // An empty string gives 0 seconds.
        Assert.Equal(0, fc.HourToSec(""));
    }

    [Fact]
    public void HexToColorReadsHashAndSixDigitsElseWhite()
    {
        // The test compares ToArgb because Color equality also checks whether a colour is a named
        // one.
        Assert.Equal(Color.FromArgb(0x12, 0xAB, 0xFF).ToArgb(), fc.HexToColor("#12abff").ToArgb());
        // Without the '#', the result is the named Color.White itself, which this equality check
        // requires.
        Assert.Equal(Color.White, fc.HexToColor("12abff"));
    }

    /// <summary>
    /// The three rows are in neither name order nor call order, so any sort shows in the result.
    /// </summary>
    static DataTable Agents()
    {
        var dt = new DataTable();
        dt.Columns.Add("Name");
        dt.Columns.Add("Calls", typeof(int));
        dt.Rows.Add("Cara", 5);
        dt.Rows.Add("Abel", 9);
        dt.Rows.Add("Bina", 1);
        return dt;
    }

    [Fact]
    public void TablesInMemorySortAndFilter()
    {
        var dt = Agents();
        // Sorting by Calls puts the row with 1 call first.
        Assert.Equal("Bina", fc.SortDataTable(dt, "Calls").Rows[0]["Name"]);
        var filtered = fc.FilterRecords(dt, "Calls > 2");
        Assert.Equal(2, filtered.Rows.Count);
        // FilterRecords returns a new table and leaves the source with all three rows.
        Assert.Equal(3, dt.Rows.Count);
        var sorted = fc.FilterRecords(dt, "Calls > 2", "Name");
        // The third argument sorts the filtered rows by name.
        Assert.Equal("Abel", sorted.Rows[0]["Name"]);
        Assert.Equal("Cara", sorted.Rows[1]["Name"]);
        // Column names match in any case.
        Assert.True(fc.IsColumnInTable(dt, "CALLS"));
        Assert.False(fc.IsColumnInTable(dt, "Campaign"));
    }

    [Fact]
    public void IdentityColumnsNumberTheRowsFirst()
    {
        // The number column is put first, and its values are strings.
        var dt = fc.addIdentityColumn(Agents());
        Assert.Equal("SrNo", dt.Columns[0].ColumnName);
        Assert.Equal(new object[] { "1", "2", "3" }, new[] { dt.Rows[0][0], dt.Rows[1][0], dt.Rows[2][0] });
        Assert.Equal("Row", fc.addIdentityColumn(Agents(), "Row").Columns[0].ColumnName);
        dt = fc.addIdentityColumn(Agents(), "No", 10, 5);
        // A seed of 10 and a step of 5 give 10, 15 and 20.
        Assert.Equal(new object[] { "10", "15", "20" }, new[] { dt.Rows[0][0], dt.Rows[1][0], dt.Rows[2][0] });
    }
}
