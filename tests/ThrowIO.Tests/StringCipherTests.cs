using System;
using System.Security.Cryptography;
using ThrowIO;
using Xunit;

namespace ThrowIO.Tests
{
    // The save file's cipher: Rijndael with 32-byte blocks, as the game runs it under Mono.
    public class StringCipherTests
    {
        [Fact]
        public void TextRoundTripsWithFreshSaltEachTime()
        {
            var first = StringCipher.Encrypt("{\"Version\":3}", "pass");
            var second = StringCipher.Encrypt("{\"Version\":3}", "pass");

            Assert.NotEqual(first, second);
            Assert.Equal("{\"Version\":3}", StringCipher.Decrypt(first, "pass"));
            Assert.Equal(128, StringCipher.Encrypt("hello", "pass").Length);
        }

        [Fact]
        public void DamagedTextIsRefused()
        {
            var cipher = StringCipher.Encrypt("profile", "pass");

            Assert.Throws<FormatException>(() => StringCipher.Decrypt("not base64!", "pass"));
            var bytes = Convert.FromBase64String(cipher);
            var cut = Convert.ToBase64String(bytes, 0, bytes.Length - 5);
            Assert.ThrowsAny<CryptographicException>(() => StringCipher.Decrypt(cut, "pass"));
        }
    }
}
