using System;
using System.Net;

namespace SelreLix.Util
{
	public static class NetworkCredentialUtil
	{
		/// <summary>
		/// The Windows login when asked for, otherwise the given account for the URL under
		/// ConfigInfo.AuthenticationMethod; null when there is no user name.
		/// </summary>
		public static ICredentials GetNetworkCredentials(string url, bool useLoginCredentials, string user, string password, string domain)
		{
			if (useLoginCredentials)
				return CredentialCache.DefaultCredentials;
			if (user == null || user.Length == 0)
				return null;
			NetworkCredential credential = (domain != null && domain.Length > 0)
				? new NetworkCredential(user, password, domain)
				: new NetworkCredential(user, password);
			CredentialCache cache = new CredentialCache();
			cache.Add(new Uri(url), ConfigInfo.AuthenticationMethod, credential);
			return cache;
		}
	}
}
