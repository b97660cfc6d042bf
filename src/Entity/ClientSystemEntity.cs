/*
 * A plain data object carrying three string details about the client system, with no behaviour of
 * its own.
 */
namespace FontProject.Entity
{
    public class ClientSystemEntity
    {
        public string MacDetail { get; set; }
        public string PhysicalMemoryDetail { get; set; }
        public string ProcessorDetail { get; set; }
    }
}
