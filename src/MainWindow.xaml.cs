using System.Windows;
using System.Windows.Controls;

namespace Ticket
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The Insert control in MainWindow.xaml binds to this view model too.
            this.DataContext = new MainViewModel();
        }
    }
}
