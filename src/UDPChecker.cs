/*
 * Finds devices on the local network by UDP broadcast and passes every reply to a callback. The
 * constructor opens two sockets, on ports 30303 and 7078, sends a first broadcast and arms a
 * receive on each. It also starts a 10-second timer that re-broadcasts on both sockets. ReceiveUdp
 * splits each datagram at commas, calls the receive callback with the sender's IP and then re-arms
 * the socket the datagram came from. If binding or the first send fails, only log messages are
 * written and the timer never starts.
 */
using RenbeRex;
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Threading;

public class UDPChecker
{
    UdpClient udpClient;
    UdpClient udpClient2;
    System.Func<string, string[], bool> _UDPrecvmethod;
    System.Func<string, bool> Log;

    /// <summary>
    /// Because this is a DispatcherTimer, its ticks run on the dispatcher of the thread that built
    /// this object, not on a pool thread.
    /// </summary>
    DispatcherTimer UdpDiscoveryTimer = new DispatcherTimer();
    public UDPChecker(System.Func<string, string[], bool> UDPrecvmethod, System.Func<string, bool> loggermethod)
    {
        _UDPrecvmethod = UDPrecvmethod;
        Log = loggermethod;

        try
        {

            GlobalData.CommLog.Add("Discovering...");

            // Broadcast initial
            udpClient = new UdpClient(30303);
            udpClient.Send(System.Text.Encoding.ASCII.GetBytes("Discovery: Who is out there?"), 3, new IPEndPoint(IPAddress.Broadcast, 30303));
            udpClient.BeginReceive(new AsyncCallback(ReceiveUdp), udpClient);
            //Alternative Discovery
            udpClient2 = new UdpClient(7078);
            udpClient2.BeginReceive(new AsyncCallback(ReceiveUdp), udpClient2);
            
            UdpDiscoveryTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            UdpDiscoveryTimer.Interval = new TimeSpan(0, 0, 10);
            UdpDiscoveryTimer.Start();
        }
        catch (Exception) {
            GlobalData.SystemLog.Add("Error! Another program locking the communication.");
            GlobalData.SystemLog.Add("ERROR: Another program locking the communication");
        }

    }

    private void dispatcherTimer_Tick(object sender, EventArgs e)
    {
        try
        {
            udpClient.EnableBroadcast = true;
            udpClient.DontFragment = true;
            udpClient2.EnableBroadcast = true;
            udpClient2.DontFragment = true;
            udpClient2.Send(System.Text.Encoding.ASCII.GetBytes("FN?"), 3, new IPEndPoint(IPAddress.Broadcast, 2860));
            udpClient.Send(System.Text.Encoding.ASCII.GetBytes("Discovery: Who is out there?"), 3, new IPEndPoint(IPAddress.Broadcast, 30303));
            GlobalData.CommLog.Add("Discovering...");
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed, so a failed round leaves the timer running for
            // the next one.
            Log.Invoke("4813 : " + ex.ToString());
        }
    }
    /// <summary>
    /// Immutable pair of received text and sender endpoint. The private parameterless constructor
    /// allows an instance to be created only with both values.
    /// </summary>
    public class UDPState
    {
        private string receiveString;
        private IPEndPoint ep;

        private UDPState() { }
        public UDPState(string s, IPEndPoint ep)
        {
            receiveString = s;
            this.ep = ep;

        }
        public string ReceiveString { get { return receiveString; } }
        public IPEndPoint IPEndPoint { get { return ep; } }
    }

    /// <summary>
    /// Runs as the BeginReceive callback on a thread-pool thread, so _UDPrecvmethod is called off
    /// the dispatcher thread. EndReceive overwrites e with the sender's endpoint, so the port 6057
    /// given first is not used. Example: the text "a,b,c" reaches the callback as the array {a, b,
    /// c} along with the sender's IP.
    /// </summary>
    private void ReceiveUdp(IAsyncResult result)
    {
        UdpClient u = (UdpClient)result.AsyncState;
        IPEndPoint e = new IPEndPoint(IPAddress.Any, 6057);
        byte[] buffer = u.EndReceive(result, ref e);

        string messageString = System.Text.Encoding.ASCII.GetString(buffer);

        // Interprete
        UDPState s = new UDPState(messageString, e);

        //Handle responses

        string ip = s.IPEndPoint.Address.ToString();
        string[] resp = s.ReceiveString.Split(',');
        _UDPrecvmethod.Invoke(ip, resp);



        try
        {
            // Only the socket that received is re-armed, so each socket keeps one pending receive.
            u.BeginReceive(new AsyncCallback(ReceiveUdp), u);
        }
        catch (Exception ex)
        {
            Log.Invoke("9004 : " + ex.ToString());
        }

    }

}
