/*
 * Row of one ticket's history: when it happened, which action, and optional previous and new dev
 * ids, whose dev rows load through the two navigation properties.
 */
using System;

namespace Ticket.Models
{
    public partial class ticket_history
    {
        public long id { get; set; }
        public long ticket_id { get; set; }
        public DateTime date { get; set; }
        public string action { get; set; }
        public long? previous_value { get; set; }
        public long? new_value { get; set; }

        public virtual dev previous_valueNavigation { get; set; }
        public virtual dev new_valueNavigation { get; set; }
    }
}
