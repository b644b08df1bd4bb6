using System;
using System.IO;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Xunit;

// The tests share one display and TfsHelper's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obvelio.OfficeTFSConnector.Common.Tests
{
    /// <summary>
    /// Runs a scenario inside its AppDomain and hands back its failure as text, since assertion
    /// exceptions can't cross AppDomains.
    /// </summary>
    internal class Runner : MarshalByRefObject
    {
        public string Run(CrossAppDomainDelegate scenario)
        {
            try
            {
                scenario();
                return null;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
    }

    /// <summary>
    /// The example's data file, served by the stand-in.
    /// </summary>
    internal static class TestData
    {
        internal static readonly Guid AlphaQuery = new Guid("6f1c3a52-0d4e-4b8a-9a57-2c1e0b7d9a11");
        internal static readonly Guid BetaQuery = new Guid("9b2e4c61-7a3f-4d15-8c26-5e8f1a0b3c22");

        static TestData()
        {
            Environment.SetEnvironmentVariable("TFS_STANDIN_DATA", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TfsData.xml"));
        }

        /// <summary>
        /// A fresh store of the registered server TFS01.
        /// </summary>
        internal static WorkItemStore Store()
        {
            return (WorkItemStore)new TeamFoundationServer("TFS01", null).GetService(typeof(WorkItemStore));
        }

        /// <summary>
        /// Runs a scenario in a new AppDomain, so it starts with TfsHelper's static state empty.
        /// </summary>
        internal static void InNewDomain(CrossAppDomainDelegate scenario)
        {
            AppDomain domain = AppDomain.CreateDomain("scenario", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                Runner runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                string failure = runner.Run(scenario);
                Assert.True(failure == null, failure);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
