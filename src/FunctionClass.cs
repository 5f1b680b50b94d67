/*
 * Runs SQL Server queries built from strings, and also reads DBF files over ODBC, converts text,
 * dates and numbers, maintains tables, columns, indexes and procedures, sends mail and SMS with
 * logging, derives a hardware fingerprint and binds WinForms lists. The SQL Server helpers call
 * OpenConnection, which replaces the shared con field with a new connection from the "webcrm"
 * connection string. Most of them close that connection again in a finally block; ExecuteReader
 * instead leaves the closing to its reader. ExecuteCommand, ExecuteScalar and ExecuteScalarString
 * retry deadlocked statements, and the schema checks, log writers and lookups are built on top of
 * them. Because con and command are instance fields, one instance should run one call at a time.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Net.Mail;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;

public class FunctionClass
{
    public static bool flag = false;
    public static bool mflag = false;
    private static int UniqueQueryId = 0;
    //*********************For Storing our SQL Database Connection
    public SqlConnection con;
    public OdbcConnection odbcCon;
    /// <summary>
    /// Shared by the SQL helpers and replaced on each call, so a later call on the same instance
    /// disposes or overwrites what an earlier one left here.
    /// </summary>
    private SqlCommand command;
    public static string userName = "";
    /// <summary>
    /// Cache for FingerPrint; static, so every instance shares one value, and an empty result is
    /// not treated as cached.
    /// </summary>
    private static string fingerPrint = string.Empty;

    /// <summary>
    /// Static holder behind LastException, shared by all instances and threads with no locking.
    /// </summary>
    private static Exception _LastException;

    public static Exception LastException
    {
        get
        {
            return _LastException;
        }
        set
        {
            // Skips the store when the same exception object is assigned again; Exception does not
            // overload !=, so this is a reference comparison.
            if (value != _LastException)
            {
                _LastException = value;
            }
        }
    }
    //*****************For Opening SQL Server Connection
    public void OpenConnection()
    {
        try
        {
            // Builds a new SqlConnection from the "webcrm" configuration entry and overwrites con
            // on every call. A missing entry surfaces as a NullReferenceException, which the
            // second catch wraps as "Application Error". SQL failures while opening are wrapped as
            // "Database Error", with the original kept as InnerException.
            con = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["webcrm"].ConnectionString);
			con.Open();
        }
        catch (SqlException se1)
        {
            throw new Exception("Database Error: " + se1.Message, se1);
        }
        catch (Exception ex1)
        {
            throw new Exception("Application Error: " + ex1.Message, ex1);
        }
    }
	
    //************For Clossing the Sql Database Connection
    public void CloseConnection()
    {
        // Acts only when a connection exists and is not already closed, so calling it twice or
        // before OpenConnection does nothing.
        if (con != null && con.State != ConnectionState.Closed)
        {
            con.Close();
            con.Dispose();
        }
    }
   
    //************For Extracting data from database and returning it into a DataTable format
    public DataTable GetData(string sqlString)
    {
        // Opened before the try, so a failure to open propagates as OpenConnection's wrapped
        // exception and the finally below does not run.
        OpenConnection();

        SqlDataAdapter adep = new SqlDataAdapter(sqlString, con);
        DataTable temp = new DataTable();

        try
        {
            adep.Fill(temp);
        }
        catch (SqlException se)
        {
            // The SQL error number is joined to the message with no separator, e.g. number 50000
            // and message "X" give "Database Error: 50000X".
            throw new Exception("Database Error: " + se.Number + se.Message, se);
        }
        catch (Exception ex)
        {
            throw new Exception("Application Error: " + ex.Message, ex);
        }
        finally
        {
            adep.Dispose();
            CloseConnection();
        }
        return temp;
    }

    public DataTable GetData(string dbfPath, string sqlString)
    {
        // dbfPath goes unescaped into SourceDB of the Visual FoxPro driver string, so it must not
        // contain a semicolon; errors here are not wrapped the way the SQL Server helpers wrap
        // theirs.
        odbcCon = new OdbcConnection("Driver={Microsoft Visual FoxPro Driver};" +
                                        "SourceType=DBF;" +
                                        "SourceDB=" + dbfPath + ";" +
                                        "Exclusive=No; Collate=Machine;NULL=NO;DELETED=NO;BACKGROUNDFETCH=NO;");

        OdbcCommand odbcCmd = new OdbcCommand(sqlString, odbcCon);
        DataTable dbt = new DataTable();

        odbcCon.Open();
        try
        {
            // Load drains the reader completely before the finally closes the connection, so the
            // returned table stays usable afterwards.
            dbt.Load(odbcCmd.ExecuteReader());
        }
        finally
        {
            odbcCon.Close();
        }

        return dbt;
    }

    //************For Extracting Schema from table of SQL Database
    public DataTable GetSchema(string tableName)
    {
        OpenConnection();

        // "WHERE 1 = 2" is never true, so Fill returns no rows but still creates the table's
        // columns with their types, giving an empty table that mirrors the schema; tableName is
        // inserted as-is and may carry a schema prefix or brackets.
        SqlDataAdapter adep = new SqlDataAdapter("SELECT * FROM " + tableName + " WHERE 1 = 2 ", con);
        DataTable temp = new DataTable();

        try
        {
            adep.Fill(temp);
        }
        catch (SqlException se)
        {
            throw new Exception("Database Error: " + se.Number + se.Message, se);
        }
        catch (Exception ex)
        {
            throw new Exception("Application Error: " + ex.Message, ex);
        }
        finally
        {
            adep.Dispose();
            CloseConnection();
        }
        return temp;
    }



    /// <summary>
    /// Returns ExecuteNonQuery's count of affected rows, which is -1 for statements that report no
    /// count. Each attempt opens a new connection and the finally closes it again, so a retry
    /// starts on a fresh connection.
    /// </summary>
    public int ExecuteCommand(string sqlString)
    {
        bool isSuccess = false;
        int rtn_rec_affected = -1;
        System.Random random = new System.Random();

        while (!isSuccess)
        {
            try
            {
                OpenConnection();
                command = new SqlCommand(sqlString, con);
                rtn_rec_affected = command.ExecuteNonQuery();
                isSuccess = true;
            }
            catch (SqlException sqlexc)
            {
                // 1205 is SQL Server's deadlock-victim error. The loop waits a random 1000 to 4999
                // ms (Next excludes its upper bound) and resubmits the whole sqlString, as long as
                // that error recurs. Any other SqlException ends the loop by throwing, with the
                // SQL text appended.
                if (sqlexc.Number == 1205)
                {
                    System.Threading.Thread.Sleep(random.Next(1000, 5000));
                }
                else
                {
                    throw new Exception("Database Error : " + sqlexc.Message + " in " + sqlString, sqlexc);
                }
            }
            catch (Exception ex)
            {
                // Non-SQL failures are not retried. This includes a connection that cannot be
                // opened, because OpenConnection rethrows those as plain Exception.
                throw new Exception("Application Error : " + ex.Message + " in " + sqlString, ex);
            }
            finally
            {
                // Runs after every attempt, successful or not, so the command field is disposed
                // before the next retry replaces it.
                if (command != null)
                {
                    command.Dispose();
                }
                CloseConnection();
            }
        }
        return rtn_rec_affected;
    }

    //************For Extracting data from database and returning it into a INT format
    public int ExecuteScalar(string sqlString)
    {
        bool isSuccess = false;
        int returnInt = -1;
        System.Random random = new System.Random();

        while (!isSuccess)
        {
            try
            {
                OpenConnection();

                command = new SqlCommand(sqlString, con);
                returnInt = Convert.ToInt32(command.ExecuteScalar());
                isSuccess = true;
            }
            catch (SqlException sqlexc)
            {
                // Same deadlock retry as ExecuteCommand, with the SQL text appended to other
                // errors.
                if (sqlexc.Number == 1205)
                {
                    System.Threading.Thread.Sleep(random.Next(1000, 5000));
                }
                else
                {
                    throw new Exception("Database Error: " + sqlexc.Message + " " + sqlString, sqlexc);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Application Error: " + ex.Message, ex);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
                CloseConnection();
            }
        }
        return returnInt;
    }


    //********************************For ExecuteScalarString******************
    public string ExecuteScalarString(string sqlString)
    {
        bool isSuccess = false;
        string returnString = null;
        System.Random random = new System.Random();

        while (!isSuccess)
        {
            try
            {
                OpenConnection();
                command = new SqlCommand(sqlString, con);
                returnString = Convert.ToString(command.ExecuteScalar());

                isSuccess = true;
            }
            catch (SqlException sqlexc)
            {
                if (sqlexc.Number == 1205)
                {
                    System.Threading.Thread.Sleep(random.Next(1000, 5000));
                }
                else
                {
                    throw new Exception("Database Error: " + sqlexc.Message, sqlexc);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Application Error: " + ex.Message, ex);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
                CloseConnection();
            }
        }
        return returnString;
    }


    /// <summary>
    /// Hands back a live reader. CommandBehavior.CloseConnection ties the connection's lifetime to
    /// the reader, so the caller must close or dispose the reader to release it. The next call on
    /// this instance replaces con and command.
    /// </summary>
    public SqlDataReader ExecuteReader(string sqlString)
    {
        OpenConnection();
        command = new SqlCommand(sqlString, con);
        return command.ExecuteReader(CommandBehavior.CloseConnection);
    }

    public string DateToMDY(string dt)
    {
//---- this function converts dd/mm/yyyy to mm/dd/yyyy
        string[] ret = dt.Split('/');

        // Turning slashes into spaces and trimming catches input made only of slashes and spaces,
        // which returns "". Otherwise the first two parts swap: "25/12/2011" becomes "12/25/2011".
        // Input with fewer than two slashes makes ret[1] or ret[2] throw.
        string dt1 = dt.Replace('/' , ' ');
        if (dt1.Trim() == "")
        {
            return "";
        }
        else
        {
            return ret[1] + "/" + ret[0] + "/" + ret[2];
        }
    }

    public string ConvertMdy(String dmy)
    {
        // Only the exact empty string is returned unchanged; anything else needs two slashes, e.g.
        // "05/03/2012" gives "03/05/2012".
        if (dmy == "")
            return dmy;

        string[] ret;
        string str;
        ret = dmy.Split('/');

        str = ret[1] + "/" + ret[0] + "/" + ret[2];
        return str;
    }
 

    public string DateToMDYDate(string dt)
    {
        //---- this function converts dd/mm/yyyy to mm/dd/yyyy

        if (dt.Length < 8)
        {
            return "";
        }
        else//---- if date is in dd/mm/yyyy hh:mm aa format convert this to mm/dd/yyyy format
        {
            // Cuts at the first space, so "02/01/2011 08:30 AM" becomes "02/01/2011" and then
            // "01/02/2011"; a space at index 0 is not cut.
            if (dt.IndexOf(' ') > 0)
            {
                dt = dt.Substring(0, dt.IndexOf(' '));
            }
            string[] ret = dt.Split('/');

            return ret[1] + "/" + ret[0] + "/" + ret[2];
        }
    }

    public bool IsDate(string sDate)
    {
        if (sDate.Trim() == "") return false;

        //--- for date such as '02/01/2011 08:30 AM', remove time part
        if (sDate.IndexOf(' ') > 0) sDate = sDate.Substring(0, sDate.IndexOf(' '));

        string[] strDate = sDate.Split('/');
        // Requires exactly three slash-separated parts, so "01/2011" and "1/2/3/4" are rejected
        // before any parsing.
        if (strDate.GetLength(0) != 3) return false;

        bool flag = true;
        try
        {
            // Parts are read as day/month/year through StringToInt, which yields 0 for non-numeric
            // text. A day, month or year of 0 makes the DateTime constructor throw, so
            // "31/02/2011" and "ab/01/2011" both return false, while "01/01/11" builds year 11 and
            // passes.
            new DateTime(StringToInt(strDate[2]), StringToInt(strDate[1]), StringToInt(strDate[0]));
        }
        catch
        {
            flag = false;
        }
        return flag;
    }

    /// <summary>
    /// nEndPos is a length, not an end index: the result is up to nEndPos characters from
    /// nStartPos, clamped at the string's end. For "abcdef" with 4 and 5, 4 + 5 &gt; 6, so the
    /// result is "ef"; a start of 6 or more gives "". Negative arguments throw from Substring.
    /// </summary>
    public string SubString(string str, int nStartPos, int nEndPos)
    {
        if (nStartPos > str.Length - 1)
        {
            return "";
        }
        if (nStartPos + nEndPos > str.Length)
        {
            return str.Substring(nStartPos);
        }
        else
        {
            return str.Substring(nStartPos, nEndPos);
        }
    }

    public bool CheckTimeStamp(string tableName, int rowId)
    {

        // Counts rows whose time_stamp, converted to int, equals rowId; tableName is spliced in
        // unchanged.
        string sqlString = "Select Count(*) as cnt from " + tableName + " where Convert(int, time_stamp) = " + rowId;

        DataTable dt = GetData(sqlString);
        // Count(*) always yields exactly one row, so Rows[0] is present even when nothing matches.
        int result = Convert.ToInt32(dt.Rows[0][0].ToString());

        if (result == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool CheckExisting(string tableName, string condition, string addFlag, int rowId)
    {
        // condition is a raw SQL predicate supplied by the caller. With addFlag exactly "Edit"
        // (case-sensitive), the row whose converted time_stamp equals rowId is left out, so an
        // edited record is not counted as its own duplicate. Any other addFlag checks all rows.
        string sqlString = "Select Count(*) as cnt from " + tableName + " where " + condition;
        if (addFlag == "Edit")
        {
            sqlString += " and convert(int,time_stamp) <> " + rowId;
        }
        int iContinue = ExecuteScalar(sqlString);
        if (iContinue > 0)
        {
            return true;
        }
        return false;
    }

    public bool CheckExisting(SqlConnection sqlCon, string tableName, string condition, string addFlag, int rowId)
    {
        // Builds and runs the same count as the overload above and returns the same result.
        string sqlString = "Select Count(*) as cnt from " + tableName + " where " + condition;
        if (addFlag == "Edit")
        {
            sqlString += " and convert(int,time_stamp) <> " + rowId;
        }

        int iContinue = ExecuteScalar(sqlString);

        if (iContinue > 0)
        {
            return true;
        }
        return false;
    }

    public bool IsDecimal(string Value)
    {
        decimal decimalValue;
        bool flag;

        // TryParse uses the current culture and NumberStyles.Number, so in an en-US culture
        // "1,234.5", " 12 " and "-3" count as decimal, while "" and "1e3" do not.
        if (Decimal.TryParse(Value, out decimalValue))
        {
            flag = true;
        }
        else
        {
            flag = false;
        }

        return flag;
    }

    public bool IsPhoneNo(string Value)
    {
        // After trimming, accepts up to 16 characters made only of digits and '+', with '+'
        // allowed anywhere. "+911234567890" passes; spaces, dashes or brackets fail, and an empty
        // value is false.
        Value = Value.Trim();
        if (!string.IsNullOrEmpty(Value))
        {
            if (Value.Length > 16)//allow max of 16 digit for phone no
                return false;

            foreach (char character in Value)
            {

                if ((character < '0' || character > '9') && character != '+') //Only numeric values are acceptable
                {
                    return false;
                }
            }

            return true;
        }
        else
            return false;
    }

    public bool IsColumnInTable(DataTable dtPara, string columnName)
    {
        for (int index = 0; index < dtPara.Columns.Count; index++)
        {
            // Both sides are lowered before comparing, so "Name" matches "NAME".
            if (dtPara.Columns[index].ColumnName.ToLower() == columnName.ToLower())
                return true;
        }
        return false;
    }

    public decimal StringToDecimal(string Value)
    {
        // Unlike StringToInt, the value is not trimmed, so " 5" returns 0. Any character besides
        // digits, '.' and '-' also gives 0. Text that passes the check but fails to parse, such as
        // "1.2.3" or "--1", leaves TryParse's result at 0, and a null value throws while being
        // iterated.
        if (Value != "")
        {
            foreach (char character in Value)
            {

                if ((character < '0' || character > '9') && character != '.' && character != '-') //Only numeric values are acceptable
                {
                    return 0;
                }
            }
            decimal result;
            decimal.TryParse(Value, out result);
            return result;
        }
        else
        {
            return 0;
        }
    }

    public int StringToInt(string Value)
    {
        // Trims first. The character check admits '.', but int.TryParse rejects fractions, so
        // "12.5" returns 0 rather than 12; values outside the int range also give 0.
        Value = Value.Trim();
        if (Value != "")
        {
            foreach (char character in Value)
            {

                if ((character < '0' || character > '9') && character != '.' && character != '-') //Only numeric values are acceptable
                {
                    return 0;
                }
            }
            int result;
            int.TryParse(Value, out result);
            return result;
        }
        else
        {
            return 0;
        }
    }

    public string StringToPhoneNo(string Value)
    {
        // Removes dashes and keeps only values made entirely of digits. The decimal round trip
        // drops leading zeros, so "0123-456" becomes "123456". A '+' or an inner space returns "".
        Value = Value.Trim().Replace("-", "");
        if (Value != "")
        {
            foreach (char character in Value)
            {
                if ((character < '0' || character > '9')) //Only numeric values are acceptable
                {
                    return string.Empty;
                }
            }
            return Convert.ToDecimal(Value).ToString().Replace("-", "");
        }
        else
        {
            return string.Empty;
        }
    }

    public string StringToBool(string Value)
    {
        // Maps "1" or "true" in any case to "1"; everything else, including "", "0", "false" and
        // "yes", comes back as "0".
        Value = Value.Trim();
        if (Value != "")
        {
            if (Value == "0" || Value == "1")
                return Value;
            else
                if (Value.ToLower() == "true")
                    return "1";
                else
                    if (Value.ToLower() == "false")
                        return "0";
        }
        return "0";
    }

    public Color HexToColor(string hexString)
    {
        Color rtn_color;
        int r = 0;
        int g = 0;
        int b = 0;

        // Only the exact "#RRGGBB" form with seven characters is read, e.g. "#FF8000" gives red
        // 255, green 128, blue 0. "FF8000" or "#F80" fall back to white, and non-hex digits in the
        // right shape make HexToInt throw.
        if (hexString.StartsWith("#") && hexString.Length == 7)
        {
            r = HexToInt(hexString.Substring(1, 2));
            g = HexToInt(hexString.Substring(3, 2));
            b = HexToInt(hexString.Substring(5, 2));
            rtn_color = Color.FromArgb(r, g, b);
        }
        else
        {
            rtn_color = Color.White;
        }

        return rtn_color;
    }

    public int HexToInt(string intValue)
    {
        // Parses bare hex digits, so "FF" gives 255, while a "0x" or "#" prefix throws
        // FormatException.
        return int.Parse(intValue, System.Globalization.NumberStyles.AllowHexSpecifier);
    }

    public string CharSlNo(int value, int length)
    {
        // Left-pads with zeros up to length, and longer values are returned unchanged: (7, 3)
        // gives "007" and (1234, 2) gives "1234".
        string CSlNo = value.ToString();
        for (int i = CSlNo.Length; i < length; i++)
        {
            CSlNo = "0" + CSlNo;
        }
        return CSlNo;
    }

    public DataTable SortDataTable(DataTable dt, string field)
    {
        DataView dv = new DataView(dt);
        // field is a DataView sort expression such as "Name DESC, Id"; ToTable returns a new
        // sorted table and leaves dt in its original order.
        dv.Sort = field;
        return dv.ToTable();
    }

    /// <summary>
    /// This function can be used to generate new id with min 1 for the tables with non-identity columns
    /// </summary>
    /// <param name="tableName">table name where new id need to generate e.g. Department</param>
    /// <param name="fieldName">field name, on which column this Max Id need to generate e.g Dept_Id</param>
    /// <returns>new id with min value 1 if there is not records</returns>
    public int GenerateNewRecId(string tableName, string fieldName)
    {
        try
        {
            // MAX over an empty table returns one row holding DBNull, whose text is "", so the
            // first id is 1; a current maximum of 41 gives 42.
            DataTable dt = GetData("Select Max(" + fieldName + ") as MaxNo from " + tableName);
            if (dt.Rows[0][0].ToString() == "")
            {
                return 1;
            }
            else
            {
                return Convert.ToInt32(dt.Rows[0][0].ToString()) + 1;
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Error: " + ex.Message, ex);
        }
    }

    public DataTable FilterRecords(DataTable dtRecords, string filterCondition)
    {
        // Clone copies columns and constraints but no rows. ImportRow then copies each matching
        // row, with its values and row state, so dtRecords itself is left unchanged.
        // filterCondition uses DataTable expression syntax, such as "Qty > 0 AND Status = 'Open'".
        DataTable dtFilter = dtRecords.Clone();
        DataRow[] drSelected = dtRecords.Select(filterCondition);

        foreach (DataRow dr in drSelected)
        {
            dtFilter.ImportRow(dr);
        }

        return dtFilter;
    }

    public DataTable FilterRecords(DataTable dtRecords, string filterCondition, string sortExpression)
    {
        DataTable dtFilter = dtRecords.Clone();
        // Same as the overload above, with sortExpression ordering the selected rows before they
        // are imported.
        DataRow[] drSelected = dtRecords.Select(filterCondition, sortExpression);

        foreach (DataRow dr in drSelected)
        {
            dtFilter.ImportRow(dr);
        }

        return dtFilter;
    }

    public DataTable addIdentityColumn(DataTable dtPara, string columnName, int seed, int increment)
    {
        // Adding a column by name alone creates a string column, so the numbers are stored as
        // text. SetOrdinal(0) moves it first, which is why Rows[i][0] addresses it. Seed 1 with
        // increment 1 gives "1", "2", "3"; seed 10 with increment 5 gives 10, 15, 20. The passed
        // table is changed and returned, and an existing column of that name throws
        // DuplicateNameException.
        DataColumn dcPara = dtPara.Columns.Add(columnName);
        dcPara.SetOrdinal(0);

        for (int i = 0; i < dtPara.Rows.Count; i++)
        {
            dtPara.Rows[i][0] = seed + i * increment;
        }
        return dtPara;
    }

    public DataTable addIdentityColumn(DataTable dtPara)
    {
        return addIdentityColumn(dtPara, "SrNo", 1, 1);
    }

    public DataTable addIdentityColumn(DataTable dtPara, string columnName)
    {
        return addIdentityColumn(dtPara, columnName, 1, 1);
    }

    public void InsertSubRecords(string dbTableName, DataTable dtSubRecords, string condition, string primaryFieldName, string primaryValue)
    {

        // Each matching row becomes its own INSERT through ExecuteCommand, on its own connection
        // and without a shared transaction, so a failure stops the loop and keeps the rows already
        // inserted. A given primaryFieldName becomes the first column, and primaryValue the first
        // value of every row, spliced in unquoted, so a text key must already carry its quotes.
        string strInsert = "", strColumn = "", strValue = "", strColumnValue = "";
        string temp = string.Empty;

        dtSubRecords = FilterRecords(dtSubRecords, condition);

        if (primaryFieldName != "")
        {
            // With primaryFieldName "Order_Id" and table columns Item and Qty, the list becomes
            // "[Order_Id], [Item], [Qty]"; the DataTable's column names must match the database
            // columns.
            strColumn = "[" + primaryFieldName + "]";
        }

        for (int colLoopCnt = 0; colLoopCnt < dtSubRecords.Columns.Count; colLoopCnt++)
        {
            if (strColumn == "")
            {
                strColumn = "[" + dtSubRecords.Columns[colLoopCnt].ColumnName + "]";
            }
            else
            {
                strColumn += ", [" + dtSubRecords.Columns[colLoopCnt].ColumnName + "]";
            }
        }

        for (int rowLoopCnt = 0; rowLoopCnt < dtSubRecords.Rows.Count; rowLoopCnt++)
        {
            strValue = "";
            if (primaryValue != "")
            {
                strValue = primaryValue;
            }

            for (int colLoopCnt = 0; colLoopCnt < dtSubRecords.Columns.Count; colLoopCnt++)
            {
                // Each cell is turned into a SQL literal by its column type. Numeric types go in
                // raw, with "" (including DBNull) as 0. Strings are quoted with single quotes
                // doubled. Dates are written as 'MM/dd/yyyy', and other types are quoted or
                // written as NULL. For the row ("Pen", 3) with primaryValue "42" the statement is
                // insert into [T] ([Order_Id], [Item], [Qty]) Values (42,'Pen',3).
                temp = dtSubRecords.Rows[rowLoopCnt][colLoopCnt].ToString();
                switch (dtSubRecords.Columns[colLoopCnt].DataType.ToString().Trim())
                {

                    case "System.Int16":
                        if (temp == "")
                            strColumnValue = "0";
                        else
                            strColumnValue = temp;
                        break;

                    case "System.Int32":
                        if (temp == "")
                            strColumnValue = "0";
                        else
                            strColumnValue = temp;
                        break;

                    case "System.Int64":
                        if (temp == "")
                            strColumnValue = "0";
                        else
                            strColumnValue = temp;
                        break;

                    case "System.Decimal":
                        if (temp == "")
                            strColumnValue = "0";
                        else
                            strColumnValue = temp;
                        break;

                    case "System.String":
                        if (temp == "")
                            strColumnValue = "''";
                        else
                            strColumnValue = "'" + EscapeSql(temp) + "'";
                        break;

                    case "System.DateTime":
                        // An empty date is written unquoted as the string form of
                        // SqlDateTime.Null.
                        if (temp == "")
                            strColumnValue = System.Data.SqlTypes.SqlDateTime.Null.ToString();
                        else
                            strColumnValue = "'" + DateTime.Parse(temp).ToString("MM/dd/yyyy") + "'";
                        break;

                    default:
                        if (temp == "")
                            strColumnValue = "NULL";
                        else
                            strColumnValue = "'" + EscapeSql(temp) + "'";
                        break;
                }
                if (strValue == "")
                {
                    strValue = strColumnValue;
                }
                else
                {
                    strValue += "," + strColumnValue;
                }
            }

            strInsert = "insert into [" + dbTableName + "] (" + strColumn + ") Values (" + strValue + ")";

            ExecuteCommand(strInsert);
        }
    }

    public string EncryptString(string strString)
    {
        // Reverses the string and maps each character c to (char)(155 − c): "AB" reverses to "BA",
        // then 'B' (66) becomes 89 'Y' and 'A' (65) becomes 90 'Z', giving "YZ". Both steps undo
        // themselves, so running the method again on its output restores the input. Codes above
        // 155 wrap in the char cast and still round-trip.
        string reverseString = ReverseString(strString);
        string strPassword = "";

        foreach (char c in reverseString)
        {
            strPassword += (char)(155 - c);
        }
        return strPassword;
    }

    public string ReverseString(string strString) 
    {
        // Fills a new char array from the last character backwards; an empty string returns "".
        int iLength = strString.Length;
        char[] arrRev = new char[iLength];
        for (int i = 0; i < iLength; i++)
        {
            arrRev[i] = strString[iLength - 1 - i];
        }
        return new string(arrRev);
    }

    public bool IsTableExist(string tableName)
    {
        // Matches sys.tables by bare name across all schemas. tableName is quoted but not escaped,
        // so a qualified name such as "dbo.X" never matches.
        int iTableExist = ExecuteScalar("select count(name) from sys.Tables where name='" + tableName + "'");
        return (iTableExist > 0) ? true : false;
    }

    public static string FingerPrint()
    {
        // Computes the identifier once per process through getId and keeps it in the static cache;
        // an empty result is not kept, so the lookups run again on the next call.
        if (string.IsNullOrEmpty(fingerPrint))
        {
            fingerPrint = getId();
        }
        return fingerPrint;
    }
    /// <summary>
    /// Walks the WMI instances of wmiClass and returns wmiProperty of the first instance whose
    /// wmiMustBeTrue property reads "True". A property that fails to read is skipped and the search
    /// moves on, and "" means no instance qualified.
    /// </summary>
    private static string identifier(string wmiClass, string wmiProperty, string wmiMustBeTrue)
    {
        string result = "";
        System.Management.ManagementClass mc = new System.Management.ManagementClass(wmiClass);
        System.Management.ManagementObjectCollection moc = mc.GetInstances();
        foreach (System.Management.ManagementObject mo in moc)
        {
            if (mo[wmiMustBeTrue].ToString() == "True")
            {
                //Only get the first one
                if (result == "")
                {
                    try
                    {
                        result = mo[wmiProperty].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Returns wmiProperty of the first instance of wmiClass whose value can be read as text; a
    /// null value throws inside the try and is passed over, and "" means none had it.
    /// </summary>
    private static string identifier(string wmiClass, string wmiProperty)
    {
        string result = "";
        System.Management.ManagementClass mc = new System.Management.ManagementClass(wmiClass);
        System.Management.ManagementObjectCollection moc = mc.GetInstances();
        foreach (System.Management.ManagementObject mo in moc)
        {
            //Only get the first one
            if (result == "")
            {
                try
                {
                    result = mo[wmiProperty].ToString();
                    break;
                }
                catch
                {
                }
            }
        }
        return result;
    }
    private static string getId()
    {
        // Tries sources in a fixed order and stops at the first non-empty one: processor UniqueId,
        // then ProcessorId, then BIOS serial plus version, then baseboard model, name and serial,
        // and finally the disk drive signature. Reordering them changes the fingerprint returned
        // on machines that expose several of these.
        string id = identifier("Win32_Processor", "UniqueId");
        if (id == "")
        {
            id = identifier("Win32_Processor", "ProcessorId");
            if (id == "")
            {
                id = identifier("Win32_BIOS", "SerialNumber") + identifier("Win32_BIOS", "Version");
                if (id == "")
                {
                    id = identifier("Win32_BaseBoard", "Model") + identifier("Win32_BaseBoard", "Name") + identifier("Win32_BaseBoard", "SerialNumber");
                    if (id == "")
                    {
                        id = identifier("Win32_DiskDrive", "Signature");
                    }
                }
            }
        }
        return id;
    }

    public string GetHash(string s)
    {
        // ASCIIEncoding turns characters outside ASCII into '?' before hashing. The 16-byte MD5
        // digest is then folded by convertString into 11 characters shaped like "XX-XX-XX-XX".
        MD5 md5 = new MD5CryptoServiceProvider();
        ASCIIEncoding encoding = new ASCIIEncoding();
        byte[] bytes = encoding.GetBytes(s);
        return convertString(md5.ComputeHash(bytes));
    }

    /// <summary>
    /// Takes bytes in pairs and keeps the low four bits of their sum as one hex digit: 0x12 + 0x35
    /// = 0x47 gives "7", 0x0F + 0x01 = 0x10 gives "0", and a sum ending in 0xC gives "C" (65 is
    /// 'A'). A dash follows every second digit except at the end. The array length must be even,
    /// which a 16-byte digest is.
    /// </summary>
    private static string convertString(byte[] bt)
    {
        string s = string.Empty;
        for (int i = 0; i < bt.Length; i += 2)
        {
            byte b1 = bt[i];
            byte b2 = bt[i + 1];
            int Value = b1 + b2;
            Value &= 0xf;
            if (Value > 9)
            {
                s += ((char)(Value - 10 + 65)).ToString();
            }
            else
            {
                s += Value.ToString();
            }
            if (i + 2 != bt.Length && (i + 2) % 4 == 0)
            {
                s += "-";
            }
        }
        return s;
    }

    private static string EscapeSql(string value)
    {
        // Doubles single quotes so a value fits inside a '...' SQL literal, e.g. it's becomes
        // it''s; null stays null.
        return value == null ? null : value.Replace("'", "''");
    }

    public void CreateTable(string tableName, string columns)
    {
        // columns is the raw definition list, e.g. "Id int, Name varchar(50)"; nothing runs if a
        // table with that bare name exists in any schema.
        if (!IsTableExist(tableName))
        {
            ExecuteCommand("Create Table " + tableName + "(" + columns + ")");
        }
    }

    public void DropTable(string tableName)
    {
        // The existence check and the DROP run as two separate commands, each on its own
        // connection.
        if (IsTableExist(tableName))
        {
            ExecuteCommand("DROP TABLE " + tableName);
        }
    }

    public void RenameTable(string tableName, string newTableName)
    {
        if (IsTableExist(tableName))
        {
            // sp_rename with 'OBJECT' renames the table; newTableName is quoted but not escaped.
            ExecuteCommand("SP_RENAME '" + tableName + "','" + newTableName + "','OBJECT'");
        }
    }

    public bool IsColumnExist(string tableName, string columnName)
    {
        // OBJECT_ID resolves tableName, with or without a schema prefix; an unknown table gives
        // NULL, matching no column, so the result is false.
        return (ExecuteScalar("SELECT Count(NAME) FROM Sys.Columns WHERE NAME = '" + columnName + "' AND Object_Id = OBJECT_ID(N'" + tableName + "')") > 0) ? true : false;
    }

    public void AddColumn(string tableName, string columnName, string datatype)
    {
        if (!IsColumnExist(tableName, columnName))
        {
            // datatype is the full column definition, such as "int NOT NULL DEFAULT 0"; an
            // existing column is left untouched.
            ExecuteCommand("ALTER TABLE " + tableName + " ADD " + columnName + " " + datatype);
        }
    }

    public void AddColumn(string tableName, string columnName, string dataType, string value)
    {
        if (!IsColumnExist(tableName, columnName))
        {
            ExecuteCommand("ALTER TABLE " + tableName + " ADD " + columnName + " " + dataType);
            // Fills every existing row with value as a quoted string, unless dataType is exactly
            // "datetime" or value is exactly "NULL"; otherwise the new column stays NULL. The fill
            // only follows a fresh ADD, so existing data is never overwritten.
            if (dataType != "datetime" && value!="NULL" && IsColumnExist(tableName, columnName))
            {
                ExecuteCommand("UPDATE " + tableName + " SET " + columnName + " = '" + EscapeSql(value) + "'");
            }
        }
    }

    public void AlterColumn(string tableName, string columnName, string datatype)
    {
        if (IsColumnExist(tableName, columnName))
        {
            // datatype is the complete new definition, such as "varchar(100) NULL"; a missing
            // column is skipped.
            ExecuteCommand("ALTER TABLE " + tableName + " ALTER COLUMN " + columnName + " " + datatype);
        }
    }

    public void DropColumn(string tableName, string columnName)
    {
        if (IsColumnExist(tableName, columnName))
        {
            ExecuteCommand("ALTER TABLE " + tableName + " DROP COLUMN " + columnName);
        }
    }

    public void RenameColumn(string tableName, string oldColumnName, string newColumnName)
    {
        if (IsColumnExist(tableName, oldColumnName))
        {
            // sp_rename takes 'table.column' for the old name and the bare new name, with 'COLUMN'
            // as the object type.
            ExecuteCommand("SP_RENAME '" + tableName + "." + oldColumnName + "','" + newColumnName + "','COLUMN'");
        }
    }

    public bool IsIndexExist(string tableName, string indexName)
    {
        return (ExecuteScalar("SELECT Count(NAME) FROM Sys.Indexes WHERE NAME = '" + indexName + "' AND Object_Id = OBJECT_ID(N'" + tableName + "')") > 0) ? true : false;
    }

    public void CreateIndex(string indexName, string tableName, string columns)
    {
        // Recreates rather than skips: an index of the same name is dropped first, so a successful
        // call ends with a fresh non-unique index on columns, e.g. "Phone_No, Pid".
        if (IsIndexExist(tableName, indexName))
        {
            DropIndex(indexName, tableName);
        }
        ExecuteCommand("CREATE INDEX " + indexName + " ON " + tableName + " (" + columns + ")");
    }

    public void DropIndex(string indexName, string tableName)
    {
        if (IsIndexExist(tableName, indexName))
        {
            // Uses the table.index form that DROP INDEX accepts.
            ExecuteCommand("DROP INDEX " + tableName + "." + indexName);
        }
    }

    public void ReIndex(string indexName, string tableName)
    {
        // A null or empty indexName rebuilds every index on the table; otherwise only the named
        // one is rebuilt.
        if (string.IsNullOrEmpty(indexName))
        {
            ExecuteCommand("ALTER INDEX ALL ON " + tableName + " REBUILD ");
        }
        else
        {
            ExecuteCommand("ALTER INDEX " + indexName + " ON " + tableName + " REBUILD ");
        }
    }

    public void ReIndex(string tableName)
    {
        ReIndex(null, tableName);
    }

    public bool IsProcedureExist(string procedureName)
    {
        // Matches sys.procedures by bare name in any schema.
        return (ExecuteScalar("SELECT Count(NAME) FROM Sys.Procedures WHERE NAME = '" + procedureName + "'") > 0) ? true : false;
    }

    public void CreateProcedure(string procedureName, string arguments, string procedureString)
    {
        if (!IsProcedureExist(procedureName))
        {
            // Wraps the body in AS BEGIN … END after the name and arguments, e.g. ("GetX", "@Id
            // int", "SELECT * FROM X WHERE Id = @Id") becomes CREATE PROCEDURE GetX @Id int AS
            // BEGIN SELECT * FROM X WHERE Id = @Id END; an existing procedure is left as is, so
            // changing one needs AlterProcedure.
            ExecuteCommand("CREATE PROCEDURE " + procedureName + " " + arguments + " AS BEGIN " + procedureString + " END");
        }
    }

    public void AlterProcedure(string procedureName, string arguments, string procedureString)
    {
        if (IsProcedureExist(procedureName))
        {
            ExecuteCommand("ALTER PROCEDURE " + procedureName + " " + arguments + " AS BEGIN " + procedureString + " END");
        }
    }

    public void DropProcedure(string procedureName)
    {
        if (IsProcedureExist(procedureName))
        {
            ExecuteCommand("DROP PROCEDURE " + procedureName);
        }
    }
    public string SendMail(string emailTo, string emailFrom, string subject, string content, string emailServer, bool isPasswordRequired, string userName, string password)
    {
        // Runs before the try, so a database failure here throws instead of returning a message.
        // An empty Company_Setup makes Rows[0] throw inside the try, and that error text is
        // returned. Any send failure returns ex.Message, and the success text is returned
        // otherwise, even when emailServer is empty and nothing is sent. The userName parameter
        // hides the static field of the same name.
        DataTable dtPort = GetData("Select Top 1 SMTP_Port,Enable_Ssl FROM Company_Setup");
        try
        {
            if (!string.IsNullOrEmpty(emailServer))
            {
                // Lets the operating system pick the TLS version; this is a process-wide setting
                // that later requests in the process also use.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                MailMessage message = new MailMessage();

                // MailAddressCollection.Add accepts several comma-separated addresses in one
                // string.
                message.To.Add(emailTo);
                message.From = new MailAddress(emailFrom);
                message.Subject = subject;
                message.Body = content;
                message.IsBodyHtml = true;
                SmtpClient mailClient = new SmtpClient();
                mailClient.Host = emailServer;
                mailClient.Credentials = new NetworkCredential(userName, password);
                // A DBNull Enable_Ssl leaves SSL off; any other value goes through
                // Convert.ToBoolean.
                if (dtPort.Rows[0]["Enable_Ssl"] != DBNull.Value && Convert.ToBoolean(dtPort.Rows[0]["Enable_Ssl"]))
                {
                    mailClient.EnableSsl = true;
                }
                // An empty or NULL SMTP_Port (DBNull's text is "") keeps SmtpClient's default
                // port; non-numeric text throws, and the message is returned.
                if (dtPort.Rows[0]["SMTP_Port"].ToString() != "" && dtPort.Rows[0]["SMTP_Port"] != null)
                {
                    mailClient.Port = Convert.ToInt32(dtPort.Rows[0]["SMTP_Port"]);
                }
                mailClient.Send(message);
            }
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
        return "E-Mail has been sent successfully.";
    }
    public string SendMail(string emailTo, string emailFrom, string subject, string content, string emailServer, string userName, string password, string smtpPort, bool enableSsl)
    {
        // Takes port and SSL from the arguments instead: an empty smtpPort uses 587, digits use
        // that port, and unparsable text keeps SmtpClient's default port. A null smtpPort throws
        // on Trim inside the try, and that message is returned.
        try
        {
            if (!string.IsNullOrEmpty(emailServer))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                MailMessage message = new MailMessage();

                message.To.Add(emailTo);
                message.From = new MailAddress(emailFrom);
                message.Subject = subject;
                message.Body = content;
                message.IsBodyHtml = true;
                SmtpClient mailClient = new SmtpClient();
                mailClient.Host = emailServer;
                mailClient.Credentials = new NetworkCredential(userName, password);
                if (enableSsl)
                {
                    mailClient.EnableSsl = true;
                }
                if (smtpPort.Trim() == "")
                {
                    mailClient.Port = 587;
                }
                else
                {
                    int port;
                    if (int.TryParse(smtpPort.Trim(), out port))
                    {
                        mailClient.Port = port;
                    }
                }
                mailClient.Send(message);
            }
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
        return "E-Mail has been sent successfully.";
    }

    public void generateEMailLog(string fromEMail, string toEmail, string emailSubject, string emailMessage, string Status)
    {
        // Writes one Ticket_Response_Log row per recipient. toEmail is split on commas, empty
        // pieces such as those from a double comma are skipped, and spaces after commas stay in
        // the stored address. All INSERTs go to the server as one batch, and nothing runs when no
        // recipient remains.
        string[] emailStr = toEmail.Split(',');
        string strSql = string.Empty;
        for (int iCount = 0; iCount < emailStr.Length; iCount++)
        {
            if (!string.IsNullOrEmpty(emailStr[iCount]))
                strSql = strSql + "INSERT INTO Ticket_Response_Log(Log_Date,From_Email,To_EMail,Subject,EMail_Message,Status)Values(GetDate(),'" + EscapeSql(fromEMail) + "','" + EscapeSql(emailStr[iCount]) + "','" + EscapeSql(emailSubject) + "','" + EscapeSql(emailMessage) + "','" + EscapeSql(Status) + "');";
        }
        if (strSql != string.Empty)
        {
            ExecuteCommand(strSql);
        }
    }

    public string SendSMS(string APIString, string phoneNo, string SMS)
    {
        string result = string.Empty;
        StreamReader requestReader = null;
        try
        {
            if (string.IsNullOrEmpty(APIString) || string.IsNullOrEmpty(phoneNo))
            {
                result = "Invalid API String or Phone No";
            }
            else
            {
                // APIString is a format string: {0} receives phoneNo and {1} the URL-escaped
                // message, and the result is requested with GET. A response body containing "sent"
                // in any case is replaced by the success text. Otherwise the raw body, the
                // validation text or an exception message is returned, so callers receive text
                // rather than an exception.
                string APICall = string.Format(APIString, phoneNo, Uri.EscapeDataString(SMS));
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(APICall);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                requestReader = new StreamReader(response.GetResponseStream());

                result = requestReader.ReadToEnd();

                if (result.ToLower().Contains("sent"))
                {
                    result = "SMS has been sent successfully.";
                }
            }
        }
        catch (Exception ex)
        {
            result = ex.Message;
        }
        finally
        {
            if (requestReader != null)
            {
                requestReader.Close();
            }
        }
        return result;
    }

    public void generateSMSLog(string phoneNo, string smsMessage, string DeliveryStatus, string userId, string pid)
    {
        // Same batching as generateEMailLog: one SMS_Log row per non-empty comma-separated phone
        // number, all sent in a single ExecuteCommand.
        string[] phoneStr = phoneNo.Split(',');
        string strSql = string.Empty;
        for (int iCount = 0; iCount < phoneStr.Length; iCount++)
        {
            if (!string.IsNullOrEmpty(phoneStr[iCount]))
                strSql = strSql + "INSERT INTO SMS_Log(Log_Date,Phone_No,SMS_Message,Delivery_Status,User_Name,Pid) Values(GetDate(),'" + EscapeSql(phoneStr[iCount]) + "','" + EscapeSql(smsMessage) + "','" + EscapeSql(DeliveryStatus) + "','" + EscapeSql(userId) + "','" + EscapeSql(pid) + "');";
        }
        if (strSql != string.Empty)
        {
            ExecuteCommand(strSql);
        }
    }


    public string FirstLetterToUpper(string input)
    {
        string rtn_string = string.Empty;
        // Splits on single spaces and drops empty pieces, so runs of spaces collapse to one. Each
        // word gets a capital first letter and a lowered rest: "hELLO   wORLD" becomes "Hello
        // World". Words are trimmed before slicing, so tabs at their edges are removed.
        string[] inputArray = input.Split(' ');
        foreach (string inputString in inputArray)
        {
            if (!string.IsNullOrEmpty(inputString.Trim()))
            {
                if (!string.IsNullOrEmpty(rtn_string))
                {
                    rtn_string += " ";
                }
                if (inputString.Length >= 1)
                {
                    rtn_string += inputString.Trim().Substring(0, 1).ToUpper() + inputString.Trim().Substring(1).ToLower();
                }
                else
                {
                    rtn_string += inputString.ToUpper();
                }
            }
        }
        return rtn_string;
    }

    public DataTable getTableSchema(string tableName)
    {
        // Same never-true WHERE as GetSchema, so the table has columns but no rows.
        return GetData("SELECT * FROM " + tableName + " WHERE 1 = 2");
    }

    public string getColumns(string tableName)
    {
        string rtn_str = string.Empty;
        DataTable dt = getTableSchema(tableName);
        for (int index = 0; index < dt.Columns.Count; index++)
        {
            // Joins names with bare commas and no brackets, e.g. "Id,Name,Phone_No".
            rtn_str += rtn_str == string.Empty ? dt.Columns[index].ColumnName : "," + dt.Columns[index].ColumnName;
        }
        return rtn_str;
    }

    public string StripTags(string HTML)
    {
        // Removes every run from '<' to the next '>', so "<b>Hi</b>" becomes "Hi"; a '<' with no
        // closing '>' is kept, and entities such as &amp; are not decoded.
        Regex re = new Regex("<[^>]*>");
        return re.Replace(HTML, "");
    }

    public bool isPing(string ipToPing)
    {
        Ping png = new Ping();
        PingReply pr;
        bool flag = false;

        // An empty or null address returns false without sending; otherwise one echo is sent with
        // Ping's default timeout, and only IPStatus.Success counts.
        if (!string.IsNullOrEmpty(ipToPing))
        {
            pr = png.Send(ipToPing);
            if (pr.Status == IPStatus.Success)
            {
                flag = true;
            }
        }

        return flag;
    }

    public string GetMasterId(string ProcessId, string PhoneNo)
    {
        string rtn_str = " ";
        string wherecond = "";
        string masterid = "";

        // Finds or creates the master record for a phone number in the per-process table
        // Process_<ProcessId>_Master, first by a direct Phone_No match. ProcessId is spliced into
        // table names and SQL unquoted, so it must be numeric text.
        masterid = ExecuteScalarString("SELECT Master_Id FROM Process_" + ProcessId + "_Master WHERE Phone_No ='" + EscapeSql(PhoneNo) + "'");

        // An empty, non-numeric or zero result falls through to the wider search, which also
        // checks every column that Process_Master lists as a 'Phone No' field for this process.
        if (StringToInt(masterid) == 0)
        {
            DataTable dt = GetData("SELECT Field_Name FROM Process_Master WHERE Pid = " + ProcessId + " AND Field_Type = 'Phone No'");
            for (int count = 0; count < dt.Rows.Count; count++)
            {
                // Each phone field adds " OR <column> = '<phone>'", so with fields Alt_Phone and
                // Office_Phone the WHERE reads Phone_No = 'x' OR Alt_Phone = 'x' OR Office_Phone =
                // 'x'; with none listed, only Phone_No is tested.
                wherecond = wherecond + " OR " + dt.Rows[count][0].ToString() + " = '" + EscapeSql(PhoneNo) + "'";
            }
            // Check, select and insert run as one batch through ExecuteScalarString. The result is
            // either the first matching Master_Id or, when nothing matched, the SCOPE_IDENTITY of
            // a newly inserted 'Incoming Call' row.
            rtn_str = @" if((SELECT COUNT(Master_Id) FROM Process_" + ProcessId + "_Master WHERE Phone_No = '" + EscapeSql(PhoneNo) + @"' " + wherecond + @" )>0)
                             SELECT TOP 1 Master_Id FROM Process_" + ProcessId + "_Master WHERE Phone_No = '" + EscapeSql(PhoneNo) + @"' " + wherecond + @"
                               else
	                              begin
		                         INSERT INTO Process_" + ProcessId + "_Master(Phone_No,ELVARO_InsertDate,ELVARO_FileName) VALUES('" + EscapeSql(PhoneNo) + @"',GETDATE(),'Incoming Call')
		                         SELECT SCOPE_IDENTITY()
	                              end
                   ";
            masterid = ExecuteScalarString(rtn_str);
        }
        return masterid;
    }

    public string SecToHour(int ilpSeconds)
    {
        bool llNeg = false;
        string strHour;

        // Formats seconds as hh:mm:ss, with a leading '-' for negatives. For 3725: 1 hour, 125
        // seconds left, 2 minutes, 5 seconds, giving "01:02:05"; -65 gives "-00:01:05".
        if (ilpSeconds == 0)
        {
            return "00:00:00";
        }
        if (ilpSeconds < 0)
        {
            llNeg = true;
            ilpSeconds = ilpSeconds * -1;
        }
        int llHour = ilpSeconds / 3600;
        int llMinutes = ilpSeconds - (llHour * 3600);
        if (llMinutes < 0)
            llMinutes = 0;
        else
            llMinutes = llMinutes / 60;

        int llSecond = ilpSeconds - (llHour * 3600) - (llMinutes * 60);

        // CharSlNo pads but never cuts, so hours above 99 keep every digit: 360000 seconds gives
        // "100:00:00".
        strHour = (llNeg ? "-" : "") + CharSlNo(llHour, 2) + ":" + CharSlNo(llMinutes, 2) + ":" + CharSlNo(llSecond, 2);

        return strHour;
    }

    public bool IsMobileNo(string Value)
    {
        // StringToDecimal gives 0 for anything with other characters, and the number's text must
        // be at most 10 characters long and start with 9, 8 or 7. Leading zeros vanish in the
        // conversion, so "09876543210" is checked as "9876543210" and passes, while
        // "+919876543210" becomes "0" and fails.
        string temp = StringToDecimal(Value.Trim()).ToString();
        if (!string.IsNullOrEmpty(temp))
        {
            if (temp.Length > 10)
                return false;
            if (temp.Substring(0, 1) == "9" || temp.Substring(0, 1) == "8" || temp.Substring(0, 1) == "7")
                return true;
            else
                return false;
        }
        else
            return false;
    }

    public int HourToSec(string strTime)
    {
        int totalDuration = 0;
        // Expects three colon-separated parts read with Convert.ToInt32: "01:02:05" gives 3600 +
        // 120 + 5 = 3725. Parts equal to "00" are skipped without changing the sum, "" and
        // "00:00:00" return 0, and fewer than three parts throw IndexOutOfRangeException.
        if (strTime != "00:00:00" && strTime != "")
        {
            string[] strDuration = strTime.Split(':');
            if (strDuration[0] != "00")
                totalDuration += Convert.ToInt32(strDuration[0]) * 3600;
            if (strDuration[1] != "00")
                totalDuration += Convert.ToInt32(strDuration[1]) * 60;
            if (strDuration[2] != "00")
                totalDuration += Convert.ToInt32(strDuration[2]);
            return totalDuration;
        }
        else
        {
            return totalDuration;
        }
    }

    public ComboBox PopulateComboBox(ComboBox cboComboBox, string DisplayMember, string ValueMember, string TableName, string SQLCondition)
    {
        // SQLCondition is appended after "WHERE 1 = 1", so it must be "" or start with " AND ...".
        // A "--Select--" row is inserted at index 0, with value "0" when ValueMember is set, and
        // is selected. An empty ValueMember makes the display column serve as the value too. A
        // failed query hides and clears the box.
        ComboBox tempComboBox = cboComboBox;
        OpenConnection();
        //---- for records
        string select_str = "";

        DataSet dts = new DataSet();
        SqlDataAdapter sqAdapt;
        DataRow drRow;
        System.Windows.Forms.AutoCompleteStringCollection sourceCol;


        try
        {
            //---- if value memver is empty value member of record will be as the display member
            if (ValueMember.ToString() == "")
            {
                select_str = @"Select " + DisplayMember + "  From " + TableName + " WHERE 1 = 1 " + SQLCondition + " order by " + DisplayMember;
                sqAdapt = new SqlDataAdapter(select_str, con);
                sqAdapt.Fill(dts);
                drRow = dts.Tables[0].NewRow();

                drRow[DisplayMember] = "--Select--";

                dts.Tables[0].Rows.InsertAt(drRow, 0);

                tempComboBox.DataSource = dts.Tables[0];
                tempComboBox.DisplayMember = DisplayMember;
                tempComboBox.ValueMember = DisplayMember;
            }
            else
            {
                // Ordered by ValueMember here, but by DisplayMember when ValueMember is empty.
                select_str = @"Select " + DisplayMember + " , " + ValueMember + " From " + TableName + " WHERE 1 = 1 " + SQLCondition + " order by " + ValueMember;
                sqAdapt = new SqlDataAdapter(select_str, con);
                sqAdapt.Fill(dts);
                drRow = dts.Tables[0].NewRow();

                drRow[DisplayMember] = "--Select--";
                // The DataTable converts "0" to the ValueMember column's type on assignment, so
                // that column must accept it.
                drRow[ValueMember] = "0";

                dts.Tables[0].Rows.InsertAt(drRow, 0);

                tempComboBox.DataSource = dts.Tables[0];
                tempComboBox.DisplayMember = DisplayMember;
                tempComboBox.ValueMember = ValueMember;
            }
        }
        catch
        {
            tempComboBox.Visible = false;  //For Internal Error
            tempComboBox.Items.Clear();
            con.Close();
        }
        finally
        {
            CloseConnection();
        }

        // Runs the same query again without the placeholder row; its first column is
        // DisplayMember, which feeds the auto-complete list below.
        DataTable dtRecords = GetData(select_str);
        // Index 0 is the "--Select--" placeholder, so the box starts with no real choice.
        tempComboBox.SelectedIndex = 0;

        // Only DropDown-style boxes get the custom auto-complete list; DropDownList and Simple
        // boxes keep their defaults.
        if (tempComboBox.DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDown)
        {

            tempComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            tempComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;

            sourceCol = new System.Windows.Forms.AutoCompleteStringCollection();

            for (int Count = 0; Count < dtRecords.Rows.Count; Count++)
            {
                sourceCol.Add(dtRecords.Rows[Count][0].ToString());
            }

            tempComboBox.AutoCompleteCustomSource = sourceCol;
        }
        return tempComboBox;
    }

    public ListBox PopulateComboBox(ListBox cboComboBox, string DisplayMember, string ValueMember, string TableName, string SQLCondition)
    {
        // ListBox counterpart of the combo-box method: same placeholder row and binding, both
        // branches ordered by DisplayMember, and no auto-complete.
        ListBox tempComboBox = cboComboBox;
        OpenConnection();
        //---- for records
        string select_str = "";

        DataSet dts = new DataSet();

        try
        {
            //---- if value memver is empty value member of record will be as the display member
            if (ValueMember.ToString() == "")
            {
                select_str = @"Select " + DisplayMember + "  From " + TableName + " WHERE 1 = 1 " + SQLCondition + " order by " + DisplayMember;
            }
            else
            {
                select_str = @"Select " + DisplayMember + ", " + ValueMember + "  From " + TableName + " WHERE 1 = 1 " + SQLCondition + " order by " + DisplayMember;
            }

            SqlDataAdapter sqAdapt = new SqlDataAdapter(select_str, con);
            sqAdapt.Fill(dts);
            DataRow drRow = dts.Tables[0].NewRow();

            if (ValueMember.ToString() == "")
            {

                drRow[DisplayMember] = "--Select--";

                dts.Tables[0].Rows.InsertAt(drRow, 0);

                tempComboBox.DataSource = dts.Tables[0];
                tempComboBox.DisplayMember = DisplayMember;
                tempComboBox.ValueMember = DisplayMember;
            }
            else
            {

                drRow[DisplayMember] = "--Select--";
                drRow[ValueMember] = "0";

                dts.Tables[0].Rows.InsertAt(drRow, 0);

                tempComboBox.DataSource = dts.Tables[0];
                tempComboBox.DisplayMember = DisplayMember;
                tempComboBox.ValueMember = ValueMember;
            }
        }
        catch
        {
            tempComboBox.Visible = false;  //For Internal Error
            tempComboBox.Items.Clear();
            con.Close();
        }
        finally
        {
            CloseConnection();
        }

        GetData(select_str);
        tempComboBox.SelectedIndex = 0;

        return tempComboBox;
    }

    public string ExtentionNo(string sComputerIP)
    {
        // The extension comes back only when exactly one Admin_Extention_Master row has this
        // Computer_Name; zero or several matches give "". The count and the value are fetched by
        // two separate queries.
        if (ExecuteScalar("SELECT Count(Extention_No) FROM Admin_Extention_Master WHERE Computer_Name = '" + EscapeSql(sComputerIP) + "'") == 1)
        {
            return ExecuteScalarString("SELECT Extention_No FROM Admin_Extention_Master WHERE Computer_Name = '" + EscapeSql(sComputerIP) + "'");
        }
        else
        {
            return "";
        }
    }

    public string ProcessName(string sComputerIP)
    {
        // Joins this computer's Admin_Extention_Master entry to Process on Pid and returns the
        // first name, or "None" when the computer has no mapping.
        DataTable temp = GetData("SELECT Process_Name FROM Process JOIN Admin_Extention_Master ON Admin_Extention_Master.Pid = Process.Pid WHERE Admin_Extention_Master.Computer_Name = '" + EscapeSql(sComputerIP) + "'");
        if (temp.Rows.Count > 0)
        {
            return temp.Rows[0]["Process_Name"].ToString();
        }
        else
        {
            return "None";
        }
    }

    public int ProcessID(string sComputerIP)
    {
        // Same join as ProcessName, returning the first PID as an int, or 0 when the computer has
        // no mapping.
        DataTable temp = GetData("SELECT Process.PID FROM Process JOIN Admin_Extention_Master ON Admin_Extention_Master.Pid = Process.Pid WHERE Admin_Extention_Master.Computer_Name = '" + EscapeSql(sComputerIP) + "'");
        if (temp.Rows.Count > 0)
        {
            return StringToInt(temp.Rows[0]["PID"].ToString());
        }
        else
        {
            return 0;
        }
    }

    public void UpdateCRMState(string State)
    {
        // Reports a state change with an empty phone number and unique id.
        UpdateCRMState(State, string.Empty, string.Empty);
    }

    public void UpdateCRMState(string State, string PhoneNo, string uniqueId)
    {
        //---- if length of phone no is greater than max phone no length configured in database, trim device with length
        
        int iPhoneLength = ExecuteScalar("SELECT ISNULL(Max_PhoneNo_Length,0) FROM Company_Setup");
        // A Max_PhoneNo_Length of 0 or NULL falls back to 16. With a limit of 10, "+911234567890"
        // is cut to "+911234567".
        iPhoneLength = (iPhoneLength == 0) ? 16 : iPhoneLength;
        if (PhoneNo.Length > iPhoneLength)
        {
            PhoneNo = PhoneNo.Substring(0, iPhoneLength);
        }

        // Empty Program values become the text "NULL". Agent name and extension are placed inside
        // quotes, so the procedure receives the string 'NULL'. PID and campaign go in unquoted, so
        // they arrive as SQL NULL and otherwise must be numeric text.
        string sAgentName = string.IsNullOrEmpty(GarraVik.Program.Agent_Name) ? "NULL" : GarraVik.Program.Agent_Name;
        string sextention = string.IsNullOrEmpty(GarraVik.Program.myExtension) ? "NULL" : GarraVik.Program.myExtension;
        string sPid = string.IsNullOrEmpty(GarraVik.Program.PID) ? "NULL" : GarraVik.Program.PID;
        string sCampaign = string.IsNullOrEmpty(GarraVik.Program.CampaignId) ? "NULL" : GarraVik.Program.CampaignId;

        ExecuteCommand("UpdateCRMState '" + EscapeSql(State) + "','" + EscapeSql(sextention) + "','" + EscapeSql(PhoneNo) + "','" + EscapeSql(uniqueId) + "','" + EscapeSql(sAgentName) + "'," + sPid + "," + sCampaign + ",'',0");
    }

    public void UpdateCRMState(string State, string sBreakName, int iBreakID)
    {
        string sAgentName = string.IsNullOrEmpty(GarraVik.Program.Agent_Name) ? "NULL" : GarraVik.Program.Agent_Name;
        string sextention = string.IsNullOrEmpty(GarraVik.Program.myExtension) ? "NULL" : GarraVik.Program.myExtension;
        string sPid = string.IsNullOrEmpty(GarraVik.Program.PID) ? "NULL" : GarraVik.Program.PID;
        string sCampaign = string.IsNullOrEmpty(GarraVik.Program.CampaignId) ? "NULL" : GarraVik.Program.CampaignId;

        // Break variant of the same call: phone and unique id are passed as '', and the break name
        // and id fill the last two arguments, the id as a quoted string.
        ExecuteCommand("UpdateCRMState '" + EscapeSql(State) + "','" + EscapeSql(sextention) + "','','','" + EscapeSql(sAgentName) + "'," + sPid + "," + sCampaign + ",'" + EscapeSql(sBreakName) + "','" + iBreakID + "'");
    }

}
