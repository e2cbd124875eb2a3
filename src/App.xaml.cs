using System.Windows;

namespace RenbeRex
{ 
public partial class App : Application
{
}

}
