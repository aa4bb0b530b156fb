/*
 * Rewrites the href values of anchor tags and the src values of img tags in an HTML string so that
 * relative addresses become absolute against a given base. FixLinks stores the base in a field,
 * then runs two regex replacements whose evaluator reads that field; an address that already
 * parses as absolute, or cannot be resolved, is left unchanged.
 */
using System;
using System.Text.RegularExpressions;

namespace SelreLix
{
    /// <summary>
    /// Turns relative link and image addresses in HTML into absolute ones.
    /// </summary>
    class FixRelativeLinkObj
    {
        /// <summary>
        /// Holds the base for FixLinkCallback, because a MatchEvaluator receives only the Match.
        /// </summary>
        string currentBaseUri = "";

        public FixRelativeLinkObj()
        {
        }

        public string FixLinks(string baseUri, string html)
        {
            currentBaseUri = baseUri;
            Regex linkRegex = new Regex("(?<start><a .*?href=['\"])(?<url>[^'\"]*)(?<end>['\"][^>]*>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            string fixedHtml = linkRegex.Replace(html, new MatchEvaluator(FixLinkCallback));

            linkRegex = new Regex("(?<start><img .*?src=['\"])(?<url>[^'\"]*)(?<end>['\"][^>]*>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // The second pass runs on the output of the first, so both tag kinds are fixed in one
            // string.
            fixedHtml = linkRegex.Replace(fixedHtml, new MatchEvaluator(FixLinkCallback));

            return fixedHtml;
        }

        private string FixLinkCallback(Match match)
        {
            try
            {
                // if no exception is thrown here then this is an absolute link
                new Uri(match.Groups["url"].Value);

                // absolute link
                return match.Value;
            }
            catch (UriFormatException)
            {
                try
                {
                    string start = match.Groups["start"].Value;
                    string url = match.Groups["url"].Value;
                    string end = match.Groups["end"].Value;

                    Uri fixedUri = new Uri(new Uri(currentBaseUri), url);
                    return start + fixedUri.AbsoluteUri + end;
                }
                catch (UriFormatException)
                {
                    // Reached when the base itself is not a valid absolute address, so the tag is
                    // kept unchanged.
                    return match.Value;
                }
            }
            catch (Exception)
            {
                return match.Value;
            }
        }

    }
}
