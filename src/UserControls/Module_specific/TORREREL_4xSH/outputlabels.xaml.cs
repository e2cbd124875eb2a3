using System.Windows.Controls;

namespace RenbeRex.UserControls.Module_specific.TORREREL_4xSH {

    /// <summary>
    /// The output labels view shown in the device list
    /// </summary>
    public partial class OutputLabels : UserControl {

        /// <summary>
        /// Constructor 
        /// </summary>
		public OutputLabels() {

            // The view only shows the bound MAC and has no code behind it.
            InitializeComponent();
        }
    }
}
