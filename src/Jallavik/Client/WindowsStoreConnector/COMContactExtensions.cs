/*
 * Keeps a contact's picture-loading task in its InternalAdditionalProperties under
 * "PictureLoadingTask", so callers can store it, fetch it, or block until it finishes.
 */
using System.Threading.Tasks;
using Jallavik.Client.DatabaseAddinCommons;

namespace Jallavik.Client.WindowsStoreConnector
{
    public static class COMContactExtensions
    {
        public static Task GetPictureLoadingTask(this COMContact c)
        {
            if (c.InternalAdditionalProperties.ContainsKey("PictureLoadingTask") == true)
            {
                // The "as" cast yields null when the stored value is not a Task.
                return c.InternalAdditionalProperties["PictureLoadingTask"] as Task;
            }
            else
            {
                return null;
            }
        }
        public static void SetPictureLoadingTask(this COMContact c, Task task)
        {
            c.InternalAdditionalProperties["PictureLoadingTask"] = task;
        }
        public static void WaitForPictureLoading(this COMContact c)
        {
            // Returns at once when no task is stored; a faulted task makes Wait throw an
            // AggregateException.
            if(c.GetPictureLoadingTask() != null)
            {
                c.GetPictureLoadingTask().Wait();
            }
        }
    }
}
