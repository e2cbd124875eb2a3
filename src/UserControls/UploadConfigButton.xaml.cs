/*
 * Lets the user pick a JSON file and deserializes it into DeviceConfig. When the file's Type
 * matches the type of the device found by the button's IP, each setting list becomes
 * comma-separated text commands queued for that IP through GlobalData.TCPSendQueueAdd. Every list
 * is optional: a key missing from the file leaves its property null and its block is skipped, so a
 * file can carry any subset of settings. Commands are queued in the fixed order of the blocks, and
 * within a list in element order, with 1-based channel numbers. Any exception inside the try is
 * shown in a message box, and the handler does not withdraw commands it has already queued.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls;

public partial class UploadConfigButton : UserControl
{
    public UploadConfigButton()
    {
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // UploadButton.Tag must hold the IP of the device to configure. A null Tag throws here,
        // outside the try block, so the message box handler does not report it.
        var ip = UploadButton.Tag.ToString();
        // The lookup also runs before the try. Its id is used only inside the try, where indexing
        // Devices with it can throw and is then reported.
        var id = GlobalData.Active_modules.GetIdByIp(ip);
        var openFileDialog = new Microsoft.Win32.OpenFileDialog();
        // ShowDialog returns a nullable bool, so comparing it to true makes both cancel (false)
        // and null do nothing.
        var result = openFileDialog.ShowDialog();
        if (result == true)
        {
            try
            {
                // The using declaration disposes the reader when the try block is left, including
                // when a later step throws.
                using var reader = new StreamReader(openFileDialog.FileName);
                var text = reader.ReadToEnd();
                // Property names are matched case-sensitively by default, so JSON keys must spell
                // the DeviceConfig property names exactly. A file holding just null yields a null
                // config, which throws at the Type check and is reported by the catch.
                var config = JsonSerializer.Deserialize<DeviceConfig>(text);
                // The string comparison is ordinal and case-sensitive. When it fails nothing is
                // queued and no message is shown, so a file for another device type is silently
                // ignored.
                if (config.Type == GlobalData.Active_modules.Devices[id].type)
                {
                    // Each block checks only for null: an empty list passes the check and queues
                    // nothing.
                    if (config.MonostableDurations != null)
                    {
                        // Element k is sent for channel k+1. For example MonostableDurations [5,
                        // 10] queues FN,MONDUR,1,5 and then FN,MONDUR,2,10.
                        for (var i = 1; i <= config.MonostableDurations.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip,
                                "FN,MONDUR," + i + "," +
                                config.MonostableDurations[i - 1]);
                    }

                    if (config.InputModes != null)
                    {
                        // InputModes and MztModes both use FN,MODE. If a file carries both, the
                        // MztModes values are queued later for the same channel numbers.
                        for (var i = 1; i <= config.InputModes.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,MODE," + i + "," + config.InputModes[i - 1]);
                    }

                    if (config.DurationUps != null)
                    {
                        for (var i = 1; i <= config.DurationUps.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,DURUP," + i + "," + config.DurationUps[i - 1]);
                    }

                    if (config.MotorStartDelays != null)
                    {
                        for (var i = 1; i <= config.MotorStartDelays.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip,
                                "FN,STARTDELAY," + i + "," + config.MotorStartDelays[i - 1]);
                    }

                    if (config.DurationDowns != null)
                    {
                        for (var i = 1; i <= config.DurationDowns.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,DURDOWN," + i + "," + config.DurationDowns[i - 1]);
                    }

                    if (config.RampRates != null)
                    {
                        for (var i = 1; i <= config.RampRates.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,RAMPRATE," + i + "," + config.RampRates[i - 1]);
                    }
                    
                    if (config.Thresholds != null)
                    {
                        for (var i = 1; i <= config.Thresholds.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,THRESH," + i + "," + config.Thresholds[i - 1]);
                    }

                    if (config.HoldRates != null)
                    {
                        for (var i = 1; i <= config.HoldRates.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,HOLDRATE," + i + "," + config.HoldRates[i - 1]);
                    }

                    if (config.MinLevels != null)
                    {
                        for (var i = 1; i <= config.MinLevels.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,MINLEV," + i + "," + config.MinLevels[i - 1]);
                    }

                    if (config.MaxLevels != null)
                    {
                        for (var i = 1; i <= config.MaxLevels.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,MAXLEV," + i + "," + config.MaxLevels[i - 1]);
                    }

                    if (config.PresetLevels != null)
                    {
                        for (var i = 1; i <= config.PresetLevels.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,PRESLEV," + i + "," + config.PresetLevels[i - 1]);
                    }
                    
                    if (config.MztHsps != null)
                    {
                        // Multiplying by 10 and formatting with the invariant culture keeps the
                        // decimal separator a dot, never a comma that would split the command's
                        // fields. A value with more than one decimal keeps a fraction, for example
                        // 18.25 is sent as "182.5".
                        for (var i = 1; i <= config.MztHsps.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,HSP," + i + "," + (config.MztHsps[i - 1] * 10).ToString(CultureInfo.InvariantCulture));
                    }

                    if (config.MztCsps != null)
                    {
                        for (var i = 1; i <= config.MztCsps.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,CSP," + i + "," + (config.MztCsps[i - 1] * 10).ToString(CultureInfo.InvariantCulture));
                    }

                    if (config.MztSensors != null)
                    {
                        // Sensor numbers are integers and are sent unscaled, unlike the float
                        // setpoints around them.
                        for (var i = 1; i <= config.MztSensors.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,SEN," + i + "," + config.MztSensors[i - 1]);
                    }
                    
                    // Calibration and hysteresis are scaled by 10 like the setpoints, so 1.5 is
                    // sent as "15".
                    if (config.MztCalibrations != null)
                    {
                        for (var i = 1; i <= config.MztCalibrations.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,CAL," + i + "," + (config.MztCalibrations[i - 1] * 10).ToString(CultureInfo.InvariantCulture));
                    }

                    if (config.MztHysteresis != null)
                    {
                        for (var i = 1; i <= config.MztHysteresis.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,HYS," + i + "," + (config.MztHysteresis[i - 1] * 10).ToString(CultureInfo.InvariantCulture));
                    }

                    if (config.MztMinons != null)
                    {
                        for (var i = 1; i <= config.MztMinons.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,MINON," + i + "," + config.MztMinons[i - 1]);
                    }

                    if (config.MztMinoffs != null)
                    {
                        for (var i = 1; i <= config.MztMinoffs.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,MINOFF," + i + "," + config.MztMinoffs[i - 1]);
                    }

                    if (config.MztModes != null)
                    {
                        for (var i = 1; i <= config.MztModes.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,MODE," + i + "," + config.MztModes[i - 1]);
                    }

                    // LP is sent as 1 or 0, as the 12xMZT view sends it.
                    if (config.MztLps != null)
                    {
                        for (var i = 1; i <= config.MztLps.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,LP," + i + "," + (config.MztLps[i - 1] ? 1 : 0));
                    }

                    if (config.OutChars != null)
                    {
                        for (var i = 1; i <= config.OutChars.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,CHAR," + i + "," + config.OutChars[i - 1]);
                    }

                    if (config.SceneToActivateList != null)
                    {
                        for (var i = 1; i <= config.SceneToActivateList.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "FN,SCNO," + i + "," + config.SceneToActivateList[i - 1]);
                    }

                    // Unlike the other FN commands, ON or OFF comes before the channel number, and
                    // one command is sent for every element whether it is true or false. For
                    // example [true, false] queues FN,DIMMING,ON,1 and then FN,DIMMING,OFF,2.
                    if (config.Dimmings != null)
                        for (var i = 1; i <= config.Dimmings.Count; i++)
                            if (config.Dimmings[i - 1])
                                GlobalData.TCPSendQueueAdd(ip, "FN,DIMMING,ON," + i);
                            else
                                GlobalData.TCPSendQueueAdd(ip, "FN,DIMMING,OFF," + i);
                    
                    if (config.OptiRampRates != null)
                    {
                        // The outer and inner indexes are both sent 1-based, so
                        // OptiRampRates[0][2] = 40 queues OPTI,SETRAMPRATE,1,3,40. Inner lists may
                        // differ in length. A null inner list throws on Count, which skips every
                        // later block.
                        for (var i = 0; i < config.OptiRampRates.Count; i++)
                        {
                            for (var j = 0; j < config.OptiRampRates[i].Count; j++)
                            {
                                GlobalData.TCPSendQueueAdd(ip,
                                    "OPTI,SETRAMPRATE," + (i + 1) + "," + (j + 1) + "," + config.OptiRampRates[i][j]);
                            }
                        }
                    }
                    
                    if (config.Sensors != null)
                    {
                        // Same two-level layout as OptiRampRates: Sensors[1][0] = 7 queues
                        // OPTI,SENSORSELECT,2,1,7.
                        for (var i = 0; i < config.Sensors.Count; i++)
                        {
                            for (var j = 0; j < config.Sensors[i].Count; j++)
                            {
                                GlobalData.TCPSendQueueAdd(ip,
                                    "OPTI,SENSORSELECT," + (i + 1) + "," + (j + 1) + "," + config.Sensors[i][j]);
                            }
                        }
                    }
                    
                    // These setpoints are scaled by 10 like FN,HSP and FN,CSP, so 21.5 is sent as
                    // "215".
                    if (config.HeatingSetpoints != null)
                    {
                        for (var i = 1; i <= config.HeatingSetpoints.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "OPTI,SETHEATINGSP," + i + "," + (config.HeatingSetpoints[i - 1] * 10).ToString(CultureInfo.InvariantCulture));
                    }
                    
                    if (config.CoolingSetpoints != null)
                    {
                        for (var i = 1; i <= config.CoolingSetpoints.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "OPTI,SETCOOLINGSP," + i + "," + (config.CoolingSetpoints[i - 1] * 10).ToString(CultureInfo.InvariantCulture));
                    }
                    
                    if (config.FanSpeeds != null)
                    {
                        // Fan speeds are integers sent as written, with no scaling.
                        for (var i = 1; i <= config.FanSpeeds.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "OPTI,SETFANSPEED," + i + "," + config.FanSpeeds[i - 1]);
                    }

                    if (config.ShadingTimes != null)
                    {
                        // The second index is always the constant 1 after the channel number. For
                        // example ShadingTimes [30] queues OPTI,SETSHADINGTIME,1,1,30.
                        for (var i = 1; i <= config.ShadingTimes.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "OPTI,SETSHADINGTIME," + i + ",1," + config.ShadingTimes[i - 1]);
                    }

                    if (config.ShadingStartDelays != null)
                    {
                        // Same fixed second index as the shading times, so ShadingStartDelays [4]
                        // queues OPTI,SETSHADINGSTARTDELAY,1,1,4.
                        for (var i = 1; i <= config.ShadingStartDelays.Count; i++)
                            GlobalData.TCPSendQueueAdd(ip, "OPTI,SETSHADINGSTARTDELAY," + i + ",1," + config.ShadingStartDelays[i - 1]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown. Unreadable files, malformed JSON, a null
                // config, a failed device index and errors from queuing all end here.
                MessageBox.Show("Error reading file: " + ex.Message);
            }
        }
    }
    

    /// <summary>
    /// JSON shape of a device configuration file, nested in UploadConfigButton. Properties are
    /// public and settable so System.Text.Json can fill them, and any key the file lacks stays
    /// null.
    /// </summary>
    public class DeviceConfig
    {
        public string IP { get; set; }
        public string Hostname { get; set; }
        public string Mac { get; set; }
        /// <summary>
        /// Must equal the live device's type field exactly before anything is queued.
        /// </summary>
        public string Type { get; set; }
        public ObservableCollection<int> AnalogInputs { get; set; }
        public ObservableCollection<int> Outputs { get; set; }
        public ObservableCollection<int> Inputs { get; set; }
        public ObservableCollection<int> Levels { get; set; }
        public ObservableCollection<int> InputModes { get; set; }
        public ObservableCollection<int> SceneToActivateList { get; set; }
        public ObservableCollection<string> InputLabelList { get; set; }
        public ObservableCollection<string> OutputLabelList { get; set; }
        /// <summary>
        /// All float lists are sent multiplied by 10, and integer lists are sent as written.
        /// </summary>
        public ObservableCollection<float> MztHsps{ get; set; }
        public ObservableCollection<float> MztCsps { get; set; }
        public ObservableCollection<int> MztSensors { get; set; }
        public ObservableCollection<int> MztModes { get; set; }
        public ObservableCollection<int> MztMinons { get; set; }
        public ObservableCollection<int> MztMinoffs { get; set; }
        /// <summary>
        /// Bool lists are turned into text differently: MztLps as 1 or 0, Dimmings as ON or OFF.
        /// </summary>
        public ObservableCollection<bool> MztLps { get; set; }
        public ObservableCollection<float> MztCalibrations { get; set; }
        public ObservableCollection<float> MztHysteresis { get; set; }
        public ObservableCollection<string> Nanos { get; set; }
        public ObservableCollection<ObservableCollection<int>> RelayStates { get; set; }
        public ObservableCollection<int> ShutterStates { get; set; }
        public ObservableCollection<int> ShadingTimes { get; set; }
        public ObservableCollection<int> ShadingStartDelays { get; set; }
        public ObservableCollection<int> Thresholds { get; set; }
        public ObservableCollection<ObservableCollection<string>> Temperatures { get; set; }
        /// <summary>
        /// Nested lists are read as [outer][inner], and both indexes become 1-based numbers in the
        /// OPTI commands.
        /// </summary>
        public ObservableCollection<ObservableCollection<int>> Sensors { get; set; }
        public ObservableCollection<float> HeatingSetpoints { get; set; }
        public ObservableCollection<float> CoolingSetpoints { get; set; }
        public ObservableCollection<int> FanSpeeds { get; set; }
        public ObservableCollection<int> PresetLevels { get; set; }
        public ObservableCollection<int> MinLevels { get; set; }
        public ObservableCollection<int> MaxLevels { get; set; }
        public ObservableCollection<int> RampRates { get; set; }
        public ObservableCollection<int> HoldRates { get; set; }
        public ObservableCollection<int> OutChars { get; set; }
        public ObservableCollection<int> MonostableDurations{ get; set; }
        public ObservableCollection<int> MotorStartDelays{ get; set; }
        public ObservableCollection<int> DurationUps { get; set; }
        public ObservableCollection<int> DurationDowns { get; set; }
        public ObservableCollection<bool> Dimmings { get; set; }
        /// <summary>
        /// Read in the same [outer][inner] order as Sensors, each inner element giving one
        /// OPTI,SETRAMPRATE command.
        /// </summary>
        public ObservableCollection<ObservableCollection<int>> OptiRampRates { get; set; }
    }
}
