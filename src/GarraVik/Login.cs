/*
 * A Windows Forms login dialog for an agent on this workstation. On load it finds the machine's
 * IPv4 address and extension, releases extension rows in Admin_Extention_Master, and fills the
 * process and campaign choices from the database. Leaving the login name field presets the process
 * and campaign from the agent's own record. Clicking Login runs the checks, claims the extension
 * row, rebuilds its Extention_ACD rows, and shows frmMain modally. State passes to the rest of the
 * program through the static Program fields myIP, myExtension, PID, CampaignId and Agent_Name, and
 * every database call goes through FunctionClassObj.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Configuration;  
using System.Data;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using System.Net.Sockets;
using System.Management;


namespace GarraVik {
    public class Login : Form {
        /// <summary>
        /// One helper instance per form, used for every query, command and list fill below.
        /// </summary>
        FunctionClass FunctionClassObj = new FunctionClass();
        /// <summary>
        /// Set in Login_Load from the IsAgentAutoLogOut app setting, and it picks which release
        /// UPDATE runs there.
        /// </summary>
        private bool IsAgentAutoLogOut=false;

        /// <summary>
        /// InitializeComponent adds nothing to this container, so it stays null unless something
        /// else sets it, and Dispose checks for that.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox Login_Name;
        private Label label2;
        private Label label3;
        private TextBox Password;
        private Label label4;
        /// <summary>
        /// Index 0 is treated as "no choice" throughout, matching the designer's single
        /// "--Select--" item.
        /// </summary>
        private ComboBox Process_Id;
        private Button btnCancel;
        private Button btnLogin;
        private Panel panel1;
        /// <summary>
        /// A MultiExtended list, so several campaigns can be chosen at once and login iterates
        /// SelectedItems.
        /// </summary>
        private ListBox Campaign_Id;

        public Login() {
            InitializeComponent();
        }

        private void Login_Load(object sender, EventArgs e) {
            try {
                // Puts the form in the bottom-right corner of the primary working area. For
                // example, a 1920x1040 area and a 300x240 form give (1620, 800). This only takes
                // effect because StartPosition is Manual.
                this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - this.Width, Screen.PrimaryScreen.WorkingArea.Height - this.Height);
                // This must run before the title and the extension check, because it is what sets
                // Program.myIP and Program.myExtension.
                GetIP();

                this.Text = "Login : IP-" + Program.myIP + " Extention-" + Program.myExtension;

                if (string.IsNullOrEmpty(Program.myExtension)) {
                    MessageBox.Show("Please check your SIP Phone then start again");
                    Application.Exit();
                }

                // The null check comes first so ToLower is never called on a missing key. "TRUE"
                // matches, but "yes" or "1" leave the flag false.
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["IsAgentAutoLogOut"]) && ConfigurationManager.AppSettings["IsAgentAutoLogOut"].ToLower() == "true") {
                    IsAgentAutoLogOut = true;
                }
                if (IsAgentAutoLogOut) {
                    // With auto logout on, rows idle for more than 180 seconds are also released.
                    // A Last_Time four minutes old is 240 seconds, which is over 180, so
                    // Agent_Name is cleared.
                    FunctionClassObj.ExecuteCommand("UPDATE Admin_Extention_Master SET Agent_Name = NULL WHERE datediff(ss,Last_Time,Getdate()) > 180 OR CRM_State = 'AdminLogout'");
                }
                else {
                    FunctionClassObj.ExecuteCommand("UPDATE Admin_Extention_Master SET Agent_Name = NULL WHERE CRM_State = 'AdminLogout'");
                }

                FunctionClassObj.PopulateComboBox(Process_Id, "Process_Name", "PID", "Process", " AND Process_Status = 1 ");
                // Preselects the process mapped to this IP. If that lands past the placeholder,
                // the combo is locked so the agent cannot change it.
                Process_Id.SelectedValue = FunctionClassObj.ProcessID(Program.myIP);
                if (Process_Id.SelectedIndex > 0) {
                    Process_Id.Enabled = false;
                }

                // The campaign list shows only active campaigns of the chosen process that are
                // either inbound or dated for today. Style 101 formats today as mm/dd/yyyy text
                // for the comparison.
                FunctionClassObj.PopulateComboBox(Campaign_Id, "Campaign_Name", "Campaign_Id", "Campaign_Master", " AND Status ='True' AND ((StartDate <= CONVERT(varchar(10),GETDATE(),101) AND EndDate >= CONVERT(varchar(10),GETDATE(),101)) OR  Campaign_Master.Type = 'Inbound') AND Process_Id = '" + FunctionClassObj.StringToInt(Process_Id.SelectedValue.ToString())+ "' ");

                int intDefaultCampaignId = FunctionClassObj.ExecuteScalar("SELECT Campaign_Id FROM Campaign_Master WHERE Default_Campaign = 1 AND Process_Id = '" + FunctionClassObj.StringToInt(Process_Id.SelectedValue.ToString()) + "' AND ((StartDate <= CONVERT(varchar(10),GETDATE(),101) AND EndDate >= CONVERT(varchar(10),GETDATE(),101)) OR  Campaign_Master.Type = 'Inbound')");

                // ClearSelected is called first because, in a multi-select list, setting
                // SelectedValue adds to the existing selection instead of replacing it. The list
                // is locked only if the default actually matched an item past index 0.
                if (intDefaultCampaignId > 0) {
                    Campaign_Id.ClearSelected();
                    Campaign_Id.SelectedValue = intDefaultCampaignId;
                    if (Campaign_Id.SelectedIndex > 0) {
                        Campaign_Id.Enabled = false;
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Walks the host's addresses and skips non-IPv4 ones, stopping at the first whose
        /// extension lookup is non-empty. With two IPv4 addresses where only the second has an
        /// extension, the loop ends on the second. If none match, myIP keeps the last IPv4 tried
        /// and myExtension keeps that address's empty lookup result.
        /// </summary>
        private void GetIP() {
            string LogPath = Directory.GetCurrentDirectory();
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["TracingFolder"])) {
                LogPath = ConfigurationManager.AppSettings["TracingFolder"];
            }

            string strHostName = Dns.GetHostName();

            // Find host by name
            IPHostEntry iPHostEntry = Dns.GetHostEntry(strHostName);

            // Take the first IPv4 address that has an extension
            IPAddress[] IPs = iPHostEntry.AddressList;

            for (int i = 0; i < IPs.Length; i++) {
                if (IPs[i].AddressFamily == AddressFamily.InterNetwork) {
                    Program.myIP = IPs[i].ToString();
                    Program.myExtension = FunctionClassObj.ExtentionNo(Program.myIP);
                    if (!string.IsNullOrEmpty(Program.myExtension)) {
                        return;
                    }
                }
            }
        }

        private void btnLogin_Click(object sender, EventArgs e) {
            DataTable Dt;
            string strProcessName;
            string strCampaign;

            try {

                // The checks run in a fixed order, and the first failure shows a message and
                // returns: name, password, process, campaign, extension free, agent not logged in,
                // then credentials.
                if (string.IsNullOrEmpty(Login_Name.Text.Trim())) {
                    MessageBox.Show("Login name required.");
                    Login_Name.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(Password.Text.Trim())) {
                    MessageBox.Show("Password required.");
                    Password.Focus();
                    return;
                }
                if (Process_Id.SelectedIndex == 0) {
                    MessageBox.Show("Process name required.");
                    Process_Id.Focus();
                    return;
                }


                // Only selected rows whose Campaign_Id is above zero count, so at least one real
                // campaign must be chosen.
                int Selcounter = 0;
                foreach (DataRowView SelectedRow in Campaign_Id.SelectedItems) {
                    if (FunctionClassObj.StringToInt(SelectedRow["Campaign_Id"].ToString()) > 0) {
                        Selcounter++;
                    }
                }
                if (Selcounter == 0) {
                    MessageBox.Show("Campaign name required.");
                    Campaign_Id.Focus();
                    return;
                }

                // The extension counts as busy if its row holds any Agent_Name that the load-time
                // release did not clear.
                if (FunctionClassObj.ExecuteScalar("SELECT Count(Agent_Name) FROM Admin_Extention_Master WHERE Agent_Name IS NOT NULL AND Extention_No = '" + Program.myExtension + "'") > 0) {
                    MessageBox.Show("Another agent already using this Extension No.!");
                    return;
                }

                // The same agent name on any extension row blocks a second login.
                if (FunctionClassObj.ExecuteScalar("SELECT Count(Agent_Name) FROM Admin_Extention_Master WHERE Agent_Name = '" + Login_Name.Text.Trim().Replace("'", "''") + "'") > 0) {
                    MessageBox.Show(Login_Name.Text.Trim() + " Already Logged In.");
                    return;
                }

                // Matches the name, a not-disabled account, and the GetHash of the trimmed
                // password against Agent_Pwd. The LEFT JOIN keeps agents that have no team leader
                // row.
                Dt = FunctionClassObj.GetData("SELECT Agent_Name,Agent_Pwd,Pid,Admin_Agent_Master.Pwd_Change_On,User_Name FROM Admin_Agent_Master LEFT JOIN User_Master ON Admin_Agent_Master.Team_Leader_Id = User_Master.User_Id WHERE Agent_Name = '" + Login_Name.Text.Trim().Replace("'", "") + "' AND Admin_Agent_Master.Disable = 0 AND Agent_Pwd = '" + FunctionClassObj.GetHash(Password.Text.Trim().Replace("'", "")) + "'");
                if (Dt.Rows.Count > 0) {
                    // A Pid of 0 lets the agent use any process; otherwise it must equal the
                    // selection. For example, an agent with Pid 3 who picked process 5 is told the
                    // name of process 3 and stopped.
                    if (Dt.Rows[0]["pid"].ToString() != Process_Id.SelectedValue.ToString() && Dt.Rows[0]["pid"].ToString() != "0") {
                        strProcessName = FunctionClassObj.ExecuteScalarString("Select Process_Name from Process Where Pid =" + Dt.Rows[0]["pid"].ToString());
                        MessageBox.Show("You can only login with '" + strProcessName + "' Process !");
                        return;
                    }
                    if (Dt.Rows[0]["Pid"].ToString() == "0") {
                        Program.PID = Process_Id.SelectedValue.ToString();
                    }
                    else {
                        Program.PID = Dt.Rows[0]["Pid"].ToString();
                    }
                    // SelectedValue in a multi-select list gives the first selected item only, so
                    // CampaignId holds one campaign while Extention_ACD below gets all of them.
                    Program.CampaignId = Campaign_Id.SelectedValue.ToString();
                    Program.Agent_Name = Dt.Rows[0]["Agent_Name"].ToString();
                    // Claims the extension row for this agent, clears the caller fields, and
                    // stamps the login, last and state times.
                    FunctionClassObj.ExecuteCommand("UPDATE Admin_Extention_Master SET Agent_Name = '" + Program.Agent_Name + "',Campaign_Id = '" + Program.CampaignId + "',TL_Name = '',Caller_Id = NULL,Called_No = NULL,Log_In_Time = GETDATE(),Last_Time = GETDATE(),State_Time = GETDATE(),PBX_Login = 1 WHERE Extention_No = '" + Program.myExtension + "'");

                    // Deleting first means the insert below leaves only this login's campaigns on
                    // the extension.
                    FunctionClassObj.ExecuteCommand("DELETE Extention_ACD WHERE Extention_No = '" + Program.myExtension + "'");
                    // Seeding with "0" keeps the IN list non-empty and free of a leading comma.
                    // Choosing campaigns 4 and 7 gives "0,4,7".
                    strCampaign = "0";
                    foreach (DataRowView SelectedRow in Campaign_Id.SelectedItems) {
                        strCampaign = strCampaign + "," + SelectedRow["Campaign_Id"].ToString();
                    }
                    // Copies the ACD code of each chosen campaign, skipping those whose code is
                    // NULL or '0'.
                    FunctionClassObj.ExecuteCommand("INSERT INTO Extention_ACD(Extention_No,Campaign_Id,ACD_Code)(SELECT '" + Program.myExtension + "',Campaign_Id,ACD_Code FROM Campaign_Master WHERE ACD_Code IS NOT NULL AND ACD_Code != '0' AND Campaign_Id IN (" + strCampaign + "))");
                    FunctionClassObj.UpdateCRMState("Login");
                    frmMain frmNext = new frmMain();
                    frmNext.Owner = this;
                    // ShowDialog blocks until frmMain closes. The form is then disposed, and this
                    // login form is still open afterwards.
                    frmNext.ShowDialog();
                    frmNext.Dispose();
                }
                else {
                    MessageBox.Show("Please check Wrong Agent Name or Password !!");
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Error : " + ex.Message);
            }
        }

        /// <summary>
        /// The same close happens through Esc, because this button is the form's CancelButton.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// SelectionChangeCommitted fires only when the user picks an item, not when code sets
        /// SelectedValue. That is why Login_Load and Login_Name_Leave repopulate the campaign list
        /// themselves.
        /// </summary>
        private void Process_Id_SelectionChangeCommitted(object sender, EventArgs e) {
            FunctionClassObj.PopulateComboBox(Campaign_Id, "Campaign_Name", "Campaign_Id", "Campaign_Master", " AND Status ='True' AND ((StartDate <= CONVERT(varchar(10),GETDATE(),101) AND EndDate >= CONVERT(varchar(10),GETDATE(),101)) OR  Campaign_Master.Type = 'Inbound') AND Process_Id = '" + FunctionClassObj.StringToInt(Process_Id.SelectedValue.ToString()) + "' ");
        }

        private void Login_Name_Leave(object sender, EventArgs e) {
            DataTable Dt;
            int intValue;
            try {
                if (string.IsNullOrEmpty(Login_Name.Text.Trim())) {
                    return;
                }

                // The name has quotes stripped and must belong to an account that is not disabled,
                // or a message is shown and focus returns to the field.
                if (FunctionClassObj.ExecuteScalar("SELECT Count(Agent_Name) FROM Admin_Agent_Master WHERE Disable = 0 AND Agent_Name = '" + Login_Name.Text.Trim().Replace("'", "") + "'") > 0) {
                    // Presets apply only to agents tied to a fixed process (Pid not 0).
                    Dt = FunctionClassObj.GetData("SELECT Pid,Campaign_Id FROM Admin_Agent_Master WHERE Agent_Name = '" + Login_Name.Text.Trim().Replace("'", "") + "' AND Pid <> 0 ");
                    if (Dt.Rows.Count > 0) {
                        // This block is skipped when the process is already locked, for example by
                        // the IP mapping in Login_Load.
                        if (Process_Id.Enabled) {
                            Process_Id.SelectedValue = FunctionClassObj.StringToInt(Dt.Rows[0]["Pid"].ToString());
                            FunctionClassObj.PopulateComboBox(Campaign_Id, "Campaign_Name", "Campaign_Id", "Campaign_Master", " AND Status ='True' AND ((StartDate <= CONVERT(varchar(10),GETDATE(),101) AND EndDate >= CONVERT(varchar(10),GETDATE(),101)) OR  Campaign_Master.Type = 'Inbound') AND Process_Id = '" + FunctionClassObj.StringToInt(Process_Id.SelectedValue.ToString()) + "' ");

                            Campaign_Id.ClearSelected();
                            // The process's default campaign is tried first. If it matches no item
                            // past the placeholder, the agent's own Campaign_Id is used instead.
                            Campaign_Id.SelectedValue = FunctionClassObj.ExecuteScalar("SELECT Campaign_Id FROM Campaign_Master WHERE Default_Campaign = 1 AND Process_Id = '" + FunctionClassObj.StringToInt(Process_Id.SelectedValue.ToString()) + "' AND ((StartDate <= CONVERT(varchar(10),GETDATE(),101) AND EndDate >= CONVERT(varchar(10),GETDATE(),101)) OR  Campaign_Master.Type = 'Inbound')");

                            if (Campaign_Id.SelectedIndex > 0) {
                                Campaign_Id.Enabled = false;
                            }
                            else {
                                Campaign_Id.ClearSelected();
                                Campaign_Id.SelectedValue = FunctionClassObj.StringToInt(Dt.Rows[0]["Campaign_Id"].ToString());
                            }

                            // Each control is locked if it now holds a real selection and left
                            // open otherwise, so the agent can still choose.
                            if (Process_Id.SelectedIndex > 0) {
                                Process_Id.Enabled = false;
                            }
                            else {
                                Process_Id.Enabled = true;
                            }

                            if (Campaign_Id.SelectedIndex > 0) {
                                Campaign_Id.Enabled = false;
                            }
                            else {
                                Campaign_Id.Enabled = true;
                            }
                        }

                        // This runs when the campaign list is still open, either after the block
                        // above or when the process was already locked. It repeats the
                        // default-then-agent campaign choice for the current process.
                        if (Campaign_Id.Enabled) {
                            FunctionClassObj.PopulateComboBox(Campaign_Id, "Campaign_Name", "Campaign_Id", "Campaign_Master", " AND Status ='True' AND ((StartDate <= CONVERT(varchar(10),GETDATE(),101) AND EndDate >= CONVERT(varchar(10),GETDATE(),101)) OR  Campaign_Master.Type = 'Inbound') AND Process_Id = '" + FunctionClassObj.StringToInt(Process_Id.SelectedValue.ToString()) + "' ");

                            intValue = FunctionClassObj.ExecuteScalar("SELECT Campaign_Id FROM Campaign_Master WHERE Default_Campaign = 1 AND Process_Id = '" + FunctionClassObj.StringToInt(Process_Id.SelectedValue.ToString()) + "' AND ((StartDate <= CONVERT(varchar(10),GETDATE(),101) AND EndDate >= CONVERT(varchar(10),GETDATE(),101)) OR  Campaign_Master.Type = 'Inbound')");
                            if (intValue > 0) {
                                Campaign_Id.ClearSelected();
                                Campaign_Id.SelectedValue = intValue;
                            }

                            if (Campaign_Id.SelectedIndex > 0) {
                                Campaign_Id.Enabled = false;
                            }
                            else {
                                intValue = FunctionClassObj.StringToInt(Dt.Rows[0]["Campaign_Id"].ToString());
                                Campaign_Id.ClearSelected();
                                Campaign_Id.SelectedValue = intValue;
                            }
                            if (Process_Id.SelectedIndex > 0) {
                                Process_Id.Enabled = false;
                            }
                            else {
                                Process_Id.Enabled = true;
                            }

                            if (Campaign_Id.SelectedIndex > 0) {
                                Campaign_Id.Enabled = false;
                            }
                            else {
                                Campaign_Id.Enabled = true;
                            }
                        }
                    }

                }
                else {
                    MessageBox.Show("Either agent name not exists or is not active.");
                    Login_Name.Focus();
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Frees the designer container when present, then lets the base Form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the Leave, SelectionChangeCommitted, Click and Load
        /// handlers. AcceptButton makes Enter trigger btnLogin_Click, and the '#' PasswordChar
        /// masks the password.
        /// </summary>
        private void InitializeComponent() {
            this.label1 = new Label();
            this.Login_Name = new TextBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.Password = new TextBox();
            this.label4 = new Label();
            this.Process_Id = new ComboBox();
            this.btnCancel = new Button();
            this.btnLogin = new Button();
            this.panel1 = new Panel();
            this.Campaign_Id = new ListBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(24, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(75, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Login Name";
            // 
            // Login_Name
            // 
            this.Login_Name.BorderStyle = BorderStyle.FixedSingle;
            this.Login_Name.Location = new Point(101, 5);
            this.Login_Name.Name = "Login_Name";
            this.Login_Name.Size = new Size(121, 20);
            this.Login_Name.TabIndex = 1;
            this.Login_Name.Leave += new EventHandler(this.Login_Name_Leave);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(24, 30);
            this.label2.Name = "label2";
            this.label2.Size = new Size(53, 15);
            this.label2.TabIndex = 2;
            this.label2.Text = "Process";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new Point(24, 52);
            this.label3.Name = "label3";
            this.label3.Size = new Size(65, 15);
            this.label3.TabIndex = 3;
            this.label3.Text = "Campaign";
            // 
            // Password
            // 
            this.Password.BorderStyle = BorderStyle.FixedSingle;
            this.Password.Location = new Point(101, 116);
            this.Password.Name = "Password";
            this.Password.PasswordChar = '#';
            this.Password.Size = new Size(121, 20);
            this.Password.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new Point(24, 118);
            this.label4.Name = "label4";
            this.label4.Size = new Size(63, 15);
            this.label4.TabIndex = 4;
            this.label4.Text = "Password";
            // 
            // Process_Id
            // 
            this.Process_Id.DropDownStyle = ComboBoxStyle.DropDownList;
            this.Process_Id.FormattingEnabled = true;
            this.Process_Id.Items.AddRange(new object[] {
            "--Select--"});
            this.Process_Id.Location = new Point(101, 26);
            this.Process_Id.Name = "Process_Id";
            this.Process_Id.Size = new Size(121, 21);
            this.Process_Id.TabIndex = 2;
            this.Process_Id.SelectionChangeCommitted += new EventHandler(this.Process_Id_SelectionChangeCommitted);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.FlatStyle = FlatStyle.Popup;
            this.btnCancel.Location = new Point(127, 140);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(56, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnLogin
            // 
            this.btnLogin.FlatStyle = FlatStyle.Popup;
            this.btnLogin.Location = new Point(71, 140);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new Size(56, 23);
            this.btnLogin.TabIndex = 5;
            this.btnLogin.Text = "&Login";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.White;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.Campaign_Id);
            this.panel1.Controls.Add(this.btnLogin);
            this.panel1.Controls.Add(this.Process_Id);
            this.panel1.Controls.Add(this.Login_Name);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.Password);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Location = new Point(6, 2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(273, 189);
            this.panel1.TabIndex = 12;
            // 
            // Campaign_Id
            // 
            this.Campaign_Id.BorderStyle = BorderStyle.FixedSingle;
            this.Campaign_Id.FormattingEnabled = true;
            this.Campaign_Id.Items.AddRange(new object[] {
            "--Select--"});
            this.Campaign_Id.Location = new Point(101, 47);
            this.Campaign_Id.Name = "Campaign_Id";
            this.Campaign_Id.SelectionMode = SelectionMode.MultiExtended;
            this.Campaign_Id.Size = new Size(121, 67);
            this.Campaign_Id.TabIndex = 3;
            // 
            // Login
            // 
            this.AcceptButton = this.btnLogin;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(284, 203);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Login";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Login";
            this.Load += new EventHandler(this.Login_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
