/*
 * Runs one blocking TCP session per device and feeds it text commands taken from a shared send
 * queue. Start stores the reply and event callbacks, and SetLogger stores the log callback. These
 * must be set before StartListening or SendTCP, which invoke them. SendTCP appends to GlobalData's
 * queue, and the session loop for the matching IP later removes entries one at a time under a lock
 * on that queue. Every reply goes to the command callback, and connection changes (CANNOT_REACH,
 * CONNECTED, DROP) go to the event callback.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Threading;

public class TCPCommunicator
{

    public void Start(System.Func<string, string, bool> commandhandler, System.Func<string, string, bool> eventhandler)
    {
        CHandler = commandhandler;
        EHandler = eventhandler;
    }
    public void SetLogger(System.Func<string,bool> loggermethod)
    {
        Log = loggermethod;
    }

    //Thread communication
    private System.Func<string, bool> Log;
    private System.Func<string, string, bool> CHandler;
    private System.Func<string, string, bool> EHandler;

    public void SendTCP(string ip, string input)
    {
        
        RenbeRex.GlobalData.TCPSendQueueAdd(ip, input);
        Log.Invoke("TCP Command added to queue: " + RenbeRex.GlobalData.TCPSendQueue[RenbeRex.GlobalData.TCPSendQueue.Count -1].ip + " : " + RenbeRex.GlobalData.TCPSendQueue[RenbeRex.GlobalData.TCPSendQueue.Count -1].input);
    }
    /// <summary>
    /// Takes the oldest queued entry for this IP, removes it and returns its text, or "" when none
    /// is queued. Entries for other IPs stay in place.
    /// </summary>
    private string GetInputFromQueue(string ip)
    {
        lock (RenbeRex.GlobalData.TCPSendQueue)
        for(int i = 0; i<RenbeRex.GlobalData.TCPSendQueue.Count; i++)
        {
            if(i< RenbeRex.GlobalData.TCPSendQueue.Count)
            if(RenbeRex.GlobalData.TCPSendQueue[i] != null)
            if(RenbeRex.GlobalData.TCPSendQueue[i].ip == ip)
            {
                    // Get input and remove from Queue
                    string input = RenbeRex.GlobalData.TCPSendQueue[i].input;
                    RenbeRex.GlobalData.TCPSendQueue.RemoveAt(i);
                return input;
            }
        }
        return "";
    }
    public void StartListening(string ip, int port)
    {

        TcpClient localtcpclient;
        byte[] data = new byte[1024];
        string datastring;

        try
        {
            localtcpclient = new TcpClient(ip, port);
        }
        catch (SocketException) {

            EHandler.Invoke("CANNOT_REACH", ip);
            

            return; }
        EHandler.Invoke("CONNECTED", ip);

        try
        {
            NetworkStream stream = localtcpclient.GetStream();
            int i;
            // Throttles queued commands. Once one is sent the counter becomes 10, so the next nine
            // rounds send only an empty line before the queue is read again. While nothing is
            // queued the counter stays below 1, and the queue is checked every round.
            int loopcounter = 0;
            // The first read happens before any write, and its text is not passed to either
            // callback.
            i = stream.Read(data, 0, data.Length);
            datastring = System.Text.Encoding.ASCII.GetString(data, 0, i);
            // The loop has no exit condition and ends only through an exception. DROP is then
            // raised and the finally block closes the client.
            while (true)
            {
                loopcounter--;
                string input = "";
                if (loopcounter < 1)
                {
                    input = GetInputFromQueue(ip);
                    if (input != "")
                        loopcounter = 10;

                }
                // Each round writes one line even when nothing is queued, so an empty "\r\n" acts
                // as a poll whose reply still reaches the command callback. The byte count uses
                // input.Length, which matches because ASCII encodes one byte per character.
                input += "\r\n";
                stream.Write(System.Text.Encoding.ASCII.GetBytes(input), 0, input.Length);
                stream.Flush();
                data = new Byte[1024 * 2];
                i = stream.Read(data, 0, data.Length);
                datastring = System.Text.Encoding.ASCII.GetString(data, 0, i);

                CHandler.Invoke(ip, datastring);


            }

        }
        catch (IOException)
        {

            EHandler.Invoke("DROP", ip);
            return;
        }
        catch (SocketException e)
        {
            RenbeRex.GlobalData.SystemLog.Add("9809 : " + e.ToString());
            EHandler.Invoke("DROP", ip);
            return;
        }
        catch (Exception e)
        {
            RenbeRex.GlobalData.SystemLog.Add("9810 : " + e.ToString());
            EHandler.Invoke("DROP", ip);
            return;
        }
        finally

        {
            localtcpclient.Close();
        }

    }
}
