using System.IO;
using System.Threading;
using NorraNix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shares a collection with NorraNixServicesTests: both read NorraNix settings, whose first load
    /// under Mono must not run on two threads at once.
    /// </summary>
    [Collection("NorraNix settings")]
    public class NorraNixTests
    {
        [Fact]
        public void LabelsStartWithALetterOrUnderscore()
        {
            Assert.False(Global.IsBadLabel("_a1"));
            Assert.True(Global.IsBadLabel("1a"));
            Assert.True(Global.IsBadLabel("a-b"));
            Assert.True(Global.IsBadLabel(""));
            Assert.True(Global.IsBadLabel(null));
            Assert.Equal("ab_1", Global.GetLabel("x=ab_1+2", 2));
            Assert.Null(Global.GetLabel("x=1ab", 2));
            Assert.Null(Global.GetLabel("x", 1));
        }

        [Fact]
        public void NumericImmediatesReadADotWhateverTheCulture()
        {
            System.Globalization.CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, new TestFramework.ThreadProcessor.VariableNumeric("1.5").Data);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void ReplaceIgnoresCaseAndNeverRescansItsOutput()
        {
            Assert.Equal("ba", "aaa".Replace("AA", "b", System.StringComparison.OrdinalIgnoreCase));
            Assert.Equal("Line 7: line", "($LINE): line".Replace("($Line)", "Line 7", System.StringComparison.OrdinalIgnoreCase));
            Assert.Equal("abc", "abc".Replace("", "x", System.StringComparison.Ordinal));
        }

        [Fact]
        public void ProjectListAndProjectFilesAreReadFromTheConfiguredFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norranix_projects");
            Directory.CreateDirectory(dir);
            string list = Path.Combine(dir, "projects.xml");
            string project = Path.Combine(dir, "game.el4");
            File.WriteAllText(list,
                "<EL4Projects><Projects>" +
                "<Project public=\"true\"><Name>Game</Name><Project_file>" + project + "</Project_file></Project>" +
                "<Project><Name>Secret</Name><Project_file>x</Project_file></Project>" +
                "<Project public=\"true\"><Name>NoFile</Name></Project>" +
                "</Projects></EL4Projects>");
            File.WriteAllText(project, "<el4projectfile Version=\"1\"><dbserver>127.0.0.1</dbserver><dbname>game_uids</dbname></el4projectfile>");

            string saved = NorraNix.Properties.Settings.Default.uidProjectList;
            NorraNix.Properties.Settings.Default.uidProjectList = list;
            try
            {
                UIDProjects projects = new UIDProjects();
                UIDProjects.UIDProject only = Assert.Single(projects.Projects);
                Assert.Equal("Game", only.ProjectName);

                string server, name;
                UIDProjects.DbaseInfo(only.ProjectFile, out server, out name);
                Assert.Equal("127.0.0.1", server);
                Assert.Equal("game_uids", name);

                File.WriteAllText(project, "<el4projectfile Version=\"2\"><dbserver>s</dbserver></el4projectfile>");
                UIDProjects.DbaseInfo(project, out server, out name);
                Assert.Null(server);

                NorraNix.Properties.Settings.Default.uidProjectList = Path.Combine(dir, "missing.xml");
                Assert.Empty(new UIDProjects().Projects);
            }
            finally
            {
                NorraNix.Properties.Settings.Default.uidProjectList = saved;
            }
        }

        [Fact]
        public void PS3JobsRunOffTheCallersThreadAndReportTheirOutcome()
        {
            using (Target_PS3 target = new Target_PS3())
            {
                string info;
                Assert.True(target.AddJob(new Target_PS3.Job_Reboot("127.0.0.1", "game.self", "-x"), out info));
                Assert.True(SpinWait.SpinUntil(target.IsJobDone, 5000));
                Assert.Equal(0, target.JobErrorState);

                Assert.True(target.AddJob(new Target_PS3.Job_Reboot("127.0.0.1", "", ""), out info));
                Assert.True(SpinWait.SpinUntil(target.IsJobDone, 5000));
                Assert.Equal(1, target.JobErrorState);
                Assert.Contains("127.0.0.1", target.JobErrorMessage);

                target.Dispose();
                Assert.False(target.AddJob(new Target_PS3.Job_Reboot("127.0.0.1", "a", ""), out info));
            }
        }
    }
}
