/*
 * Drives the Login window against the shared database: loading the extension and lists, reloading
 * campaigns, checking the agent when the name box loses focus, the chain of refusals, a successful
 * login and cancel. Ui.Run hosts the window on its own thread and records each message box or main
 * window that opens. Events that setting a property does not trigger are raised through Ui.Raise.
 * Each test calls Free first, because tests in the "db" collection share one database and leave
 * their changes in it.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GarraVik;
using Xunit;

[Collection("db")]
public class LoginTests
{
    static void Free()
    {
        // Returns extension 101 to a free state, bound to this computer and to process 1, and
        // removes every other extension.
        StandIn.Exec("UPDATE Admin_Extention_Master SET Agent_Name = NULL, CRM_State = 'AdminLogout', Pid = 1, Computer_Name = @p0 WHERE Extention_No = '101'", StandIn.MyIP);
        StandIn.Exec("DELETE FROM Admin_Extention_Master WHERE Extention_No <> '101'");
    }

    static string[] Names(object list)
    {
        // The first column of the bound table holds the shown names.
        return ((DataTable)((ListControl)list).DataSource).Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
    }

    [Fact]
    public void LoadShowsTheExtensionAndPreselectsProcessAndCampaign()
    {
        Free();
        Ui.Run(ui => {
            var login = new Login();
            login.Show();
            // The title shows this computer's address and the extension found for it.
            Assert.Equal("Login : IP-" + StandIn.MyIP + " Extention-101", login.Text);
            var process = Ui.Find<ComboBox>(login, "Process_Id");
            Assert.Equal(new[] { "--Select--", "Sales", "Support" }, Names(process));
            // The extension's Pid of 1 is preselected and the choice is locked; the campaigns of
            // that process are listed, and the first real one is preselected and locked too.
            Assert.Equal(1, process.SelectedValue);
            Assert.False(process.Enabled);
            var campaign = Ui.Find<ListBox>(login, "Campaign_Id");
            Assert.Equal(new[] { "--Select--", "Sales Default", "Sales Inbound" }, Names(campaign));
            Assert.Equal(1, campaign.SelectedValue);
            Assert.False(campaign.Enabled);
            // A normal load shows no message.
            Assert.Empty(ui.Said);
        });
    }

    [Fact]
    public void LoadWithoutAnExtensionAsksToCheckThePhone()
    {
        Free();
        // No extension is left with this computer's address.
        StandIn.Exec("UPDATE Admin_Extention_Master SET Computer_Name = 'elsewhere'");
        var ui = Ui.Run(u => new Login().Show());
        Assert.Equal("Please check your SIP Phone then start again", ui.Said[0]);
    }

    [Fact]
    public void AutoLogOutSettingAlsoFreesExtensionsIdleForThreeMinutes()
    {
        foreach (var setting in new[] { "false", "true" }) {
            Free();
            // Extension 101 looks logged in by an agent whose last activity was ten minutes ago,
            // beyond the three-minute limit.
            StandIn.Exec("UPDATE Admin_Extention_Master SET Agent_Name = 'agent9', CRM_State = 'Login', Last_Time = @p0", DateTime.Now.AddMinutes(-10));
            var config = Path.GetTempFileName();
            // Copies the test configuration with IsAgentAutoLogOut set to this round's value; the
            // replace only matches the setting when it is written as false.
            File.WriteAllText(config, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).Replace("\"IsAgentAutoLogOut\" value=\"false\"", "\"IsAgentAutoLogOut\" value=\"" + setting + "\""));
            // A new application domain reads the copied configuration, since settings already
            // loaded in this domain would not be read again.
            var domain = AppDomain.CreateDomain(setting, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            // DoCallBack takes a static method, so the window runs in the new domain with no
            // captured state.
            domain.DoCallBack(ShowLogin);
            AppDomain.Unload(domain);
            // Only with the setting on does loading free the idle extension, clearing its agent
            // name.
            Assert.Equal(setting == "true", StandIn.Rows("SELECT Agent_Name FROM Admin_Extention_Master").Rows[0][0] is DBNull);
        }
    }

    static void ShowLogin()
    {
        Ui.Run(ui => new Login().Show());
    }

    [Fact]
    public void ChoosingAnotherProcessReloadsTheCampaigns()
    {
        Free();
        Ui.Run(ui => {
            var login = new Login();
            login.Show();
            var process = Ui.Find<ComboBox>(login, "Process_Id");
            // Setting the value in code does not raise SelectionChangeCommitted, so the event is
            // raised by reflection.
            process.SelectedValue = 3;
            Ui.Raise(process, "OnSelectionChangeCommitted");
            Assert.Equal(new[] { "--Select--", "Support Calls", "Support Survey" }, Names(Ui.Find<ListBox>(login, "Campaign_Id")));
        });
    }

    [Fact]
    public void LeavingTheNameFieldChecksTheAgentAndPreselectsItsProcess()
    {
        Free();
        // With no Pid on the extension, the process is left open to come from the agent.
        StandIn.Exec("UPDATE Admin_Extention_Master SET Pid = NULL");
        var ui = Ui.Run(u => {
            var login = new Login();
            login.Show();
            var name = Ui.Find<TextBox>(login, "Login_Name");
            name.Text = "nobody";
            // Setting Text does not raise Leave, so OnLeave is called directly; an unknown name
            // and a disabled one each give the same message.
            Ui.Raise(name, "OnLeave");
            name.Text = "olduser";
            Ui.Raise(name, "OnLeave");
            name.Text = "agent2";
            Ui.Raise(name, "OnLeave");
            // A known, active agent brings in its process 3 and campaign 4.
            Assert.Equal(3, Ui.Find<ComboBox>(login, "Process_Id").SelectedValue);
            Assert.Equal(4, Ui.Find<ListBox>(login, "Campaign_Id").SelectedValue);
        });
        Assert.Equal(new[] { "Either agent name not exists or is not active.", "Either agent name not exists or is not active." }, ui.Said);
    }

    [Fact]
    public void LogInBooksTheExtensionAndOpensTheMainWindow()
    {
        Free();
        var ui = Ui.Run(u => {
            var login = new Login();
            login.Show();
            Ui.Find<TextBox>(login, "Login_Name").Text = "agent1";
            Ui.Find<TextBox>(login, "Password").Text = "secret";
            // Index 2 is selected beside the preselected campaign, so both campaigns get an ACD
            // row, as checked below.
            Ui.Find<ListBox>(login, "Campaign_Id").SetSelected(2, true);
            Ui.Find<Button>(login, "btnLogin").PerformClick();
        });
        // The only thing noted is the main window opening, recorded by Ui.Run under the window's
        // name.
        Assert.Equal(new[] { "frmMain" }, ui.Said);
        // Program keeps the chosen process, the first selected campaign and the agent name.
        Assert.Equal(new[] { "1", "1", "agent1" }, new[] { Program.PID, Program.CampaignId, Program.Agent_Name });
        var row = StandIn.Rows("SELECT Agent_Name, Campaign_Id, PBX_Login, CRM_State FROM Admin_Extention_Master WHERE Extention_No = '101'").Rows[0];
        // The extension row is booked for the agent, with PBX_Login on and the state Login.
        Assert.Equal(new object[] { "agent1", 1, true, "Login" }, row.ItemArray);
        var acd = StandIn.Rows("SELECT Campaign_Id, ACD_Code FROM Extention_ACD WHERE Extention_No = '101' ORDER BY Campaign_Id").Rows;
        Assert.Equal(new[] { "1 5001", "2 5002" }, acd.Cast<DataRow>().Select(r => r[0] + " " + r[1]));
    }

    [Fact]
    public void LogInRefusals()
    {
        Free();
        // A second extension on another computer is held by agent2, so agent2 counts as logged in
        // elsewhere.
        StandIn.Exec("INSERT INTO Admin_Extention_Master (Extention_No, Computer_Name, Agent_Name, CRM_State) VALUES ('102', 'elsewhere', 'agent2', 'Login')");
        var ui = Ui.Run(u => {
            var login = new Login();
            login.Show();
            var name = Ui.Find<TextBox>(login, "Login_Name");
            var password = Ui.Find<TextBox>(login, "Password");
            var process = Ui.Find<ComboBox>(login, "Process_Id");
            var campaign = Ui.Find<ListBox>(login, "Campaign_Id");
            var button = Ui.Find<Button>(login, "btnLogin");
            // Each click after the first supplies what the previous one was refused for, so the
            // messages come out in the order the checks run.
            button.PerformClick();
            name.Text = "agent1";
            button.PerformClick();
            password.Text = "secret";
            process.SelectedIndex = 0;
            button.PerformClick();
            process.SelectedIndex = 1;
            campaign.ClearSelected();
            button.PerformClick();
            campaign.SetSelected(1, true);
            password.Text = "wrong";
            button.PerformClick();
            name.Text = "agent2";
            password.Text = "secret";
            // agent2 is refused while its other extension row exists.
            button.PerformClick();
            StandIn.Exec("DELETE FROM Admin_Extention_Master WHERE Extention_No = '102'");
            // With that row gone, agent2 is refused for choosing process 1, since only the
            // 'Support' process is allowed for this agent.
            button.PerformClick();
            StandIn.Exec("UPDATE Admin_Extention_Master SET Agent_Name = 'agent9'");
            // Another agent's name on extension 101 blocks the login.
            button.PerformClick();
        });
        Assert.Equal(new[] { "Login name required.", "Password required.", "Process name required.", "Campaign name required.",
            "Please check Wrong Agent Name or Password !!", "agent2 Already Logged In.", "You can only login with 'Support' Process !",
            "Another agent already using this Extension No.!" }, ui.Said);
    }

    [Fact]
    public void CancelClosesTheWindow()
    {
        Free();
        Ui.Run(ui => {
            var login = new Login();
            login.Show();
            Ui.Find<Button>(login, "btnCancel").PerformClick();
            // Cancel closes the window, and closing a shown form disposes it.
            Assert.True(login.IsDisposed);
        });
    }
}
