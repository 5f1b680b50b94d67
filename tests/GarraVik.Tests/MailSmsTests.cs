/*
 * Checks the mail, SMS, logging and ping helpers against small servers on the loopback address.
 * Listen serves one connection on a background thread and notes every line it receives. Smtp
 * answers as a mail server, and the SMS test answers as a web gateway. The tests read the noted
 * lines under the same lock that the server thread writes them under.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[Collection("db")]
public class MailSmsTests
{
    readonly FunctionClass fc = new FunctionClass();

    // A server on 127.0.0.1 for one connection: greets, notes each line it hears and answers it; a reply that starts
    // with "HTTP/" ends the connection.
    static int Listen(string greeting, Func<string, string> answer, StringBuilder heard)
    {
        // Port 0 lets the system choose a free port, which is read back once the listener has
        // started.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        new Thread(() => {
            using (var client = listener.AcceptTcpClient()) {
                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                // A null greeting suits protocols where the client speaks first, as in HTTP.
                if (greeting != null) writer.Write(greeting);
                for (string line; (line = reader.ReadLine()) != null;) {
                    lock (heard) heard.AppendLine(line);
                    string reply = answer(line);
                    if (reply != null) writer.Write(reply);
                    // An HTTP reply ends the exchange here; otherwise the loop ends when the
                    // client closes the connection.
                    if (reply != null && reply.StartsWith("HTTP/")) break;
                }
            }
            listener.Stop();
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    static int Smtp(StringBuilder heard)
    {
        // Set once DATA is heard: the lines after it are the message body and get no reply until a
        // lone "." ends it.
        bool data = false;
        return Listen("220 ready\r\n", line => {
            if (data) {
                data = line != ".";
                return data ? null : "250 queued\r\n";
            }
            data = line == "DATA";
            // Greeting, sender and recipient lines all get "250 ok", and QUIT gets 221.
            return data ? "354 go on\r\n" : line == "QUIT" ? "221 bye\r\n" : "250 ok\r\n";
        }, heard);
    }

    [Fact]
    public void SendMailTakesPortAndSslFromCompanySetupOrFromTheCaller()
    {
        var heard = new StringBuilder();
        // In this first form, the port comes from Company_Setup with SSL off.
        StandIn.Exec("UPDATE Company_Setup SET SMTP_Port = @p0, Enable_Ssl = 0", Smtp(heard));
        Assert.Equal("E-Mail has been sent successfully.", fc.SendMail("agent@example.com", "crm@example.com", "Ticket 7", "<b>Solved</b>", "127.0.0.1", false, "crm", "pw"));
        var second = new StringBuilder();
        // This form takes the port as text, and the message reaches the second server, so the port
        // came from the argument.
        Assert.Equal("E-Mail has been sent successfully.", fc.SendMail("boss@example.com", "crm@example.com", "Report", "Done", "127.0.0.1", "crm", "pw", Smtp(second).ToString(), false));
        lock (heard) {
            Assert.Contains("RCPT TO:<agent@example.com>", heard.ToString());
            Assert.Contains("Subject: Ticket 7", heard.ToString());
        }
        lock (second) Assert.Contains("RCPT TO:<boss@example.com>", second.ToString());
        // Sending must not leave the process-wide protocol set to SSL 3.
        Assert.NotEqual(SecurityProtocolType.Ssl3, ServicePointManager.SecurityProtocol);
        // A NULL Enable_Ssl still lets the mail go out.
        StandIn.Exec("UPDATE Company_Setup SET SMTP_Port = @p0, Enable_Ssl = NULL", Smtp(new StringBuilder()));
        Assert.Equal("E-Mail has been sent successfully.", fc.SendMail("agent@example.com", "crm@example.com", "Ticket 8", "Open", "127.0.0.1", false, "crm", "pw"));
        // A failure is returned as a message rather than thrown.
        Assert.NotEqual("E-Mail has been sent successfully.", fc.SendMail("not an address", "crm@example.com", "x", "y", "127.0.0.1", "crm", "pw", "1", false));
    }

    [Fact]
    public void SendSMSCallsTheGatewayWithPhoneNoAndText()
    {
        var heard = new StringBuilder();
        // A blank line ends the request headers, so the reply is sent then; Content-Length 12 is
        // the length of "Message Sent".
        int port = Listen(null, line => line == "" ? "HTTP/1.0 200 OK\r\nContent-Length: 12\r\n\r\nMessage Sent" : null, heard);
        Assert.Equal("SMS has been sent successfully.", fc.SendSMS("http://127.0.0.1:" + port + "/send?to={0}&text={1}", "9876543210", "Hello & bye"));
        // The number fills {0} and the text fills {1} URL-encoded, with the space as %20 and the
        // ampersand as %26.
        lock (heard) Assert.StartsWith("GET /send?to=9876543210&text=Hello%20%26%20bye ", heard.ToString());
        port = Listen(null, line => line == "" ? "HTTP/1.0 200 OK\r\nContent-Length: 13\r\n\r\nInvalid phone" : null, heard);
        // Any other gateway reply is handed back as it is.
        Assert.Equal("Invalid phone", fc.SendSMS("http://127.0.0.1:" + port + "/send?to={0}&text={1}", "98", "Hello"));
        // An empty phone number gets this fixed message instead of a success report.
        Assert.Equal("Invalid API String or Phone No", fc.SendSMS("http://127.0.0.1/send?to={0}", "", "Hello"));
    }

    [Fact]
    public void LogsHaveOneRowPerAddressOrPhoneNo()
    {
        // The empty entry between the commas is skipped, leaving two rows, and the apostrophe in
        // the subject is stored intact.
        fc.generateEMailLog("crm@example.com", "a@example.com,,b@example.com", "It's done", "Body", "Sent");
        Assert.Equal(2, fc.ExecuteScalar("SELECT Count(*) FROM Ticket_Response_Log WHERE Subject = 'It''s done' AND From_Email = 'crm@example.com'"));
        fc.generateSMSLog("9876500001,9876500002", "Hi", "Sent", "agent1", "1");
        // The log gets one row per phone number, with the process id and a log date.
        Assert.Equal(2, fc.ExecuteScalar("SELECT Count(*) FROM SMS_Log WHERE SMS_Message = 'Hi' AND Pid = 1 AND Log_Date IS NOT NULL"));
    }

    [Fact]
    public void IsPingIsTrueWhenTheAddressAnswers()
    {
        Assert.True(fc.isPing("127.0.0.1"));
        Assert.False(fc.isPing(""));
    }
}
