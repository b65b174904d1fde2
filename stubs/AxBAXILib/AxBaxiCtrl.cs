// Stand-in for the card-payment terminal's ActiveX control and its interop wrapper. There is no
// terminal and no COM here: this control talks to no device. A timer plays the customer's part and
// answers each started operation a few seconds later, as the terminal would, so that the program
// can be built, started and driven without one. Only the members that MainForm uses are here.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace AxBAXILib
{
    public delegate void _IBaxiCtrlEvents_OnLocalModeEventHandler(object sender, _IBaxiCtrlEvents_OnLocalModeEvent e);

    public class _IBaxiCtrlEvents_OnLocalModeEvent
    {
    }

    /// <summary>
    /// Derives from Control rather than from AxHost, as wrappers generated from an ActiveX control
    /// do, so no ActiveX control is created or hosted here.
    /// </summary>
    public class AxBaxiCtrl : Control, ISupportInitialize
    {
        private const short ADM_RECONCILE = 12592;
        private const short ADM_CANCEL = 12594;
        private const short ADM_TR_CANCEL = 12596;
        private const short ADM_X_REPORT = 12598;
        private const short ADM_Z_REPORT = 12599;
        private const short ADM_DAILY_SUM = 12601;
        private const int RESULT_APPROVED = 0;
        private const int RESULT_ADMIN_DONE = 1;
        private const int RESULT_CANCELLED = 2;
        private const int ERR_INVALID_ADMIN_CODE = 2006;
        private const int ERR_BANKING_IN_PROGRESS = 2007;
        private const int ERR_CANCEL_NOT_IN_BANK_MODE = 6004;
        private const int ERR_PARAMETER = 3001;

        /// <summary>
        /// Time the terminal takes to answer a started operation: the customer paying.
        /// </summary>
        private readonly Timer svarTimer = new Timer();
        private bool Venter;
        private short VentendeAdmin;
        private int VentendeVarer;
        private int VentendeTotal;
        private int AntallGodkjent;
        private int SumGodkjent;
        private int SisteGodkjent;

        public event _IBaxiCtrlEvents_OnLocalModeEventHandler OnLocalMode;
        public event EventHandler OnDisplayText;
        public event EventHandler OnError;

        public AxBaxiCtrl()
        {
            svarTimer.Interval = 3000;
            svarTimer.Tick += svarTimer_Tick;
            PrinterWidth = 24;
            // The terminal's control draws nothing while the program runs.
            Visible = false;
        }

        /// <summary>
        /// OcxState is only stored here and never read; on an AxHost wrapper this property carries
        /// the control's saved state to the ActiveX control.
        /// </summary>
        public AxHost.State OcxState { get; set; }
        public int PrinterWidth { get; set; }
        public string Version { get { return "Stand-in, ingen terminal"; } }
        public int LocalMode { get { return Venter ? 0 : 1; } }
        public int LocalModeResult { get; private set; }
        public int LastError { get; private set; }
        public string PrintText { get; private set; }
        public string DisplayText { get; private set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public int Open()
        {
            return 1;
        }

        public int Close()
        {
            svarTimer.Stop();
            Venter = false;
            return 1;
        }

        public int Purchase(int amount)
        {
            return StartBetaling(amount, amount);
        }

        public int Cashback(int total, int goods)
        {
            return StartBetaling(goods, total);
        }

        public int Administration(short code)
        {
            if ( code == ADM_CANCEL )
            {
                if ( !Venter )
                {
                    return Feil(ERR_CANCEL_NOT_IN_BANK_MODE);
                }
                svarTimer.Stop();
                Venter = false;
                Svar(RESULT_CANCELLED, Linje("Avbrutt", "") + "\r\n" + Linje("Ingen belastning", ""));
                return 1;
            }
            if ( code != ADM_RECONCILE && code != ADM_TR_CANCEL && code != ADM_X_REPORT && code != ADM_Z_REPORT && code != ADM_DAILY_SUM )
            {
                return Feil(ERR_INVALID_ADMIN_CODE);
            }
            if ( Venter )
            {
                return Feil(ERR_BANKING_IN_PROGRESS);
            }
            VentendeAdmin = code;
            return Start("Administrasjon " + code);
        }

        private int StartBetaling(int varer, int total)
        {
            if ( Venter )
            {
                return Feil(ERR_BANKING_IN_PROGRESS);
            }
            // The terminal refuses a payment without goods.
            if ( varer < 1 )
            {
                return Feil(ERR_PARAMETER);
            }
            VentendeAdmin = 0;
            VentendeVarer = varer;
            VentendeTotal = total;
            string tekst = "Beløp " + Kroner(total);
            if ( total > varer )
            {
                tekst = "Varer " + Kroner(varer) + " Kontant " + Kroner(total - varer) + " " + tekst;
            }
            return Start(tekst);
        }

        private int Start(string tekst)
        {
            Venter = true;
            DisplayText = tekst;
            OnDisplayText?.Invoke(this, EventArgs.Empty);
            svarTimer.Start();
            return 1;
        }

        private int Feil(int kode)
        {
            LastError = kode;
            OnError?.Invoke(this, EventArgs.Empty);
            return 0;
        }

        private void svarTimer_Tick(object sender, EventArgs e)
        {
            svarTimer.Stop();
            Venter = false;
            if ( VentendeAdmin == 0 )
            {
                AntallGodkjent++;
                SumGodkjent += VentendeTotal;
                SisteGodkjent = VentendeTotal;
                Svar(RESULT_APPROVED, Linje("Kvittering", "") + "\r\n" + Linje("Varer", Kroner(VentendeVarer)) + "\r\n"
                    + Linje("Kontant", Kroner(VentendeTotal - VentendeVarer)) + "\r\n" + Linje("Totalt", Kroner(VentendeTotal)) + "\r\n" + Linje("Godkjent", ""));
                return;
            }

            string tittel = "X-rapport";
            if ( VentendeAdmin == ADM_TR_CANCEL )
            {
                tittel = "Annullert " + Kroner(SisteGodkjent);
                if ( SisteGodkjent != 0 )
                {
                    AntallGodkjent--;
                    SumGodkjent -= SisteGodkjent;
                    SisteGodkjent = 0;
                }
            }
            else if ( VentendeAdmin == ADM_RECONCILE )
            {
                tittel = "Avstemming";
            }
            else if ( VentendeAdmin == ADM_Z_REPORT )
            {
                tittel = "Z-rapport";
            }
            else if ( VentendeAdmin == ADM_DAILY_SUM )
            {
                tittel = "Daglig omsetning";
            }
            string rapport = Linje(tittel, "") + "\r\n" + Linje("Antall", AntallGodkjent.ToString()) + "\r\n" + Linje("Sum", Kroner(SumGodkjent));
            if ( VentendeAdmin == ADM_RECONCILE || VentendeAdmin == ADM_Z_REPORT )
            {
                AntallGodkjent = 0;
                SumGodkjent = 0;
                SisteGodkjent = 0;
            }
            Svar(RESULT_ADMIN_DONE, rapport);
        }

        private void Svar(int resultat, string utskrift)
        {
            LocalModeResult = resultat;
            PrintText = utskrift;
            OnLocalMode?.Invoke(this, new _IBaxiCtrlEvents_OnLocalModeEvent());
        }

        private static string Kroner(int hundredeler)
        {
            return (hundredeler / 100.0).ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One receipt line no wider than PrinterWidth: the text on the left, the value on the right.
        /// </summary>
        private string Linje(string tekst, string verdi)
        {
            int plass = Math.Max(PrinterWidth - verdi.Length - 1, 0);
            if ( tekst.Length > plass )
            {
                tekst = tekst.Substring(0, plass);
            }
            string linje = tekst + " " + verdi.PadLeft(Math.Max(PrinterWidth - tekst.Length - 1, 0));
            return linje.Length > PrinterWidth ? linje.Substring(0, PrinterWidth) : linje.TrimEnd();
        }
    }
}
