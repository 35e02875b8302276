/*
 * Holds one tracker record: its domain, a hit count, a blocked flag, a last-seen value stored as a
 * long, and a session id.
 */
namespace NorroNix.Domain.Dto
{
    public class Trackers
    {
        public int Count { get; set; }

        public string DomainName { get; set; }

        public int Id { get; set; }

        public bool IsBlocked { get; set; }

        public long LastSeen { get; set; }

        public string SessionId { get; set; }
    }
}
