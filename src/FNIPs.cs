/*
 * Holds the bindable state of one network device, plus a small Channel record of two flags.
 * Gridline keeps each value in a private backing field. Each public setter compares the new value
 * with the stored one; only when they differ does it store the value and call
 * NotifyPropertyChanged with the property's name, so WPF bindings refresh. Other code fills and
 * reads the record: HTTP.getinfo sets IsStatusRequestInProgress around its request, writes label
 * lists by channel index and finally sets accessible.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Sockets;
using System.Windows;


namespace RenbeRex;
/// <summary>
/// Both flags are false on creation; as public fields rather than properties they raise no change
/// notification.
/// </summary>
public class Channel
{
    public bool Output = false;
    public bool Input = false;
}

/// <summary>
/// Implements INotifyPropertyChanged only, so item changes inside its collections are not reported
/// through this class's event.
/// </summary>
public class Gridline : INotifyPropertyChanged
{

    /// <summary>
    /// Stays null until something subscribes, typically a WPF binding attached to this instance.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName would supply the calling property's name when the argument is omitted, but
    /// each setter passes the name as a literal, so renaming a property means changing its literal
    /// too or bound views stop refreshing.
    /// </summary>
    private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
    {
        // The null-conditional call skips raising when there are no subscribers; handlers run
        // synchronously on whichever thread called the setter, which may be the worker thread HTTP
        // starts.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    private string _ip_address=string.Empty;
    public string ip_address
    {
        
        get { return _ip_address; }
        set
        {
            // String != compares contents, so an equal string held by a different object is still
            // treated as unchanged.
            if (value != _ip_address)
            {
                _ip_address = value;
                // Raised only after the field is updated, so a handler reading ip_address already
                // sees the new value.
                NotifyPropertyChanged("ip_address");
            }
        }
    }
    private string _type=string.Empty;
    /// <summary>
    /// HTTP.getinfo requests config.xml only when this exactly matches one of five type strings;
    /// the match is case-sensitive, and any other value makes getinfo skip the request and leave
    /// accessible false.
    /// </summary>
    public string type
    {
        get { return _type; }
        set
        {
            if (value != _type)
            {
                _type = value;
                NotifyPropertyChanged("type");
            }
        }
    }
    /// <summary>
    /// Like ip_address, hostname, mac and version start empty rather than null and notify only on a
    /// changed value.
    /// </summary>
    private string _hostname=string.Empty;
    public string hostname
    {
        get { return _hostname; }
        set
        {
            if (value != _hostname)
            {
                _hostname = value;
                NotifyPropertyChanged("hostname");
            }
        }
    }
    private string _mac=string.Empty;
    public string mac
    {
        get { return _mac; }
        set
        {
            if (value != _mac)
            {
                _mac = value;
                NotifyPropertyChanged("mac");
            }
        }
    }
    private string _version= string.Empty;
    public string version
    {
        get { return _version; }
        set
        {
            if (value != _version)
            {
                _version = value;
                NotifyPropertyChanged("version");
            }
        }
    }
    /// <summary>
    /// Collection properties have no initializer and start null; code must assign a collection
    /// before indexing into it or adding to it.
    /// </summary>
    private ObservableCollection<int> _inputs;
    public ObservableCollection<int> inputs
    {
        // Returns the live instance, not a copy, so callers that edit its items change what every
        // binding shows.
        get { return _inputs; }
        set
        {
            // Reference comparison: assigning the same collection object again is ignored, even if
            // its contents changed since. Item edits raise the collection's own CollectionChanged,
            // never this PropertyChanged.
            if (value != _inputs)
            {
                _inputs = value;
                NotifyPropertyChanged("inputs");
            }
        }
    }
    private int _InputCount=0;
    /// <summary>
    /// Kept apart from the inputs collection; nothing in this class ties the count to that
    /// collection's length, so code that changes one must update the other.
    /// </summary>
    public int InputCount
    {
        get { return _InputCount; }
        set
        {
            // Example: with InputCount at 0, assigning 0 raises nothing, while assigning 12 stores
            // 12 and raises one event named InputCount.
            if (value != _InputCount)
            {
                _InputCount = value;
                NotifyPropertyChanged("InputCount");
            }
        }
    }
    /// <summary>
    /// A separate int collection from inputs; neither setter reads or changes the other.
    /// </summary>
    private ObservableCollection<int> _analog_inputs;
    public ObservableCollection<int> analog_inputs
    {
        get { return _analog_inputs; }
        set
        {
            if (value != _analog_inputs)
            {
                _analog_inputs = value;
                NotifyPropertyChanged("analog_inputs");
            }
        }
    }
    private ObservableCollection<int> _outputs;
    public ObservableCollection<int> outputs
    {
        get { return _outputs; }
        set
        {
            if (value != _outputs)
            {
                _outputs = value;
                NotifyPropertyChanged("outputs");
            }
        }
    }
    /// <summary>
    /// Boolean values per index; its length is set by whoever assigns it, not by InputCount.
    /// </summary>
    private ObservableCollection<bool> _HasInput_l;
    public ObservableCollection<bool> HasInput_l
    {
        get { return _HasInput_l; }
        set
        {
            if (value != _HasInput_l)
            {
                _HasInput_l = value;
                NotifyPropertyChanged("HasInput_l");
            }
        }
    }
    private ObservableCollection<bool> _HasOutput_l;
    public ObservableCollection<bool> HasOutput_l
    {
        get { return _HasOutput_l; }
        set
        {
            if (value != _HasOutput_l)
            {
                _HasOutput_l = value;
                NotifyPropertyChanged("HasOutput_l");
            }
        }
    }
    private int _OutputCount=0;
    /// <summary>
    /// Separate from outputs in the same way InputCount is separate from inputs.
    /// </summary>
    public int OutputCount
    {
        get { return _OutputCount; }
        set
        {
            if (value != _OutputCount)
            {
                _OutputCount = value;
                NotifyPropertyChanged("OutputCount");
            }
        }
    }
    /// <summary>
    /// Thirteen slots, each null until a Channel is stored in it.
    /// </summary>
    private Channel[] _channels = new Channel[13];
    /// <summary>
    /// _TCPonline sits here and _UDPonline below the UDPonline property; field order does not
    /// matter in C#, and each property reads and writes its own matching field.
    /// </summary>
    private bool _TCPonline=false;
    public bool UDPonline
    {
        get { return _UDPonline; }
        set
        {
            if (value != _UDPonline)
            {
                _UDPonline = value;
                NotifyPropertyChanged("UDPonline");
            }
        }
    }
    private bool _UDPonline=false;
    /// <summary>
    /// Independent of UDPonline; setting one never changes the other.
    /// </summary>
    public bool TCPonline
    {
        get { return _TCPonline; }
        set
        {
            if (value != _TCPonline)
            {
                _TCPonline = value;
                NotifyPropertyChanged("TCPonline");
            }
        }
    }
    private bool _accessible=false;
    /// <summary>
    /// HTTP.getinfo sets this to its own result: true once at least one channel number was parsed,
    /// false for an unsupported type or a request that failed before any channel was read.
    /// </summary>
    public bool accessible
    {
        get { return _accessible; }
        set
        {
            if (value != _accessible)
            {
                _accessible = value;
                NotifyPropertyChanged("accessible");
            }
        }
    }
    /// <summary>
    /// An int starting at 0, so a stored 0 cannot be told apart from a value never set.
    /// </summary>
    private int _temperature=0;
    public int temperature
    {
        get { return _temperature; }
        set
        {
            if (value != _temperature)
            {
                _temperature = value;
                NotifyPropertyChanged("temperature");
            }
        }
    }
    /// <summary>
    /// No initializer, so IsFiltered starts null, unlike the other strings here that start empty;
    /// bindings and comparisons must allow for null.
    /// </summary>
    private string _isFiltered;
    public string IsFiltered
    {
        get { return _isFiltered; }
        set
        {
            if (value != _isFiltered)
            {
                _isFiltered = value;
                NotifyPropertyChanged("IsFiltered");
            }
        }
    }
    private ObservableCollection<int> _Levels;
    public ObservableCollection<int> Levels
    {
        get { return _Levels; }
        set
        {
            if (value != _Levels)
            {
                _Levels = value;
                NotifyPropertyChanged("Levels");
            }
        }
    }
    /// <summary>
    /// The setter compares the collection by reference, so no floating-point equality is involved
    /// in deciding whether to notify.
    /// </summary>
    private ObservableCollection<float> _mzt_temperatures;
    public ObservableCollection<float> mzt_temperatures
    {
        get { return _mzt_temperatures; }
        set
        {
            if (value != _mzt_temperatures)
            {
                _mzt_temperatures = value;
                NotifyPropertyChanged("mzt_temperatures");
            }
        }
    }
    private ObservableCollection<float> _mzt_hsps;
    public ObservableCollection<float> mzt_hsps
    {
        get { return _mzt_hsps; }
        set
        {
            if (value != _mzt_hsps)
            {
                _mzt_hsps = value;
                NotifyPropertyChanged("mzt_hsps");
            }
        }
    }
    private ObservableCollection<float> _mzt_csps;
    public ObservableCollection<float> mzt_csps
    {
        get { return _mzt_csps; }
        set
        {
            if (value != _mzt_csps)
            {
                _mzt_csps = value;
                NotifyPropertyChanged("mzt_csps");
            }
        }
    }
    private ObservableCollection<int> _mzt_sensors;
    public ObservableCollection<int> mzt_sensors
    {
        get { return _mzt_sensors; }
        set
        {
            if (value != _mzt_sensors)
            {
                _mzt_sensors = value;
                NotifyPropertyChanged("mzt_sensors");
            }
        }
    }
    private ObservableCollection<int> _mzt_modes;
    public ObservableCollection<int> mzt_modes
    {
        get { return _mzt_modes; }
        set
        {
            if (value != _mzt_modes)
            {
                _mzt_modes = value;
                NotifyPropertyChanged("mzt_modes");
            }
        }
    }
    private ObservableCollection<int> _mzt_minons;
    public ObservableCollection<int> mzt_minons
    {
        get { return _mzt_minons; }
        set
        {
            if (value != _mzt_minons)
            {
                _mzt_minons = value;
                NotifyPropertyChanged("mzt_minons");
            }
        }
    }
    private ObservableCollection<int> _mzt_minoffs;
    public ObservableCollection<int> mzt_minoffs
    {
        get { return _mzt_minoffs; }
        set
        {
            if (value != _mzt_minoffs)
            {
                _mzt_minoffs = value;
                NotifyPropertyChanged("mzt_minoffs");
            }
        }
    }
    /// <summary>
    /// Booleans per index beside the other mzt_ collections; nothing in this class keeps the mzt_
    /// lists the same length.
    /// </summary>
    private ObservableCollection<bool> _mzt_lps;
    public ObservableCollection<bool> mzt_lps
    {
        get { return _mzt_lps; }
        set
        {
            if (value != _mzt_lps)
            {
                _mzt_lps = value;
                NotifyPropertyChanged("mzt_lps");
            }
        }
    }
    private ObservableCollection<float> _mzt_calibrations;
    public ObservableCollection<float> mzt_calibrations
    {
        get { return _mzt_calibrations; }
        set
        {
            if (value != _mzt_calibrations)
            {
                _mzt_calibrations = value;
                NotifyPropertyChanged("mzt_calibrations");
            }
        }
    }
    private ObservableCollection<float> _mzt_hysteresis;
    public ObservableCollection<float> mzt_hysteresis
    {
        get { return _mzt_hysteresis; }
        set
        {
            if (value != _mzt_hysteresis)
            {
                _mzt_hysteresis = value;
                NotifyPropertyChanged("mzt_hysteresis");
            }
        }
    }
    private ObservableCollection<bool> _dimmings;
    /// <summary>
    /// The backing field is lowercase, but the event carries the public name Dimmings, since
    /// bindings match on property names.
    /// </summary>
    public ObservableCollection<bool> Dimmings
    {
        get { return _dimmings; }
        set
        {
            if (value != _dimmings)
            {
                _dimmings = value;
                NotifyPropertyChanged("Dimmings");
            }
        }
    }
    private ObservableCollection<int> _RGBmodes;
    public ObservableCollection<int> RGBmodes
    {
        get { return _RGBmodes; }
        set
        {
            if (value != _RGBmodes)
            {
                _RGBmodes = value;
                NotifyPropertyChanged("RGBmodes");
            }
        }
    }
    private ObservableCollection<int> _thresholds;
    public ObservableCollection<int> Thresholds
    {
        get { return _thresholds; }
        set
        {
            if (value != _thresholds)
            {
                _thresholds = value;
                NotifyPropertyChanged("Thresholds");
            }
        }
    }
    private bool _IsStatusRequestInProgress=false;
    /// <summary>
    /// HTTP.getinfo sets this true on entry and false once its request has ended, whether it
    /// succeeded, failed or was skipped, letting a view show a busy state while the worker thread
    /// runs.
    /// </summary>
    public bool IsStatusRequestInProgress
    {
        get { return _IsStatusRequestInProgress; }
        set
        {
            if (value != _IsStatusRequestInProgress)
            {
                _IsStatusRequestInProgress = value;
                NotifyPropertyChanged("IsStatusRequestInProgress");
            }
        }
    }
    private DateTime _lastseen;
    /// <summary>
    /// Starts at DateTime's default, DateTime.MinValue, until assigned; != compares ticks only, so
    /// two times differing just in Kind count as equal and raise nothing.
    /// </summary>
    public DateTime LastSeen
    {
        get { return _lastseen; }
        set
        {
            if (value != _lastseen)
            {
                _lastseen = value;
                NotifyPropertyChanged("LastSeen");
            }
        }
    }

    private bool _TCPThreadStarted=false;
    /// <summary>
    /// A plain flag; setting it does not start any thread.
    /// </summary>
    public bool TCPThreadStarted
    {
        get { return _TCPThreadStarted; }
        set
        {
            if (value != _TCPThreadStarted)
            {
                _TCPThreadStarted = value;
                NotifyPropertyChanged("TCPThreadStarted");
            }
        }
    }
    /// <summary>
    /// Starts null like IsFiltered, so a binding shows nothing until a value is set.
    /// </summary>
    private string _Commands;
    public string Commands
    {
        get { return _Commands; }
        set
        {
            if (value != _Commands)
            {
                _Commands = value;
                NotifyPropertyChanged("Commands");
            }
        }
    }    
    /// <summary>
    /// String collection starting null; as with every collection here, item changes do not pass
    /// through this setter.
    /// </summary>
    private ObservableCollection<string> _Nanos;
    public ObservableCollection<string> Nanos
    {
        get { return _Nanos; }
        set
        {
            if (value != _Nanos)
            {
                _Nanos = value;
                NotifyPropertyChanged("Nanos");
            }
        }
    }
    /// <summary>
    /// Nested collections: replacing an inner collection through the outer indexer raises the outer
    /// collection's CollectionChanged, while edits inside an inner one raise only that inner
    /// collection's event; neither reaches this setter.
    /// </summary>
    private ObservableCollection<ObservableCollection<int>> _RelayStates;
    public ObservableCollection<ObservableCollection<int>>  RelayStates
    {
        get { return _RelayStates; }
        set
        {
            if (value != _RelayStates)
            {
                _RelayStates = value;
                NotifyPropertyChanged("RelayStates");
            }
        }
    }
    private ObservableCollection<ObservableCollection<int>> _PWMLevels;
    public ObservableCollection<ObservableCollection<int>> PWMLevels
    {
        get { return _PWMLevels; }
        set
        {
            if (value != _PWMLevels)
            {
                _PWMLevels = value;
                NotifyPropertyChanged("PWMLevels");
            }
        }
    }
    private ObservableCollection<ObservableCollection<int>> _RampRates;
    public ObservableCollection<ObservableCollection<int>> RampRates
    {
        get { return _RampRates; }
        set
        {
            if (value != _RampRates)
            {
                _RampRates = value;
                NotifyPropertyChanged("RampRates");
            }
        }
    }
    /// <summary>
    /// Flat per-index list, one int per entry, in contrast to the nested collections above.
    /// </summary>
    private ObservableCollection<int> _ShutterStates;
    public ObservableCollection<int> ShutterStates
    {
        get { return _ShutterStates; }
        set
        {
            if (value != _ShutterStates)
            {
                _ShutterStates = value;
                NotifyPropertyChanged("ShutterStates");
            }
        }
    }
    private ObservableCollection<int> _ShadingTimes;
    public ObservableCollection<int> ShadingTimes
    {
        get { return _ShadingTimes; }
        set
        {
            if (value != _ShadingTimes)
            {
                _ShadingTimes = value;
                NotifyPropertyChanged("ShadingTimes");
            }
        }
    }
    private ObservableCollection<int> _ShadingStartDelays;
    public ObservableCollection<int> ShadingStartDelays
    {
        get { return _ShadingStartDelays; }
        set
        {
            if (value != _ShadingStartDelays)
            {
                _ShadingStartDelays = value;
                NotifyPropertyChanged("ShadingStartDelays");
            }
        }
    }
    /// <summary>
    /// A float list compared by reference like the mzt_ ones, starting null.
    /// </summary>
    private ObservableCollection<float> _HeatingSetpoints;
    public ObservableCollection<float> HeatingSetpoints
    {
        get { return _HeatingSetpoints; }
        set
        {
            if (value != _HeatingSetpoints)
            {
                _HeatingSetpoints = value;
                NotifyPropertyChanged("HeatingSetpoints");
            }
        }
    }
    private ObservableCollection<float> _CoolingSetpoints;
    public ObservableCollection<float> CoolingSetpoints
    {
        get { return _CoolingSetpoints; }
        set
        {
            if (value != _CoolingSetpoints)
            {
                _CoolingSetpoints = value;
                NotifyPropertyChanged("CoolingSetpoints");
            }
        }
    }
    /// <summary>
    /// The only nested collection of strings; inner lists can differ in length since nothing here
    /// fixes their size.
    /// </summary>
    private ObservableCollection<ObservableCollection<string>> _Temperatures;
    public ObservableCollection<ObservableCollection<string>> Temperatures
    {
        get { return _Temperatures; }
        set
        {
            if (value != _Temperatures)
            {
                _Temperatures = value;
                NotifyPropertyChanged("Temperatures");
            }
        }
    }
    private ObservableCollection<ObservableCollection<int>> _Sensors;
    public ObservableCollection<ObservableCollection<int>> Sensors
    {
        get { return _Sensors; }
        set
        {
            if (value != _Sensors)
            {
                _Sensors = value;
                NotifyPropertyChanged("Sensors");
            }
        }
    }
    private ObservableCollection<int> _FanSpeeds;
    public ObservableCollection<int> FanSpeeds
    {
        get { return _FanSpeeds; }
        set
        {
            if (value != _FanSpeeds)
            {
                _FanSpeeds = value;
                NotifyPropertyChanged("FanSpeeds");
            }
        }
    }
    private ObservableCollection<int> _InputModes;
    public ObservableCollection<int> InputModes
    {
        get { return _InputModes; }
        set
        {
            if (value != _InputModes)
            {
                _InputModes = value;
                NotifyPropertyChanged("InputModes");
            }
        }
    }
    private ObservableCollection<int> _SceneToActivate_List;
    public ObservableCollection<int> SceneToActivate_List
    {
        get { return _SceneToActivate_List; }
        set
        {
            if (value != _SceneToActivate_List)
            {
                _SceneToActivate_List = value;
                NotifyPropertyChanged("SceneToActivate_List");
            }
        }
    }
    private ObservableCollection<string> _OutputLabel_List;
    /// <summary>
    /// HTTP.getinfo stores each label text at position channel number minus 1, replacing items in
    /// place and never adding, so this list must already exist and hold at least as many items as
    /// the highest channel number in config.xml.
    /// </summary>
    public ObservableCollection<string> OutputLabel_List
    {
        get { return _OutputLabel_List; }
        set
        {
            if (value != _OutputLabel_List)
            {
                _OutputLabel_List = value;
                NotifyPropertyChanged("OutputLabel_List");
            }
        }
    }
    private ObservableCollection<string> _InputLabel_List;
    /// <summary>
    /// Filled the same way from inlabel elements, with the same requirement on its existing length.
    /// </summary>
    public ObservableCollection<string> InputLabel_List
    {
        get { return _InputLabel_List; }
        set
        {
            if (value != _InputLabel_List)
            {
                _InputLabel_List = value;
                NotifyPropertyChanged("InputLabel_List");
            }
        }
    }
    private ObservableCollection<int> _PresetLevel_List;
    /// <summary>
    /// The _List collections from here on are independent: the class enforces no common length or
    /// indexing among them, each being sized by whoever assigns it.
    /// </summary>
    public ObservableCollection<int> PresetLevel_List
    {
        get { return _PresetLevel_List; }
        set
        {
            if (value != _PresetLevel_List)
            {
                _PresetLevel_List = value;
                NotifyPropertyChanged("PresetLevel_List");
            }
        }
    }
    private ObservableCollection<int> _MinLevel_List;
    public ObservableCollection<int> MinLevel_List
    {
        get { return _MinLevel_List; }
        set
        {
            if (value != _MinLevel_List)
            {
                _MinLevel_List = value;
                NotifyPropertyChanged("MinLevel_List");
            }
        }
    }
    private ObservableCollection<int> _MaxLevel_List;
    public ObservableCollection<int> MaxLevel_List
    {
        get { return _MaxLevel_List; }
        set
        {
            if (value != _MaxLevel_List)
            {
                _MaxLevel_List = value;
                NotifyPropertyChanged("MaxLevel_List");
            }
        }
    }
    private ObservableCollection<int> _RampRate_List;
    public ObservableCollection<int> RampRate_List
    {
        get { return _RampRate_List; }
        set
        {
            if (value != _RampRate_List)
            {
                _RampRate_List = value;
                NotifyPropertyChanged("RampRate_List");
            }
        }
    }
    private ObservableCollection<int> _HoldRate_List;
    public ObservableCollection<int> HoldRate_List
    {
        get { return _HoldRate_List; }
        set
        {
            if (value != _HoldRate_List)
            {
                _HoldRate_List = value;
                NotifyPropertyChanged("HoldRate_List");
            }
        }
    }
    private ObservableCollection<int> _OutChar_List;
    public ObservableCollection<int> OutChar_List
    {
        get { return _OutChar_List; }
        set
        {
            if (value != _OutChar_List)
            {
                _OutChar_List = value;
                NotifyPropertyChanged("OutChar_List");
            }
        }
    }
    private ObservableCollection<int> _MonostableDuration_List;
    public ObservableCollection<int> MonostableDuration_List
    {
        get { return _MonostableDuration_List; }
        set
        {
            if (value != _MonostableDuration_List)
            {
                _MonostableDuration_List = value;
                NotifyPropertyChanged("MonostableDuration_List");
            }
        }
    }
    private ObservableCollection<int> _MotorStartDelay_List;
    public ObservableCollection<int> MotorStartDelay_List
    {
        get { return _MotorStartDelay_List; }
        set
        {
            if (value != _MotorStartDelay_List)
            {
                _MotorStartDelay_List = value;
                NotifyPropertyChanged("MotorStartDelay_List");
            }
        }
    }
    private ObservableCollection<int> _DurationUp_List;
    public ObservableCollection<int> DurationUp_List
    {
        get { return _DurationUp_List; }
        set
        {
            if (value != _DurationUp_List)
            {
                _DurationUp_List = value;
                NotifyPropertyChanged("DurationUp_List");
            }
        }
    }
    private ObservableCollection<int> _DurationDown_List;
    public ObservableCollection<int> DurationDown_List
    {
        get { return _DurationDown_List; }
        set
        {
            if (value != _DurationDown_List)
            {
                _DurationDown_List = value;
                NotifyPropertyChanged("DurationDown_List");
            }
        }
    }
    /// <summary>
    /// Like the rest, this notifies only when a different instance is assigned.
    /// </summary>
    private ObservableCollection<int> _Parallel_List;
    public ObservableCollection<int> Parallel_List
    {
        get { return _Parallel_List; }
        set
        {
            if (value != _Parallel_List)
            {
                _Parallel_List = value;
                NotifyPropertyChanged("Parallel_List");
            }
        }
    }




}
