/*
 * Drives one ticket through creation, reassignment, closing, reading and deletion. Each step opens
 * its own laravelContext, so every write must go through SaveChanges and each later step reads
 * back from the database. The ticket id and the two devs picked at the start carry between steps,
 * and the final checks cover both the ticket and its three history rows.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Ticket.Models;
using Xunit;

namespace Ticket.Tests
{
    /// <summary>
    /// The desk's data layer against MariaDB loaded from database/laravel.sql; each step writes or
    /// reads the way the named MainViewModel method does.
    /// </summary>
    public class DataLayerTests
    {
        [Fact]
        public void TicketLifecycleThroughLaravelContext()
        {
            long ticketId;
            dev first, second;

            // ExecuteInsertTicket
            using (var context = new laravelContext())
            {
                // Needs at least two dev rows, or devs[1] throws; ordering by id makes first the
                // dev with the lower id.
                var devs = context.devs.OrderBy(d => d.id).Take(2).ToList();
                first = devs[0];
                second = devs[1];
                var newTicket = new ticket
                {
                    date = DateTime.UtcNow,
                    _object = "Stampante guasta",
                    dev_id = context.devs.Find(first.id).id,
                    status = "open",
                    priority = "Normal",
                    created_at = DateTime.UtcNow,
                    updated_at = DateTime.UtcNow
                };
                context.tickets.Add(newTicket);
                context.SaveChanges();
                // The database-generated id is set only after SaveChanges, and the history row
                // below needs it.
                ticketId = newTicket.id;
                // No new_value is set, so this creation row later reads back with a null second
                // name.
                context.ticket_histories.Add(new ticket_history { ticket_id = newTicket.id, date = DateTime.UtcNow, action = "Creazione", previous_value = newTicket.dev_id });
                context.SaveChanges();
            }

            // RiassegnaTicket
            using (var context = new laravelContext())
            {
                var ticket = context.tickets.FirstOrDefault(t => t.id == ticketId);
                // Read before overwriting, so the history row records the move from first to
                // second.
                long oldDevId = ticket.dev_id;
                ticket.dev_id = second.id;
                ticket.updated_at = DateTime.UtcNow;
                context.ticket_histories.Add(new ticket_history { ticket_id = ticket.id, date = DateTime.UtcNow, action = "Riassegnazione", previous_value = oldDevId, new_value = second.id });
                context.SaveChanges();
            }

            // CloseTicket
            using (var context = new laravelContext())
            {
                var ticket = context.tickets.Include(t => t.dev).FirstOrDefault(t => t.id == ticketId);
                ticket.status = "closed";
                ticket.priority = "closed";
                // Closing keeps the same dev, so both value columns hold the second dev's id.
                context.ticket_histories.Add(new ticket_history { ticket_id = ticket.id, date = DateTime.UtcNow, action = "Closed", previous_value = ticket.dev_id, new_value = ticket.dev_id });
                context.SaveChanges();
            }

            // CaricaTicket and LoadTicketHistory
            using (var context = new laravelContext())
            {
                // Single throws unless exactly one loaded ticket has this id.
                var ticket = context.tickets.Include(t => t.dev).ToList().Single(t => t.id == ticketId);
                Assert.Equal(("Stampante guasta", second.name, "closed", "closed"), (ticket._object, ticket.dev.name, ticket.status, ticket.priority));

                // ToList runs the query first, so the null-conditional name lookups and tuple
                // building happen in memory; ordering by date follows the steps, whose dates were
                // taken one after another.
                var history = context.ticket_histories
                    .Include(h => h.previous_valueNavigation)
                    .Include(h => h.new_valueNavigation)
                    .Where(h => h.ticket_id == ticketId)
                    .OrderBy(h => h.date)
                    .ToList()
                    .Select(h => (h.action, h.previous_valueNavigation?.name, h.new_valueNavigation?.name));
                // Compared element by element: creation shows first and no new dev, reassignment
                // goes from first to second, and closing shows second on both sides.
                Assert.Equal(new[]
                {
                    ("Creazione", first.name, (string)null),
                    ("Riassegnazione", first.name, second.name),
                    ("Closed", second.name, second.name)
                }, history);
            }

            // EliminaTicket removes only the ticket; the database removes its history.
            using (var context = new laravelContext())
            {
                context.tickets.Remove(context.tickets.FirstOrDefault(t => t.id == ticketId));
                context.SaveChanges();
            }
            using (var context = new laravelContext())
            {
                // A fresh context queries the database instead of entities still tracked from the
                // delete.
                Assert.False(context.tickets.Any(t => t.id == ticketId));
                Assert.False(context.ticket_histories.Any(h => h.ticket_id == ticketId));
            }
        }
    }
}
