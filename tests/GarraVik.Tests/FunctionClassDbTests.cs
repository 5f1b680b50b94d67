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
        return StandIn.Rows("SELECT TOP 1 State, Extention_No, Phone_No, Unique_Id, Agent_Name, Pid, Campaign_Id, Break_Name, Break_Id FROM CRM_State_Log ORDER BY Log_Id DESC").Rows[0].ItemArray;
    }

    [Fact]
    public void UpdateCRMStateCallsTheProcedureWithThePhoneNoCut()
    {
        Program.myExtension = "101";
        Program.Agent_Name = "agent1";
        Program.PID = "1";
        Program.CampaignId = "2";
        StandIn.Exec("UPDATE Company_Setup SET Max_PhoneNo_Length = 5");
        fc.UpdateCRMState("Ringing", "9876543210", "u-1");
        Assert.Equal(new object[] { "Ringing", "101", "98765", "u-1", "agent1", 1, 2, "", 0 }, LastState());
        StandIn.Exec("UPDATE Company_Setup SET Max_PhoneNo_Length = 0");
        fc.UpdateCRMState("Talking", "12345678901234567890", "u-2");
        Assert.Equal("1234567890123456", LastState()[2]);
        fc.UpdateCRMState("Break", "Lunch", 3);
        Assert.Equal(new object[] { "Break", "101", "", "", "agent1", 1, 2, "Lunch", 3 }, LastState());
        Program.PID = null;
        fc.UpdateCRMState("Login");
        Assert.Equal(new object[] { "Login", "101", "", "", "agent1", DBNull.Value, 2, "", 0 }, LastState());
        Assert.Equal("Login", StandIn.Rows("SELECT CRM_State FROM Admin_Extention_Master WHERE Extention_No = '101'").Rows[0][0]);
    }

    [Fact]
    public void ListsFromATable()
    {
        Ui.Run(ui => {
            var form = new Form();
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown };
            var list = new ListBox();
            form.Controls.Add(combo);
            form.Controls.Add(list);
            fc.PopulateComboBox(combo, "Process_Name", "", "Process", " AND Process_Status = 1 ");
            Assert.Equal(new[] { "--Select--", "Sales", "Support" }, ((DataTable)combo.DataSource).Rows.Cast<DataRow>().Select(r => r[0]));
            Assert.Equal("--Select--", combo.SelectedValue);
            Assert.Equal(new[] { "Sales", "Support" }, combo.AutoCompleteCustomSource.Cast<string>());
            fc.PopulateComboBox(list, "Campaign_Name", "Campaign_Id", "Campaign_Master", " AND Process_Id = 3 ");
            Assert.Equal(new[] { "0 --Select--", "4 Support Calls", "5 Support Survey" }, ((DataTable)list.DataSource).Rows.Cast<DataRow>().Select(r => r[1] + " " + r[0]));
            Assert.Equal(0, list.SelectedValue);
        });
    }

    [Fact]
    public void ComputerLookupsFindOneExtensionAndItsProcess()
    {
        StandIn.Exec("DELETE FROM Admin_Extention_Master WHERE Extention_No <> '101'");
        StandIn.Exec("UPDATE Admin_Extention_Master SET Computer_Name = @p0, Pid = 3", StandIn.MyIP);
        Assert.Equal(new object[] { "101", "Support", 3 }, new object[] { fc.ExtentionNo(StandIn.MyIP), fc.ProcessName(StandIn.MyIP), fc.ProcessID(StandIn.MyIP) });
        Assert.Equal(new object[] { "", "None", 0 }, new object[] { fc.ExtentionNo("nowhere"), fc.ProcessName("nowhere"), fc.ProcessID("nowhere") });
        StandIn.Exec("INSERT INTO Admin_Extention_Master (Extention_No, Computer_Name) VALUES ('102', @p0)", StandIn.MyIP);
        Assert.Equal("", fc.ExtentionNo(StandIn.MyIP));
        StandIn.Exec("DELETE FROM Admin_Extention_Master WHERE Extention_No = '102'");
    }
}
