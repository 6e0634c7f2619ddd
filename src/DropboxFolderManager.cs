/*
 * Shared instance that lists the folders directly under the Dropbox root as display paths, such as
 * /Shots; Initialize must set the client before GetFolders is called. A failed listing gives an
 * empty array and leaves the reason in RequestManager.LastError.
 */
using Dropbox.Api;
using Dropbox.Api.Files;
using System.Linq;

namespace Dropbox
{
    public class DropboxFolderManager
    {
        public static DropboxFolderManager Instance { get; } = new DropboxFolderManager();

        DropboxClient _client;

        public void Initialize(DropboxClient client) => _client = client;

        public string[] GetFolders()
        {
            ListFolderResult result = null;
            if (!RequestManager.DoRequest(() => { result = _client.Files.ListFolderAsync("").Result; }))
                return new string[0];
            return result.Entries.Where(e => e.IsFolder).Select(e => e.PathDisplay).ToArray();
        }
    }
}
