/*
 * An Event entry whose Date is kept as plain text beside its description.
 */
namespace p3.Models
{
    public class Event
    {
        public int Id { get; set; }
        public string Date { get; set; }
        public string EventDescription { get; set; }
    }
}
