using System.Windows.Controls;
using Ticket.Models;


namespace Ticket
{
    /// <summary>
    /// Logica di interazione per insert.xaml
    /// </summary>
    public partial class Insert : UserControl
    {
        public Insert()
        {
            InitializeComponent();
        }
    }
}
