// A stand-in for SQL Server, on 127.0.0.1 only: instance SQLEXPRESS on UDP 1434, TDS logins on TCP 1433.
// Windows sign-in is checked by NTLM, SQL logins against the DOMAIN:user:password lines of the file
// that NTLM_USER_FILE names; the databases served are the arguments. It runs no queries.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;

var users = File.ReadAllLines(Environment.GetEnvironmentVariable("NTLM_USER_FILE")!).Select(l => l.Split(':')).ToArray();
var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
new Thread(() =>
{
    // Server name and version are fixed text here, where the SQL Server Browser reports the host's
    // actual ones.
    var text = Encoding.ASCII.GetBytes("ServerName;DBHOST01;InstanceName;SQLEXPRESS;IsClustered;No;Version;15.0.2000.5;tcp;1433;;");
    while (true)
    {
        var from = new IPEndPoint(IPAddress.Any, 0);
        var query = udp.Receive(ref from);
        // Only a unicast instance request (type 4) naming SQLEXPRESS gets a reply; the SQL Server
        // Browser also answers the enumeration requests that this stub ignores.
        if (query.Length > 1 && query[0] == 4 && Encoding.ASCII.GetString(query, 1, query.Length - 1).TrimEnd('\0').Equals("SQLEXPRESS", StringComparison.OrdinalIgnoreCase))
            udp.Send([5, (byte)text.Length, (byte)(text.Length >> 8), .. text], from);
    }
}) { IsBackground = true }.Start();

var listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => Serve(client)) { IsBackground = true }.Start();
}

void Serve(TcpClient client)
{
    using var stream = client.GetStream();
    try
    {
        if (Read(stream) == null)
            return;
        // PRELOGIN answer: VERSION (offset 11, 6 bytes), ENCRYPTION (offset 17, 1 byte: not supported).
        Send(stream, [0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 7, 0xD0, 0, 0, 2]);
        var login = Read(stream)!;
        byte[] Field(int at, int unit) => login.AsSpan(BitConverter.ToUInt16(login, at), BitConverter.ToUInt16(login, at + 2) * unit).ToArray();
        string user = Encoding.Unicode.GetString(Field(40, 2)), database = Encoding.Unicode.GetString(Field(68, 2));
        bool signedIn;
        if ((login[25] & 0x80) != 0)
        {
            using var auth = new NegotiateAuthentication(new NegotiateAuthenticationServerOptions());
            var blob = Field(78, 1);
            NegotiateAuthenticationStatusCode status;
            byte[]? answer;
            while ((answer = auth.GetOutgoingBlob(blob, out status)) != null && status == NegotiateAuthenticationStatusCode.ContinueNeeded)
            {
                Send(stream, Token(0xED, answer));
                blob = Read(stream)!;
            }
            signedIn = status == NegotiateAuthenticationStatusCode.Completed;
            if (signedIn)
                user = auth.RemoteIdentity.Name;
        }
        else
        {
            var password = Encoding.Unicode.GetString(Field(44, 2).Select(b => (byte)((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4)).ToArray());
            signedIn = users.Any(u => u.Length == 3 && u[1] == user && u[2] == password);
        }
        if (!signedIn)
            Send(stream, [.. Error(18456, 14, $"Login failed for user '{user}'."), .. Done(2)]);
        else if (!args.Contains(database, StringComparer.OrdinalIgnoreCase))
            Send(stream, [.. Error(4060, 11, $"Cannot open database \"{database}\" requested by the login. The login failed."), .. Done(2)]);
        else
            Send(stream, [.. Token(0xE3, [1, .. BVarChar(database), .. BVarChar("master")]),
                .. Token(0xAD, [1, 0x74, 0, 0, 4, .. BVarChar("SQL Server stand-in"), 15, 0, 7, 0xD0]), .. Done(0)]);
        // Each later message is read and dropped with no reply, where SQL Server answers every
        // batch, so a client that sends a query here waits on it.
        while (Read(stream) != null)
        {
        }
    }
    catch (IOException)
    {
    }
}

// One TDS message: the data of its packets up to the one whose status has bit 0x01; null when the client has closed.
static byte[]? Read(Stream stream)
{
    var data = new MemoryStream();
    var head = new byte[8];
    do
    {
        if (stream.ReadAtLeast(head, 8, false) < 8)
            return null;
        var body = new byte[(head[2] << 8 | head[3]) - 8];
        stream.ReadExactly(body);
        data.Write(body);
    }
    while ((head[1] & 1) == 0);
    return data.ToArray();
}

static void Send(Stream stream, byte[] data) =>
    stream.Write([4, 1, (byte)((data.Length + 8) >> 8), (byte)(data.Length + 8), 0, 0, 1, 0, .. data]);

static byte[] BVarChar(string text) => [(byte)text.Length, .. Encoding.Unicode.GetBytes(text)];

static byte[] Token(byte type, byte[] body) => [type, (byte)body.Length, (byte)(body.Length >> 8), .. body];

static byte[] Error(int number, byte severity, string message) => Token(0xAA, [.. BitConverter.GetBytes(number), 1, severity,
    (byte)message.Length, (byte)(message.Length >> 8), .. Encoding.Unicode.GetBytes(message), .. BVarChar("DBHOST01"), 0, 0, 0, 0, 0]);

static byte[] Done(byte status) => [0xFD, status, .. new byte[11]];
