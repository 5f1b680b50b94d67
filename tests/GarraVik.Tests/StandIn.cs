/*
 * Provides the shared test setup: one server process for the "db" collection, helpers that run SQL
 * with positional parameters, and a runner for window tests. StandIn starts the server before the
 * first test of the collection and kills it after the last one. Ui runs each window body on its
 * own thread and closes the message boxes and the main window it finds.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// xUnit builds one StandIn for all classes marked with this collection name and disposes it after
/// all of them.
/// </summary>
[CollectionDefinition("db")]
public class DbCollection : ICollectionFixture<StandIn> { }

// Starts the stand-in SQL Server of stubs/SqlServer on the test settings' port with the schema and sample data,
// and gives this computer's extension to the address that Login finds.
public class StandIn : IDisposable
{
    /// <summary>
    /// Five levels up from the test output folder; the server paths below are relative to this
    /// folder.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
    /// <summary>
    /// The first IPv4 address of this host; Login looks up the extension whose Computer_Name equals
    /// it.
    /// </summary>
    public static readonly string MyIP = Dns.GetHostEntry(Dns.GetHostName()).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
    readonly Process server;

    public StandIn()
    {
        // The port is the part after the comma in the connection string's data source.
        var port = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["webcrm"].ConnectionString).DataSource.Split(',')[1];
        server = Process.Start(new ProcessStartInfo("dotnet", string.Join(" ", new[] {
            "stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll", port, "src/Sql/Schema.sql", "src/Sql/SampleData.sql" }))
        { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true });
        // Blocks until the server writes its first line, which must say it is listening, so no
        // test connects too early.
        Assert.Contains("listening", server.StandardOutput.ReadLine());
        Exec("UPDATE Admin_Extention_Master SET Computer_Name = @p0 WHERE Extention_No = '101'", MyIP);
    }

    public void Dispose()
    {
        server.Kill();
    }

    static SqlCommand Command(SqlConnection con, string sql, object[] values)
    {
        var cmd = new SqlCommand(sql, con);
        // Values bind to @p0, @p1 and so on in order; null becomes DBNull.Value because a
        // parameter with a null value is treated as not supplied.
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
        return cmd;
    }

    public static int Exec(string sql, params object[] values)
    {
        // Each call opens its own connection and returns the number of affected rows.
        using (var con = new SqlConnection(ConfigurationManager.ConnectionStrings["webcrm"].ConnectionString)) {
            con.Open();
            return Command(con, sql, values).ExecuteNonQuery();
        }
    }

    public static DataTable Rows(string sql, params object[] values)
    {
        using (var con = new SqlConnection(ConfigurationManager.ConnectionStrings["webcrm"].ConnectionString)) {
            var dt = new DataTable();
            // Fill opens and closes the connection itself.
            new SqlDataAdapter(Command(con, sql, values)).Fill(dt);
            return dt;
        }
    }
}

// Runs a window test on a thread of its own; closes each message box and main window that opens, noting what they said.
public class Ui
{
    public readonly List<string> Said = new List<string>();

    public static Ui Run(Action<Ui> body)
    {
        var ui = new Ui();
        Exception error = null;
        // Window code needs a single-threaded apartment, which is set below before the thread
        // starts.
        var thread = new Thread(() => {
            // A WinForms timer ticks only while the thread pumps messages, as a modal window does,
            // so closing that window lets the body continue.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) => {
                // The list is copied first because closing a form changes OpenForms.
                foreach (var form in Application.OpenForms.Cast<Form>().ToList()) {
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null || form is GarraVik.frmMain) {
                        // Message boxes are noted by their msgbox_text field, and the main window
                        // by its name.
                        ui.Said.Add(text != null ? (string)text.GetValue(form) : form.Name);
                        form.Close();
                    }
                }
            };
            timer.Start();
            // The exception is kept and rethrown on the test thread, with the original as the
            // inner exception, so that the test fails rather than the thread.
            try { body(ui); } catch (Exception ex) { error = ex; }
            timer.Dispose();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (error != null) throw new Exception(error.Message, error);
        return ui;
    }

    public static T Find<T>(Control form, string name) where T : Control
    {
        // Searches all nested controls and throws if no control has the name.
        return (T)form.Controls.Find(name, true)[0];
    }

    public static void Raise(Control control, string onEvent)
    {
        // Calls the protected On method of an event, which raises it as user input would; it
        // passes EventArgs.Empty, so it suits events that take plain EventArgs.
        control.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
    }
}
