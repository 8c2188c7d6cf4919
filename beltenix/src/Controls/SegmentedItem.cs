namespace beltenix.Controls
{
    /// <summary>
    /// One choice of a segmented group: a ContentRadioButton styled with round radio images.
    /// </summary>
    public class SegmentedItem : ContentRadioButton
    {
    }
}
