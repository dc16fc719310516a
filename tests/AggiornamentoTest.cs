using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GitHubStandIn;
using Microsoft.CSharp;
using Microsoft.Win32;
using MINEFEN.RevitAddinUpdater;
using Xunit;

namespace Weldeza.Tests
{
    // The update job: RevitAddinUpdater's entry point, as Mono starts it with KK_RevitApp.Update's argument,
    // against the GitHub stand-in at the baseUrl of the tests' App.config.
    public class AggiornamentoTest
    {
        private const string Repo = "WeldezaProva";
        private const string Token = "token-di-prova";
        private static readonly string Rilasci = Path.Combine(Path.GetTempPath(), "rilasci-" + Guid.NewGuid());
        private static readonly string CartellaLocale = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MINEFEN", Repo);
        // The path that Program builds for the download
        private static readonly string Scaricato = CartellaLocale + "\\" + Repo + "_v1.2.0.exe";
        private static readonly byte[] Installatore;

        static AggiornamentoTest()
        {
            // The asset is a managed program that Mono can start: it writes down the arguments it was started with.
            string cartellaRilascio = Directory.CreateDirectory(Path.Combine(Rilasci, "minefen-srls", Repo, "v1.2.0")).FullName;
            CompilerResults risultato = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(cartellaRilascio, "Setup.exe") },
                "class Setup { static void Main(string[] a) { System.IO.File.WriteAllText(System.Reflection.Assembly.GetEntryAssembly().Location + \".avviato\", string.Join(\" \", a)); } }");
            Assert.Empty(risultato.Errors);
            Installatore = File.ReadAllBytes(Path.Combine(cartellaRilascio, "Setup.exe"));
            Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\MINEFEN\\" + Repo, "MinefenApiKey", Token);
            var ascoltatore = Programma.Avvia(48213);
            // A background thread, so the endless Servi loop does not keep the test process alive.
            new Thread(() => Programma.Servi(ascoltatore, Rilasci, Token)) { IsBackground = true }.Start();
        }

        private static void Aggiorna(string versioneAttuale)
        {
            // Deleting first means that each check sees only this call's download.
            if (Directory.Exists(CartellaLocale))
                Directory.Delete(CartellaLocale, true);
            if (File.Exists(Scaricato))
                File.Delete(Scaricato);
            // On a failure the program shows a message box: the test gives up rather than wait on it.
            Task avvio = Task.Run(() => typeof(AddinVersion).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "minefen-srls " + Repo + " " + versioneAttuale } }));
            // Wait gives up after 60 seconds but does not stop the invocation.
            Assert.True(avvio.Wait(TimeSpan.FromSeconds(60)), "the updater did not end");
        }

        [Fact]
        public void ScaricaEAvviaUnaVersionePiuNuova()
        {
            Aggiorna("1.1.9");
            Assert.Equal(Installatore, File.ReadAllBytes(Scaricato));
            string avviato = Scaricato + ".avviato";
            // The asset writes next to its own location, so the downloaded copy leaves Scaricato
            // plus ".avviato". It may appear after Aggiorna returns, so this polls up to 300 times
            // at 100 ms, about 30 seconds.
            for (int i = 0; i < 300 && !File.Exists(avviato); i++)
                Thread.Sleep(100);
            Assert.Equal("/VERYSILENT", File.ReadAllText(avviato));
        }

        [Fact]
        public void NonScaricaUnaVersioneNonPiuNuova()
        {
            // 1.2.1 is newer than the 1.2.0 release and 1.2.0 equals it, so neither call may
            // download.
            Aggiorna("1.2.1");
            Assert.False(File.Exists(Scaricato));
            Aggiorna("1.2.0");
            Assert.False(File.Exists(Scaricato));

            AddinUpdater aggiornatore = new AddinUpdater(Repo);
            aggiornatore.ImpostaVersione("1.2.0");
            Assert.True(aggiornatore.UpdateAddin(Repo, "1.2.0").Wait(TimeSpan.FromSeconds(60)));
            Assert.False(File.Exists(CartellaLocale + "\\" + Repo + ".exe"));
        }

        [Fact]
        public void SenzaChiaveNelRegistroLAggiornatoreSiCrea()
        {
            Assert.Null(Record.Exception(() => new AddinUpdater("RepoSenzaChiave")));
        }

        [Fact]
        public void OrdinaLeVersioni()
        {
            // Checks that a leading v or V, and the separators , ; | in place of dots, still count
            // as the same version, and that equal versions count as greater-or-equal.
            Assert.True(new AddinVersion("v1.2.3.4").IsGreaterOrEqual(new AddinVersion("1,2;3|4")));
            Assert.True(new AddinVersion("V2.0").IsGreaterOrEqual(new AddinVersion("1.9.9.9")));
            Assert.False(new AddinVersion("1.2.9.9").IsGreaterOrEqual(new AddinVersion("1.3")));
            Assert.False(new AddinVersion("1.2.3.4").IsGreaterOrEqual(new AddinVersion("1.2.3.5")));
        }
    }
}
