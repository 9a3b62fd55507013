// A stand-in for SharePoint's object model (Microsoft.SharePoint.Administration), which can't be
// had here: only the members that this project's code and its example host call.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.SharePoint.Administration
{
    /// <summary>The farm of the server this process runs on, with its web service.</summary>
    public class SPFarm
    {
        private static readonly SPFarm local = new SPFarm();

        private readonly SPServiceCollection services = new SPServiceCollection { new SPWebService() };
        private readonly SPSolutionCollection solutions = new SPSolutionCollection();

        public static SPFarm Local
        {
            get { return local; }
        }

        public SPServiceCollection Services
        {
            get { return services; }
        }

        public SPSolutionCollection Solutions
        {
            get { return solutions; }
        }
    }

    public class SPServiceCollection : Collection<object>
    {
        /// <summary>The farm's service of type T, or null when it has none.</summary>
        public T GetValue<T>() where T : class
        {
            return this.OfType<T>().FirstOrDefault();
        }
    }

    public class SPWebService
    {
        private readonly Collection<SPWebApplication> webApplications = new Collection<SPWebApplication>();

        public Collection<SPWebApplication> WebApplications
        {
            get { return webApplications; }
        }

        /// <summary>
        /// SharePoint writes the modifications that its web applications have saved into the
        /// web.config files of their IIS sites; there is no IIS site here, so each web application
        /// keeps them as its AppliedWebConfigModifications.
        /// </summary>
        public void ApplyWebConfigModifications()
        {
            foreach (SPWebApplication webApplication in webApplications)
                webApplication.AppliedWebConfigModifications = webApplication.SavedWebConfigModifications;
        }
    }

    public class SPWebApplication
    {
        private readonly Collection<SPWebConfigModification> webConfigModifications = new Collection<SPWebConfigModification>();

        public Collection<SPWebConfigModification> WebConfigModifications
        {
            get { return webConfigModifications; }
        }

        public SPFarm Farm
        {
            get { return SPFarm.Local; }
        }

        /// <summary>The modifications as the last Update saved them.</summary>
        internal SPWebConfigModification[] SavedWebConfigModifications = new SPWebConfigModification[0];

        /// <summary>The modifications that web.config holds: those saved when they were last applied.</summary>
        public SPWebConfigModification[] AppliedWebConfigModifications { get; internal set; } = new SPWebConfigModification[0];

        /// <summary>
        /// SharePoint saves the web application to the configuration database; there is none
        /// here, so the object keeps a copy of its modifications as saved.
        /// </summary>
        public void Update()
        {
            SavedWebConfigModifications = webConfigModifications.ToArray();
        }
    }

    /// <summary>A change to web.config; like any object, it is equal only to itself.</summary>
    public class SPWebConfigModification
    {
        public enum SPWebConfigModificationType
        {
            EnsureChildNode
        }

        public SPWebConfigModification()
        {
        }

        public SPWebConfigModification(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; set; }
        public string Path { get; set; }
        public string Owner { get; set; }
        public uint Sequence { get; set; }
        public SPWebConfigModificationType Type { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A solution package in the farm's solution store.</summary>
    public class SPSolution
    {
        private readonly Collection<SPWebApplication> deployedWebApplications = new Collection<SPWebApplication>();

        public SPSolution(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; private set; }

        public bool ContainsWebApplicationResource { get; set; }

        public Collection<SPWebApplication> DeployedWebApplications
        {
            get { return deployedWebApplications; }
        }

        /// <summary>
        /// Deploys at once, whatever the time asked for: there is no timer service here. A solution
        /// with nothing scoped to a web application can't be deployed to one.
        /// </summary>
        public void Deploy(DateTime deploymentTime, bool globalInstallWPPackDlls, Collection<SPWebApplication> webApplications, bool force)
        {
            if (!ContainsWebApplicationResource)
                throw new InvalidOperationException("The solution contains no resources scoped for a web application.");
            foreach (SPWebApplication webApplication in webApplications)
                deployedWebApplications.Add(webApplication);
        }

        /// <summary>Retracts at once, whatever the time asked for.</summary>
        public void Retract(DateTime retractionTime, Collection<SPWebApplication> webApplications)
        {
            foreach (SPWebApplication webApplication in webApplications)
                deployedWebApplications.Remove(webApplication);
        }
    }

    public class SPSolutionCollection : Collection<SPSolution>
    {
        /// <summary>The solution with the given id, or null when the store has none.</summary>
        public SPSolution this[Guid id]
        {
            get { return this.FirstOrDefault(solution => solution.Id == id); }
        }
    }
}
