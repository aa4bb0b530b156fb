using System.Collections.Specialized;
using SelreLix;
using Xunit;

namespace Tests.Core
{
    public class StringResourceTableTests
    {
        [Fact]
        public void KeyOfClassIsFormatted()
        {
            Assert.Equal("Version 3.1 of GarbeBex Inbox is available.", new GlobalizedObject()._S("UpdatesAvailableDescription", "3.1"));
        }

        [Fact]
        public void AlternateClassIsSearchedAfterTheClass()
        {
            StringCollection alternates = new StringCollection();
            alternates.Add("NoSuchClass");
            alternates.Add("NGAlertInfo");
            Assert.Equal("Warning", StringResourceTable.Get("DialogAlertInfo", alternates, "_Warning"));
            Assert.Equal("Update available", StringResourceTable.Get("DialogAlertInfo", alternates, "_UpdateAvailableDescription"));
        }

        [Fact]
        public void MissingKeyGivesNull()
        {
            Assert.Null(StringResourceTable.Get("NGAlertInfo", new StringCollection(), "_NoSuchKey"));
            Assert.Null(StringResourceTable.Get("NGAlertInfo", null, ".Error"));
            Assert.Equal("", new GlobalizedObject()._S("NoSuchKey", 1));
        }
    }
}
