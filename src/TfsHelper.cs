namespace Obvelio.OfficeTFSConnector.Common
{
    using System;
    using System.Collections.Generic;
    using Microsoft.TeamFoundation;
    using Microsoft.TeamFoundation.Client;
    using Microsoft.TeamFoundation.Proxy;
    using Microsoft.TeamFoundation.Server;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;
        using System.Collections;

    using System.Security.Permissions;
    using System.Reflection;
    using Microsoft.Win32;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Contains helper methods for accessing Team System services and classes, 
    /// managing the connection to team system project, and a team system web access server.
    /// </summary>
    /// <remarks>
    /// Calling the <c>ConnectToTfsServer</c> method should be the first operation before any other calls are made. Only after the connection to the
    /// Team system server has been established will the static properties like <c>CurrentTfsServer</c>, <c>CurrentWorkItemStore</c> and <c>CurrentProject</c> be populated.
    /// </remarks>
    public static class TfsHelper
    {
        /// <summary>
        /// Set before any connection attempt in Initialize, so a failed or slow connect is never
        /// retried by later property reads.
        /// </summary>
        static bool _initialized;

        /// <summary>
        /// Null whenever no server is connected; CurrentWorkItemStore and
        /// GetWorkItemsForCurrentQuery throw TfsException in that state.
        /// </summary>
        static TeamFoundationServer _tfsServer;

        // Selected and current TFS server, project and query

        static string _selectedTfsServer;

        /// <summary>
        /// Holds the project name kept for the next Initialize, while _currentProject holds the
        /// loaded project object.
        /// </summary>
        static string _selectedTfsProject;

        /// <summary>
        /// Guid.Empty means no query has been chosen.
        /// </summary>
        static Guid _selectedQueryGuid = Guid.Empty;

        static Project _currentProject;

        /// <summary>
        /// Guid.Empty here makes GetWorkItemsForCurrentQuery throw "No query selected.".
        /// </summary>
        static Guid _currentQueryGuid = Guid.Empty;

        #region Initialization

        /// <summary>
        /// Initialize the TFS data and connect with TFS if possible
        /// </summary>
        public static void Initialize()
        {
            // Called only once
            if (_initialized) return;

            // Mark as initialized to avoid a loop on TFS timeout or failure
            _initialized = true;

            // With no remembered server name, Initialize connects to nothing and the current
            // properties stay null or empty.
            if (!String.IsNullOrEmpty(SelectedTfsServer))
            {
                // Only TfsException is handled here, so any other exception raised while
                // connecting reaches whoever first read a property.
                try
                {
                    // Try to connect to a server.
                    // This may result in a new login dialog if the user did not set the option to automatically login to TFS.
                    // In that case user should login or close the dialog.
                    ConnectToTfsServer(SelectedTfsServer);
                }
                catch (TfsException)
                {
                    // If we have a problem return without connecting to TFS server and reset the configuration.
                    SelectedTfsServer = String.Empty;
                    // All three remembered values are cleared together so a stale project or query
                    // is never applied to a different server.
                    SelectedQueryGuid = Guid.Empty;
                    SelectedTfsProject = String.Empty;
                    // Leaves CurrentQueryGuid and CurrentProject unset, so their events are not
                    // raised on a failed connection.
                    return;
                }

                // Goes through the setter, so QueryChanged is raised and the selected guid is
                // written back to itself.
                CurrentQueryGuid = SelectedQueryGuid;
                // The server connection has already succeeded at this point, so failing to load
                // the project clears only the project name and keeps the server.
                try
                {
                    // CurrentWorkItemStore re-enters Initialize, which returns at once because
                    // _initialized is already true.
                    if (!String.IsNullOrEmpty(SelectedTfsProject))
                        CurrentProject = CurrentWorkItemStore.Projects[SelectedTfsProject];
                }
                catch (Exception)
                {
                    // Exception was thrown, probably if the operation was invalid (offline).
                    // We will try again, from the beginning, next time, so we need to "reset" everything.
                    SelectedTfsProject = String.Empty;
                }
            }

        }
        #endregion

        #region Static Properties and events

        /// <summary>
        /// Return the current Team System server
        /// </summary>
        /// <remarks>
        /// This static property will return a non-null value only after the call to the <see cref="ConnectToTfsServer"/> method has been made.
        /// </remarks>
        public static TeamFoundationServer CurrentTfsServer
        {
            get
            {
                // Every getter calls Initialize, so the first read of any current property may try
                // to connect and show a login dialog.
                Initialize();

                return _tfsServer;
            }
        }

        /// <summary>
        /// Gets or sets team system server. Setting this value does not connect to the server.
        /// </summary>
        public static string SelectedTfsServer
        {
            get { return _selectedTfsServer; }
            set { _selectedTfsServer = value; }
        }

        /// <summary>
        /// Gets or sets team system project name. Setting this value does not connect to the project.
        /// </summary>
        public static string SelectedTfsProject
        {
            get { return _selectedTfsProject; }
            set { _selectedTfsProject = value; }
        }

        /// <summary>
        /// Gets or sets team system query guid. Setting this value does not change current query.
        /// </summary>
        public static Guid SelectedQueryGuid
        {
            get { return _selectedQueryGuid; }
            set { _selectedQueryGuid = value; }
        }

        /// <summary>
        /// Gets or sets team system project. Setting this value connects to the project.
        /// </summary>
        public static Project CurrentProject
        {
            get
            {
                // Reading CurrentProject can therefore trigger the first connection attempt.
                Initialize();
                return _currentProject;
            }
            set
            {
                _currentProject = value;
                // Keeps SelectedTfsProject matching the current project, or empty when the project
                // is cleared.
                if (_currentProject == null) SelectedTfsProject = String.Empty;
                else SelectedTfsProject = _currentProject.Name;
                // Raised on every assignment, including assigning the same project or null.
                RaiseProjectChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets team system query guid. Setting this value changes the current query and raises Query changed event.
        /// </summary>
        public static Guid CurrentQueryGuid
        {
            get
            {
                Initialize();
                return _currentQueryGuid;
            }
            set
            {
                // QueryChanged is raised even when the new guid equals the old one.
                _currentQueryGuid = value;
                SelectedQueryGuid = _currentQueryGuid;
                RaiseQueryChangedEvent();
            }
        }

        /// <summary>
        /// Returns the current Work Item store
        /// </summary>
        /// <exception cref="TfsException">Thrown if the user is not connected to a server.</exception>
        public static WorkItemStore CurrentWorkItemStore
        {
            get
            {
                Initialize();

                // If CurrentTfsServer is null, it means we are not connected to a server.
                if (_tfsServer == null) throw new TfsException("Not connected to TFS server.");

                // Checks the field and not CurrentTfsServer, so an unconnected store access throws
                // TfsException instead of failing on a null server.
                return (WorkItemStore)CurrentTfsServer.GetService(typeof(WorkItemStore));
            }
        }

        #endregion

        #region Events

        // ServerChanged event related stuff
        static event EventHandler _serverChanged;

        /// <summary>
        /// Occurs when a value of the CurrentTfsServer property is changed.
        /// </summary>
        public static event EventHandler ServerChanged
        {
            add { _serverChanged += value; }
            remove { _serverChanged -= value; }
        }

        /// <summary>
        /// Raises ServerChanged event
        /// </summary>
        private static void RaiseServerChangedEvent()
        {
            if (_serverChanged != null)
                _serverChanged(null, EventArgs.Empty);
        }


        // ProjectChanged event related stuff
        static event EventHandler _projectChanged;

        /// <summary>
        /// Occurs when a value of the CurrentProject property is changed.
        /// </summary>
        public static event EventHandler ProjectChanged
        {
            add { _projectChanged += value; }
            remove { _projectChanged -= value; }
        }

        /// <summary>
        /// Raises ProjectChanged event
        /// </summary>
        private static void RaiseProjectChangedEvent()
        {
            if (_projectChanged != null) _projectChanged(null, EventArgs.Empty);
        }


        // QueryChanged event related stuff
        static event EventHandler _queryChanged;
        /// <summary>
        /// Occurs when a value of the CurrentQueryGuid property is changed.
        /// </summary>
        public static event EventHandler QueryChanged
        {
            add { _queryChanged += value; }
            remove { _queryChanged -= value; }
        }

        /// <summary>
        /// Raises QueryChanged event
        /// </summary>
        private static void RaiseQueryChangedEvent()
        {
            if (_queryChanged != null) _queryChanged(null, EventArgs.Empty);
        }
        #endregion

        #region TFS methods
        /// <summary>
        /// Connect the Office add-in to a Team System server specified in the registered servers.
        /// </summary>
        /// <param name="tfsName">Name of team system server</param>
        /// <remarks>
        /// The <i>tfsName</i> cannot be an URL or UNC path.
        /// </remarks>
        public static void ConnectToTfsServer(string tfsName)
        {
            // Matching is by the registered name only; passing the same name returns without
            // reconnecting or raising ServerChanged.
            if (_tfsServer != null)
            {
                // Check to see if the names match. If they match, then we are already
                // connected to the specified server, so simply return and do nothing.
                if (_tfsServer.Name == tfsName) return;

                // If we had connected to a server before, but it does not match the new
                // TFS server specified in tfsName, then make sure the references are cleared.
                _tfsServer.Dispose();
                _tfsServer = null;
                // The current project and query belong to the old server, so they are cleared.
                CurrentProject = null;
                CurrentQueryGuid = Guid.Empty;
            }

            // remember the last server
            SelectedTfsServer = tfsName;

            //Get TFS server with the provided name. If for the first time, this will result in login dialog. Provided that user did not set the
            // automatic login.
            _tfsServer = GetTfsServer(tfsName);

            // If we could not connect to the TFS server with the supplied name,
            // then empty the Server property
            if (_tfsServer == null) SelectedTfsServer = String.Empty;
            // Raised even when the connection failed, so handlers must allow CurrentTfsServer to
            // be null.
            RaiseServerChangedEvent();
        }

        /// <summary>
        /// Connect the Office add-in to a Team System server specified by the supplied URI.
        /// </summary>
        /// <param name="uri">URI of the team system web access server</param>
        /// <remarks>
        /// The <i>uri</i> will use the following format: <br/>https://servername:port/virtualdirectoryname
        /// </remarks>
        public static void ConnectToTfsServerByUri(string uri)
        {
            // Compares the full URI text, so a URI that differs only in form, such as a trailing
            // slash, counts as a different server and reconnects.
            if (_tfsServer != null)
            {
                // Check to see if the names match. If they match, then we are already
                // connected to the specified server, so simply return and do nothing.
                if (_tfsServer.Uri.ToString() == uri) return;

                // If we had connected to a server before, but it does not match the new
                // TFS server specified in tfsName, then make sure the references are cleared.
                _tfsServer.Dispose();
                _tfsServer = null;
                CurrentProject = null;
                CurrentQueryGuid = Guid.Empty;
            }

            // empty the TfsServer property, and reset the lastTfsServer if the connection fails
            _tfsServer = GetTfsServer(uri);
            // On success the remembered name becomes the server's name rather than the URI, so
            // Initialize can reconnect through the name path.
            if (_tfsServer == null) SelectedTfsServer = String.Empty;
            else SelectedTfsServer = _tfsServer.Name;
            RaiseServerChangedEvent();
        }

        /// <summary>
        /// Connect to an Team System server project.
        /// </summary>
        /// <param name="project">Name of project to conncet.</param>
        public static void ConnectToTfsProject(string project)
        {
            // The old project is cleared directly, so no ProjectChanged event is raised for the
            // intermediate null.
            if (_currentProject != null)
            {
                // Check to see if the names match. If they match, then we are already
                // connected to the specified server, so simply return and do nothing.
                if (_currentProject.Name == project) return;

                // If we had connected to a server before, but it does not match the new
                // TFS server specified in tfsName, then make sure the references are cleared.
                _currentProject = null;
            }

            // Any failure here is swallowed, including not being connected; the check below turns
            // every failure into one TfsException.
            try
            {
                SelectedTfsProject = project;
                // The setter raises ProjectChanged when the lookup succeeds.
                CurrentProject = CurrentWorkItemStore.Projects[project];
            }
            catch
            {
            }

            // Check to see if we ended up connecting. If we did not, then clear the name
            // off of the lastProject field
            if (CurrentProject == null)
            {
                SelectedTfsProject = String.Empty;
                // The remembered name was already cleared above, so a failed connect leaves no
                // stale project name for the next Initialize.
                throw new TfsException (@"Not connected to TFS project.");
            }
        }

        /// <summary>
        /// Gets a list of work items from the current project using the current query.
        /// </summary>
        /// <returns>Returns a list of work items.</returns>
        /// <exception cref="TfsException">Not connected, no query selected or project not selected.</exception>
        public static WorkItemCollection GetWorkItemsForCurrentQuery()
        {
            // Checks the fields directly so these checks never trigger Initialize or a connection
            // attempt.
            if (_tfsServer == null) 
                throw new TfsException(@"Not connected to TFS server.");

            if (_currentProject == null)
                throw new TfsException("Project not selected.");

            if (_currentQueryGuid == Guid.Empty)
                throw new TfsException("No query selected.");

            // Query by the supplied query GUID.
            string queryText = _currentProject.StoredQueries[CurrentQueryGuid].QueryText;
            // supply the current project name for the project parameter
            Hashtable context = new Hashtable();
            // Supplies the value for the query's project parameter, so stored queries that filter
            // on the current project resolve against it.
            context.Add("project", CurrentProject.Name);

            // Return query results
            return CurrentWorkItemStore.Query(queryText, context);
        }

        /// <summary>
        /// Get a list of Server names registered in the system.
        /// </summary>
        /// <returns>List of server names.</returns>
        public static string[] GetRegisteredServerNames()
        {
            return RegisteredServers.GetServerNames();
        }

        /// <summary>
        /// Get a list of projects that exists in current team foundation server
        /// </summary>
        /// <returns>List of projects</returns>
        /// <exception cref="TfsException">Thrown if the user is not connected to a server.</exception>
        public static ProjectInfo[] GetMyProjects()
        {
            // Reading CurrentTfsServer may trigger Initialize and a connection attempt before this
            // check runs.
            if (CurrentTfsServer == null)
                throw new TfsException("You must connect to Tfs server before requesting projects.");

            ICommonStructureService css = CurrentTfsServer.GetService(typeof(ICommonStructureService)) as ICommonStructureService;
            // A missing structure service gives an empty array rather than null.
            if (css == null) return new ProjectInfo[0];
            else return css.ListProjects();
        }

        /// <summary>
        /// Gets the team foundation server object form the provided name
        /// </summary>
        /// <param name="tfsName">Team foundation server name</param>
        /// <returns>Team foundation server object.Returns null if can't connect to the provided server.</returns>
        static TeamFoundationServer GetTfsServer(string tfsName)
        {
            // Every failure path returns null; callers treat null as not connected.
            TeamFoundationServer tfs = null;

            // Create the credentials provider
            UICredentialsProvider cp = new UICredentialsProvider();

            // Remember the TFS server name
            SelectedTfsServer = tfsName;

            try
            {
                try
                {
                    // Try using default credentials
                    tfs = TeamFoundationServerFactory.GetServer(tfsName, cp);
                    // Authenticate may show the credentials dialog supplied by the
                    // UICredentialsProvider.
                    tfs.Authenticate();
                    // A server that did not authenticate is not returned.
                    if (!tfs.HasAuthenticated) return null;
                }
                catch (TeamFoundationServerUnauthorizedException)
                {
                    // Runs when the first call reports that the caller is not authorized; the
                    // credentials come from the same UI provider.
                    System.Net.ICredentials creds = cp.GetCredentials(RegisteredServers.GetUriForServer(tfsName), null);

                    // The underlying Exceptions weren't caught by the above,
                    // so, we 1) don't have adequate security access, so we
                    // switch to a SOAP credentials impersonation.
                    tfs = new TeamFoundationServer(tfsName, creds);
                }

                // The fallback server object is returned without calling Authenticate on it.
                return tfs;
            }
            catch (Exception)
            {
                // Errors from either attempt, including from the fallback, end up here as null.
                return null;
            }
        }

        #endregion

        #region Registry Permisison and Assembly resolving

        /// <summary>
        /// Matching the signature of ResolveEventHandler lets this be attached to
        /// AppDomain.AssemblyResolve.
        /// </summary>
        [RegistryPermissionAttribute(SecurityAction.LinkDemand)]
        public static Assembly AssemblyResolver(object sender, ResolveEventArgs args)
        {
            // we need to do this because the assemblies are not properly versioned. On machines where VSTO is not installed
            // CLR loader would simply fail to find dependant assemblies if they are put next tothe Office addin
            // We store the required assemblies in the private assembly folder of Visual Studio
            string[] nameSplit = args.Name.Split(","[0]);
            // Keeps only the simple name; the version, culture and key parts of the requested name
            // are ignored.
            string simpleName = nameSplit[0];
            // Returns null when the file is not found, so the runtime goes on to report its own
            // load failure.
            return LoadVSPrivateAssembly(simpleName);
        }


        private static Assembly LoadVSPrivateAssembly(
                 string assemblyName)
        {
            Assembly retAssembly = null;

            // Looks only in one fixed Visual Studio registry key under the local machine; without
            // it no assembly is resolved.
            using (RegistryKey reg =
                   Registry.LocalMachine.OpenSubKey(
                   "Software\\Microsoft\\VisualStudio\\9.0"))
            {
                if (reg != null)
                {
                    object obj = reg.GetValue("InstallDir");
                    if ((obj != null) && (obj is string))
                    {
                        string devEnvLoc = obj as string;

                        string privAssemLoc = Path.Combine(
                            devEnvLoc, "PrivateAssemblies");

                        string privAssemLocFilePath = Path.Combine(
                             privAssemLoc, assemblyName + ".dll");

                        // Returns null when the file is missing, without writing a trace message.
                        if (File.Exists(privAssemLocFilePath))
                        {
                            // LoadFile loads from this exact path, outside the normal probing
                            // paths.
                            retAssembly = Assembly.LoadFile(
                                           privAssemLocFilePath);
                            Trace.WriteLine("Private assembly: " +
                                assemblyName + " loaded.");
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            return retAssembly;
        }

        #endregion
    }
}
