/*
 * Fetches config.xml from a device over HTTP and copies its output and input labels into that
 * device's entry in GlobalData.Active_modules.Devices. StartThreadForGetinfo runs getinfo on a new
 * thread so the blocking request stays off the caller. getinfo flags the request as in progress,
 * streams the XML, logs the outcome to the comm or system log, then clears the flag and sets
 * accessible.
 */
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Xml;


namespace RenbeRex;

internal class HTTP
{
    /// <summary>
    /// The thread is a foreground thread by default and its bool result is discarded; id must be a
    /// valid index into Devices when it runs.
    /// </summary>
    public static void StartThreadForGetinfo(int id)
    {
        ThreadStart start = () => getinfo(id);
        Thread thread = new Thread(start);
        thread.Start();
    }
    
    public static bool getinfo(int id)
    {
        GlobalData.Active_modules.Devices[id].IsStatusRequestInProgress = true;

        int index = 0;
        bool success = false;
        // Only these five exact, case-sensitive type strings get a request; any other type skips
        // to the end with success still false.
        if (GlobalData.Active_modules.Devices[id].type == "TORREREL-12xIO" 
            || GlobalData.Active_modules.Devices[id].type == "TORREREL-8x16A" 
            || GlobalData.Active_modules.Devices[id].type== "TORREREL-4xSH" 
            || GlobalData.Active_modules.Devices[id].type == "TORREREL-RGB&010" 
            || GlobalData.Active_modules.Devices[id].type == "TORREREL-12xDIO")
        {
            try
            {

                WebRequest req = HTTP_handler.CreateGetRequest(GlobalData.Active_modules.Devices[id].ip_address, "config.xml");
                using (WebResponse response = req.GetResponse())
                {
                    using (XmlReader reader = XmlReader.Create(response.GetResponseStream()))
                    {
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name) 
                                {
                                    // Example: <channel number="3"> sets index to 3, so the
                                    // following label and inlabel text goes to position 2 of each
                                    // list. One parsed number is enough to make success true, even
                                    // if reading fails later.
                                    case "channel":
                                        String number = reader["number"];
                                        if (number != null)
                                        {
                                            index = int.Parse(number);
                                            success = true;                                            
                                        }
                                        break;
                                    case "label":
                                        // Read moves onto the node after the start tag, normally
                                        // its text, and Value then holds the label string.
                                        if (reader.Read())
                                        {
                                            GlobalData.Active_modules.Devices[id].OutputLabel_List[index-1]=(reader.Value);
                                        }
                                        break;
                                    case "inlabel":
                                        if (reader.Read())
                                        {
                                            GlobalData.Active_modules.Devices[id].InputLabel_List[index-1]=(reader.Value);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }

                    }

                }
                GlobalData.CommLog.Add(GlobalData.Active_modules.Devices[id].ip_address + " : HTTP request OK.");

            }

            catch (WebException)
            {
                // Any WebException, such as a refused connection, failed authentication or an
                // error status, is logged here.
                GlobalData.CommLog.Add(GlobalData.Active_modules.Devices[id].ip_address + " : HTTP File not found: config.xml");
            }
            catch (Exception ex)
            {
                // Other exceptions, such as a non-numeric channel number or an index outside the
                // label list, go to the system log with their full text.
                GlobalData.SystemLog.Add("6549 : " + ex.ToString());
            }

          

        }
        // Reached after both catch paths as well as after success.
        GlobalData.Active_modules.Devices[id].IsStatusRequestInProgress = false;
        GlobalData.Active_modules.Devices[id].accessible= success;          
        return success;
    }
}
