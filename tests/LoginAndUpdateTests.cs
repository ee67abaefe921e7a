/*
 * Checks a per-user password store keyed by product and user name, and an update description that
 * is written to text, parsed back and used to check a file's bytes.
 */
using System;
using System.IO;
using QuaraTro.Login;
using QuaraTro.ProductUpdate;
using Xunit;

namespace Tests
{
    public class LoginAndUpdateTests
    {
        [Fact]
        public void StoredLoginIsGivenWithoutDialogUntilCleared()
        {
            LoginStore.SetPasswordForUser("WCS", "installer", "secret");
            string user = "installer", password = null;
            // With a password stored, GetLogin is expected to return true and fill password
            // through its ref parameter even though the owner argument is null.
            Assert.True(LoginStore.GetLogin(null, "Login", null, "WCS", ref user, ref password));
            Assert.Equal("secret", password);
            LoginStore.ClearUserLogin("WCS", "installer");
            Assert.Null(LoginStore.GetPasswordForUser("WCS", "installer"));
        }

        [Fact]
        public void UpdateInformationRoundTripsAndRejectsTampering()
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            var info = new UpdateInformation("Product", new Version(5, 4, 3, 2), file, new DateTime(2026, 1, 2, 3, 4, 5));
            var text = info.ToUpdateInfoString();

            var read = UpdateInformation.GenerateFromUpdateInfoString(text);
            Assert.Equal(new Version(5, 4, 3, 2), read.UpdateVersion);
            Assert.Equal(Path.GetFileName(file), read.UpdateFilename);
            // The parsed description accepts the exact bytes written to the temp file and rejects
            // a shortened copy.
            Assert.True(read.VerifyUpdateFile(new byte[] { 1, 2, 3 }));
            Assert.False(read.VerifyUpdateFile(new byte[] { 1, 2 }));

            // Altering only the version text must make parsing throw ArgumentException, so the
            // parser notices text that no longer matches.
            Assert.Throws<ArgumentException>(() => UpdateInformation.GenerateFromUpdateInfoString(text.Replace("5.4.3.2", "9.4.3.2")));
            File.Delete(file);
        }
    }
}
