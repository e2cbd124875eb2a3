/*
 * Keeps the list of discovered modules and turns each discovery reply into a device entry.
 * UpdateItem takes the sender's IP and the comma-split reply fields and finds the entry by MAC,
 * first adding and sizing a new one if none matches. It then refreshes the entry's identity
 * fields, maps the type code to a type name and marks which input and output slots exist.
 * GetIdByIp and GetIDByMAC return a list index, or int.MaxValue when nothing matches, so callers
 * must test for that value before indexing Devices. The copy window elsewhere in the program binds
 * its combo boxes straight to Devices.
 */
using System;
using System.Collections.ObjectModel;

namespace RenbeRex
{
public class Active_modules_class
{
    /// <summary>
    /// Entries are only ever appended in this class, so an index returned by the lookups keeps
    /// pointing at the same device unless something else removes items.
    /// </summary>
    public ObservableCollection<Gridline> Devices;

    public Active_modules_class()
    {
        Devices = new ObservableCollection<Gridline>();
    }

    /// <summary>
    /// Linear search that returns the index of the first entry with exactly this IP string. On no
    /// match it writes a warning to the system log and returns int.MaxValue, not -1.
    /// </summary>
    public int GetIdByIp(string ip)
    {
        for (int i = 0; i < Devices.Count; i++)
        {
            if (Devices[i].ip_address == ip)
                return i;

        }
        GlobalData.SystemLog.Add("Warning 7731 : " + ip);
        return int.MaxValue;
    }
    /// <summary>
    /// The same scan keyed on MAC, using exact, case-sensitive string comparison. On no match it
    /// returns int.MaxValue without logging, so the first sighting of a device adds no warning.
    /// </summary>
    public int GetIDByMAC(string mac)
    {
        for (int i = 0; i < Devices.Count; i++)
        {
            if (Devices[i].mac == mac)
                return i;

        }
        return int.MaxValue;
    }
    /// <summary>
    /// Merges one discovery reply into the list. details must hold at least five fields: [1] type
    /// code, [2] version, [3] MAC and [4] hostname; [0] is not read here. Returns false for a short
    /// reply or a failed lookup. Otherwise it returns true when the entry's TCPonline flag is
    /// false, so the caller learns whether the device currently has no live TCP link.
    /// </summary>
    public bool UpdateItem(string ip_address, string[] details)
    {
        // NEW records whether this call created the entry, so the per-device collections are built
        // once only and later replies never wipe the state stored in them.
        bool NEW = false;
        int item_id = int.MaxValue;
        string type = "";
        // Five or more fields are needed because index 4 is the highest one read. Shorter replies
        // fall to the else branch and change nothing.
        if (details.Length > 4)
        {
            // Find device according to MAC
            if (GetIDByMAC(details[3]) == int.MaxValue)
            {
                // New item
                Devices.Add(new Gridline { ip_address = ip_address, mac = details[3] });
                // Matching by MAC rather than IP lets a device that changes address keep its
                // entry; the stored IP is rewritten further down on every reply.
                NEW = true;
            }
            // A second lookup fetches the index in both cases. For a new device it finds the entry
            // just appended at the end, because no earlier entry had this MAC.
            item_id = GetIDByMAC(details[3]);
            if (item_id == int.MaxValue)
            {
                GlobalData.SystemLog.Add("Critical error");
                return false;
            }

            //Device is either new or already identified 

            if (NEW)
            {
                // Every collection is created fresh for a new entry. HasInput_l and HasOutput_l in
                // particular must exist before the slot-marking loops at the end, which write to
                // them by index.
                Devices[item_id].Commands = "";
                Devices[item_id].IsFiltered = "Visible";
                Devices[item_id].outputs = new ObservableCollection<int>();
                Devices[item_id].inputs = new ObservableCollection<int>();
                Devices[item_id].analog_inputs = new ObservableCollection<int>();
                Devices[item_id].mzt_temperatures = new ObservableCollection<float>();
                Devices[item_id].mzt_hsps = new ObservableCollection<float>();
                Devices[item_id].mzt_csps = new ObservableCollection<float>();
                Devices[item_id].mzt_sensors = new ObservableCollection<int>();
                Devices[item_id].mzt_modes = new ObservableCollection<int>();
                Devices[item_id].mzt_minons = new ObservableCollection<int>();
                Devices[item_id].mzt_minoffs = new ObservableCollection<int>();
                Devices[item_id].mzt_lps = new ObservableCollection<bool>();
                Devices[item_id].mzt_calibrations = new ObservableCollection<float>();
                Devices[item_id].mzt_hysteresis = new ObservableCollection<float>();

                //Initialize IO controls
                Devices[item_id].Dimmings = new ObservableCollection<bool>();
                Devices[item_id].RGBmodes = new ObservableCollection<int>();
                Devices[item_id].Thresholds = new ObservableCollection<int>();
                Devices[item_id].Levels = new ObservableCollection<int>();


                Devices[item_id].InputModes = new ObservableCollection<int>();
                Devices[item_id].SceneToActivate_List = new ObservableCollection<int>();
                Devices[item_id].InputLabel_List = new ObservableCollection<string>();
                Devices[item_id].OutputLabel_List = new ObservableCollection<string>();


                Devices[item_id].HasInput_l = new ObservableCollection<bool>();
                Devices[item_id].HasOutput_l = new ObservableCollection<bool>();


                Devices[item_id].PresetLevel_List = new ObservableCollection<int>();
                Devices[item_id].MinLevel_List = new ObservableCollection<int>();
                Devices[item_id].MaxLevel_List = new ObservableCollection<int>();
                Devices[item_id].RampRate_List = new ObservableCollection<int>();
                Devices[item_id].HoldRate_List = new ObservableCollection<int>();
                Devices[item_id].OutChar_List = new ObservableCollection<int>();
                Devices[item_id].MonostableDuration_List = new ObservableCollection<int>();
                Devices[item_id].MotorStartDelay_List = new ObservableCollection<int>();
                Devices[item_id].DurationUp_List = new ObservableCollection<int>();
                Devices[item_id].DurationDown_List = new ObservableCollection<int>();
                Devices[item_id].Parallel_List = new ObservableCollection<int>();

                //Initialize display elements
                Devices[item_id].Nanos = new ObservableCollection<string>() { "", "", "", "" };

                // Fixed 4-by-4 grids of zeros. Unlike the per-channel lists, these have a set size
                // and are not extended by the loop below.
                Devices[item_id].RelayStates = new ObservableCollection<ObservableCollection<int>>()
                {
                    new ObservableCollection<int>() { 0, 0, 0, 0 },
                    new ObservableCollection<int>() { 0, 0, 0, 0 },
                    new ObservableCollection<int>() { 0, 0, 0, 0 },
                    new ObservableCollection<int>() { 0, 0, 0, 0 }
                };
                Devices[item_id].PWMLevels = new ObservableCollection<ObservableCollection<int>>()
                {
                    new ObservableCollection<int>() { 0, 0, 0, 0 },
                    new ObservableCollection<int>() { 0, 0, 0, 0 },
                    new ObservableCollection<int>() { 0, 0, 0, 0 },
                    new ObservableCollection<int>() { 0, 0, 0, 0 }
                };
                Devices[item_id].RampRates = new ObservableCollection<ObservableCollection<int>>()
                {
                    new ObservableCollection<int>() { 0, 0, 0, 0 },
                    new ObservableCollection<int>() { 0, 0, 0, 0 },
                    new ObservableCollection<int>() { 0, 0, 0, 0 },
                    new ObservableCollection<int>() { 0, 0, 0, 0 }
                };
                Devices[item_id].ShutterStates = new ObservableCollection<int>() { 0, 0, 0, 0 };
                Devices[item_id].ShadingTimes = new ObservableCollection<int>() { 0, 0, 0, 0 };
                Devices[item_id].ShadingStartDelays = new ObservableCollection<int>() {0, 0, 0, 0 };

                Devices[item_id].Temperatures =
                     new ObservableCollection<ObservableCollection<string>>() {
                    new ObservableCollection<string>() { "--", "--" },
                    new ObservableCollection<string>() { "--", "--" },
                    new ObservableCollection<string>() { "--", "--" },
                    new ObservableCollection<string>() { "--", "--" }
                     };
                Devices[item_id].Sensors = new ObservableCollection<ObservableCollection<int>>() {
                    new ObservableCollection<int>() { 0, 0 },
                    new ObservableCollection<int>() { 0, 0 },
                    new ObservableCollection<int>() { 0, 0 },
                    new ObservableCollection<int>() { 0, 0 }
                };
                Devices[item_id].HeatingSetpoints = new ObservableCollection<float>() { 0.0f, 0.0f, 0.0f, 0.0f };
                Devices[item_id].CoolingSetpoints = new ObservableCollection<float>() { 0.0f, 0.0f, 0.0f, 0.0f };
                Devices[item_id].FanSpeeds = new ObservableCollection<int>() { 0, 0, 0, 0 };


                // Fills each per-channel list to 17 entries, indices 0 through 16. The largest
                // count assigned below is 16, so the HasInput_l[i] and HasOutput_l[i] writes stay
                // in range. A count above 17 would make those writes throw
                // ArgumentOutOfRangeException.
                for (int i = 0; i < (16 + 1); i++)
                {
                    Devices[item_id].outputs.Add(0);
                    Devices[item_id].inputs.Add(0);
                    Devices[item_id].analog_inputs.Add(0);
                    Devices[item_id].Levels.Add(0);
                    Devices[item_id].mzt_temperatures.Add(0.0f);
                    Devices[item_id].mzt_hsps.Add(0.0f);
                    Devices[item_id].mzt_csps.Add(0.0f);
                    Devices[item_id].mzt_sensors.Add(0);
                    Devices[item_id].mzt_modes.Add(0);
                    Devices[item_id].mzt_minons.Add(0);
                    Devices[item_id].mzt_minoffs.Add(0);
                    Devices[item_id].mzt_lps.Add(false);
                    Devices[item_id].mzt_calibrations.Add(0.0f);
                    Devices[item_id].mzt_hysteresis.Add(0.0f);
                    Devices[item_id].Dimmings.Add(false);
                    Devices[item_id].RGBmodes.Add(0);
                    Devices[item_id].Thresholds.Add(0);
                    Devices[item_id].InputModes.Add(255);
                    Devices[item_id].SceneToActivate_List.Add(255);
                    Devices[item_id].InputLabel_List.Add("");
                    Devices[item_id].OutputLabel_List.Add("");

                    Devices[item_id].HasOutput_l.Add(false);
                    Devices[item_id].HasInput_l.Add(false);

                    Devices[item_id].PresetLevel_List.Add(65535);
                    Devices[item_id].MinLevel_List.Add(65535);
                    Devices[item_id].MaxLevel_List.Add(65535);
                    Devices[item_id].RampRate_List.Add(65535);
                    Devices[item_id].HoldRate_List.Add(65535);
                    Devices[item_id].OutChar_List.Add(65535);
                    Devices[item_id].MonostableDuration_List.Add(65535);
                    Devices[item_id].MotorStartDelay_List.Add(65535);
                    Devices[item_id].DurationUp_List.Add(65535);
                    Devices[item_id].DurationDown_List.Add(65535);
                    Devices[item_id].Parallel_List.Add(65535);

                } //For over 16
            } //New device setup

            //Setup device

            switch (details[1])
            {
                // Short type codes from the reply map to full type names, and M and PWM give the
                // same name. A code not listed leaves type as the empty string. When the code
                // already contains the full prefix, the check after the switch takes it verbatim
                // instead. That is how types with no short code here still reach the count table
                // below.
                case "REL":
                    type = "TORREREL-8x16A";
                    break;
                case "DIM":
                    type = "TORREREL-6x2AD";
                    break;
                case "SH":
                    type = "TORREREL-4xSH";
                    break;
                case "M":
                    type = "TORREREL-12xPWM";
                    break;
                case "MZT":
                    type = "TORREREL-12xMZT";
                    break;
                case "PWM":
                    type = "TORREREL-12xPWM";
                    break;
                case "OPTI-LITE":
                    type = "OPTI-LITE";
                    break;
            }


            // If new type - FULLY identify new module
            if (details[1].Contains("TORREREL-"))
                type = details[1];


            //Setup common

            Devices[item_id].hostname = details[4];
            // These fields are overwritten on every reply, whether or not the entry is new.
            // LastSeen takes the local time at which this reply was handled.
            Devices[item_id].mac = details[3];
            Devices[item_id].version = details[2];
            Devices[item_id].LastSeen = DateTime.Now;
            Devices[item_id].type = type;
            Devices[item_id].ip_address = ip_address;

            #region Setup module dependent
            // Sets the channel counts for each type name. An empty or unlisted type matches no
            // branch, so InputCount and OutputCount keep whatever values the entry already had.
            // Example: code REL maps to an 8-in, 8-out type, and code SH gives 8 inputs but only 4
            // outputs.
            if (type == "TORREREL-12xIO")
            {
                Devices[item_id].InputCount = 12;
                Devices[item_id].OutputCount = 13;
            }
            if (type == "TORREREL-12xDIO")
            {
                Devices[item_id].InputCount = 12;
                Devices[item_id].OutputCount = 12;
            }
            if (type == "TORREREL-12xMZT")
            {
                Devices[item_id].InputCount = 12;
                Devices[item_id].OutputCount = 12;
            }
            if (type == "TORREREL-12xPWM")
            {
                Devices[item_id].InputCount = 12;
                Devices[item_id].OutputCount = 12;
            }
            if (type == "TORREREL-8x10A")
            {
                Devices[item_id].InputCount = 8;
                Devices[item_id].OutputCount = 8;
            }
            if (type == "TORREREL-8x16A")
            {
                Devices[item_id].InputCount = 8;
                Devices[item_id].OutputCount = 8;
            }
            if (type == "TORREREL-4xSH")
            {
                Devices[item_id].InputCount = 8;
                Devices[item_id].OutputCount = 4;
            }
            if (type == "TORREREL-6x2AD")
            {
                Devices[item_id].InputCount = 6;
                Devices[item_id].OutputCount = 6;
            }
            if (type == "TORREREL-RGB&010")
            {
                Devices[item_id].InputCount = 4;
                Devices[item_id].OutputCount = 4;
            }
            if (type == "OPTI-LITE")
            {
                Devices[item_id].InputCount = 16;
                Devices[item_id].OutputCount = 16;
            }

            // Marks slots 0 to InputCount-1 and 0 to OutputCount-1 as present; with 8 inputs and 4
            // outputs this sets HasInput_l[0..7] and HasOutput_l[0..3]. Flags are only ever set to
            // true here, so slots above a later, smaller count keep any earlier true value.
            for (int i = 0; i < Devices[item_id].InputCount; i++)
            {
                Devices[item_id].HasInput_l[i] = true;
            }
            for (int i = 0; i < Devices[item_id].OutputCount; i++)
            {
                Devices[item_id].HasOutput_l[i] = true;
            }
            #endregion

        } //Above 4 details

        else { return false; }

        // item_id is a valid index here, because both failure paths have already returned.
        return !(Devices[item_id].TCPonline);

    }
}
}
