/*
 * Runs the main window of a device monitor that finds modules through UDP replies, connects to
 * each one over TCP and turns their comma-separated text replies into state on shared Gridline
 * entries. The constructor binds the shared GlobalData device list to the tab control and starts
 * UDP discovery and the TCP communicator. onUDPrecv adds or updates a device and starts one
 * listening thread per device, guarded by that device's TCPThreadStarted flag. TCPEventHandler
 * queues start-up queries when a connection opens and clears the flags when it drops, so a later
 * UDP reply can reconnect. TCPCommHandler parses each reply line by its FN or OPTI prefix, writes
 * the values into the device's arrays and lists, and logs them. The remaining handlers export,
 * filter and reset the device list from the UI.
 */
using System;
using System.Windows;
using System.Net;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Data;
using System.Threading;
using System.Windows.Threading;

namespace RenbeRex
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Lock object that the constructor registers with WPF for the shared Devices collection.
        /// WPF takes this lock when it reads the collection after a change made off the UI thread.
        /// </summary>
        object _itemsLock = new object();
        
        /// <summary>
        /// One communicator serves every device. The constructor starts it, and each listening
        /// thread started in onUDPrecv calls StartListening on this same instance.
        /// </summary>
        private TCPCommunicator TCPComm = new TCPCommunicator();

        /// <summary>
        /// The order of steps matters. The collection is registered for cross-thread access before
        /// it is bound, and the placeholder entry is added before the UDP and TCP workers that feed
        /// the list are started, so the placeholder sits at index 0. onUDPrecv never treats index 0
        /// as a device.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
                try{
                    // Lets the TabControl binding read Devices under _itemsLock while other
                    // threads add or change entries.
                    BindingOperations.EnableCollectionSynchronization(GlobalData.Active_modules.Devices, _itemsLock);
                    TabControl1.ItemsSource = GlobalData.Active_modules.Devices;
                    // Placeholder with type "null". Devices[0] is this entry, so real modules get
                    // indexes from 1, which is what the id < 1 check in onUDPrecv relies on.
                    GlobalData.Active_modules.Devices.Add(new Gridline { type = "null"});

                    GlobalData.SystemLog.Add($"Application started");
                    GlobalData.CommLog.Add($"Application started");
                    GlobalData.EventLog.Add($"Application started");
                    // Discovery callbacks go to onUDPrecv, and its log messages go to the system
                    // log. The instance is not kept in a field.
                    new UDPChecker(onUDPrecv,GlobalData.SystemLog.Add);

                    // The logger is set before Start, so messages from start-up already reach the
                    // communication log.
                    TCPComm.SetLogger(GlobalData.CommLog.Add);
                    // TCPCommHandler receives each block of reply text with its sender IP.
                    // TCPEventHandler receives connection events as a type string plus an IP.
                    TCPComm.Start(TCPCommHandler,TCPEventHandler);
                }
                catch (Exception e){
                    // Any failure during set-up shows the full exception text and ends the
                    // process. Environment.Exit(0) stops the process right away, without waiting
                    // for the shutdown that was requested before it.
                    MessageBox.Show("2071 : "+e.ToString());
                    Application.Current.Shutdown();
                    Environment.Exit(0);
                }

        }


        /// <summary>
        /// Handles connection-state events from TCPComm for one IP. On CONNECTED it marks the
        /// device online and queues the queries whose replies TCPCommHandler later parses. On DROP
        /// and CANNOT_REACH it clears the flags that onUDPrecv checks before it starts a new
        /// listening thread. It returns true for every event type, including ones it does not know.
        /// </summary>
        private bool TCPEventHandler(string type, string ip)
        {
            // int.MaxValue is the "no such device" value that GetIdByIp returns here. Every branch
            // below checks for it before it indexes Devices.
            int module_id = int.MaxValue;
            // An empty IP skips the lookup and keeps the value that means no device.
            if (ip != "") {
                module_id = GlobalData.Active_modules.GetIdByIp(ip);
            }
            switch (type)
            {
                case "CONNECTED":
                    // A connection from an IP that is not in the list is only logged. No queries
                    // are sent.
                    if (module_id == int.MaxValue) {
                        GlobalData.SystemLog.Add($"Error 3791");
                        break;
                    }
                    try {
                        GlobalData.CommLog.Add($"{ip} : TCP Connected.");
                        GlobalData.Active_modules.Devices[module_id].TCPonline = true;
                        // These queries are queued for every module type. The type checks below
                        // add further queries, depending on the type string that discovery stored
                        // on the Gridline.
                        GlobalData.TCPSendQueueAdd(ip, "FN,SRI");
                        GlobalData.TCPSendQueueAdd(ip, "FN,SRE");
                        GlobalData.TCPSendQueueAdd(ip, "FN,GETMODE");
                        GlobalData.TCPSendQueueAdd(ip, "FN,GETSCNO");
                        GlobalData.TCPSendQueueAdd(ip, "FN,GETSCACT,0");
                        GlobalData.TCPSendQueueAdd(ip, "FN,GETMONDUR");
                        GlobalData.TCPSendQueueAdd(ip, "FN,GETTHRESH");

                        // The type checks are separate ifs with exact string matches. A type
                        // matches at most one block, and an unknown type gets only the common
                        // queries.
                        if (GlobalData.Active_modules.Devices[module_id].type == "TORREREL-4xSH") {
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETSTARTDELAY");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETDURUP");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETDURDOWN");
                        }
                        if (GlobalData.Active_modules.Devices[module_id].type == "TORREREL-RGB&010") {
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETPAR");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETPRESLEV,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMINLEV,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMAXLEV,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMODE,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETRAMPRATE,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETHOLDRATE,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETCHAR,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETRGBMODE");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMONDUR,0");
                        }

                        // For this type, SRE is queued a second time, after its level and RGB mode
                        // queries.
                        if (GlobalData.Active_modules.Devices[module_id].type == "TORREREL-12xPWM") {
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETPRESLEV,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMINLEV,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMAXLEV,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETRAMPRATE,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETHOLDRATE,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETRGBMODE");
                            GlobalData.TCPSendQueueAdd(ip, "FN,SRE");
                        }

                        if (GlobalData.Active_modules.Devices[module_id].type == "TORREREL-6x2AD") {
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETPRESLEV,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMINLEV,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMAXLEV,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETRAMPRATE,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETHOLDRATE,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETDIMMING,0");
                        }

                        if (GlobalData.Active_modules.Devices[module_id].type == "TORREREL-12xMZT") {
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETHSP,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETCSP,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETTYPE,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETSEN,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMODE,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETCAL,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETHYS,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMINON,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETMINOFF,0");
                            GlobalData.TCPSendQueueAdd(ip, "FN,GETLP,0");
                        }

                        // This type gets a single OPTI query. The NANOS reply to it then triggers
                        // the per-slot queries in TCPCommHandler.
                        if (GlobalData.Active_modules.Devices[module_id].type == "OPTI-LITE") {
                            GlobalData.TCPSendQueueAdd(ip, "OPTI,GETNANOS");
                        }

                        // The HTTP info fetch starts only after all TCP queries for this device
                        // are queued. It receives the same Devices index.
                        HTTP.StartThreadForGetinfo(module_id);
                    }
                    catch(Exception ee) {
                        // A failure while setting up a connected device is treated as fatal. It is
                        // logged, shown, and the process exits.
                        GlobalData.SystemLog.Add($"4663 : {ee.ToString()}");
                        MessageBox.Show($"4663 : {ee.ToString()}");
                        Application.Current.Shutdown();
                        Environment.Exit(0);
                    }
                    break;

                case "DROP":
                    // The drop is logged even for an unknown IP. For a known device both flags are
                    // cleared, so the next UDP reply for it starts a new listening thread.
                    GlobalData.CommLog.Add($"{ip} : TCP Disconnected");
                    if (module_id!=int.MaxValue) {
                        GlobalData.Active_modules.Devices[module_id].TCPonline = false;
                        GlobalData.Active_modules.Devices[module_id].TCPThreadStarted = false;
                    }
                    break;

                case "CANNOT_REACH":
                    // Only the thread flag is cleared here, because a connection that never opened
                    // never set TCPonline.
                    GlobalData.CommLog.Add($"{ip} : Unable to connect via TCP");
                    if (module_id!=int.MaxValue) {
                        GlobalData.Active_modules.Devices[module_id].TCPThreadStarted = false;
                    }
                    break;
            }
            // Unknown event types fall through the switch unchanged and still return true.
            return true;

        }


        /// <summary>
        /// Parses one block of text received from a device. The block may hold several lines. Each
        /// line is comma-separated: field 0 is the FN or OPTI prefix, field 1 is the command, and
        /// the fields after it are 1-based channel or slot numbers and values, which the code turns
        /// into 0-based indexes by subtracting 1. Each line runs in its own try, so one bad line
        /// does not stop the lines after it.
        /// </summary>
        private bool TCPCommHandler(string ip, string stringData)
        {

            string[] parsedcommand;
            // The lookup is done once per block. If the IP is unknown, every line is split but
            // none changes state or reaches the unhandled-command log, because every branch below
            // also requires a known module_id.
            int module_id = GlobalData.Active_modules.GetIdByIp(ip);

            // Every '>' is removed from the whole block before the split, wherever it appears in a
            // line.
            stringData = stringData.Replace(">", "");
            // A block that ends with "\n" yields a trailing empty line. That line fails both
            // prefix tests and does nothing.
            string[] singleLines = stringData.Split("\n");

            for (int i = 0; i < singleLines.Length; i++){
                // Lines ending in "\r\n" lose their carriage return here, so the last field parses
                // as a number.
                singleLines[i] = singleLines[i].Replace("\r", "");
                // The catch filter covers bad numbers, numbers too large, and channel indexes
                // outside the arrays or lists. Channel 0 becomes index -1 and lands here, too.
                try {

                parsedcommand = singleLines[i].Split(",");
                // Matches FN or OPTI anywhere in the line, not only as field 0. Each matching line
                // is appended to the device's Commands text with a newline.
                if ((singleLines[i].Contains("FN") || singleLines[i].Contains("OPTI")) && module_id != int.MaxValue)
                {
                    if (!singleLines[i].Contains('\n'))
                    {
                        GlobalData.Active_modules.Devices[module_id].Commands += singleLines[i] + "\n";
                    }
                    else
                    {
                        GlobalData.Active_modules.Devices[module_id].Commands += singleLines[i];
                    }
                }

                // FN replies are dispatched on field 1. An unknown command in field 1 reaches the
                // default case at the end.
                if ((parsedcommand[0] == "FN") && (module_id != int.MaxValue)) {
                    switch (parsedcommand[1]){
                        // Example: "FN,IN,ON,3" sets inputs[2] to 1 and logs "Input3 triggered". A
                        // state other than ON or OFF changes nothing.
                        case "IN":
                            if (parsedcommand[2] == "ON"){
                                GlobalData.Active_modules.Devices[module_id].inputs[int.Parse(parsedcommand[3]) - 1] = 1;
                                GlobalData.EventLog.Add($"[{ip}] Input{parsedcommand[3]} triggered");
                            }
                            else{
                                if (parsedcommand[2] == "OFF") {
                                    GlobalData.Active_modules.Devices[module_id].inputs[int.Parse(parsedcommand[3]) - 1] = 0;
                                    GlobalData.EventLog.Add($"[{ip}] Input{parsedcommand[3]} released");
                                }
                            }
                            break;
                        
                        // OUT carries its state in field 2. STOP and the RGB forms carry extra
                        // value fields after the channel.
                        case "OUT":
                            if (parsedcommand[2] == "ON") {
                                GlobalData.Active_modules.Devices[module_id].outputs[int.Parse(parsedcommand[3]) - 1] = 1;
                                // Switching an output on or off also sets the same index of
                                // analog_inputs to -1.
                                GlobalData.Active_modules.Devices[module_id].analog_inputs[int.Parse(parsedcommand[3]) - 1] = -1;
                                GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[3]} turned on");
                            } else if (parsedcommand[2] == "OFF") {
                                GlobalData.Active_modules.Devices[module_id].outputs[int.Parse(parsedcommand[3]) - 1] = 0;
                                GlobalData.Active_modules.Devices[module_id].analog_inputs[int.Parse(parsedcommand[3]) - 1] = -1;
                                GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[3]} turned off");
                            } else if (parsedcommand[2] == "STOP") {
                                // Field 4 is the level, and the output flag follows it. Example:
                                // "FN,OUT,STOP,2,0" sets Levels[1] to 0 and outputs[1] to 0, while
                                // any nonzero level sets outputs[1] to 1.
                                GlobalData.Active_modules.Devices[module_id].Levels[int.Parse(parsedcommand[3]) - 1] = int.Parse(parsedcommand[4]);
                                if(int.Parse(parsedcommand[4])==0)
                                    GlobalData.Active_modules.Devices[module_id].outputs[int.Parse(parsedcommand[3]) - 1] = 0;
                                else
                                    GlobalData.Active_modules.Devices[module_id].outputs[int.Parse(parsedcommand[3]) - 1] = 1;
                                GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[3]} level: {parsedcommand[4]}");
                            } else if (parsedcommand[2] == "RGBLEV" || parsedcommand[2] == "RGBSTOP") {
                                // On TORREREL-RGB&010, RGB levels always go to Levels[0..2]. The
                                // channel number field is not used.
                                if (GlobalData.Active_modules.Devices[module_id].type == "TORREREL-RGB&010") {
                                    GlobalData.Active_modules.Devices[module_id].Levels[0] = int.Parse(parsedcommand[3]);
                                    GlobalData.Active_modules.Devices[module_id].Levels[1] = int.Parse(parsedcommand[4]);
                                    GlobalData.Active_modules.Devices[module_id].Levels[2] = int.Parse(parsedcommand[5]);
                                    GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} levels: {parsedcommand[3]}, {parsedcommand[4]}, {parsedcommand[5]}");

                                    // When RGBmodes[0] is 2, the white level is the smallest of
                                    // the three. Example: 200, 150 and 90 give Levels[3] = 90.
                                    if (GlobalData.Active_modules.Devices[module_id].RGBmodes[0] == 2) {
                                        int white = Math.Min(int.Parse(parsedcommand[3]),Math.Min(int.Parse(parsedcommand[4]),int.Parse(parsedcommand[5])));
                                        GlobalData.Active_modules.Devices[module_id].Levels[3] = white;
                                    }
                                }
                                else if (GlobalData.Active_modules.Devices[module_id].type == "TORREREL-12xPWM"){
                                    // On TORREREL-12xPWM, RGB group n (counting from 1) takes
                                    // Levels[(n-1)*3 .. (n-1)*3+2]. Group 2 fills indexes 3, 4 and
                                    // 5.
                                    GlobalData.Active_modules.Devices[module_id].Levels[(int.Parse(parsedcommand[3])-1)*3] = int.Parse(parsedcommand[4]);
                                    GlobalData.Active_modules.Devices[module_id].Levels[(int.Parse(parsedcommand[3])-1)*3 + 1] = int.Parse(parsedcommand[5]);
                                    GlobalData.Active_modules.Devices[module_id].Levels[(int.Parse(parsedcommand[3])-1)*3 + 2] = int.Parse(parsedcommand[6]);
                                    GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[3]} levels: {parsedcommand[4]}, {parsedcommand[5]}, {parsedcommand[6]}");
                                    
                                    // Each colour's output flag is 1 only when its level is above
                                    // zero.
                                    if(int.Parse(parsedcommand[4]) > 0)
                                        GlobalData.Active_modules.Devices[module_id].outputs[(int.Parse(parsedcommand[3])-1)*3] = 1;
                                    else
                                        GlobalData.Active_modules.Devices[module_id].outputs[(int.Parse(parsedcommand[3])-1)*3] = 0;
                                    if(int.Parse(parsedcommand[5]) > 0)
                                        GlobalData.Active_modules.Devices[module_id].outputs[(int.Parse(parsedcommand[3])-1)*3+1] = 1;
                                    else
                                        GlobalData.Active_modules.Devices[module_id].outputs[(int.Parse(parsedcommand[3])-1)*3+1] = 0;
                                    if(int.Parse(parsedcommand[6]) > 0)
                                        GlobalData.Active_modules.Devices[module_id].outputs[(int.Parse(parsedcommand[3])-1)*3+2] = 1;
                                    else
                                        GlobalData.Active_modules.Devices[module_id].outputs[(int.Parse(parsedcommand[3])-1)*3+2] = 0;

                                    // The group's mode is read from index (n-1)*4, the first of
                                    // the four slots RGBMODE fills. White goes to index n+8: group
                                    // 1 uses index 9 and group 3 uses index 11, the same indexes
                                    // that rgbGroup+9 gives in the RGBLEV case.
                                    if (GlobalData.Active_modules.Devices[module_id].RGBmodes[(int.Parse(parsedcommand[3])-1)*4] == 2) {
                                        int white = Math.Min(int.Parse(parsedcommand[4]),Math.Min(int.Parse(parsedcommand[5]),int.Parse(parsedcommand[6])));
                                        GlobalData.Active_modules.Devices[module_id].Levels[int.Parse(parsedcommand[3])+8] = white;
                                        if(white > 0)
                                            GlobalData.Active_modules.Devices[module_id].outputs[int.Parse(parsedcommand[3])+8] = 1;
                                        else
                                            GlobalData.Active_modules.Devices[module_id].outputs[int.Parse(parsedcommand[3])+8] = 0;
                                    }
                                }
                            }
                            break;

                        // Same effect as "FN,OUT,STOP", but every field sits one position to the
                        // left: channel in field 2, level in field 3.
                        case "STOP":
                            GlobalData.Active_modules.Devices[module_id].Levels[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            if (int.Parse(parsedcommand[3]) == 0)
                                GlobalData.Active_modules.Devices[module_id].outputs[int.Parse(parsedcommand[2]) - 1] = 0;
                            else
                                GlobalData.Active_modules.Devices[module_id].outputs[int.Parse(parsedcommand[2]) - 1] = 1;
                            GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} level: {parsedcommand[3]}");
                            break;

                        // Same handling as the RGBLEV and RGBSTOP forms under OUT, with every
                        // field one position to the left. For other module types this reply
                        // changes nothing and is not logged.
                        case "RGBLEV":
                            if (GlobalData.Active_modules.Devices[module_id].type == "TORREREL-RGB&010") {
                                GlobalData.Active_modules.Devices[module_id].Levels[0] = int.Parse(parsedcommand[2]);
                                GlobalData.Active_modules.Devices[module_id].Levels[1] = int.Parse(parsedcommand[3]);
                                GlobalData.Active_modules.Devices[module_id].Levels[2] = int.Parse(parsedcommand[4]);
                                GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[1]} levels: {parsedcommand[2]}, {parsedcommand[3]}, {parsedcommand[4]}");

                                if (GlobalData.Active_modules.Devices[module_id].RGBmodes[0] == 2) {
                                    int white = Math.Min(int.Parse(parsedcommand[2]),Math.Min(int.Parse(parsedcommand[3]),int.Parse(parsedcommand[4])));
                                    GlobalData.Active_modules.Devices[module_id].Levels[3] = white;
                                }
                            }
                            else if (GlobalData.Active_modules.Devices[module_id].type == "TORREREL-12xPWM"){
                                // rgbGroup is 0-based. Group 1 is 0, so its colours sit at indexes
                                // 0 to 2.
                                int rgbGroup = int.Parse(parsedcommand[2]) - 1;
                                GlobalData.Active_modules.Devices[module_id].Levels[rgbGroup*3] = int.Parse(parsedcommand[3]);
                                GlobalData.Active_modules.Devices[module_id].Levels[rgbGroup*3 + 1] = int.Parse(parsedcommand[4]);
                                GlobalData.Active_modules.Devices[module_id].Levels[rgbGroup*3 + 2] = int.Parse(parsedcommand[5]);
                                GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} levels: {parsedcommand[3]}, {parsedcommand[4]}, {parsedcommand[5]}");

                                if(int.Parse(parsedcommand[3]) > 0)
                                    GlobalData.Active_modules.Devices[module_id].outputs[rgbGroup*3] = 1;
                                else
                                    GlobalData.Active_modules.Devices[module_id].outputs[rgbGroup*3] = 0;
                                if(int.Parse(parsedcommand[4]) > 0)
                                    GlobalData.Active_modules.Devices[module_id].outputs[rgbGroup*3+1] = 1;
                                else
                                    GlobalData.Active_modules.Devices[module_id].outputs[rgbGroup*3+1] = 0;
                                if(int.Parse(parsedcommand[5]) > 0)
                                    GlobalData.Active_modules.Devices[module_id].outputs[rgbGroup*3+2] = 1;
                                else
                                    GlobalData.Active_modules.Devices[module_id].outputs[rgbGroup*3+2] = 0;

                                // The white level is kept only when this group is in mode 2. In
                                // the other modes the white index is left untouched. RGBMODE
                                // stores the group's mode from index rgbGroup*4.
                                if (GlobalData.Active_modules.Devices[module_id].RGBmodes[rgbGroup*4] == 2) {
                                    // Example: group 2 with levels 40, 0 and 60 gives white 0,
                                    // stored at Levels[10], and outputs[10] is set to 0.
                                    int white = Math.Min(int.Parse(parsedcommand[3]),Math.Min(int.Parse(parsedcommand[4]),int.Parse(parsedcommand[5])));
                                    GlobalData.Active_modules.Devices[module_id].Levels[rgbGroup+9] = white;
                                    if(white > 0)
                                        GlobalData.Active_modules.Devices[module_id].outputs[rgbGroup+9] = 1;
                                    else
                                        GlobalData.Active_modules.Devices[module_id].outputs[rgbGroup+9] = 0;
                                }
                            }
                            break;
                        
                        // Sets the level, then sets the output flag from the raw text. The output
                        // is on unless field 3 is exactly "0".
                        case "LEV":
                            GlobalData.Active_modules.Devices[module_id].Levels[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            GlobalData.EventLog.Add($"[{ip}] Level{parsedcommand[2]} : {parsedcommand[3]}");
                            if (parsedcommand[3] != "0")
                                GlobalData.Active_modules.Devices[module_id].outputs[int.Parse(parsedcommand[2]) - 1] = 1;
                            else
                                GlobalData.Active_modules.Devices[module_id].outputs[int.Parse(parsedcommand[2]) - 1] = 0;
                            break;
                        
                        // Field 3 is parsed as a number, so any nonzero value turns the flag on.
                        case "LP":
                            if (int.Parse(parsedcommand[3]) == 0) {
                                GlobalData.Active_modules.Devices[module_id].mzt_lps[int.Parse(parsedcommand[2]) - 1] = false;
                                GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} lpf: OFF");
                            }
                            else {
                                GlobalData.Active_modules.Devices[module_id].mzt_lps[int.Parse(parsedcommand[2]) - 1] = true;
                                GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} lpf: ON");
                            }
                            break;

                        case "TMP":
                            // The value arrives in tenths. Example: "FN,TMP,1,215" stores 21.5 for
                            // channel 1.
                            GlobalData.Active_modules.Devices[module_id].mzt_temperatures[int.Parse(parsedcommand[2]) - 1] = float.Parse(parsedcommand[3]) / 10.0f;
                            GlobalData.EventLog.Add($"[{ip}] Input{parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "PAR":
                            // These list writes run on the UI thread through Dispatcher.Invoke,
                            // which blocks this handler until the write is done. The lambda reads
                            // the captured parsedcommand and module_id while the handler waits, so
                            // the values are still those of this line. Any parse error inside it
                            // comes back through Invoke to the catch below.
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                GlobalData.Active_modules.Devices[module_id].Parallel_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Parallel: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "TYPE":
                            // Stores the raw numeric mode, unlike MODE below, which writes
                            // InputModes on the UI thread.
                            GlobalData.Active_modules.Devices[module_id].mzt_modes[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} mode: {parsedcommand[3]}");
                            break;

                        case "HSP":
                            // Like TMP, the setpoint arrives in tenths and is stored and logged
                            // after dividing by 10.
                            GlobalData.Active_modules.Devices[module_id].mzt_hsps[int.Parse(parsedcommand[2]) - 1] = float.Parse(parsedcommand[3]) / 10.0f;
                            GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} hsp: {float.Parse(parsedcommand[3])/10.0f}");
                            break;

                        case "CSP":
                            GlobalData.Active_modules.Devices[module_id].mzt_csps[int.Parse(parsedcommand[2]) - 1] = float.Parse(parsedcommand[3]) / 10.0f;
                            GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} csp: {float.Parse(parsedcommand[3])/10.0f}");
                            break;
                        
                        case "SEN":
                            // The sensor value is stored as an integer without scaling.
                            GlobalData.Active_modules.Devices[module_id].mzt_sensors[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} sensor: {parsedcommand[3]}");
                            break;

                        case "MODE":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                // Writes the input mode for the 1-based input in field 2. The
                                // GETMODE queries queued on connect produce this reply.
                                GlobalData.Active_modules.Devices[module_id].InputModes[int.Parse(parsedcommand[2])-1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Input mode{parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "SCNO":
                            // SCNO and SCACT both write SceneToActivate_List, so whichever reply
                            // arrives last decides the stored value.
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                GlobalData.Active_modules.Devices[module_id].SceneToActivate_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Scene to activate: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "MINON":
                            // The minimum on value is stored unscaled, as is MINOFF further down.
                            GlobalData.Active_modules.Devices[module_id].mzt_minons[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} minon: {parsedcommand[3]}");
                            break;

                        case "CAL":
                            // The calibration value arrives in tenths, the same as HSP, CSP and
                            // HYS.
                            GlobalData.Active_modules.Devices[module_id].mzt_calibrations[int.Parse(parsedcommand[2]) - 1] = float.Parse(parsedcommand[3]) / 10.0f;
                            GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} cal: {float.Parse(parsedcommand[3])/10.0f}");
                            break;
                        
                        case "HYS":
                            GlobalData.Active_modules.Devices[module_id].mzt_hysteresis[int.Parse(parsedcommand[2]) - 1] = float.Parse(parsedcommand[3]) / 10.0f;
                            GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} hys: {float.Parse(parsedcommand[3])/10.0f}");
                            break;
                        
                        case "CHAR":
                            // The characteristic value is written to OutChar_List on the UI
                            // thread.
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                GlobalData.Active_modules.Devices[module_id].OutChar_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Characteristic: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "DIMMING":
                            // DIMMING reverses the usual order: field 2 is the state and field 3
                            // the channel. Any state other than "OFF" counts as on.
                            if (parsedcommand[2] == "OFF")
                                GlobalData.Active_modules.Devices[module_id].Dimmings[int.Parse(parsedcommand[3]) - 1] = false;
                            else 
                                GlobalData.Active_modules.Devices[module_id].Dimmings[int.Parse(parsedcommand[3]) - 1] = true;
                            GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[3]} dimming: {parsedcommand[2]}");
                            break;

                        case "RGBMODE":
                            if (GlobalData.Active_modules.Devices[module_id].type == "TORREREL-12xPWM") {
                                // On TORREREL-12xPWM the mode comes as a 4-character string, one
                                // character per block. j takes the values 0, 4, 8 and 12.
                                // Character j/4 sets RGBmodes[j..j+3]. "SRWS" makes indexes 4–7
                                // equal to 1 and 8–11 equal to 2.
                                for (int j = 0; j < 13; j += 4) {
                                    // A letter other than S, R or W leaves its block of four
                                    // unchanged. A string shorter than four characters throws when
                                    // a missing character is read; the blocks before it are
                                    // already set, and the line is logged as malformed.
                                    if (parsedcommand[2][j / 4] == 'S') {
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j] = 0;
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j+1] = 0;
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j+2] = 0;
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j+3] = 0;
                                    } else if(parsedcommand[2][j / 4] == 'R') {
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j] = 1;
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j+1] = 1;
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j+2] = 1;
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j+3] = 1;
                                    } else if(parsedcommand[2][j / 4] == 'W') {
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j] = 2;
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j+1] = 2;
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j+2] = 2;
                                        GlobalData.Active_modules.Devices[module_id].RGBmodes[j+3] = 2;
                                    }
                                }
                            } else {
                                // For every other type, the whole field must be a single letter,
                                // and only RGBmodes[0] is set. The white-level checks for the RGB
                                // type read this index.
                                if (parsedcommand[2] == "S") {
                                    GlobalData.Active_modules.Devices[module_id].RGBmodes[0] = 0;
                                } else if (parsedcommand[2] == "R") {
                                    GlobalData.Active_modules.Devices[module_id].RGBmodes[0] = 1;
                                } else if (parsedcommand[2] == "W") {
                                    GlobalData.Active_modules.Devices[module_id].RGBmodes[0] = 2;
                                }
                            }
                            break;
                        
                        case "PRESLEV":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                // Preset, minimum and maximum levels are each written on the UI
                                // thread. The GETPRESLEV, GETMINLEV and GETMAXLEV queries queued
                                // on connect produce these replies.
                                GlobalData.Active_modules.Devices[module_id].PresetLevel_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Preset level: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "MINLEV":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                GlobalData.Active_modules.Devices[module_id].MinLevel_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Minimum level: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "MAXLEV":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                GlobalData.Active_modules.Devices[module_id].MaxLevel_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Maximum level: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;
                        
                        case "MONDUR":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                // The monostable duration for the 1-based index in field 2 is
                                // written on the UI thread.
                                GlobalData.Active_modules.Devices[module_id].MonostableDuration_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Monostab dur.: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "THRESH":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                // The threshold value is written to Thresholds on the UI thread,
                                // like the list writes above.
                                GlobalData.Active_modules.Devices[module_id].Thresholds[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Threshold: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "RAMPRATE":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                // The ramp and hold rates are written on the UI thread. On OPTI
                                // lines, RAMPRATE goes to a per-slot array instead.
                                GlobalData.Active_modules.Devices[module_id].RampRate_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Ramp rate: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "HOLDRATE":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                GlobalData.Active_modules.Devices[module_id].HoldRate_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Hold rate: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "MINOFF":
                            // The minimum off value is stored unscaled.
                            GlobalData.Active_modules.Devices[module_id].mzt_minoffs[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            GlobalData.EventLog.Add($"[{ip}] Channel{parsedcommand[2]} minoff: {parsedcommand[3]}");
                            break;

                        case "SCACT":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                // Writes the same list as SCNO.
                                GlobalData.Active_modules.Devices[module_id].SceneToActivate_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Scene to activate: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;

                        case "STARTDELAY":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                // The start delay and the up and down durations are the replies to
                                // the queries queued for the shutter type on connect.
                                GlobalData.Active_modules.Devices[module_id].MotorStartDelay_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Start delay: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;
                        
                        case "DURUP":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                GlobalData.Active_modules.Devices[module_id].DurationUp_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Duration up: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;
                        
                        case "DURDOWN":
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                GlobalData.Active_modules.Devices[module_id].DurationDown_List[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[3]);
                            }));
                            GlobalData.EventLog.Add($"[{ip}] Duration down: {parsedcommand[2]} : {parsedcommand[3]}");
                            break;
                        
                        default:
                            // An FN command with no case is logged to both logs with the full
                            // line. The OPTI switch below ignores unknown commands without
                            // logging.
                            GlobalData.CommLog.Add($"[W] [{ip}] Unhandled TCP command: {singleLines[i]}");
                            GlobalData.SystemLog.Add($"[W] [{ip}] Unhandled TCP command: {singleLines[i]}");
                            break;
                    }
                }
                else if (parsedcommand[0] == "OPTI" && module_id != int.MaxValue) {
                    // On OPTI lines, field 2 is the 1-based slot number and field 3 is usually the
                    // channel inside that slot. Split("\r")[0] drops anything from a carriage
                    // return onward in the last field.
                    switch(parsedcommand[1]){
                        case "SENSOR":
                            // Sensor values are per slot and channel. TEMP reads them later to
                            // choose how to scale a temperature.
                            GlobalData.Active_modules.Devices[module_id].Sensors[int.Parse(parsedcommand[2])-1][int.Parse(parsedcommand[3])-1] = int.Parse(parsedcommand[4].Split("\r")[0]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: {parsedcommand[3]}, sensor: {parsedcommand[4].Split("\r")[0]}");
                            break;

                        case "MOVING":
                            // Field 3 is not used: the shutter state is kept once per slot, from
                            // field 4. MOVESTOP does the same.
                            GlobalData.Active_modules.Devices[module_id].ShutterStates[int.Parse(parsedcommand[2])-1] = int.Parse(parsedcommand[4].Split("\r")[0]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 1, level: {parsedcommand[4].Split("\r")[0]}");
                            break;

                        case "RAMPSTOP":
                            // RAMPSTOP and RAMPING make the same write. Only the log line text
                            // shows which reply came in.
                            GlobalData.Active_modules.Devices[module_id].PWMLevels[int.Parse(parsedcommand[2])-1][int.Parse(parsedcommand[3])-1] = int.Parse(parsedcommand[4]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: {parsedcommand[3]}, level: {parsedcommand[4]}");
                            break;

                        case "RAMPING":
                            GlobalData.Active_modules.Devices[module_id].PWMLevels[int.Parse(parsedcommand[2])-1][int.Parse(parsedcommand[3])-1] = int.Parse(parsedcommand[4]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: {parsedcommand[3]}, level: {parsedcommand[4]}");
                            break;

                        case "RAMPRATE":
                            // Ramp rates are kept per slot and channel.
                            GlobalData.Active_modules.Devices[module_id].RampRates[int.Parse(parsedcommand[2])-1][int.Parse(parsedcommand[3])-1] = int.Parse(parsedcommand[4]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: {parsedcommand[3]}, Ramp rate: {parsedcommand[4]}");
                            break;

                        case "MOVESTOP":
                            GlobalData.Active_modules.Devices[module_id].ShutterStates[int.Parse(parsedcommand[2])-1] = int.Parse(parsedcommand[4].Split("\r")[0]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 1, level: {parsedcommand[4].Split("\r")[0]}");
                            break;
                        
                        case "FANSPEED":
                            // The fan speed is in field 3 and is kept once per slot.
                            GlobalData.Active_modules.Devices[module_id].FanSpeeds[int.Parse(parsedcommand[2])-1] = int.Parse(parsedcommand[3].Split("\r")[0]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 1, Fan speed: {parsedcommand[3].Split("\r")[0]}");
                            break;

                        // FANDELTA, OFFSET and the heating and cooling mode and delay replies are
                        // accepted and have no effect. They are not logged.
                        case "FANDELTA":
                            break;

                        case "OFFSET":
                            break;

                        case "RGBRAMPSTOP":
                            // The three levels in fields 3 to 5 fill channels 0 to 2 of the slot.
                            // RGBRAMPING does the same.
                            GlobalData.Active_modules.Devices[module_id].PWMLevels[int.Parse(parsedcommand[2])-1][0] = int.Parse(parsedcommand[3]);
                            GlobalData.Active_modules.Devices[module_id].PWMLevels[int.Parse(parsedcommand[2])-1][1] = int.Parse(parsedcommand[4]);
                            GlobalData.Active_modules.Devices[module_id].PWMLevels[int.Parse(parsedcommand[2])-1][2] = int.Parse(parsedcommand[5]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 1, level: {parsedcommand[3]}, channel: 2, level: {parsedcommand[4]}, channel: 3, level: {parsedcommand[5]}");
                            break;

                        case "RGBRAMPING":
                            GlobalData.Active_modules.Devices[module_id].PWMLevels[int.Parse(parsedcommand[2])-1][0] = int.Parse(parsedcommand[3]);
                            GlobalData.Active_modules.Devices[module_id].PWMLevels[int.Parse(parsedcommand[2])-1][1] = int.Parse(parsedcommand[4]);
                            GlobalData.Active_modules.Devices[module_id].PWMLevels[int.Parse(parsedcommand[2])-1][2] = int.Parse(parsedcommand[5]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 1, level: {parsedcommand[3]}, channel: 2, level: {parsedcommand[4]}, channel: 3, level: {parsedcommand[5]}");
                            break;

                        case "SHADINGTIME":
                            // The shading time and start delay come from field 4 and are kept once
                            // per slot.
                            GlobalData.Active_modules.Devices[module_id].ShadingTimes[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[4].Split("\r")[0]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 1, Shading time: {parsedcommand[4].Split("\r")[0]}");
                            break;

                        case "SHADINGSTARTDELAY":
                            GlobalData.Active_modules.Devices[module_id].ShadingStartDelays[int.Parse(parsedcommand[2]) - 1] = int.Parse(parsedcommand[4].Split("\r")[0]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 1, Shading start delay: {parsedcommand[4].Split("\r")[0]}");
                            break;

                        case "HEATINGMODE":
                            break;

                        case "COOLINGMODE":
                            break;

                        case "HEATINGDELAY":
                            break;

                        case "COOLINGDELAY":
                            break;

                        case "HEATINGSP":
                            // The heating and cooling setpoints arrive in tenths, from field 3,
                            // and are kept once per slot.
                            GlobalData.Active_modules.Devices[module_id].HeatingSetpoints[int.Parse(parsedcommand[2])-1] = float.Parse(parsedcommand[3].Split("\r")[0])/10.0f;
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 1, hsp: {float.Parse(parsedcommand[3].Split("\r")[0])/10.0f}");
                            break;

                        case "COOLINGSP":
                            GlobalData.Active_modules.Devices[module_id].CoolingSetpoints[int.Parse(parsedcommand[2])-1] = float.Parse(parsedcommand[3].Split("\r")[0])/10.0f;
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 1, csp: {float.Parse(parsedcommand[3].Split("\r")[0])/10.0f}");
                            break;

                        case "NANOS":
                            // Fields 3 to 6 describe slots 1 to 4, so the slot number sent back is
                            // j-2. Example: a marker in field 4 queues queries for slot 2.
                            for (int j = 3; j < 7; j++) {
                                // An "EMPTY" slot is stored as an empty string and gets no
                                // queries.
                                if (parsedcommand[j].Contains("EMPTY")) {
                                    parsedcommand[j] = "";
                                }
                                else {
                                    // The marker checks use Contains and run in this order. The
                                    // first marker found in the field decides the queries, and a
                                    // field with no known marker gets none.
                                    if (parsedcommand[j].Contains("FCC")) {
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETHEATINGSP," + (j-2));
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETCOOLINGSP," + (j-2));
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,CURRENTSENSOR," + (j-2) + ",1");
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,CURRENTSENSOR," + (j-2) + ",2");
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETTEMP," + (j-2) + ",1");
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETTEMP," + (j-2) + ",2");
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETFANSPEED," + (j-2));
                                    }
                                    else if (parsedcommand[j].Contains("1xSH")) {
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETOUTLEV," + (j-2));
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETSHADINGTIME," + (j-2));
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETSHADINGSTARTDELAY," + (j-2));
                                    }
                                    else if (parsedcommand[j].Contains("4x5A")) {
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETOUTLEV," + (j-2));
                                    }
                                    else if (parsedcommand[j].Contains("2x16A")) {
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETOUTLEV," + (j-2));
                                    }
                                    else if (parsedcommand[j].Contains("4xPWM")) {
                                        // PWM slots ask for output level with channel 0, then the
                                        // ramp rate of each of the four channels.
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETOUTLEV," + (j-2) + ",0");
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETRAMPRATE," + (j-2) + ",1");
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETRAMPRATE," + (j-2) + ",2");
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETRAMPRATE," + (j-2) + ",3");
                                        GlobalData.TCPSendQueueAdd(ip, "OPTI,GETRAMPRATE," + (j-2) + ",4");
                                    }
                                }
                            }
                            // The slot list is replaced as a whole. Its order matches fields 3 to
                            // 6, which the OUTLEV case depends on to find a slot's kind.
                            GlobalData.Active_modules.Devices[module_id].Nanos = new ObservableCollection<string> {parsedcommand[3],parsedcommand[4],parsedcommand[5],parsedcommand[6].Split("\r")[0]};
                            GlobalData.EventLog.Add($"[{ip}] Nanos: {parsedcommand[3]}, {parsedcommand[4]}, {parsedcommand[5]}, {parsedcommand[6].Split("\r")[0]}");
                            break;

                        case "OUTLEV":
                            // OUTLEV can only be handled after NANOS has filled Nanos. A slot
                            // number outside the list throws ArgumentOutOfRangeException, which
                            // the catch logs as malformed.
                            var nanos = GlobalData.Active_modules.Devices[module_id].Nanos[int.Parse(parsedcommand[2])-1];

                            if (nanos.Contains("4xPWM")) {
                                GlobalData.Active_modules.Devices[module_id].PWMLevels[int.Parse(parsedcommand[2])-1][int.Parse(parsedcommand[3])-1] = int.Parse(parsedcommand[4]);
                                // The PWM branch leaves the switch early, so PWM level replies are
                                // not logged, unlike the other two branches.
                                break;
                            }
                            else if (nanos.Contains("1xSH")) {
                                GlobalData.Active_modules.Devices[module_id].ShutterStates[int.Parse(parsedcommand[2])-1] = int.Parse(parsedcommand[4].Split("\r")[0]);
                            }
                            else {
                                // Any slot without the PWM or shutter marker is treated as relays
                                // and indexed by channel.
                                GlobalData.Active_modules.Devices[module_id].RelayStates[int.Parse(parsedcommand[2])-1][int.Parse(parsedcommand[3])-1] = int.Parse(parsedcommand[4].Split("\r")[0]);
                            }
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: {parsedcommand[3]}, level: {parsedcommand[4].Split("\r")[0]}");
                            break;

                        case "OUT":
                            // Relay state per slot and channel. This is the OPTI counterpart of
                            // the FN OUT case.
                            GlobalData.Active_modules.Devices[module_id].RelayStates[int.Parse(parsedcommand[2])-1][int.Parse(parsedcommand[3])-1] = int.Parse(parsedcommand[4]);
                            GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: {parsedcommand[3]}, level: {parsedcommand[4]}");
                            break;

                        case "TEMP":
                            // The sensor value stored by SENSOR chooses the scale. Sensor values
                            // above 3 use raw minus 50, and all others use raw / 10.
                            if (GlobalData.Active_modules.Devices[module_id].Sensors[int.Parse(parsedcommand[2])-1][int.Parse(parsedcommand[3])-1] > 3) {
                                // Readings of 10000 or more in raw form fail this test and leave
                                // the stored temperature unchanged.
                                if (float.Parse(parsedcommand[4].Split("\r")[0]) / 10.0f < 1000) {
                                    // Example: a raw value of 250 with a sensor value above 3 is
                                    // stored as "200°C". With a sensor value of 3 or less, the
                                    // same raw value is stored as "25°C".
                                    GlobalData.Active_modules.Devices[module_id].Temperatures[int.Parse(parsedcommand[2])-1][int.Parse(parsedcommand[3])-1] = $"{float.Parse(parsedcommand[4].Split("\r")[0])-50.0f}°C";
                                    GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 1, temp: {float.Parse(parsedcommand[4].Split("\r")[0])-50.0f}");
                                }
                            }
                            else {
                                if (float.Parse(parsedcommand[4].Split("\r")[0]) / 10.0f < 1000) {
                                    GlobalData.Active_modules.Devices[module_id].Temperatures[int.Parse(parsedcommand[2])-1][int.Parse(parsedcommand[3])-1] = $"{float.Parse(parsedcommand[4].Split("\r")[0])/10.0f}°C";
                                    GlobalData.EventLog.Add($"[{ip}] nano: {parsedcommand[2]}, channel: 2, temp: {float.Parse(parsedcommand[4].Split("\r")[0])/10.0f}");
                                }
                            }
                            break;
                        
                        default:
                            // Unknown OPTI commands are dropped without any log entry.
                            break;
                    }
                }
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is IndexOutOfRangeException || ex is ArgumentOutOfRangeException) {
                    // Only the system log gets the exception message. Exception types outside the
                    // filter are not caught here and leave this handler.
                    GlobalData.CommLog.Add($"[W] [{ip}] Malformed TCP command: {singleLines[i]}");
                    GlobalData.SystemLog.Add($"[W] [{ip}] Malformed TCP command: {singleLines[i]} : {ex.Message}");
                }
            }
            // The handler returns true even when lines were malformed or ignored.
            return true;
        }


        /// <summary>
        /// Finds the MAC for an IP by running arp and cutting its output at dashes. The MAC is
        /// returned as six colon-separated pairs, or as "not found" when the output has fewer than
        /// nine dash-separated pieces.
        /// </summary>
        public string GetMacAddress(string ipAddress)
        {
            string macAddress = string.Empty;
            using Process pProcess = new Process();

            // Runs arp with no shell and no window, so the output can be redirected and read.
            pProcess.StartInfo.FileName = "arp";
            pProcess.StartInfo.Arguments = "-a " + ipAddress;
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.StartInfo.CreateNoWindow = true;
            pProcess.Start();

            // ReadToEnd returns once arp closes its output, which makes this call wait for the
            // lookup to finish.
            string strOutput = pProcess.StandardOutput.ReadToEnd();
            // Example: when the output holds one "---" before a single entry written as six
            // dash-separated pairs, pieces 0 to 2 come from the three dashes. Piece 3 then ends
            // with the first pair, pieces 4 to 7 are pairs two to five, and piece 8 starts with
            // the sixth pair.
            string[] substrings = strOutput.Split('-');

            if (substrings.Length >= 9)
            {
                // Keeps the last two characters of piece 3 and the first two of piece 8. The
                // pieces in between are used as they are.
                macAddress = substrings[3].Substring(Math.Max(0, substrings[3].Length - 2))
                         + ":" + substrings[4] + ":" + substrings[5] + ":" + substrings[6] + ":" + substrings[7] + ":" + substrings[8].Substring(0, 2);
                return macAddress;
            }
            
            else
            {
                GlobalData.SystemLog.Add($"Error 5545 : {ipAddress}: {strOutput}");
                // The lowercase text becomes "NOT FOUND" after the caller's ToUpper, which is the
                // value onUDPrecv compares against.
                return "not found";
            }
        }


        /// <summary>
        /// Handles one discovery reply. It updates or adds the device on the UI thread, checks the
        /// resulting index, and starts one TCP listening thread for the device unless its
        /// TCPThreadStarted flag is already set. Every path returns false.
        /// </summary>
        private bool onUDPrecv(string ip, string[]? details)
        {
            // 7078 is the default port for the TCP connection. Only replies that contain the
            // checked marker switch it to 7980.
            int port = 7078;

            // Replies from any of this PC's own addresses are ignored.
            if (Dns.GetHostEntry(Dns.GetHostName()).AddressList.Any(a => a.ToString() == ip))
                return false;
            
            // details is dereferenced without a null check, so a reply without details fails here,
            // outside the try below.
            string mac;
            if (details![0].Replace("\r\n", "").Contains("P5_OPTI_LITE")) {
                mac = GetMacAddress(ip).ToUpper();
                if (mac != "NOT FOUND") {
                    // When the MAC is found, the reply's details are replaced by a fixed six-field
                    // set that carries the MAC and the port text. When it is not found, the
                    // original details are kept, but the port still changes.
                    details = new string[] {"OPTI","OPTI-LITE","-",mac,"-","7980"};
                    GlobalData.CommLog.Add($"{ip} : Opti detected");
                }
                port = 7980;
            }
            
            try {
                // UpdateItem runs synchronously on the UI thread, so the lookup right after it
                // sees the added or updated entry.
                Application.Current.Dispatcher.Invoke(new Action(() => {
                        GlobalData.Active_modules.UpdateItem(ip,details);
                }));

                // Three checks guard the index before it is used: not found, the placeholder at
                // index 0, and past the end of the list.
                int id = GlobalData.Active_modules.GetIdByIp(ip);
                if (id == int.MaxValue) {
                    GlobalData.SystemLog.Add($"Error 5544 : {ip}");
                    return false;
                }
                // Index 0 is the "null" placeholder added in the constructor and in
                // RefreshButtonHandle, so it is never given a TCP connection.
                if (id < 1){
                    GlobalData.SystemLog.Add($"Error 5540");
                    return false;
                }
                if (id >= GlobalData.Active_modules.Devices.Count) {
                    GlobalData.SystemLog.Add($"Error 5541 : {id} : {ip}");
                    return false;
                }

                // The flag stops repeated UDP replies from starting a second thread for the same
                // device. TCPEventHandler clears it on DROP and CANNOT_REACH, so the next reply
                // after a lost connection starts a new thread.
                if (GlobalData.Active_modules.Devices[id].TCPThreadStarted == false) {
                    // The lambda reads Devices[id].ip_address when the new thread runs, not when
                    // it is created.
                    Thread tempthread = new Thread(() => TCPComm.StartListening(GlobalData.Active_modules.Devices[id].ip_address,port));
                    tempthread.Start();
                    GlobalData.Active_modules.Devices[id].TCPThreadStarted = true;
                    GlobalData.CommLog.Add($"{ip} : Thread started for TCP connection");
                }

            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so one bad reply does not stop discovery.
                GlobalData.SystemLog.Add($"5774 : {e.ToString()}");
            }
            return false;
        }


        /// <summary>
        /// Reacts to a change of the selected tab. Only OPTI-LITE tabs retarget the shared
        /// GlobalData.itemsControl.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tab content. Comparing
            // OriginalSource keeps only changes made by a TabControl itself.
            if(e.OriginalSource is TabControl)
            {
                TabControl tabControl = sender as TabControl;
                var module = tabControl.SelectedItem as Gridline;
                // Only OPTI-LITE tabs redirect the shared itemsControl to a one-item list of the
                // selected module. The OPTI-LITE view that sets itemsControl is built after this
                // event, so the list is set once the new tab content has loaded.
                if(module != null && module.type == "OPTI-LITE"){
                    Dispatcher.BeginInvoke(new Action(() => {
                        GlobalData.itemsControl.ItemsSource = new ObservableCollection<Gridline>(){module};
                    }), DispatcherPriority.Loaded);
                }
            }
        }


        private void DownloadList(object sender, RoutedEventArgs e)
        {
            // Builds the export text before the dialog opens, then writes it only if the user
            // confirms.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "dat files (*.dat)|*.dat|All files (*.*)|*.*";
            // FilterIndex is 1-based, so 2 preselects the "All files" entry.
            saveFileDialog.FilterIndex = 2;
            saveFileDialog.FileName = "DeviceList.dat";

            string text = "";
            foreach (var item in GlobalData.Active_modules.Devices){
                // Entries with an empty ip_address, such as a placeholder without one, are left
                // out.
                if(item.ip_address != ""){
                    // Each line is "hostname;ip;" with the hostname trimmed. Example: host "node1
                    // " at an address gives "node1;address;" followed by "\n".
                    text = text + item.hostname.Trim() + ";" + item.ip_address + ";\n";
                }
            }

            // ShowDialog returns true only when the user confirms, so a cancel writes nothing.
            if (saveFileDialog.ShowDialog() == true)
            {
                File.WriteAllText(saveFileDialog.FileName, text);
            }
        }


        /// <summary>
        /// Clears the device list down to a new placeholder, rebinds the tab control to the new
        /// collection, selects the placeholder tab, and starts a new discovery round that refills
        /// the list through onUDPrecv.
        /// </summary>
        private void RefreshButtonHandle(object sender, RoutedEventArgs e)
        {
            ObservableCollection<Gridline> mod = new ObservableCollection<Gridline>{new Gridline {type="null"}};
            // The list is replaced, not cleared, so the tab control must be pointed at the new
            // collection on the next line.
            GlobalData.Active_modules.Devices = mod;
            TabControl1.ItemsSource = GlobalData.Active_modules.Devices;
            TabControl1.SelectedIndex = 0;

            new UDPChecker(onUDPrecv,GlobalData.SystemLog.Add);
        }


        /// <summary>
        /// Marks each device visible or collapsed by a case-insensitive substring match of the text
        /// box against mac, ip_address, hostname or type.
        /// </summary>
        private void FilterList(object sender, System.Windows.RoutedEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;

            foreach (var item in GlobalData.Active_modules.Devices){
                // Empty filter text matches every entry, because Contains with an empty string is
                // true. The placeholder entry also matches text found in "null".
                if( (item.mac.Contains(textBox.Text, StringComparison.InvariantCultureIgnoreCase) ||
                    item.ip_address.Contains(textBox.Text, StringComparison.InvariantCultureIgnoreCase) ||
                    item.hostname.Contains(textBox.Text, StringComparison.InvariantCultureIgnoreCase) ) ||
                    item.type.Contains(textBox.Text, StringComparison.InvariantCultureIgnoreCase))
                {
                    // IsFiltered holds the Visibility value names as strings, "Visible" or
                    // "Collapsed".
                    item.IsFiltered = "Visible";
                }
                else{
                    item.IsFiltered = "Collapsed";
                }
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            GlobalData.EventLog.Add("button pressed");
            TabItem tabItem = new TabItem();
            tabItem.Header = "testz";
            tabItem.Name = "tesdtzsd";
        }
    }
}
