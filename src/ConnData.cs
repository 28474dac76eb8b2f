/// <summary>
/// Holds one server host with its TCP, HTTP and HTTPS port numbers, all filled in by the
/// constructor.
/// </summary>
public class ConnData
{
    public string connHost;
    public int connTcpPort;
    public int connHttpPort;
    public int connHttpsPort;
    public ConnData(string connHost, int connTcpPort, int connHttpPort, int connHttpPorts)
    {
        this.connHost = connHost;
        this.connTcpPort = connTcpPort;
        this.connHttpPort = connHttpPort;
        this.connHttpsPort = connHttpPorts;
    }
}
