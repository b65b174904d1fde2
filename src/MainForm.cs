/*
 * Keeps a payment-terminal control (the Baxi field) running from the tray and links it to another
 * program through files in CommandArea. A *.rq command file is read in fileWatcher_Changed and
 * started on the terminal by processCommand. The outcome arrives later in Baxi_OnLocalMode, which
 * answers through sendToCordel by writing result.res and deleting command.rq. The flags
 * TransFraCordel, AdminFraCordel, AvstemFraCordel and SkjulVedReturn carry the pending request
 * between these two steps, and Skjul clears all of them. LesKonfig must run before logging starts,
 * because it derives LoggPath and LoggCfg from CommandArea.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace BBSApp
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Codes passed to Baxi.Administration by the admin buttons, the cancel path and the
        /// reconcile command. They are used only as opaque values here.
        /// </summary>
        private const short ADM_RECONCILE = 12592;
        private const short ADM_CANCEL = 12594;
        private const short ADM_TR_CANCEL = 12596;
        private const short ADM_X_REPORT = 12598;
        private const short ADM_Z_REPORT = 12599;
        private const short ADM_DAILY_SUM = 12601;
        /// <summary>
        /// Compared with Baxi.LocalModeResult in Baxi_OnLocalMode. Any value other than these two
        /// is treated as a rejected transaction.
        /// </summary>
        private const short RESULT_OK = 0;
        private const short RESULT_ADMIN_OK = 1;
        /// <summary>
        /// Matches code 2007 in GetErrorMsg. When a start call returns zero with this LastError,
        /// processCommand does not report a failure.
        /// </summary>
        private const int ERR_BANKING_IN_PROGRESS = 2007;

        /// <summary>
        /// When true, Baxi_OnLocalMode calls Skjul after handling the result, which hides the form
        /// and clears every request flag.
        /// </summary>
        private bool SkjulVedReturn = false;
        /// <summary>
        /// Each of these three flags records which kind of request from the other program is
        /// pending. Presenter, btnSkjul_Click and Baxi_OnLocalMode branch on them to choose the
        /// layout, the cancel behaviour and whether to reply.
        /// </summary>
        private bool AdminFraCordel = false;
        private bool TransFraCordel = false;
        private bool AvstemFraCordel = false;
        /// <summary>
        /// Lets MainForm_Activated hide the form only on the first activation, so the application
        /// starts in the tray.
        /// </summary>
        private bool FirstActivation = true;
        /// <summary>
        /// Passed to Baxi.PrinterWidth in the constructor. A valid PRINTWIDTH entry in the ini file
        /// replaces it.
        /// </summary>
        private short PrintWidth = 24;
        /// <summary>
        /// Default folder for command.rq and result.res, used unless BBSApp.ini sets COMMPATH. It
        /// always ends with a directory separator so that file names can be appended directly.
        /// </summary>
        private string CommandArea = "c:\\bopos\\";
        /// <summary>
        /// Derived from CommandArea at the end of LesKonfig. It stays null until that method runs.
        /// </summary>
        private string LoggPath;
        /// <summary>
        /// The presence of this file alone is what turns logging on. It keeps logging enabled
        /// across restarts.
        /// </summary>
        private string LoggCfg;
        /// <summary>
        /// Open log stream, valid only while LoggFilOpen is true. It is shared by InitLogg,
        /// AddToLogg and CloseLogg.
        /// </summary>
        private FileStream LoggFil;
        private bool LoggFilOpen;
        /// <summary>
        /// Month of the open log file. AddToLogg compares it with the current month to switch
        /// files, and CloseLogg resets it to 0.
        /// </summary>
        private int LoggMnd;

        public MainForm()
        {
            InitializeComponent();

            // This call must come before LoggingAktivert, which reads LoggCfg, and before
            // fileWatcher.Path is set, so that a COMMPATH entry applies to both.
            LesKonfig();

            if ( LoggingAktivert() )
            {
                InitLogg();
            }

            AddToLogg("Init - Starter RenvadorApp", false);

            fileWatcher.Path = CommandArea;

            // The width is set before Open so the control already has it when communication
            // starts.
            Baxi.PrinterWidth = PrintWidth;

            AddToLogg("Init - Åpner kommunikasjon med betalingsterminal", false);
            // A nonzero return from Open counts as success here, which matches processCommand,
            // where a zero return from a start call means failure.
            if ( Baxi.Open() != 0 )
            {
                AddToLogg("Init - Open OK", true);
            }
            else
            {
                AddToLogg("Init - Open feilet", true);
            }
            // Replaces the designer placeholder text with the version reported by the control.
            lblBaxiVer.Text = Baxi.Version;
        }

        private void LesKonfig()
        {
            string rad;
            // The ini file is looked up in the process's current directory, which need not be the
            // executable's folder.
            string ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "BBSApp.ini");

            if ( File.Exists(ConfigPath) )
            {
                try
                {
                    StreamReader konfigFil = new StreamReader(ConfigPath);

                    while ( (rad =  konfigFil.ReadLine()) != null)
                    {
                        // TrimStart(null) strips leading whitespace. An empty line then has no '='
                        // and is skipped.
                        rad = rad.TrimStart(null);  //Fjerne leading blanks, tomme rader
                        if ( !rad.StartsWith("#") )  //Se bort fra kommentarer
                        {
                            int div = rad.IndexOf('=');
                            // The line is skipped if '=' is first or last. For example, "=5" or
                            // "PRINTWIDTH=" is ignored, while " commpath = d:\pos " gives key
                            // COMMPATH and value "d:\pos".
                            if ( div > 0 && rad.Length > div+1 )
                            {
                                string key = rad.Substring(0, div);
                                // Keys are matched case-insensitively, but values keep their case.
                                // A key that appears again later overrides the earlier value.
                                key = key.ToUpper();
                                key = key.Trim();
                                string verdi = rad.Substring(div+1);
                                verdi = verdi.Trim();

                                if ( key == "PRINTWIDTH" )
                                {
                                    // A non-numeric or out-of-range value is skipped, so the
                                    // default width stays and the later lines are still read.
                                    try
                                    {
                                        PrintWidth = System.Convert.ToInt16(verdi);
                                    }
                                    catch {}
                                }
                                else if ( key == "COMMPATH" )
                                {
                                    // For example, "d:\pos" becomes "d:\pos\", so that
                                    // "command.rq" and "result.res" can be appended directly.
                                    CommandArea = verdi;
                                    if ( !CommandArea.EndsWith(Path.DirectorySeparatorChar.ToString()) )
                                    {
                                        CommandArea += Path.DirectorySeparatorChar;
                                    }
                                }
                            }
                        }
                    }

                    // An exception while reading ends parsing, but values already read are kept.
                    konfigFil.Close();
                }
                catch
                {
                    // Continue uten opsjon for henting av konfigurasjon
                }
            }

            // With CommandArea "d:\pos\" this gives "d:\pos\Logg\" and "d:\pos\Logg\Logg.cfg". The
            // trailing separator lets InitLogg append file names directly.
            LoggPath = Path.Combine(CommandArea, "Logg") + Path.DirectorySeparatorChar;
            LoggCfg = LoggPath + "Logg.cfg";
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                // Communication with the terminal is closed before the components are disposed.
                Baxi.Close();
                // Mono's NotifyIcon(IContainer) leaves components empty, so the tray icon is
                // disposed here; otherwise its finalizer removes it after the display is gone.
                notifyIcon.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //
        // Loggrutiner:

        private bool LoggingAktivert()
        {
            if ( File.Exists(LoggCfg) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the log folder if it is missing. It returns false instead of throwing, so
        /// callers can skip logging silently.
        /// </summary>
        private bool PrepareLoggPath()
        {
            try
            {
                if ( !Directory.Exists(LoggPath) )
                {
                    Directory.CreateDirectory(LoggPath);
                }
                return true;
            }
            catch {}
            return false;
        }

        /// <summary>
        /// Creates an empty Logg.cfg marker and then opens the log file. Because the marker stays
        /// on disk, the constructor turns logging on again at the next start.
        /// </summary>
        private void AktiverLogging()
        {
            if ( !LoggingAktivert() )
            {
                try
                {
                    if ( PrepareLoggPath() )
                    {
                        FileStream fs = File.Create(LoggCfg);
                        fs.Close();

                        InitLogg();

                        AddToLogg("Logging aktivert", false);
                    }
                }
                catch {}
            }
        }

        /// <summary>
        /// The closing message is written while the stream is still open, and the marker is deleted
        /// only afterwards.
        /// </summary>
        private void DeaktiverLogging()
        {
            if ( LoggingAktivert() )
            {
                AddToLogg("Deaktiverer logging", false);

                CloseLogg();

                try
                {
                    File.Delete(LoggCfg);
                }
                catch {}
            }
        }

        private void InitLogg()
        {
            // Guards against opening a second stream over an already open LoggFil.
            if ( !LoggFilOpen )
            {
                try
                {
                    if ( PrepareLoggPath() )
                    {
                        DateTime tid = DateTime.Now;
                        LoggMnd = tid.Month;
                        // One file per calendar month. For example, March 2024 gives
                        // "RenvadorApp_2024_03.log" under LoggPath.
                        string filnavn = LoggPath + "RenvadorApp_" + tid.Year + "_" + LoggMnd.ToString("d2") + ".log";

                        // FileMode.Append needs write-only access and opens the file at its end.
                        // LoggFilOpen is set only after the stream exists.
                        LoggFil = new FileStream(filnavn, FileMode.Append, FileAccess.Write);
                        LoggFilOpen = true;
                    }
                }
                catch
                {
                    // Logging fungerer ikke - Fortsetter
                }
            }
        }

        private void CloseLogg()
        {
            if ( LoggFilOpen )
            {
                try
                {
                    LoggFil.Close();
                    LoggFilOpen = false;
                    LoggMnd = 0;
                }
                catch {}
            }
        }

        /// <summary>
        /// Writes a timestamped line if a log file is open. Independently of logging, it appends
        /// Msg to the memo when VisIMemo is true.
        /// </summary>
        private void AddToLogg( string Msg, bool VisIMemo )
        {
            if ( LoggFilOpen )
            {
                DateTime tid = DateTime.Now;

                // When the month changes, for example on the first call in April with LoggMnd 3,
                // the March file is closed and a new file is opened for April.
                if ( tid.Month != LoggMnd )
                {
                    CloseLogg();
                    InitLogg();
                }

                try
                {
                    // The writer is flushed but not disposed, because disposing it would also
                    // close LoggFil.
                    StreamWriter logg = new StreamWriter(LoggFil);
                    logg.BaseStream.Seek(0, SeekOrigin.End);
                    logg.WriteLine(tid + ": " +  Msg);
                    logg.Flush();
                }
                catch
                {
                    // Logging fungerer ikke, fortsetter
                }
            }

            if ( VisIMemo )
            {
                VisTekst(Msg);
            }
        }

        /// <summary>
        /// For a purchase or reconciliation from the other program, the admin tools are hidden and
        /// btnSkjul becomes a cancel button. Otherwise the full admin view is shown.
        /// </summary>
        private void Presenter()
        {
            if ( TransFraCordel || AvstemFraCordel )
            {
                pnlTools.Visible = false;
                btnSkjul.Text = "Avbryt";
            }
            else
            {
                pnlTools.Visible = true;
                btnSkjul.Text = "Gjem admin";
            }

            Show();
            WindowState = FormWindowState.Normal;
            // TopMost keeps the form in front of other windows while a request is handled. Skjul
            // turns it off again.
            TopMost = true;
            BringToFront();
        }

        /// <summary>
        /// Drops all pending request state before hiding the form. Code that still needs the flags
        /// must read them before calling this method.
        /// </summary>
        private void Skjul()
        {
            AdminFraCordel = false;
            TransFraCordel = false;
            AvstemFraCordel = false;
            SkjulVedReturn = false;

            Hide();
            TopMost = false;
            WindowState = FormWindowState.Minimized;
        }

        //
        // Events:

        private void MainForm_Activated( object sender, EventArgs e )
        {
            if ( FirstActivation )
            {
                Skjul();
                FirstActivation = false;
            }
        }

        private void MainForm_FormClosing( object sender, FormClosingEventArgs e )
        {
            // No confirmation is asked during a Windows shutdown. In all other cases the prompt
            // depends on whether the form is minimized in the tray.
            if ( e.CloseReason != CloseReason.WindowsShutDown )
            {
                DialogResult response;
                if ( WindowState == FormWindowState.Minimized )
                {
                    response = MessageBox.Show(this, "Sikker på at du vil avslutte kommunikasjonen med betalingsterminalen?\nDette vil i så fall føre til at du ikkje kan bruke betalingsterminal i Cordel.\n\nLikevel avslutte?", "Obs!", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                }
                else
                {
                    response = MessageBox.Show(this, "Du er nå i ferd med å stenge av kommunikasjonen med betalingsterminalen.\nFor å beholde kommunikasjonen, men gå tilbake uten å gjøre noe, kan du bruke\n'Gjem admin'-knappen.\n\nVil du stenge av?", "Obs!", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                }

                if ( response == DialogResult.No )
                {
                    e.Cancel = true;
                    return;
                }
            }

            // The pending command file is removed on exit. File.Delete does nothing if the file is
            // absent.
            File.Delete(CommandArea + "command.rq");
            AddToLogg("--- RenvadorApp avslutter", false);
            CloseLogg();
        }

        /// <summary>
        /// There are three cases. An admin session from the other program is answered with "0" and
        /// no text, then the form is hidden. A pending purchase or reconciliation with LocalMode 0
        /// is cancelled on the terminal, and the form stays shown until Baxi_OnLocalMode reports
        /// the outcome. Any other case just hides the form.
        /// </summary>
        private void btnSkjul_Click( object sender, EventArgs e )
        {
            if ( AdminFraCordel )
            {
                sendToCordel("0", "");
                Skjul();
            }
            else if ( (TransFraCordel || AvstemFraCordel) && Baxi.LocalMode == 0 )
            {
                AddToLogg("Avbryter transaksjon",true);
                Baxi.Administration(ADM_CANCEL);
            }
            else
            {
                Skjul();
            }
        }

        /// <summary>
        /// Each admin button starts the operation without waiting. The result arrives in
        /// Baxi_OnLocalMode. SkjulVedReturn is set only when the other program opened the admin
        /// view, so the form hides after replying.
        /// </summary>
        private void btnXRapport_Click( object sender, EventArgs e)
        {
            AddToLogg("X-Rapport", true);
            if ( AdminFraCordel)
            {
                SkjulVedReturn = true;
            }
            Baxi.Administration(ADM_X_REPORT);
        }

        private void btnZRapport_Click( object sender, EventArgs e )
        {
            AddToLogg("Z-Rapport", true);
            if ( AdminFraCordel)
            {
                SkjulVedReturn = true;
            }
            Baxi.Administration(ADM_Z_REPORT);
        }

        private void btnDagligOms_Click( object sender, EventArgs e )
        {
            AddToLogg("Daglig omsetning", true);
            if ( AdminFraCordel)
            {
                SkjulVedReturn = true;
            }
            Baxi.Administration(ADM_DAILY_SUM);
        }

        /// <summary>
        /// The outcome of the cancel is reported later through Baxi_OnLocalMode, like the other
        /// administration calls.
        /// </summary>
        private void btnAnnul_Click( object sender, EventArgs e )
        {
            AddToLogg("Annuller siste transaksjon", true);
            Baxi.Administration(ADM_TR_CANCEL);
        }

        private void btnAvstem_Click( object sender, EventArgs e )
        {
            AddToLogg("Avstemming", true);
            if ( AdminFraCordel)
            {
                SkjulVedReturn = true;
            }
            Baxi.Administration(ADM_RECONCILE);
        }

        private void visToolStripMenuItem_Click( object sender, EventArgs e )
        {
            Presenter();
        }

        private void avsluttToolStripMenuItem_Click( object sender, EventArgs e )
        {
            Close();
        }

        /// <summary>
        /// Toggles logging based on whether the marker file exists, not on whether a log stream is
        /// open.
        /// </summary>
        private void aktiverLoggingToolStripMenuItem_Click( object sender, EventArgs e )
        {
            if ( LoggingAktivert() )
            {
                DeaktiverLogging();
            }
            else
            {
                AktiverLogging();
            }
        }

        /// <summary>
        /// The item text is refreshed each time the menu opens, so it reflects the current state of
        /// the marker file.
        /// </summary>
        private void Meny_Opening( object sender, CancelEventArgs e )
        {
            visToolStripMenuItem.Visible = false;

            if ( LoggingAktivert() )
            {
                aktiverLoggingToolStripMenuItem.Text = "Stopp logging";
            }
            else
            {
                aktiverLoggingToolStripMenuItem.Text = "Start logging";
            }
        }

        /// <summary>
        /// PrintText is read before any reply is written, so the receipt text goes with the result.
        /// The reply code is "0" or "1" only if a request flag matching the outcome is set. For
        /// example, with only AvstemFraCordel set, RESULT_OK sends nothing but RESULT_ADMIN_OK
        /// sends "0".
        /// </summary>
        private void Baxi_OnLocalMode(object sender, AxBAXILib._IBaxiCtrlEvents_OnLocalModeEvent e)
        {
            string sLastTransPrint = Baxi.PrintText;

            if ( Baxi.LocalModeResult == RESULT_OK )
            {
                AddToLogg("Transaksjonen er godkjent", true);

                if ( TransFraCordel || AdminFraCordel)
                {
                    sendToCordel("0", sLastTransPrint);
                }
            }
            else if ( Baxi.LocalModeResult == RESULT_ADMIN_OK )
            {
                AddToLogg("Administrativ transaksjon er fullført", true);

                if ( AdminFraCordel || AvstemFraCordel )
                {
                    sendToCordel("0", sLastTransPrint);
                }
            }
            else
            {
                AddToLogg("Transaksjonen ble avvist: " + Baxi.LocalModeResult.ToString(), true);

                if ( TransFraCordel || AdminFraCordel || AvstemFraCordel )
                {
                    sendToCordel("1", sLastTransPrint);
                }
            }

            //Skjule det som måtte være vist på skjermen
            if ( SkjulVedReturn )
            {
                // Skjul also clears the request flags, so the next command starts from a clean
                // state.
                Skjul();
            }
        }

        private void Baxi_OnError(object sender, EventArgs e)
        {
            AddToLogg("OnError: " + Baxi.LastError.ToString() + " - " + GetErrorMsg(Baxi.LastError), true);
        }

        private void Baxi_OnDisplayText(object sender, EventArgs e)
        {
            VisTekst(Baxi.DisplayText);
        }

        /// <summary>
        /// Maps a LastError code to a readable message. Any code not listed returns "Ukjent feil",
        /// and code 2100 returns an empty string.
        /// </summary>
        private string GetErrorMsg(int Kode)
        {
            string s = "Ukjent feil";
            
            switch ( Kode )
            {
                case 1000:  s = "Internal errors";break;
                case 1001:  s = "invalid comm. handle";break;
                case 1002:  s = "getcommask failed";break;
                case 1003:  s = "setcommstate failed";break;
                case 1004:  s = "getcommdcb failed";break;
                case 1005:  s = "getcommstate failed";break;
                case 1006:  s = "getcommtimeout failed";break;
                case 1007:  s = "setcommtimeout failed";break;
                case 1008:  s = "thread creation failed";break;
                case 1009:  s = "setevvent failed";break;
                case 1010:  s = "seteventmask failed";break;
                case 1011:  s = "settimeout failed";break;
                case 1012:  s = "comm. handle not valid";break;
                case 1013:  s = "parity error";break;
                case 1014:  s = "rx overrun";break;
                case 1015:  s = "waitobject in comm. handler failed";break;
                case 1016:  s = "No STX";break;
                case 1017:  s = "No ETX";break;
                case 1018:  s = "waitobject() failed";break;
                case 1019:  s = "unable to reset timer";break;
                case 1020:  s = "case not handled in WaitFor()";break;
                case 1021:  s = "case not handled in WaitLRC()";break;
                case 1022:  s = "message received is invalid no stx";break;
                case 1023:  s = "call to ClearCommError() failed";break;
                case 1024:  s = "error in waitcommevent()";break;
                case 1025:  s = "getoverlapped() result failed";break;
                case 1026:  s = "received data > buffer";break;
                case 1027:  s = "wait for single object failed in WaitFor();";break;
                case 1028:  s = "wait for single object failed in WaitLRC();";break;
                case 1029:  s = "read delayed";break;
                case 1030:  s = "data size is bad";break;
                case 1031:  s = "No character received in WaitLRC();";break;
                case 1032:  s = "case not handled in WaitFor()";break;
                case 1033:  s = "wait for single object failed in WaitFor();";break;
                case 1034:  s = "comm signal event thread creation failed";break;
                case 1035:  s = "no more space for error log text";break;
                case 1036:  s = "sock signal event thread creation failed";break;
                case 1037:  s = "Out of memory";break;
                case 1038:  s = "Creation of an event handle failed";break;
                case 1039:  s = "ERR_WAIT_ABANDON";break;
                case 1040:  s = "Setting/signalling an event failed";break;
                case 2000:  s = "Serial communication error";break;
                case 2001:  s = "Port already opened";break;
                case 2002:  s = "Can't install timer";break;
                case 2003:  s = "invalid COM port";break;
                case 2004:  s = "invalid value of protocol type";break;
                case 2005:  s = "invalid printer status";break;
                case 2006:  s = "invalid administration code";break;
                case 2007:  s = "currently in bank mode";break;
                case 2008:  s = "application timeout";break;
                case 2009:  s = "terminal not responding after exhausted retries.";break;
                case 2010:  s = "terminal not connected or not polling";break;
                case 2011:  s = "error in sending MSG";break;
                case 2012:  s = "wait event error";break;
                case 2013:  s = "no EOT after acking msg";break;
                case 2014:  s = "received LRC is bad";break;
                case 2015:  s = "ACK not received";break;
                case 2016:  s = "Control not active (unsuccessful Open())";break;
                case 2017:  s = "sending message with retries but the response is NAK";break;
                case 2018:  s = "no response from BOPOS server on host message";break;
                case 2019:  s = "error connecting to host";break;
                case 2020:  s = "du kjører mot SDI";break;
                case 2021:  s = "feil i mottatte data, ikke dle+stx ...dle+etx";break;
                case 2022:  s = "feil ved sending til HOST";break;
                case 2023:  s = "feilmelding fra BOPOS";break;
                case 2024:  s = "Invalid ECR message";break;
                case 2025:  s = "BAXI is waiting for application ack from terminal";break;
                case 2026:  s = "Closing of the communications thread failed";break;
                  
                case 2100:  s = "";break;
                case 2101:  s = "General msgrouter error";break;
                case 2102:  s = "Msgrouter timeout";break;
                case 2103:  s = "Socket error";break;
                case 2104:  s = "Message length error";break;
                case 2105:  s = "Sending of message failed";break;
                case 2106:  s = "Connection error";break;

                case 3000:  s = "Syntax error";break;
                case 3001:  s = "parameter errors";break;
                case 3002:  s = "invalid pointer";break;
                case 4001:  s = "Com marshal/unmarshal error";break;

                case 5001:  s = "method not implemented";break;
                case 5002:  s = "internal method not implemented";break;
                case 6001:  s = "Baxi allready open";break;
                case 6003:  s = "Baxi is busy";break;
                case 6004:  s = "Cancel received when not in Bank Mode";break;
            }

            return s;
        }

        //
        // Kommunikasjonsrutiner

        private void FjernTekst()
        {
            memo.Clear();
        }

        private void VisTekst(string Msg)
        {
            // The memo is appended to with a CRLF after each message. FjernTekst clears it at the
            // start of each command.
            memo.AppendText(Msg + "\r\n");
        }

        /// <summary>
        /// Overwrites result.res in the system default encoding with "Result" or
        /// "Result;PrinterText". For example, ("1", "feil") writes "1;feil", and ("0", "") writes
        /// "0". The command file is deleted only after the result file is closed.
        /// </summary>
        private void sendToCordel(string Result, string PrinterText)
        {
            AddToLogg("SendToCordel: " + Result, false);
            StreamWriter sw = new StreamWriter(CommandArea + "result.res", false, Encoding.Default);
            sw.WriteLine(Result + ((PrinterText != "") ? ";" + PrinterText : ""));
            sw.Close();
            File.Delete(CommandArea + "command.rq");
        }

        private void processCommand(string line)
        {
            FjernTekst();

            // The file content is split on ';' as read, including any line ending. For
            // "OverfBel;10000;15000\r\n", arr[2] is "15000\r\n", which int.Parse accepts because
            // trailing whitespace is allowed. An empty file gives arr[0] equal to "" and falls
            // through to "ukjent kommando".
            string[]  arr = line.Split(";".ToCharArray());

            if ( arr[0].Trim() == "OverfBel" )
            {
                // Exactly three fields are required: the command, the goods amount and the total
                // amount.
                if ( arr.GetUpperBound(0) != 2 )
                {
                    AddToLogg("Feil i overførkommando", true);
                    sendToCordel("1", "feil i overføring");
                    return;
                }
                else
                {
                    // The flags are set and the form shown before the terminal call, so that
                    // Baxi_OnLocalMode and btnSkjul_Click see the pending purchase.
                    TransFraCordel = true;
                    SkjulVedReturn = true;
                    Presenter();

                    int vKost = int.Parse(arr[1]);
                    int tBelop = int.Parse(arr[2]);

                    int ret;
                    // Amounts are in hundredths. For example, 10000 and 15000 log 100 and 150 and
                    // call Cashback(15000, 10000). Equal amounts, such as 10000 and 10000, call
                    // Purchase(10000).
                    if ( tBelop > vKost )
                    {
                        AddToLogg("Varekjøp: " + vKost/100.0 + " Totalbeløp: " + tBelop/100.0, true);
                        ret = Baxi.Cashback(tBelop, vKost);
                    }
                    else
                    {
                        AddToLogg("Varekjøp: " + vKost/100.0, true);
                        ret = Baxi.Purchase(vKost);
                    }

                    // A zero return counts as a failed start unless LastError is
                    // ERR_BANKING_IN_PROGRESS. On failure the form stays shown and the request is
                    // answered with an error.
                    if ( ret == 0 && Baxi.LastError != ERR_BANKING_IN_PROGRESS )
                    {
                        AddToLogg("Feil - Kan ikke starte transaksjon", true);
                        SkjulVedReturn = false;
                        sendToCordel("1", "kan ikke starte transaksjon");
                    }
                }
            }
            else if ( arr[0].Trim() == "Admin" )
            {
                // Only the admin view is shown here. The reply is sent when an admin operation
                // completes or when btnSkjul_Click answers "0".
                SkjulVedReturn = true;
                AdminFraCordel = true;
                Presenter();
            }
            else if ( arr[0].Trim() == "Avstemming" )
            {
                SkjulVedReturn = true;
                AvstemFraCordel = true;
                // Reconciliation is started before the form is shown, while a purchase shows the
                // form first. A failed start is answered as for a purchase.
                if ( Baxi.Administration(ADM_RECONCILE) == 0 && Baxi.LastError != ERR_BANKING_IN_PROGRESS )
                {
                    AddToLogg("Feil - Kan ikke starte avstemming", true);
                    sendToCordel("1", "kan ikke starte avstemming");
                }
                Presenter();
            }
            else
            {
                sendToCordel("1", "ukjent kommando");
            }
        }

        /// <summary>
        /// Because the designer sets the watcher's SynchronizingObject to the form, this handler
        /// runs on the form's thread, and its waits pause the window meanwhile.
        /// </summary>
        private void fileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            bool cmdFileRead = false;
            
            string line = null;
            int ErrCount = 0;

            //Sjekker at kommandofilen er fullskrevet, venter ellers litt
            Thread.Sleep(1000);
            // Only IOException is retried. Any other exception from opening or reading the file
            // leaves the handler at once.
            do
            {
                try
                {
                    StreamReader sr = new StreamReader(e.FullPath);
                    line = sr.ReadToEnd();
                    sr.Close();
                    cmdFileRead = true;
                }
                catch (IOException)
                {
                    // A missing file, or one the writer still holds open, is retried, up to three
                    // tries about one second apart. The third failure is rethrown.
                    if ( ++ErrCount == 3 )
                    {
                        throw;
                    }
                    Thread.Sleep(1000);
                }
            } while (!cmdFileRead);

            // The whole file content is passed as one command string, and processCommand splits it
            // into fields.
            processCommand(line);
        }
    }
}
