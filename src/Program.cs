/*
 * Starts the Windows Forms app only if FechaJanelasPersistente.exe sits in the startup folder,
 * then uses a named mutex to allow one running instance. It opens frmPrincipal when a config file
 * exists, otherwise frmAssistente.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace ralvoNix
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            bool bCreatedNew;
            bool bPersistentExists = File.Exists(Application.StartupPath + @"\FechaJanelasPersistente.exe");

            if (!bPersistentExists)
            {
                MessageBox.Show("O Fecha Janelas não pode ser executado." + Environment.NewLine + Environment.NewLine + "Está faltando o arquivo 'FechaJanelasPersistente.exe'", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }

            // bCreatedNew is false when another process already holds this name, which means an
            // instance is running.
            Mutex ApplicationFechaJanelas = new Mutex(true, "FechaJanelasAppCLSID23410", out bCreatedNew);

            if (!bCreatedNew)
            {
                MessageBox.Show("O Fecha Janelas já está sendo executado", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // With no config file, the assistant form runs instead of the main form.
            bool bAssistantNeeded = !RegistryAccessClass.checkIfConfigFileExists();

            if (!bAssistantNeeded)
            {
                Application.Run(new frmPrincipal());
            }
            else
            {
                Application.Run(new frmAssistente());
            }

            // Keeps the mutex reachable until Run returns, so collection cannot free the name
            // while a form is open.
            GC.KeepAlive(ApplicationFechaJanelas);
        }
    }
}
