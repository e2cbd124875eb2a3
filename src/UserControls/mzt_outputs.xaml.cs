using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls
{
    /// <summary>
    /// Interaction logic for mzt_outputs.xaml
    /// </summary>
    public partial class mzt_outputs : UserControl
    {
        /// <summary>
        /// Only loads the XAML; there is no further logic here.
        /// </summary>
        public mzt_outputs()
        {
            InitializeComponent();
        }
    }
}
