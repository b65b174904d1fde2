using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AxBAXILib;
using BBSApp;
using Xunit;

namespace BBSApp.Tests
{
    /// <summary>
    /// Drives MainForm as the point of sale and a person do: requests written as command.rq in
    /// COMMPATH, answers read from result.res, buttons and tray-menu items clicked.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own random folder and
        /// no state crosses between tests.
        /// </summary>
        private readonly string Mappe = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string CommPath;
        /// <summary>
        /// Captured during field initialisation, before the constructor changes the current
        /// directory, so Dispose can go back to it.
        /// </summary>
        private readonly string GammelMappe = Directory.GetCurrentDirectory();
        private MainForm form;

        public MainFormTests()
        {
            CommPath = Path.Combine(Mappe, "comm");
            Directory.CreateDirectory(CommPath);
            // Start_Opens... expects PrinterWidth 20, so neither the '#' line nor the empty
            // PRINTWIDTH value may override the last setting.
            File.WriteAllText(Path.Combine(Mappe, "BBSApp.ini"), "# PRINTWIDTH=99\nPRINTWIDTH=\nPRINTWIDTH=20\nCOMMPATH=" + CommPath + "\n");
            // Set before any form is created, so MainForm, which each test creates later, finds
            // the ini written above in the current directory.
            Directory.SetCurrentDirectory(Mappe);
        }

        public void Dispose()
        {
            // The exit test closes the form itself, so it may already be disposed here.
            if ( form != null && !form.IsDisposed )
            {
                form.Dispose();
            }
            // The directory is restored first, because a folder that is still the current
            // directory cannot be deleted on Windows.
            Directory.SetCurrentDirectory(GammelMappe);
            Directory.Delete(Mappe, true);
        }

        /// <summary>
        /// Creates the form as Program does and shows it as Application.Run does.
        /// </summary>
        private void Start()
        {
            form = new MainForm();
            form.Show();
            // The form hides itself to the tray on first activation; waiting for that means every
            // test starts from the idle state.
            Assert.True(VentTil(() => !form.Visible), "skjules ikke ved første aktivering");
        }

        /// <summary>
        /// Polls every 20 ms for up to 20 seconds, calling DoEvents so the form's timers and file
        /// events can run on this thread. It returns a last check of the condition, so a timeout
        /// gives false for the caller's assertion to report.
        /// </summary>
        private static bool VentTil(Func<bool> ferdig)
        {
            DateTime slutt = DateTime.Now.AddSeconds(20);
            while ( !ferdig() && DateTime.Now < slutt )
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return ferdig();
        }

        private T Finn<T>(string navn) where T : Control
        {
            // Searches nested containers too; Single throws when the name matches no control or
            // several.
            return (T)form.Controls.Find(navn, true).Single();
        }

        private string Memo
        {
            get { return Finn<TextBox>("memo").Text; }
        }

        private void Skriv(string kommando)
        {
            // Removing the old answer first means Svar cannot pick up a stale result from the
            // previous request; File.Delete does nothing when the file is absent.
            File.Delete(Path.Combine(CommPath, "result.res"));
            File.WriteAllText(Path.Combine(CommPath, "command.rq"), kommando);
        }

        private void SkrivOgVentPaaTerminal(string kommando)
        {
            Skriv(kommando);
            Assert.True(VentTil(() => form.Visible && Finn<AxBaxiCtrl>("Baxi").LocalMode == 0));
        }

        private string Svar()
        {
            string svar = Path.Combine(CommPath, "result.res");
            Assert.True(VentTil(() => File.Exists(svar)), "intet svar i result.res");
            return File.ReadAllText(svar).TrimEnd();
        }

