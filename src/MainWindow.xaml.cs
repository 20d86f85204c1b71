using System.Windows;
using System.Windows.Controls;

namespace Ticket
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // This view model instance is separate from any created by Insert controls.
            this.DataContext = new MainViewModel();
        }
    }
}
