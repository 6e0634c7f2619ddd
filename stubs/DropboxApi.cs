// Stand-in for Dropbox.Api (no registry serves it). The account is the folder DROPBOX_ROOT with a quota of
// DROPBOX_QUOTA bytes (default 2 GiB); sign-in stands in for the service: any non-empty code gives a token.
using Dropbox.Api.Files;
using Dropbox.Api.Users;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dropbox.Api
{
    public class DropboxClient
    {
        /// <summary>
        /// The token is ignored here, so any token works; the real client sends it with every call.
        /// </summary>
        public DropboxClient(string oauth2AccessToken) { }
        public UsersUserRoutes Users { get; } = new UsersUserRoutes();
        public FilesUserRoutes Files { get; } = new FilesUserRoutes();
        public SharingUserRoutes Sharing { get; } = new SharingUserRoutes();

        internal static string Root => Directory.CreateDirectory(Environment.GetEnvironmentVariable("DROPBOX_ROOT") ?? Path.GetTempPath() + "DropboxRoot").FullName;
        internal static string LocalPath(string path) => Path.Combine(Root, path.TrimStart('/'));
    }

    public class ApiException<TError> : Exception { public ApiException(string message) : base(message) { } }
    public enum OAuthResponseType { Code }
    public class OAuth2Response { public string AccessToken; }

    public class PKCEOAuthFlow
    {
        public Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId) =>
            new Uri("https://www.dropbox.com/oauth2/authorize?client_id=" + clientId);

        public Task<OAuth2Response> ProcessCodeFlowAsync(string code, string appKey) => Task.Run(() =>
            code == "" ? throw new ApiException<string>("invalid_grant") : new OAuth2Response { AccessToken = Guid.NewGuid().ToString() });
    }
}

namespace Dropbox.Api.Users
{
    public class SpaceAllocationValue { public ulong Allocated; }
    public class SpaceAllocationCase { public SpaceAllocationValue Value; }
    public class SpaceAllocation { public SpaceAllocationCase AsIndividual, AsTeam; public bool IsIndividual => AsIndividual != null; }
    public class SpaceUsage { public ulong Used; public SpaceAllocation Allocation; }

    public class UsersUserRoutes
    {
        public Task<SpaceUsage> GetSpaceUsageAsync() => Task.Run(() => new SpaceUsage
        {
            Used = (ulong)new DirectoryInfo(DropboxClient.Root).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length),
            Allocation = new SpaceAllocation { AsIndividual = new SpaceAllocationCase { Value = new SpaceAllocationValue
                { Allocated = ulong.Parse(Environment.GetEnvironmentVariable("DROPBOX_QUOTA") ?? "2147483648") } } }
        });
    }
}

namespace Dropbox.Api.Files
{
    public class UploadSessionStartResult { public string SessionId; }
    public class UploadSessionFinishError { }
    public class CommitInfo { public string Path; public CommitInfo(string path) { Path = path; } }
    /// <summary>
    /// The offset is dropped, so chunks are appended without the service's offset check.
    /// </summary>
    public class UploadSessionCursor { public string SessionId; public UploadSessionCursor(string sessionId, ulong offset) { SessionId = sessionId; } }
    public class Metadata { public bool IsFolder; public string PathDisplay; }
    public class ListFolderResult { public Metadata[] Entries; }

    public class FilesUserRoutes
    {
        static string SessionFile(string sessionId) => Path.GetTempPath() + "upload-session-" + sessionId;

        public Task<UploadSessionStartResult> UploadSessionStartAsync() => Task.Run(() =>
        {
            var id = Guid.NewGuid().ToString();
            File.WriteAllBytes(SessionFile(id), new byte[0]);
            return new UploadSessionStartResult { SessionId = id };
        });

        public Task UploadSessionAppendV2Async(UploadSessionCursor cursor, Stream body = null) => Task.Run(() =>
        {
            using (var file = new FileStream(SessionFile(cursor.SessionId), FileMode.Append))
                body?.CopyTo(file);
        });

        public Task UploadSessionFinishAsync(UploadSessionCursor cursor, CommitInfo commit) => Task.Run(() =>
        {
            var target = DropboxClient.LocalPath(commit.Path);
            if (File.Exists(target))
                throw new ApiException<UploadSessionFinishError>("path/conflict");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Move(SessionFile(cursor.SessionId), target);
        });

        /// <summary>
        /// Returns every entry at once with no paging cursor, unlike the service.
        /// </summary>
        public Task<ListFolderResult> ListFolderAsync(string path) => Task.Run(() => new ListFolderResult
        {
            Entries = new DirectoryInfo(DropboxClient.LocalPath(path)).EnumerateFileSystemInfos()
                .Select(i => new Metadata { IsFolder = i is DirectoryInfo, PathDisplay = path + "/" + i.Name }).ToArray()
        });
    }

    public class SharedLinkMetadata { public string Url; }

    public class SharingUserRoutes
    {
        /// <summary>
        /// Returns a local file URI and never fails for an existing link, where the service gives a
        /// web link and refuses a duplicate.
        /// </summary>
        public Task<SharedLinkMetadata> CreateSharedLinkWithSettingsAsync(string path) =>
            Task.Run(() => new SharedLinkMetadata { Url = new Uri(DropboxClient.LocalPath(path)).AbsoluteUri });
    }
}
