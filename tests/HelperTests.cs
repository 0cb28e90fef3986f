/*
 * Checks that Helper.Encrypt changes the text and that Helper.Decrypt, given the same key, returns
 * the original string.
 */
using Xunit;

public class HelperTests
{
    [Fact]
    public void EncryptThenDecryptGivesBackTheString()
    {
        const string key = "0123456789abcdef";
        string secret = Helper.Encrypt("Klondike table, score 120", key);

        Assert.NotEqual("Klondike table, score 120", secret);
        Assert.Equal("Klondike table, score 120", Helper.Decrypt(secret, key));
    }
}
