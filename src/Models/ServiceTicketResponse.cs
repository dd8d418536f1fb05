/*
 * A reply with a success flag and a work order id as text.
 */
namespace Jalvalia.Models
{
    public class ServiceTicketResponse
    {
        public bool Status { get; set; }

        public string WorkOrderID { get; set; }
    }
}
