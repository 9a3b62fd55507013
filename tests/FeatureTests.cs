/*
 * Each test builds a receiver by assembly and class name the way the host does, calls it with
 * properties for a scope of its own Farm, and then inspects that farm's web application and
 * solution. xUnit makes a new class instance for each test, so each test gets a fresh Farm;
 * SPFarm.Local is static, though, so each Farm adds its solution and web application to the same
 * shared farm.
 */
using System;
using System.IO;
using Host;
using Microsoft.SharePoint;
using Xunit;

namespace Tests
{
    /// <summary>The feature receivers as SharePoint creates and calls them.</summary>
    public class FeatureTests
    {
        private readonly Farm farm = new Farm();

        [Theory]
        [InlineData("site")]
        [InlineData("web")]
        public void ConfigReceiverAddsTheHandlerAndRemovesItOnDeactivation(string scope)
        {
            SPFeatureReceiver receiver = Program.CreateReceiver("SharePoint.Ajax.Config", "SharePoint.Ajax.Config.FeatureReceiver");

            receiver.FeatureActivated(farm.Properties(scope));
            // AppliedWebConfigModifications changes only when
            // SPWebService.ApplyWebConfigModifications copies what Update saved, so one applied
            // entry means that activation added, saved and applied exactly one modification.
            Assert.Contains("Version=3.5.0.0", Assert.Single(farm.WebApplication.AppliedWebConfigModifications).Value);

            receiver.FeatureDeactivating(farm.Properties(scope));
            // Both checks are needed: the first shows that the modification left the live
            // collection, and the second shows that the removal was also saved and applied.
            Assert.Empty(farm.WebApplication.WebConfigModifications);
            Assert.Empty(farm.WebApplication.AppliedWebConfigModifications);
        }

        [Fact]
        public void ConfigReceiverFailsWithoutASiteOrWebAndOnNullProperties()
        {
            SPFeatureReceiver receiver = Program.CreateReceiver("SharePoint.Ajax.Config", "SharePoint.Ajax.Config.FeatureReceiver");

            // At webapp scope the parent is an SPWebApplication, not a site or web, and activation
            // is expected to throw before adding anything, as the next line checks.
            Assert.Throws<FileNotFoundException>(() => receiver.FeatureActivated(farm.Properties("webapp")));
            Assert.Empty(farm.WebApplication.WebConfigModifications);
            Assert.Throws<ArgumentNullException>(() => receiver.FeatureActivated(null));
        }

        [Theory]
        [InlineData("site")]
        [InlineData("web")]
        public void AjaxReceiverAddsTheHandlerAndLeavesItOnDeactivation(string scope)
        {
            // Assembly.Load goes by the assembly name, so the same full class name gives a
            // different receiver type here.
            SPFeatureReceiver receiver = Program.CreateReceiver("SharePoint.Ajax", "SharePoint.Ajax.Config.FeatureReceiver");

            receiver.FeatureActivated(farm.Properties(scope));
            receiver.FeatureDeactivating(farm.Properties(scope));

            // After deactivation one modification is still applied, so this receiver leaves its
            // handler in place.
            Assert.Contains("Version=1.0.61025.0", Assert.Single(farm.WebApplication.AppliedWebConfigModifications).Value);
        }

        [Fact]
        public void AjaxReceiverFailsWithoutASiteOrWeb()
        {
            SPFeatureReceiver receiver = Program.CreateReceiver("SharePoint.Ajax", "SharePoint.Ajax.Config.FeatureReceiver");

            Assert.Throws<ApplicationException>(() => receiver.FeatureActivated(farm.Properties("farm")));
        }

        [Fact]
        public void SolutionInstallerDeploysOnceToItsWebApplication()
        {
            SPFeatureReceiver receiver = Program.CreateReceiver("SharePoint.Ajax.Config", "SharePoint.Ajax.Config.SolutionInstaller");

            receiver.FeatureActivated(farm.Properties("site"));
            // Site scope is not expected to deploy anything.
            Assert.Empty(farm.Solution.DeployedWebApplications);

            receiver.FeatureActivated(farm.Properties("webapp"));
            // Deploy adds without checking for duplicates, so a single entry after two activations
            // shows that the receiver skips a deployment that already exists.
            receiver.FeatureActivated(farm.Properties("webapp"));
            Assert.Same(farm.WebApplication, Assert.Single(farm.Solution.DeployedWebApplications));
        }

        [Fact]
        public void SolutionInstallerFailsWhenTheSolutionCannotBeDeployed()
        {
            SPFeatureReceiver receiver = Program.CreateReceiver("SharePoint.Ajax.Config", "SharePoint.Ajax.Config.SolutionInstaller");
            // With this false, Deploy throws InvalidOperationException, which the receiver is
            // expected to let through.
            farm.Solution.ContainsWebApplicationResource = false;

            Assert.Throws<InvalidOperationException>(() => receiver.FeatureActivated(farm.Properties("webapp")));
        }
    }
}
