// Stand-in for the Team Foundation client assemblies: only the members that the library calls.
namespace Microsoft.TeamFoundation
{
    using System;

    /// <summary>
    /// The parts of an artifact uri (vstfs:///Tool/ArtifactType/ToolSpecificId).
    /// </summary>
    public class ArtifactId
    {
        public string VisualStudioServerNamespace { get; set; }
        public string Tool { get; set; }
        public string ArtifactType { get; set; }
        public string ToolSpecificId { get; set; }
    }

    /// <summary>
    /// Thrown when the server refuses the caller's credentials.
    /// </summary>
    public class TeamFoundationServerUnauthorizedException : Exception
    {
    }
}

namespace Microsoft.TeamFoundation.Proxy
{
    using System;
    using System.Net;

    /// <summary>
    /// Hands out the credentials for a server.
    /// </summary>
    public interface ICredentialsProvider
    {
        ICredentials GetCredentials(Uri uri, ICredentials failedCredentials);
    }
}
