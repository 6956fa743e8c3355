using System.Threading.Tasks;
using System.Windows;

namespace Task
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
