/*
 * Holds one ticket row's columns plus its linked dev record, while NotMapped keeps SelectedDevId
 * out of the mapped columns so it exists only in memory.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ticket.Models
{
    public partial class ticket
    {
        public long id { get; set; }
        public DateTime date { get; set; }
        public string _object { get; set; }
        public long dev_id { get; set; }
        public string status { get; set; }
        public string priority { get; set; }
        /// <summary>
        /// Unlike date, both timestamps are nullable, so a row may lack them.
        /// </summary>
        public DateTime? created_at { get; set; }
        public DateTime? updated_at { get; set; }

        public virtual dev dev { get; set; }

        // The dev chosen in the row's reassign ComboBox; read by RiassegnaTicket.
        [NotMapped]
        public long SelectedDevId { get; set; }
    }
}