        private ToolStripMenuItem Menypunkt(string navn)
        {
            // Meny is a private field read by reflection; renaming it in MainForm breaks these
            // tests at run time.
            ContextMenuStrip meny = (ContextMenuStrip)typeof(MainForm).GetField("Meny", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            return (ToolStripMenuItem)meny.Items[navn];
        }

        private string MenyTekst(string navn)
        {
            ContextMenuStrip meny = Menypunkt(navn).Owner as ContextMenuStrip;
            // The menu is opened before its item is read, so the text checked is the one a person
            // would see on opening it.
            meny.Show(Point.Empty);
            string tekst = Menypunkt(navn).Text;
            meny.Close();
            return tekst;
        }

        [Fact]
        public void Start_OpensTerminalWithIniSettingsAndHidesToTray()
        {
            Start();

            AxBaxiCtrl baxi = Finn<AxBaxiCtrl>("Baxi");
            Assert.Contains("Init - Open OK", Memo);
            Assert.Equal(baxi.Version, Finn<Label>("lblBaxiVer").Text);
            Assert.Equal(20, baxi.PrinterWidth);
        }

        [Fact]
        public void PaymentRequest_CashbackWhenTotalAboveGoodsElsePurchase()
        {
            Start();

            SkrivOgVentPaaTerminal("OverfBel;25000;35000");
            Assert.Equal("Avbryt", Finn<Button>("btnSkjul").Text);
            Assert.False(Finn<GroupBox>("pnlTools").Visible);
            Assert.Contains("350.00", Memo);
            string svar = Svar();
            Assert.StartsWith("0;", svar);
            Assert.Contains("Kontant", svar);
            Assert.Contains("100.00", svar);
            // The request file must be removed once read, or it would be handled a second time.
            Assert.False(File.Exists(Path.Combine(CommPath, "command.rq")));
            Assert.True(VentTil(() => !form.Visible));

            SkrivOgVentPaaTerminal("OverfBel;25000;25000");
            svar = Svar();
            Assert.StartsWith("0;", svar);
            Assert.Contains("0.00", svar.Split('\n').Single(linje => linje.StartsWith("Kontant")));
        }

        [Fact]
        public void PaymentRequest_WrongFieldCountRefusedOrUnknownRequest_AnswersError()
        {
            Start();

            Skriv("OverfBel;100");
            Assert.Equal("1;feil i overføring", Svar());
            Skriv("OverfBel;0;0");
            Assert.StartsWith("1;", Svar());
            Assert.False(File.Exists(Path.Combine(CommPath, "command.rq")));

            // The point of sale still holds the request open when it is first read.
            File.Delete(Path.Combine(CommPath, "result.res"));
            // FileShare.None keeps command.rq locked for 1.5 seconds, so the form has to keep
            // trying instead of giving up on the first failed read.
            FileStream skriver = new FileStream(Path.Combine(CommPath, "command.rq"), FileMode.Create, FileAccess.Write, FileShare.None);
            skriver.Write(new byte[] { (byte)'F', (byte)'o', (byte)'o' }, 0, 3);
            skriver.Flush();
            // The stream is closed on a pool thread while Svar pumps messages here.
            Task.Delay(1500).ContinueWith(t => skriver.Dispose());
            Assert.Equal("1;ukjent kommando", Svar());
        }

        [Fact]
        public void Cancel_WhilePaymentPending_AnswersRejectionAndHides()
        {
            Start();

            SkrivOgVentPaaTerminal("OverfBel;5000;5000");
            // While a payment is pending the button reads Avbryt, and clicking it must end with an
            // answer starting with 1;.
            Finn<Button>("btnSkjul").PerformClick();

            Assert.StartsWith("1;", Svar());
            Assert.True(VentTil(() => !form.Visible));
        }

        [Fact]
        public void AdminRequest_ReportAnswersItAndHideAnswersZero()
        {
            Start();

            Skriv("Admin");
            Assert.True(VentTil(() => form.Visible));
            Assert.True(Finn<GroupBox>("pnlTools").Visible);
            Finn<Button>("btnXRapport").PerformClick();
            string svar = Svar();
            Assert.StartsWith("0;", svar);
            Assert.Contains("X-rapport", svar);
            Assert.True(VentTil(() => !form.Visible));

            Skriv("Admin");
            Assert.True(VentTil(() => form.Visible));
            Assert.Equal("Gjem admin", Finn<Button>("btnSkjul").Text);
            Finn<Button>("btnSkjul").PerformClick();
            // Hiding the admin panel without running anything answers a bare 0, and the form is
            // already hidden when the click returns, with no waiting.
            Assert.Equal("0", Svar());
            Assert.False(form.Visible);
        }

        [Fact]
        public void ReconciliationRequest_AnswersReport()
        {
            Start();

            SkrivOgVentPaaTerminal("Avstemming");
            Assert.Equal("Avbryt", Finn<Button>("btnSkjul").Text);
            string svar = Svar();
            Assert.StartsWith("0;", svar);
            Assert.Contains("Avstemming", svar);
            Assert.True(VentTil(() => !form.Visible));
        }

        [Fact]
        public void Logging_StartWritesMonthlyLogAndStopRemovesCfg()
        {
            Start();
            string cfg = Path.Combine(CommPath, "Logg", "Logg.cfg");
            // The log name holds the current year and the month as two digits.
            string logg = Path.Combine(CommPath, "Logg", "RenvadorApp_" + DateTime.Now.Year + "_" + DateTime.Now.Month.ToString("d2") + ".log");

            Assert.Equal("Start logging", MenyTekst("aktiverLoggingToolStripMenuItem"));
            Menypunkt("aktiverLoggingToolStripMenuItem").PerformClick();
            Assert.True(File.Exists(cfg));
            Assert.Equal("Stopp logging", MenyTekst("aktiverLoggingToolStripMenuItem"));
            // A request made while logging is on, so that its handling appears in the log.
            Skriv("Foo");
            Svar();
            Menypunkt("aktiverLoggingToolStripMenuItem").PerformClick();

            Assert.False(File.Exists(cfg));
            Assert.Equal("Start logging", MenyTekst("aktiverLoggingToolStripMenuItem"));
            string[] linjer = File.ReadAllLines(logg);
            Assert.Contains(linjer, linje => linje.EndsWith(": Logging aktivert"));
            Assert.Contains(linjer, linje => linje.EndsWith(": SendToCordel: 1"));
            // The last line must be the deactivation message, so nothing is logged after logging
            // stops.
            Assert.EndsWith(": Deaktiverer logging", linjer.Last());
        }

        [Fact]
        public void TerminalMessages_SecondStartWhileBusyShowsErrorAndFirstIsAnswered()
        {
            Start();

            SkrivOgVentPaaTerminal("OverfBel;5000;5000");
            Skriv("OverfBel;5000;5000");
            Assert.True(VentTil(() => Memo.Contains("OnError: 2007 - currently in bank mode")));
            Assert.DoesNotContain("Kan ikke starte", Memo);

            // The first answer read must be the approval of the first payment, so the refused
            // second start may not write an error answer before it.
            Assert.StartsWith("0;", Svar());
        }

        [Fact]
        public void Exit_AsksFirstNoKeepsRunningYesRemovesRequestAndEnds()
        {
            Directory.CreateDirectory(Path.Combine(CommPath, "Logg"));
            // Logg.cfg is there before Start, so logging is on from the beginning and the closing
            // line is logged.
            File.WriteAllText(Path.Combine(CommPath, "Logg", "Logg.cfg"), "");
            Start();
            string kommando = Path.Combine(CommPath, "command.rq");
            Skriv("Admin");
            Assert.True(VentTil(() => form.Visible));

            Avslutt(DialogResult.No);
            Assert.False(form.IsDisposed);
            // Answering No leaves the form running and the pending Admin request in place; Yes
            // below must dispose the form and delete the request.
            Assert.True(File.Exists(kommando));

            Avslutt(DialogResult.Yes);
            Assert.True(form.IsDisposed);
            Assert.False(File.Exists(kommando));
            // Single requires exactly one log file in the folder.
            string logg = Directory.GetFiles(Path.Combine(CommPath, "Logg"), "*.log").Single();
            Assert.Contains("--- RenvadorApp avslutter", File.ReadAllText(logg));
        }

        /// <summary>
        /// Clicks "Avslutt" and answers the confirmation by its own button, as a person would.
        /// </summary>
        private void Avslutt(DialogResult svar)
        {
            bool svart = false;
            // The confirmation is modal, so PerformClick below does not return until it closes; a
            // Forms timer still ticks inside the dialog's message loop on this thread and clicks
            // the answer.
            System.Windows.Forms.Timer person = new System.Windows.Forms.Timer { Interval = 200 };
            person.Tick += (sender, e) =>
            {
                // Any visible open form other than MainForm is taken to be the confirmation.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
                // The dialog's buttons are known by their text: Mono's Yes button has no DialogResult.
                Button knapp = dialog == null ? null : dialog.Controls.OfType<Button>().FirstOrDefault(b => b.Text == svar.ToString());
                if ( knapp != null )
                {
                    person.Stop();
                    svart = true;
                    knapp.PerformClick();
                }
            };
            person.Start();
            Menypunkt("avsluttToolStripMenuItem").PerformClick();
            // Reached only once the dialog has closed, or at once if none was shown, which svart
            // then reports.
            person.Dispose();
            Assert.True(svart, "ingen bekreftelse ble spurt");
        }
    }
}
