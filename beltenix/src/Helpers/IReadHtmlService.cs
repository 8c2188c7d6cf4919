/*
 * Contract returning HTML text for a file name and an ofType argument.
 */
namespace beltenix.Helpers
{
    public interface IReadHtmlService
    {
        string ReadHtml(string fileName, string ofType);
    }
}
