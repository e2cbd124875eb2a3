/*
 * Describes module kinds by name, input count, output count and whether inputs are analog.
 * ModuleTypeList is an observable collection filled with three such kinds in its constructor, so a
 * binding sees them at once and is told of later changes. ModuleTypesClass is a separate record
 * with public fields, adding category, description and a PWM output flag.
 */
using System.Collections.ObjectModel;

namespace RenbeRex
{
    public class ModuleTypeList : ObservableCollection<ModuleType>
    {
        public ModuleTypeList()
        {
            Add(new ModuleType("TORREREL-8x16A", 8, 8, false));
            Add(new ModuleType("TORREREL-12xMZT", 12, 12, true));
            // Counts need not match: the constructor order is name, inputs, outputs, analog, so
            // this kind has 12 inputs and 13 outputs.
            Add(new ModuleType("TORREREL-12xIO", 12, 13, true));
        }
    }

    public class ModuleType
    {
        private string _Name;
        private int _InputCount;
        private int _OutputCount;
        private bool _IsInputAnalog;

        public ModuleType(string name, int inputcount, int outputcount, bool isinputanalog)
        {
            _Name = name;
            _InputCount = inputcount;
            _OutputCount = outputcount;
            _IsInputAnalog = isinputanalog;
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int InputCount
        {
            get { return _InputCount; }
            set { _InputCount = value; }
        }

        public int OutputCount
        {
            get { return _OutputCount; }
            set { _OutputCount = value; }
        }

        public bool IsInputAnalog
        {
            get { return _IsInputAnalog; }
            set { _IsInputAnalog = value; }
        }
    }

    public class ModuleTypesClass
    {
        public string Name;
        public string Category;
        public string Description;
        public int InputChannelCount;
        public int OutputChannelCount;
        public bool IsInputAnalog;
        public bool IsOutputPWM;
    }

}
