/*
 * Checks that Md5Encrypt output differs from its input, that Md5Decrypt turns it back, and that
 * "mysql" encrypts to one fixed string.
 */
using Xunit;

namespace Com.Common.Tests
{
    public class MD5HelperTests
    {
        [Fact]
        public void DecryptGivesBackWhatEncryptMade()
        {
            var secret = MD5Helper.Md5Encrypt("中文 text");

            Assert.NotEqual("中文 text", secret);
            Assert.Equal("中文 text", MD5Helper.Md5Decrypt(secret));
            Assert.Equal("vjXh0tefxrA=", MD5Helper.Md5Encrypt("mysql"));
        }
    }
}
