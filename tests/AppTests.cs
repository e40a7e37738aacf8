using System.Collections.ObjectModel;
using System.Linq;
using SilverlightStandIn;
using TestBatchInput;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The app as the plug-in stand-in starts it, driven through the stand-in's key plumbing.
    /// </summary>
    public class AppTests
    {
        static string[] Rows(PluginHost host)
        {
            return ((ObservableCollection<Employee>)host.Grid.ItemsSource).Select(e => e.Name + " " + e.Index).ToArray();
        }

        [Fact]
        public void StartShowsTheSampleEmployeesNumbered()
        {
            PluginHost host = PluginHost.Start(new App());

            Assert.Equal(new[] { "Zhang San 1", "Li Si 2", "www.site.example 3" }, Rows(host));
        }
    }
}
