/*
 * Checks FunctionClass's SQL Server helpers against the database of the shared StandIn fixture:
 * state logging, list filling, lookups by computer address, data access and error wrapping, record
 * helpers tied to row timestamps, schema upkeep and caller lookup. Every test runs in the "db"
 * collection, so none overlap, but each change stays in the one database for the tests after it.
 * That is why the tests first set the rows they rely on and remove the rows they add.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GarraVik;
using Xunit;

[Collection("db")]
public class FunctionClassDbTests
{
    readonly FunctionClass fc = new FunctionClass();

    static object[] LastState()
    {
        // Reads the newest CRM_State_Log row, the one with the highest Log_Id, in the column order
        // the assertions below list.
        return StandIn.Rows("SELECT TOP 1 State, Extention_No, Phone_No, Unique_Id, Agent_Name, Pid, Campaign_Id, Break_Name, Break_Id FROM CRM_State_Log ORDER BY Log_Id DESC").Rows[0].ItemArray;
    }

    [Fact]
    public void UpdateCRMStateCallsTheProcedureWithThePhoneNoCut()
    {
        Program.myExtension = "101";
        Program.Agent_Name = "agent1";
        Program.PID = "1";
        Program.CampaignId = "2";
        // With a limit of 5, the phone number 9876543210 is stored as its first five digits,
        // 98765.
        StandIn.Exec("UPDATE Company_Setup SET Max_PhoneNo_Length = 5");
        fc.UpdateCRMState("Ringing", "9876543210", "u-1");
        Assert.Equal(new object[] { "Ringing", "101", "98765", "u-1", "agent1", 1, 2, "", 0 }, LastState());
        // A limit of 0 still cuts the number: the 20-digit number below is stored as its first 16
        // digits.
        StandIn.Exec("UPDATE Company_Setup SET Max_PhoneNo_Length = 0");
        fc.UpdateCRMState("Talking", "12345678901234567890", "u-2");
        Assert.Equal("1234567890123456", LastState()[2]);
        // This overload takes a break name and id, and leaves the phone number and unique id empty
        // in the log.
        fc.UpdateCRMState("Break", "Lunch", 3);
        Assert.Equal(new object[] { "Break", "101", "", "", "agent1", 1, 2, "Lunch", 3 }, LastState());
        // A null PID is logged as NULL, while the campaign still comes from Program.CampaignId.
        Program.PID = null;
        fc.UpdateCRMState("Login");
        Assert.Equal(new object[] { "Login", "101", "", "", "agent1", DBNull.Value, 2, "", 0 }, LastState());
        // Besides writing the log row, the call stores the latest state on the extension's own
        // row.
        Assert.Equal("Login", StandIn.Rows("SELECT CRM_State FROM Admin_Extention_Master WHERE Extention_No = '101'").Rows[0][0]);
    }

    [Fact]
    public void ListsFromATable()
    {
        // WinForms controls need the single-threaded apartment thread that Ui.Run provides.
        Ui.Run(ui => {
            var form = new Form();
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown };
            var list = new ListBox();
            // The controls sit on a form so that they get a binding context; without one, a
            // ListControl does not bind its data source.
            form.Controls.Add(combo);
            form.Controls.Add(list);
            // With no value column, the shown name doubles as the value, so "--Select--" heads the
            // list and is the selected value. The extra condition keeps only processes whose
            // status is 1.
            fc.PopulateComboBox(combo, "Process_Name", "", "Process", " AND Process_Status = 1 ");
            Assert.Equal(new[] { "--Select--", "Sales", "Support" }, ((DataTable)combo.DataSource).Rows.Cast<DataRow>().Select(r => r[0]));
            Assert.Equal("--Select--", combo.SelectedValue);
            // The auto-complete list holds only the real names, without the "--Select--" row.
            Assert.Equal(new[] { "Sales", "Support" }, combo.AutoCompleteCustomSource.Cast<string>());
            fc.PopulateComboBox(list, "Campaign_Name", "Campaign_Id", "Campaign_Master", " AND Process_Id = 3 ");
            // With a value column, the placeholder gets the value 0, and the bound table holds the
            // name first and the id second.
            Assert.Equal(new[] { "0 --Select--", "4 Support Calls", "5 Support Survey" }, ((DataTable)list.DataSource).Rows.Cast<DataRow>().Select(r => r[1] + " " + r[0]));
            Assert.Equal(0, list.SelectedValue);
        });
    }

    [Fact]
    public void ComputerLookupsFindOneExtensionAndItsProcess()
    {
        // Leaves extension 101 as the only one, linked to this computer's address and to process
        // 3.
        StandIn.Exec("DELETE FROM Admin_Extention_Master WHERE Extention_No <> '101'");
        StandIn.Exec("UPDATE Admin_Extention_Master SET Computer_Name = @p0, Pid = 3", StandIn.MyIP);
        Assert.Equal(new object[] { "101", "Support", 3 }, new object[] { fc.ExtentionNo(StandIn.MyIP), fc.ProcessName(StandIn.MyIP), fc.ProcessID(StandIn.MyIP) });
        // A computer with no extension gives an empty extension, the process name "None" and the
        // id 0.
        Assert.Equal(new object[] { "", "None", 0 }, new object[] { fc.ExtentionNo("nowhere"), fc.ProcessName("nowhere"), fc.ProcessID("nowhere") });
        // Once a second extension claims the same address, ExtentionNo returns an empty string
        // rather than picking one of the two.
        StandIn.Exec("INSERT INTO Admin_Extention_Master (Extention_No, Computer_Name) VALUES ('102', @p0)", StandIn.MyIP);
        Assert.Equal("", fc.ExtentionNo(StandIn.MyIP));
        StandIn.Exec("DELETE FROM Admin_Extention_Master WHERE Extention_No = '102'");
    }

    [Fact]
    public void DataAccessRunsStatementsAndTurnsFailuresIntoDatabaseErrors()
    {
        // ExecuteCommand returns the number of affected rows; Company_Setup holds one row.
        Assert.Equal(1, fc.ExecuteCommand("UPDATE Company_Setup SET SMTP_Port = 25"));
        Assert.Equal(3, fc.ExecuteScalar("SELECT Count(*) FROM Process"));
        Assert.Equal("Support", fc.ExecuteScalarString("SELECT Process_Name FROM Process WHERE PID = 3"));
        // The row at index 1 is process 2, whose status reads false, which is why it stays out of
        // the list filled in ListsFromATable.
        Assert.Equal(new object[] { 2, "Archive", false }, fc.GetData("SELECT PID, Process_Name, Process_Status FROM Process ORDER BY PID").Rows[1].ItemArray);
        // GetSchema returns no rows but typed columns, so a caller can learn a table's column
        // types from it.
        var schema = fc.GetSchema("Campaign_Master");
        Assert.Equal(0, schema.Rows.Count);
        Assert.Equal(new[] { typeof(int), typeof(string), typeof(bool), typeof(DateTime) },
            new[] { schema.Columns["Campaign_Id"].DataType, schema.Columns["Type"].DataType, schema.Columns["Status"].DataType, schema.Columns["StartDate"].DataType });
        // getColumns gives the names in table order, joined by commas with no spaces.
        Assert.Equal("Company_Name,Max_PhoneNo_Length,SMTP_Port,Enable_Ssl", fc.getColumns("Company_Setup"));
        // The reader comes back still open for reading, and the caller disposes it.
        using (var reader = fc.ExecuteReader("SELECT Agent_Name FROM Admin_Agent_Master WHERE Disable = 'True'")) {
            Assert.True(reader.Read());
            Assert.Equal("olduser", reader[0]);
        }
        foreach (var call in new Action[] { () => fc.GetData("SELECT * FROM Nowhere"), () => fc.GetSchema("Nowhere"),
            () => fc.ExecuteCommand("DELETE Nowhere"), () => fc.ExecuteScalar("SELECT 1 FROM Nowhere"), () => fc.ExecuteScalarString("SELECT 1 FROM Nowhere") })
            Assert.StartsWith("Database Error", Assert.Throws<Exception>(call).Message);
    }

    [Fact]
    public void RecordHelpersFollowTheTimestampOfEachRow()
    {
        // Removes any Test_Record already present, so the create below starts clean.
        fc.DropTable("Test_Record");
        fc.ExecuteCommand("CREATE TABLE Test_Record (Rec_Id int, Rec_Name varchar(50), Amount decimal(18,2), Rec_Date datetime, Qty int, Active bit, time_stamp timestamp)");
        // On an empty table the next id is 1.
        Assert.Equal(1, fc.GenerateNewRecId("Test_Record", "Rec_Id"));
        var sub = new DataTable();
        sub.Columns.Add("Rec_Name");
        sub.Columns.Add("Amount", typeof(decimal));
        sub.Columns.Add("Rec_Date", typeof(DateTime));
        sub.Columns.Add("Qty", typeof(int));
        sub.Columns.Add("Active", typeof(bool));
        sub.Rows.Add("O'Brien", 12.5m, new DateTime(2026, 12, 13), 3, true);
        sub.Rows.Add("", null, null, null, null);
        sub.Rows.Add("Left out", 1m, null, 9, false);
        // The filter keeps the first row (Qty 3) and the second (Qty null) and drops the third
        // (Qty 9); each inserted row gets Rec_Id 7.
        fc.InsertSubRecords("Test_Record", sub, "Qty IS NULL OR Qty < 5", "Rec_Id", "7");
        var rows = fc.GetData("SELECT Rec_Id, Rec_Name, Amount, Rec_Date, Qty, Active FROM Test_Record ORDER BY Rec_Name DESC").Rows;
        // The apostrophe in the name survives the insert.
        Assert.Equal(new object[] { 7, "O'Brien", 12.5m, new DateTime(2026, 12, 13), 3, true }, rows[0].ItemArray);
        // Empty decimal and int values are stored as 0, while the empty date and bit stay NULL.
        Assert.Equal(new object[] { 7, "", 0m, DBNull.Value, 0, DBNull.Value }, rows[1].ItemArray);
        Assert.Equal(2, rows.Count);
        // The next id is the largest one, 7, plus one.
        Assert.Equal(8, fc.GenerateNewRecId("Test_Record", "Rec_Id"));

        // The timestamp column is read as an int so it can be passed to the helpers below.
        int stamp = fc.ExecuteScalar("SELECT Convert(int, time_stamp) FROM Test_Record WHERE Rec_Name = 'O''Brien'");
        Assert.True(fc.CheckTimeStamp("Test_Record", stamp));
        // In Add mode, any row matching the condition counts as existing.
        Assert.True(fc.CheckExisting("Test_Record", "Rec_Name = 'O''Brien'", "Add", 0));
        // In Edit mode, the row still carrying the given timestamp is taken as the record being
        // edited, so its match does not count.
        Assert.False(fc.CheckExisting(null, "Test_Record", "Rec_Name = 'O''Brien'", "Edit", stamp));
        fc.ExecuteCommand("UPDATE Test_Record SET Qty = 4 WHERE Rec_Name = 'O''Brien'");
        // The update gives the row a new timestamp, so the old one no longer matches any row.
        Assert.False(fc.CheckTimeStamp("Test_Record", stamp));
        // The edited row no longer carries the old timestamp, so the same Edit check now reports
        // an existing row.
        Assert.True(fc.CheckExisting("Test_Record", "Rec_Name = 'O''Brien'", "Edit", stamp));
    }

    [Fact]
    public void SchemaUpkeepTakesEffectInTheDatabase()
    {
        // Drops any Test_Renamed left in place, since the rename further down needs that name
        // free.
        fc.DropTable("Test_Renamed");
        fc.CreateTable("Test_Schema", "Id int IDENTITY(1,1), Name varchar(20)");
        Assert.True(fc.IsTableExist("Test_Schema"));
        fc.ExecuteCommand("INSERT INTO Test_Schema (Name) VALUES ('a')");
        fc.AddColumn("Test_Schema", "Note", "varchar(50)");
        // When a default is given, the new column is filled in for the row already present.
        fc.AddColumn("Test_Schema", "Status", "varchar(10)", "New");
        Assert.Equal("New", fc.ExecuteScalarString("SELECT Status FROM Test_Schema"));
        // The Note column was just added and holds no values, so its type can change to int.
        fc.AlterColumn("Test_Schema", "Note", "int");
        Assert.Equal(typeof(int), fc.GetSchema("Test_Schema").Columns["Note"].DataType);
        fc.RenameColumn("Test_Schema", "Note", "Remark");
        Assert.Equal(new[] { false, true }, new[] { fc.IsColumnExist("Test_Schema", "Note"), fc.IsColumnExist("Test_Schema", "Remark") });
        fc.DropColumn("Test_Schema", "Remark");
        Assert.False(fc.IsColumnExist("Test_Schema", "Remark"));

        fc.CreateIndex("IX_Test_Name", "Test_Schema", "Name");
        Assert.True(fc.IsIndexExist("Test_Schema", "IX_Test_Name"));
        // Both ReIndex forms are run: one for the whole table and one for a single named index.
        fc.ReIndex("Test_Schema");
        fc.ReIndex("IX_Test_Name", "Test_Schema");
        fc.DropIndex("IX_Test_Name", "Test_Schema");
        Assert.False(fc.IsIndexExist("Test_Schema", "IX_Test_Name"));

        fc.RenameTable("Test_Schema", "Test_Renamed");
        Assert.Equal(new[] { false, true }, new[] { fc.IsTableExist("Test_Schema"), fc.IsTableExist("Test_Renamed") });
        fc.CreateProcedure("Test_Proc", "@Name varchar(20)", "INSERT INTO Test_Renamed (Name) VALUES (@Name)");
        // A procedure runs whether it is called by name alone or with EXEC.
        fc.ExecuteCommand("Test_Proc 'b'");
        fc.AlterProcedure("Test_Proc", "@Name varchar(20)", "DELETE FROM Test_Renamed WHERE Name = @Name");
        fc.ExecuteCommand("EXEC Test_Proc 'a'");
        // After the change the procedure deletes instead of inserting, so 'a' is gone and 'b',
        // added earlier, is the only row left.
        Assert.Equal("b", fc.ExecuteScalarString("SELECT Name FROM Test_Renamed"));
        fc.DropProcedure("Test_Proc");
        Assert.False(fc.IsProcedureExist("Test_Proc"));
        fc.DropTable("Test_Renamed");
        Assert.False(fc.IsTableExist("Test_Renamed"));
    }

    [Fact]
    public void GetMasterIdFindsTheCallerByAnyPhoneNoFieldOrAddsIt()
    {
        // Two different numbers both lead to caller 1 in the sample data.
        Assert.Equal("1", fc.GetMasterId("1", "9876500001"));
        Assert.Equal("1", fc.GetMasterId("1", "9876500002"));
        // An unknown number adds a row to Process_1_Master with ELVARO_FileName set to "Incoming
        // Call" and returns the new Master_Id.
        string added = fc.GetMasterId("1", "9876500003");
        Assert.Equal("Incoming Call", fc.ExecuteScalarString("SELECT ELVARO_FileName FROM Process_1_Master WHERE Master_Id = " + added + " AND Phone_No = '9876500003'"));
        // Asking again returns the same id instead of adding another row.
        Assert.Equal(added, fc.GetMasterId("1", "9876500003"));
    }
}
