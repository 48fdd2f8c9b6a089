/*
 * Polls every five seconds while open. On load it reads the saved login from the settings file and
 * checks the database version, closing itself if that fails. Otherwise it starts the timer. Each
 * tick asks DAL for the server's time and whether that time is free. In a blocked period it reads
 * the blocked titles and posts a close message to each top-level window whose title contains one
 * of them, ignoring case. The label then shows the server time and the free or blocked state, or
 * the last error message.
 */
namespace ralvoNix
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Main form: every few seconds, during a blocked period, closes each top-level window whose
    /// title contains one of the blocked titles.
    /// </summary>
    public class frmPrincipal : Form
    {
        /// <summary>
        /// The Win32 WM_CLOSE message: the window handles it as if its close box were clicked, so
        /// the application may still prompt or refuse.
        /// </summary>
        private const uint WM_CLOSE = 0x10;
        private Label lblStatus;
        private Timer tmrVerificar;

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        public frmPrincipal()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblStatus = new Label();
            this.tmrVerificar = new Timer();
            this.SuspendLayout();
            this.lblStatus.Dock = DockStyle.Fill;
            this.lblStatus.TextAlign = ContentAlignment.MiddleCenter;
            this.tmrVerificar.Interval = 5000;
            this.tmrVerificar.Tick += new EventHandler(this.tmrVerificar_Tick);
            this.ClientSize = new Size(320, 80);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Text = "Fecha Janelas";
            this.Load += new EventHandler(this.frmPrincipal_Load);
            this.ResumeLayout(false);
        }

        private void frmPrincipal_Load(object sender, EventArgs e)
        {
            try
            {
                // Indexes 0, 1 and 2 follow the order frmAssistente writes: server, user,
                // password.
                DAL.DataBaseServer = RegistryAccessClass.readFile(0);
                DAL.DataBaseUser = RegistryAccessClass.readFile(1);
                DAL.DataBasePassword = RegistryAccessClass.readFile(2);
                if (!new DAL().ChecarVersao())
                {
                    MessageBox.Show("A versão do banco de dados não é suportada pelo Fecha Janelas", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    return;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
                return;
            }
            // The timer starts only after a successful version check, so no tick runs with a
            // rejected login.
            this.tmrVerificar.Start();
        }

        private void tmrVerificar_Tick(object sender, EventArgs e)
        {
            this.VerificarJanelas();
        }

        internal void VerificarJanelas()
        {
            try
            {
                DAL dal = new DAL();
                // The server time comes back as text and is parsed in the current culture.
                DateTime dtHoraServidor = Convert.ToDateTime(dal.GetHoraServidor());
                // True means free: for a row covering Sunday 14:00–16:00, 15:30 that Sunday gives
                // false and 17:00 gives true.
                bool bLiberado = dal.FindDataBetween(dtHoraServidor);
                // A null list means either a free time or no blocked titles, and both skip the
                // enumeration.
                string[] strTitulos = bLiberado ? null : dal.LerProcessosBloqueados();
                if (strTitulos != null)
                {
                    EnumWindows(delegate (IntPtr hWnd, IntPtr lParam)
                    {
                        StringBuilder sbTitulo = new StringBuilder(256);
                        // At most 255 characters of the title are copied, so text beyond that
                        // cannot match.
                        GetWindowText(hWnd, sbTitulo, sbTitulo.Capacity);
                        foreach (string strTitulo in strTitulos)
                        {
                            if (sbTitulo.ToString().IndexOf(strTitulo, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                // PostMessage returns without waiting. The break sends each window
                                // only one close per tick, even when several titles match.
                                PostMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                                break;
                            }
                        }
                        // Returning true keeps EnumWindows going over every remaining top-level
                        // window.
                        return true;
                    }, IntPtr.Zero);
                }
                this.lblStatus.Text = "Hora do servidor: " + dtHoraServidor.ToLongTimeString() + Environment.NewLine + (bLiberado ? "Horário liberado" : "Horário bloqueado");
            }
            catch (Exception exception)
            {
                // The timer keeps running, so a failed tick is retried five seconds later.
                this.lblStatus.Text = exception.Message;
            }
        }
    }
}
