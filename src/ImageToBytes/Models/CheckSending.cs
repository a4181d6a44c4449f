/*
 * Holds the per-day counter that CheckSendingDb.GetLastSending reads.
 */
namespace Models
{
    public class CheckSending
    {
        public int GetLastImageGenerate { get; set; }
    }
}
