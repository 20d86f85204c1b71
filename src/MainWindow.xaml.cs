using System.Windows;
using System.Windows.Controls;

namespace Ticket
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The Insert control inherits this view model, so a new ticket shows in the list.
            this.DataContext = new MainViewModel();
        }
    }
}
