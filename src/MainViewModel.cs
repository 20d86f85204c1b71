/*
 * Backs the ticket window with bindable tickets, devs and input fields, and with commands that
 * read and change tickets in the database. Each command opens its own short-lived laravelContext
 * and finds the ticket from the id or ticket object passed as the command parameter. It then
 * changes status, priority, dev or deletes the ticket, often adds a ticket_history row, saves, and
 * calls CaricaTicket. CaricaTicket replaces Tickets and DevList and raises PropertyChanged for
 * each, which is how the bound lists see every change. Insertion relies on the view having set
 * TicketObject and SelectedDevId first.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.EntityFrameworkCore;
using Ticket.Models;
using System.Windows.Input; // Per ICommand
namespace Ticket
{
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the four bound input properties; each setter stores the value and
        /// raises PropertyChanged every time, without comparing it to the old value.
        /// </summary>
        private string _ticketObject;
        private string _assignedTo;
        private long _selectedDevId;
        private string _status;

        public long SelectedTicketId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// HighPriority, ShowTicketHistory, Elimina and Close act only when the command parameter
        /// is a boxed long, so a boxed int such as 5 is ignored with no message; Riassegna needs a
        /// ticket object, and the other two ignore their parameter.
        /// </summary>
        public ICommand HighPriorityCommand { get; }
        public ICommand RiassegnaTicketCommand { get; }
        public ICommand AggiornaTicket { get; }
        public ICommand InsertTicket { get; }
        public ICommand CloseTicketCommand { get; }
        public ICommand ShowTicketHistoryCommand { get; }
        public ICommand EliminaTicketCommand { get; }

        public string TicketObject
        {
            get => _ticketObject;
            set
            {
                _ticketObject = value;
                OnPropertyChanged(nameof(TicketObject));
            }
        }

        public string AssignedTo
        {
            get => _assignedTo;
            set
            {
                _assignedTo = value;
                OnPropertyChanged(nameof(AssignedTo));
            }
        }

        public long SelectedDevId
        {
            get => _selectedDevId;
            set
            {
                _selectedDevId = value;
                OnPropertyChanged(nameof(SelectedDevId));
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public ObservableCollection<ticket_history> TicketHistoryList { get; set; } = new ObservableCollection<ticket_history>();
        /// <summary>
        /// CaricaTicket replaces these collections rather than clearing them, so bindings follow
        /// the new instance only because PropertyChanged is raised for it.
        /// </summary>
        public ObservableCollection<Models.ticket> Tickets { get; set; } = new ObservableCollection<Models.ticket>();

        public ObservableCollection<Models.dev> DevList { get; set; } = new ObservableCollection<Models.dev>();

        public MainViewModel()
        {
            // Only InsertTicket has a CanExecute predicate; every other command is always enabled.
            InsertTicket = new RelayCommand(ExecuteInsertTicket, CanInsertTicket);
            CloseTicketCommand = new RelayCommand(CloseTicket);
            AggiornaTicket = new RelayCommand(CaricaTicket);
            HighPriorityCommand = new RelayCommand(HighPriority);
            RiassegnaTicketCommand = new RelayCommand(RiassegnaTicket);
            ShowTicketHistoryCommand = new RelayCommand(LoadTicketHistory);
            EliminaTicketCommand = new RelayCommand(EliminaTicket);
            // Queries the database synchronously during construction, so both collections are
            // filled before the view model is returned.
            CaricaTicket(null);
        }

        private void EliminaTicket(object parameter)
        {
            if (parameter is long ticketId)
            {
                using (var context = new laravelContext())
                {
                    var ticket = context.tickets.FirstOrDefault(t => t.id == ticketId);

                    if (ticket == null)
                    {
                        System.Windows.MessageBox.Show($"Ticket con ID {ticketId} non trovato.");
                        return;
                    }

                    // The lookup comes before the question, so a missing id reports an error
                    // without asking; answering No leaves the ticket and the list unchanged.
                    var result = System.Windows.MessageBox.Show("Sei sicuro di voler eliminare questo ticket?", "Conferma eliminazione", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);

                    if (result == System.Windows.MessageBoxResult.Yes)
                    {
                        context.tickets.Remove(ticket);
                        // No history row is written for a deletion, and the list is reloaded only
                        // after the delete is saved.
                        context.SaveChanges();
                        System.Windows.MessageBox.Show("Ticket eliminato correttamente.");
                        CaricaTicket(null);
                    }
                }
            }
        }

        private void LoadTicketHistory(object parameter)
        {
            if (parameter is long ticketId)
            {
                // History rows for this ticket come back oldest first, with the entities
                // referenced by previous_value and new_value loaded in the same query.
                using (var context = new laravelContext())
                {
                    // Recupera la storia del ticket attraverso il ticket_id
                    var ticketHistoryList = context.ticket_histories
                                                   .Include(h => h.previous_valueNavigation)
                                                   .Include(h => h.new_valueNavigation)
                                                   .Where(h => h.ticket_id == ticketId)
                                                   .OrderBy(h => h.date)
                                                   .ToList();

                    // Crea il ViewModel con la lista di storia del ticket
                    var viewModel = new TicketHistoryViewModel
                    {
                        TicketId = ticketId,
                        TicketHistoryList = new ObservableCollection<ticket_history>(ticketHistoryList)
                    };

                    // Passa il ViewModel alla finestra
                    var ticketHistoryWindow = new TicketHistoryWindow(ticketId)
                    {
                        DataContext = viewModel
                    };

                    // The history view becomes the content of a new window owned by the main
                    // window, sized 600 by 400 and centred on screen.
                    var window = new Window
                    {
                        Title = $"Storia Ticket #{ticketId}",
                        Content = ticketHistoryWindow,
                        Width = 600,
                        Height = 400,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        Owner = Application.Current.MainWindow // Imposta la finestra principale come proprietaria
                    };

                    // ShowDialog blocks until the window closes, so the context stays open for the
                    // whole time the dialog is shown.
                    window.ShowDialog(); // Mostra la finestra in modalità dialog
                }
            }
        }

        private void RiassegnaTicket(object parameter)
        {
            // The ticket is reloaded from the database by id, while the target dev id is read from
            // the passed object's SelectedDevId.
            if (parameter is ticket selectedTicket)
            {
                using (var context = new laravelContext())
                {
                    var ticket = context.tickets.FirstOrDefault(t => t.id == selectedTicket.id);
                    var dev = context.devs.FirstOrDefault(d => d.id == selectedTicket.SelectedDevId);

                    // If either lookup fails, the method returns with no message and no reload.
                    if (ticket != null && dev != null)
                    {
                        // Only a status of exactly "open" can be reassigned; any other status is
                        // reported as closed.
                        if (ticket.status == "open")
                        {
                            long oldDevId = ticket.dev_id; // Memorizza il dev assegnato prima dell'aggiornamento
                            ticket.dev_id = dev.id; // Riassegna il ticket a un nuovo dev
                            ticket.updated_at = DateTime.UtcNow; // Imposta la data di aggiornamento corrente
                            // Reassigning from dev 2 to dev 5 stores previous_value 2 and
                            // new_value 5; the ticket change and this row are saved by one
                            // SaveChanges.
                            var ticketHistory = new ticket_history
                            {
                                ticket_id = ticket.id,
                                date = DateTime.UtcNow,
                                action = "Riassegnazione",
                                previous_value = oldDevId,
                                new_value = dev.id // Memorizza il nuovo dev assegnato
                            };
                            context.ticket_histories.Add(ticketHistory);
                            context.SaveChanges(); // Salva le modifiche nel database

                            CaricaTicket(null); // Ricarica la lista per visualizzare gli aggiornamenti
                        }
                        else
                        {
                            System.Windows.MessageBox.Show($"Ticket con ID {ticket.id} già chiuso");
                        }
                    }
                }
            }
        }

        private void HighPriority(object parameter)
        {
            if (parameter is long ticketId)
            {
                using (var context = new laravelContext())
                {
                    // A missing or non-open ticket shows a message and returns before any change.
                    // For an open ticket the priority toggles: "Normal" becomes "High", and any
                    // other value becomes "Normal". No history row is written and updated_at is
                    // left unchanged.
                    var ticket = context.tickets.FirstOrDefault(t => t.id == ticketId);

                    if (ticket == null)
                    {
                        System.Windows.MessageBox.Show($"Ticket con ID {ticketId} non trovato.");
                        return;
                    }

                    // Controlla se il ticket è già chiuso
                    if (ticket.status != "open")
                    {
                        System.Windows.MessageBox.Show($"Ticket con ID {ticketId} già chiuso");
                        return;
                    }

                    // Modifica la priorità se il ticket è aperto
                    if (ticket.priority == "Normal")
                    {
                        ticket.priority = "High";
                    }
                    else
                    {
                        ticket.priority = "Normal";
                    }

                    context.SaveChanges(); // Salva le modifiche nel database
                    CaricaTicket(null);
                }

            }
        }

        private void CaricaTicket(object parameter)
        {
            // The parameter is ignored, so this method serves both as the refresh command and as
            // the reload after every change.
            using (var context = new laravelContext())
            {
                // Carica i ticket con l'associazione con i dev
                var ticketsFromDb = context.tickets
                    .Include(t => t.dev) // Carica l'associazione con il dev
                    .ToList()
                    .OrderByDescending(t => t.id);

                // Sorting runs in memory after ToList, newest id first, so ids 3, 7, 5 become 7,
                // 5, 3; each ticket's dev is loaded with it.
                Tickets = new ObservableCollection<Models.ticket>(ticketsFromDb);
                OnPropertyChanged(nameof(Tickets));

                // Carica la lista dei dev senza modificare il ticket
                DevList = new ObservableCollection<Models.dev>(context.devs.ToList());
                // Each call builds new collection instances, so any code still holding the old
                // Tickets or DevList reference keeps the old data.
                OnPropertyChanged(nameof(DevList));
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The null check lets this run before any view subscribes, as during the constructor's
            // first load.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ExecuteInsertTicket(object parameter)
        {
            using (var context = new laravelContext())
            {
                // Assicurati che SelectedDevId sia impostato correttamente
                var dev = context.devs.Find(SelectedDevId);

                // The dev is checked against the database even though CanInsertTicket already
                // requires an id above zero; for example, id 9 with no such dev shows a message
                // and inserts nothing.
                if (dev == null)
                {
                    System.Windows.MessageBox.Show($"Dev con ID {SelectedDevId} non trovato.");
                    return;
                }

                // New tickets always start open with Normal priority; date, created_at and
                // updated_at each read DateTime.UtcNow separately, so they can differ slightly.
                var newTicket = new Models.ticket
                {
                    date = DateTime.UtcNow,
                    _object = TicketObject,
                    dev_id = dev.id,
                    status = "open",
                    priority = "Normal",
                    created_at = DateTime.UtcNow, // Imposta ora di creazione a ora corrente
                    updated_at = DateTime.UtcNow // Imposta anche 'updated_at' alla creazione
                };

                context.tickets.Add(newTicket);
                // This first save inserts the ticket, so newTicket.id holds its database key
                // before the history row refers to it.
                context.SaveChanges();


               var ticketHistory = new ticket_history
                {
                    ticket_id = newTicket.id,
                    date = DateTime.UtcNow,
                    action = "Creazione",
                    previous_value = newTicket.dev_id
                };
                context.ticket_histories.Add(ticketHistory);
                context.SaveChanges();
            }

            // The reload runs after the context is disposed, and only after an insert, because the
            // dev-not-found path returns early.
            CaricaTicket(null);
        }

        private bool CanInsertTicket(object parameter)
        {
            // RelayCommand.CanExecute calls this; a TicketObject of "   " or a SelectedDevId of 0
            // disables insertion.
            return !string.IsNullOrWhiteSpace(TicketObject) && SelectedDevId > 0;
        }

        private void CloseTicket(object parameter)
        {
            if (parameter is long ticketId)
            {
                using (var context = new laravelContext())
                {
                    var ticket = context.tickets.Include(t => t.dev)
                        .FirstOrDefault(t => t.id == ticketId);

                    if (ticket == null)
                    {
                        System.Windows.MessageBox.Show($"Ticket con ID {ticketId} non trovato.");
                        return;
                    }

                    // Logica per chiudere o aprire il ticket
                    if (ticket.status == "open")
                    {
                        // Closing also overwrites priority with "closed", and the history row
                        // stores the same dev id as both previous and new value.
                        ticket.status = "closed";
                        ticket.priority = "closed";

                        var ticketHistory = new ticket_history
                        {
                            ticket_id = ticket.id,
                            date = DateTime.UtcNow,
                            action = "Closed",
                            previous_value = ticket.dev_id,
                            new_value = ticket.dev_id
                        };
                        context.ticket_histories.Add(ticketHistory);

                        context.SaveChanges(); // Aggiorna lo stato nel database
                    }
                    else
                    {
                        // Any status other than "open" is reopened with priority reset to
                        // "Normal", and the history row carries only new_value.
                        ticket.status = "open";
                        ticket.priority = "Normal";

                        var ticketHistory = new ticket_history
                        {
                            ticket_id = ticket.id,
                            date = DateTime.UtcNow,
                            action = "Riapertura",
                            new_value = ticket.dev_id
                        };

                        context.ticket_histories.Add(ticketHistory);
                        context.SaveChanges();
                    }
                }

                // Reached only when the ticket existed, because the not-found return exits the
                // whole method before this reload.
                CaricaTicket(null);
            }
        }
    }

}
