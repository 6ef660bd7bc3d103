using valvivex.lib.Alcatraz;
using Xunit;

namespace valvivex.lib.Tests
{
    public class SecretManagerTests
    {
        static ISecretManager2 Login(string password, string publicKey, string encryptedPrivateKey)
        {
            var manager = new ValvivexContainer().Resolve<ISecretManager2>();
            manager.SetPassword(password);
            manager.SetKeyPair(publicKey, encryptedPrivateKey);
            return manager;
        }

        [Fact]
        public void GeneratedKeys_DecryptWhatToolsEncryptForThePublicKey_AfterAPasswordChange()
        {
            var manager = new ValvivexContainer().Resolve<ISecretManager2>();
            manager.SetPassword("old password");
            manager.GenerateKeyPair();
            string publicKey = manager.GetPublicKey();
            Assert.StartsWith("-----BEGIN PUBLIC KEY-----", publicKey);

            // Change password: open with the old one, store under the new one.
            var changing = Login("old password", publicKey, manager.GetEncryptedPrivateKey());
            changing.SetPassword("new password");
            string newEncryptedPrivateKey = changing.GetEncryptedPrivateKey();

            string blob = new ValvivexContainer().Resolve<IAlcatrazTools2>().EncryptText(publicKey, "heslo k úložišti");
            Assert.Equal("heslo k úložišti", Login("new password", publicKey, newEncryptedPrivateKey).DecryptText(blob));
            Assert.Equal("tajné", Login("new password", publicKey, newEncryptedPrivateKey).DecryptText(changing.EncryptText("tajné")));
        }

        [Fact]
        public void WrongPassword_OrAnotherPublicKey_IsRefused()
        {
            var manager = new SecretManager();
            manager.SetPassword("right");
            manager.GenerateKeyPair();
            string publicKey = manager.GetPublicKey();
            string encrypted = manager.GetEncryptedPrivateKey();

            var wrong = Assert.Throws<AlcatrazException>(() => Login("wrong", publicKey, encrypted));
            Assert.Equal(AlcatrazException.WrongPassword, wrong.Data["ErrorCode"]);

            var other = new SecretManager();
            other.SetPassword("right");
            other.GenerateKeyPair();
            var mismatch = Assert.Throws<AlcatrazException>(() => Login("right", other.GetPublicKey(), encrypted));
            Assert.Equal(AlcatrazException.KeyMismatch, mismatch.Data["ErrorCode"]);
        }
    }
}
