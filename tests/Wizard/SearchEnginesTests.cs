using SelreLix.Data.Search;
using Xunit;

namespace SelreLix.Tests.Wizard
{
	public class SearchEnginesTests
	{
		// The Add Subscriptions wizard reads them as it opens, from Data\Search beside the add-in.
		[Fact]
		public void SearchEngineFilesAreFoundBesideTheAddIn()
		{
			Assert.NotEmpty(SearchFeedUtils.GetSupportedSearchEngines());
		}
	}
}
