// Stand-in for the Team Foundation client assemblies: the structure service lists a server's
// projects from the data file.
namespace Microsoft.TeamFoundation.Server
{
    using System.Linq;
    using System.Xml.Linq;

    public interface ICommonStructureService
    {
        ProjectInfo[] ListProjects();
    }

    public class ProjectInfo
    {
        public string Name { get; set; }
        public string Uri { get; set; }
    }

    internal class CommonStructureService : ICommonStructureService
    {
        private readonly XElement _server;

        internal CommonStructureService(XElement server)
        {
            _server = server;
        }

        public ProjectInfo[] ListProjects()
        {
            // Builds each project URI from the project's name, whereas a real Team Foundation
            // Server gives a GUID there.
            return _server.Elements("Project").Select(project => new ProjectInfo
            {
                Name = (string)project.Attribute("name"),
                Uri = "vstfs:///Classification/TeamProject/" + (string)project.Attribute("name")
            }).ToArray();
        }
    }
}
