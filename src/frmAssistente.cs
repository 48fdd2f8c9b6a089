/*
 * Collects a database server, user and password, sets them on DAL's static login fields and runs
 * the version check with them. If the check fails or throws, it shows the error and leaves the
 * wizard open for another try. If it passes, it saves the three values as one pipe-joined line in
 * the settings file and opens frmPrincipal, which reads that file again on load.
 */
namespace ralvoNix
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// First-run wizard: asks for the database login, checks it against the database and saves it
    /// in the settings file, then hands over to frmPrincipal.
    /// </summary>
    public class frmAssistente : Form
    {
        private Label lblServidor;
        private Label lblUsuario;
        private Label lblSenha;
        internal TextBox txtServidor;
        internal TextBox txtUsuario;
        internal TextBox txtSenha;
        private Button btnConcluir;

        public frmAssistente()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblServidor = new Label();
            this.lblUsuario = new Label();
            this.lblSenha = new Label();
            this.txtServidor = new TextBox();
            this.txtUsuario = new TextBox();
            this.txtSenha = new TextBox();
            this.btnConcluir = new Button();
            this.SuspendLayout();
            this.lblServidor.Location = new Point(12, 15);
            this.lblServidor.Size = new Size(100, 20);
            this.lblServidor.Text = "Servidor:";
            this.lblUsuario.Location = new Point(12, 45);
            this.lblUsuario.Size = new Size(100, 20);
            this.lblUsuario.Text = "Usuário:";
            this.lblSenha.Location = new Point(12, 75);
            this.lblSenha.Size = new Size(100, 20);
            this.lblSenha.Text = "Senha:";
            this.txtServidor.Location = new Point(115, 12);
            this.txtServidor.Size = new Size(180, 20);
            this.txtUsuario.Location = new Point(115, 42);
            this.txtUsuario.Size = new Size(180, 20);
            this.txtSenha.Location = new Point(115, 72);
            this.txtSenha.Size = new Size(180, 20);
            this.txtSenha.PasswordChar = '*';
            this.btnConcluir.Location = new Point(195, 105);
            this.btnConcluir.Size = new Size(100, 25);
            this.btnConcluir.Text = "Concluir";
            this.btnConcluir.Click += new EventHandler(this.btnConcluir_Click);
            this.AcceptButton = this.btnConcluir;
            this.ClientSize = new Size(310, 142);
            this.Controls.AddRange(new Control[] { this.lblServidor, this.lblUsuario, this.lblSenha, this.txtServidor, this.txtUsuario, this.txtSenha, this.btnConcluir });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Fecha Janelas - Assistente de configuração";
            this.ResumeLayout(false);
        }

        internal void btnConcluir_Click(object sender, EventArgs e)
        {
            // DAL's static fields are set before the check so that ChecarVersao runs with the
            // typed login rather than any earlier one.
            DAL.DataBaseServer = this.txtServidor.Text;
            DAL.DataBaseUser = this.txtUsuario.Text;
            DAL.DataBasePassword = this.txtSenha.Text;
            try
            {
                if (!new DAL().ChecarVersao())
                {
                    MessageBox.Show("A versão do banco de dados não é suportada pelo Fecha Janelas", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The file is written only after the check passes. Field order server|user|password
            // must match readFile indexes 0, 1 and 2 in frmPrincipal_Load, so the file has to
            // exist before principal.Show() triggers that Load.
            RegistryAccessClass.writeFile(this.txtServidor.Text + "|" + this.txtUsuario.Text + "|" + this.txtSenha.Text);
            // The wizard stays hidden behind the main form, which ends the program when it closes.
            frmPrincipal principal = new frmPrincipal();
            principal.FormClosed += delegate { this.Close(); };
            this.Hide();
            principal.Show();
        }
    }
}
