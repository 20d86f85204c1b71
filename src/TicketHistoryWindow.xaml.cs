using System.Windows.Controls;

namespace Ticket
{
    /// <summary>
    /// Lists one ticket's history; LoadTicketHistory sets a TicketHistoryViewModel as DataContext
    /// and hosts this control in a Window.
    /// </summary>
    public partial class TicketHistoryWindow : UserControl
    {
        public TicketHistoryWindow(long ticketId)
        {
            InitializeComponent();
        }
    }
}
