/*
 * Row of the devs set: a numeric id and a name, which ticket and history rows point to.
 */
namespace Ticket.Models
{
    public partial class dev
    {
        public long id { get; set; }
        public string name { get; set; }
    }
}
