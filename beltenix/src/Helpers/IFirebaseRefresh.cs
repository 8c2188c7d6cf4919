/*
 * Contract with one parameterless UpdateToken call that returns nothing.
 */
namespace beltenix.Helpers
{
    public interface IFirebaseRefresh
    {
        void UpdateToken();
    }
}
