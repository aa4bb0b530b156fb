using SelreLix.Data.Search;
using Xunit;

namespace Tests.Wizard
{
    public class SearchEnginesTests
    {
        [Fact]
        public void EnginesAreFoundBesideTheAddInFromAnyWorkingFolder()
        {
            // The Add Subscriptions wizard lists them at its start; a wrong install path ended the host.
            Assert.NotEmpty(SearchFeedUtils.GetSupportedSearchEngines());
        }
    }
}
