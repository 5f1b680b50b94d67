// Stand-in for SQL Server: listens on 127.0.0.1 (port from the command line, 1433 when none is given),
// runs the T-SQL script files named after the port (batches split on GO lines), then serves TDS clients.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

static class Program
{
    static int Main(string[] args)
    {
        int port = 1433;
        var scripts = args.ToList();
        if (scripts.Count > 0 && int.TryParse(scripts[0], out port)) scripts.RemoveAt(0);
        else port = 1433;
        var db = new Database();
        foreach (var file in scripts)
        {
            foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                var results = new List<Result>();
                try { db.Execute(batch, new Dictionary<string, object>(), results); }
                catch (Exception ex) { Console.Error.WriteLine(file + ": " + ex.Message); return 1; }
            }
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new TdsSession(client, db).Run()) { IsBackground = true }.Start();
        }
    }
}
