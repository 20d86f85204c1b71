using System.Windows;

namespace Ticket
{
    public partial class App : Application
    {
    }
}
