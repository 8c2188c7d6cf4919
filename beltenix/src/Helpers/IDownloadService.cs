/*
 * Contract taking file bytes and a file name and returning a string.
 */
namespace beltenix.Helpers
{
    public interface IDownloadService
    {
        string DownloadFile(byte[] fileData, string fileName);
    }
}
