using System;
using System.IO;
using System.Text;
using Dialog;
using DORRILIN;
using mtconflib;
using Xunit;

namespace msqlcnet.Tests
{
    // Installed-product configuration and the default DORRILIN server address, found through the registry and doktor.ini.
    public class ProductConfigurationTests
    {
        [Fact]
        public void LocalProductGivesItsFolder()
        {
            using (var seed = new Seed())
            {
                seed.Ini("[PC DOKTOR NIS]\r\nVERSION=2\r\nNETTYPE=0\r\n");
                var config = ProcuctConfigFactory.CreateConfig(Seed.NisCode);
                Assert.IsType<PCDLocal>(config);
                Assert.Equal(seed.Folder, ((IPCD)config).Directory);
                using (var sql = new SqlClientSharp())
                    Assert.Equal("file://" + seed.Folder + "\\", sql.GetDefaultSrvAddr(Seed.NisCode));
            }
        }

        [Fact]
        public void NetTypeComesFromRegistryWhenIniHasNone()
        {
            using (var seed = new Seed())
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\SOLNENIX LTD.\\" + Seed.NisSection + "\\AppSet"))
                    key.SetValue("NetType", "2");
                Assert.IsType<PCDDcomClient>(ProcuctConfigFactory.CreateConfig(Seed.NisCode));
                seed.Ini("[PC DOKTOR NIS]\r\nVERSION=2\r\nNETTYPE=7\r\n");
                Assert.Throws<ApplicationException>(() => ProcuctConfigFactory.CreateConfig(Seed.NisCode));
                Assert.Throws<ApplicationException>(() => ProcuctConfigFactory.CreateConfig("{00000000-0000-0000-0000-000000000000}"));
                // Without the product folder no doktor.ini is read, not the working folder's either: local by default.
                seed.WorkInFolder();
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\SOLNENIX Ltd.\\" + Seed.NisSection + "\\SetupSettings", true))
                    key.DeleteValue("ApplicationPath");
                Assert.IsType<PCDLocal>(ProcuctConfigFactory.CreateConfig(Seed.NisCode));
            }
        }

        [Fact]
        public void DcomProductGivesDcomAddress()
        {
            using (var seed = new Seed())
            {
                seed.Ini("[PC DOKTOR NIS]\r\nVERSION=2\r\nNETTYPE=2\r\n");
                using (var sql = new SqlClientSharp())
                {
                    // A client whose server publishes no upgrade share.
                    Assert.IsType<PCDDcomClient>(ProcuctConfigFactory.CreateConfig(Seed.NisCode));
                    Assert.Equal("dcom://localhost", sql.GetDefaultSrvAddr(Seed.NisCode));
                    // The DCOM server itself: this machine shares no upgrade folder (svrapi stand-in).
                    seed.DcomServerRegistered();
                    var server = (PCDDcomServer)ProcuctConfigFactory.CreateConfig(Seed.NisCode);
                    Assert.False(server.IsCentralUpgrade);
                    Assert.Equal("dcom://localhost", sql.GetDefaultSrvAddr(Seed.NisCode));
                }
            }
        }

        [Fact]
        public void DcomClientFindsTheCentralUpgradeShare()
        {
            using (var seed = new Seed())
            {
                seed.Ini("[PC DOKTOR NIS]\r\nVERSION=2\r\nNETTYPE=2\r\n");
                seed.DcomServerHost("dialogsrv");
                // The upgrade share \\dialogsrv\NISUP\ as the name the code builds (on Linux a backslash is part of a file name).
                seed.WorkInFolder();
                string share = "\\\\dialogsrv\\NISUP\\";
                Directory.CreateDirectory(seed.Folder + share + ".");
                var config = (IPCDClientConfig)ProcuctConfigFactory.CreateConfig(Seed.NisCode);
                // The share is looked up in the background with a 1 s limit: a busy machine may answer later.
                for (int i = 0; i < 50 && !config.IsCentralUpgrade; i++) System.Threading.Thread.Sleep(100);
                Assert.True(config.IsCentralUpgrade);
                Assert.Equal(share, config.CentralUpgradeDir);

                // The share publishes no setup.xml: the client stays on DCOM.
                using (var sql = new SqlClientSharp())
                    Assert.Equal("dcom://localhost", sql.GetDefaultSrvAddr(Seed.NisCode));
            }
        }

        [Fact]
        public void IniReaderDecodesCp1250AndEscapedKeys()
        {
            using (var seed = new Seed())
            {
                seed.Ini("; komentář\r\n[Jiná]\r\nA=1\r\n  [Sekce]\r\nVersion=2\r\nDATA..BASE.X==Y.c=Žluťoučký kůň\r\na.b.c.d=čtyři\r\nX====Y=dvě\r\n");
                string err = null;
                var tree = new MTree();
                Assert.Equal(1, MTini.GET(ref err, "sekce", tree, seed.Folder + "doktor.ini"));
                Assert.Null(err);
                Assert.Equal("2", tree.GET("VERSION"));
                Assert.Equal("Žluťoučký kůň", tree.GET("DATA.BASE", "X=Y", "C"));
                Assert.Equal("čtyři", tree.GET("A", "B", "C", "D"));
                Assert.Null(tree.GET("A"));
                Assert.Equal("dvě", tree.GET("X==Y"));

                seed.Ini("[Sekce]\r\nbez rovnítka\r\n");
                Assert.Equal(-5, MTini.GET(ref err, "Sekce", new MTree(), seed.Folder + "doktor.ini"));
                seed.Ini("[Sekce\r\n");
                Assert.Equal(-4, MTini.GET(ref err, "Sekce", new MTree(), seed.Folder + "doktor.ini"));
                Assert.Equal(-1, MTini.GET(ref err, "Sekce", new MTree(), seed.Folder + "chybi.ini"));
            }
        }
    }
}
