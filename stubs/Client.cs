// Stand-in for the Team Foundation client assemblies and the server behind them: the registered
// servers and their contents come from the XML data file named by the TFS_STANDIN_DATA variable.
namespace Microsoft.TeamFoundation.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Xml.Linq;
    using Microsoft.TeamFoundation.Proxy;
    using Microsoft.TeamFoundation.Server;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;

    /// <summary>
    /// Reads the servers from the data file.
    /// </summary>
    internal static class StandInData
    {
        internal static IEnumerable<XElement> Servers()
        {
            return XDocument.Load(Environment.GetEnvironmentVariable("TFS_STANDIN_DATA")).Root.Elements("Server");
        }

        /// <summary>
        /// Finds a server by its registered name or its URI; throws for anything else.
        /// </summary>
        internal static XElement FindServer(string nameOrUri)
        {
            foreach (XElement server in Servers())
            {
                if (string.Equals((string)server.Attribute("name"), nameOrUri, StringComparison.OrdinalIgnoreCase)
                    || string.Equals((string)server.Attribute("uri"), nameOrUri, StringComparison.OrdinalIgnoreCase))
                    return server;
            }
            throw new WebException("Team Foundation Server '" + nameOrUri + "' does not exist or is not accessible.");
        }
    }

    /// <summary>
    /// The servers registered on this machine.
    /// </summary>
    public static class RegisteredServers
    {
        public static string[] GetServerNames()
        {
            return StandInData.Servers().Select(server => (string)server.Attribute("name")).ToArray();
        }

        public static Uri GetUriForServer(string name)
        {
            return new Uri((string)StandInData.FindServer(name).Attribute("uri"));
        }
    }

    /// <summary>
    /// Sign-in is not rebuilt: hands back the default credentials.
    /// </summary>
    public class UICredentialsProvider : ICredentialsProvider
    {
        public ICredentials GetCredentials(Uri uri, ICredentials failedCredentials)
        {
            return CredentialCache.DefaultCredentials;
        }
    }

    /// <summary>
    /// Gives the server object for a registered name or URI.
    /// </summary>
    public static class TeamFoundationServerFactory
    {
        public static TeamFoundationServer GetServer(string nameOrUri, ICredentialsProvider provider)
        {
            return new TeamFoundationServer(nameOrUri, provider.GetCredentials(null, null));
        }
    }

    /// <summary>
    /// One registered server; keeps one work item store, so saved values stay.
    /// </summary>
    public class TeamFoundationServer : IDisposable
    {
        private readonly XElement _server;
        private WorkItemStore _workItemStore;
        private bool _hasAuthenticated;

        public TeamFoundationServer(string nameOrUri, ICredentials credentials)
        {
            _server = StandInData.FindServer(nameOrUri);
        }

        public string Name
        {
            get { return (string)_server.Attribute("name"); }
        }

        public Uri Uri
        {
            get { return new Uri((string)_server.Attribute("uri")); }
        }

        public bool HasAuthenticated
        {
            get { return _hasAuthenticated; }
        }

        public void Authenticate()
        {
            _hasAuthenticated = true;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(WorkItemStore))
            {
                if (_workItemStore == null) _workItemStore = new WorkItemStore(_server);
                return _workItemStore;
            }
            if (serviceType == typeof(ICommonStructureService))
                return new CommonStructureService(_server);
            return null;
        }

        /// <summary>
        /// Nothing is held open: the data file is read when it is needed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
