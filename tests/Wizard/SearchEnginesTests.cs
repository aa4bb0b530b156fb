using System;
using System.Collections.Generic;
using System.Web;
using SelreLix.Data.Search;
using Xunit;

namespace SelreLix.Tests.Wizard
{
	public class SearchEnginesTests
	{
		// The search results page's "create a search feed" builds its address so, from the engines beside the add-in.
		[Fact]
		public void SearchFeedAddressCarriesTheTermsWhole()
		{
			List<string> terms = new List<string>();
			foreach (SearchEngineInfo engine in SearchFeedUtils.GetSupportedSearchEngines())
				terms.Add(HttpUtility.ParseQueryString(new Uri(engine.BuildUrl("rock & roll")).Query)["q"]);
			Assert.Contains("rock & roll", terms);
		}
	}
}
