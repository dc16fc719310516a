using System;
using Weldeza;
using Weldeza.Properties;
using Xunit;

namespace Weldeza.Tests
{
    // The login job's steps that touch no window: the remembered password in the user settings, and Disconnect.
    public class AccessoTest
    {
        public AccessoTest()
        {
            // As in MappaturaTest: KK_RevitApp's static field needs the pack scheme that WPF registers in Revit.
            if (!UriParser.IsKnownScheme("pack"))
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
        }

        [Fact]
        public void RicordaLaPasswordSenzaSalvarlaInChiaro()
        {
            Settings.Default.Password = "segreta";
            Assert.DoesNotContain("segreta", (string)Settings.Default["Password"]);
            Assert.Equal("segreta", Settings.Default.Password);
            // One saved in clear text by an earlier version is not read back
            Settings.Default["Password"] = "segreta";
            Assert.Equal("", Settings.Default.Password);
            Settings.Default.Reset();
        }

        [Fact]
        public void DisconnettiChiudeLAccesso()
        {
            KK_RevitApp.Logged = true;
            KK_RevitApp.Disconnect();
            Assert.False(KK_RevitApp.Logged);
        }
    }
}
