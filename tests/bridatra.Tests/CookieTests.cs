/*
 * Checks that GetCookie.IsCookie accepts a string holding both DedeUserID and DedeUserID__ckMd5
 * entries, and rejects an empty string or one lacking the second entry.
 */
using bridatra.User;
using Xunit;

namespace bridatra.Tests
{
    public class CookieTests
    {
        [Fact]
        public void IsCookie_AcceptsLoginCookieOnly()
        {
            Assert.True(GetCookie.IsCookie("DedeUserID=12;DedeUserID__ckMd5=ab12cd34ef"));
            Assert.False(GetCookie.IsCookie(""));
            Assert.False(GetCookie.IsCookie("DedeUserID=12;session=abcdef"));
        }
    }
}
