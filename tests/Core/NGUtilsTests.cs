using System;
using SelreLix;
using Xunit;

namespace Tests.Core
{
    public class NGUtilsTests
    {
        [Fact]
        public void StoredPasswordReadsBack()
        {
            string enc = NGUtils.EncryptString("s3cret wörd");
            Assert.DoesNotContain("s3cret", enc);
            Assert.Equal("s3cret wörd", NGUtils.DecryptString(enc));
        }

        [Fact]
        public void ValueNotMadeByEncryptIsRefused()
        {
            // A plain password in the passwordenc field must not come back as if it were decrypted.
            Assert.ThrowsAny<Exception>(() => NGUtils.DecryptString(Convert.ToBase64String(new byte[40])));
        }
    }
}
