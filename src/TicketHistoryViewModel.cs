/*
 * Holds a ticket id and its history rows as the data for the history dialog. MainViewModel fills
 * both once before showing the dialog, and nothing here raises PropertyChanged when they change
 * later.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Ticket.Models;

namespace Ticket
{
    public class TicketHistoryViewModel : INotifyPropertyChanged
    {
        public long TicketId { get; set; }
        public ObservableCollection<ticket_history> TicketHistoryList { get; set; } = new ObservableCollection<ticket_history>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
