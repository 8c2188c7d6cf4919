namespace beltenix.Models.Bonuses
{
    /// <summary>
    /// The cargo request a bonus entry belongs to; the bonus list shows its number.
    /// </summary>
    public class Request
    {
        public string SxNumber { get; set; }

        public override string ToString()
        {
            return SxNumber;
        }
    }
}
