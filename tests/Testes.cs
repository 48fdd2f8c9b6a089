/*
 * Integration tests against a MySQL database named sca, using a fixed login. They run one at a
 * time because they share that database's tables, the settings file and DAL's static login fields.
 * xUnit builds a new Testes for each test, and the constructor restores the login and clears the
 * block tables before every one. The last test opens two real xmessage windows and checks that one
 * pass closes only the one whose title is blocked.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using MySql.Data.MySqlClient;
using ralvoNix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Needs the database and login that .ci/run creates, and an X display (Xvfb).
public class Testes
{
    const string Servidor = "localhost", Usuario = "fechajanelas", Senha = "fechajanelas";

    static Testes()
    {
        // Keeps the settings file out of the user's folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "FechaJanelasTestes"));
    }

    public Testes()
    {
        DAL.DataBaseServer = Servidor;
        DAL.DataBaseUser = Usuario;
        DAL.DataBasePassword = Senha;
        // Version 4.0.14 is a baseline that ChecarVersao accepts.
        Executar("DELETE FROM bloqueio_horario; DELETE FROM bloqueio_janela; UPDATE padrao SET versao = '4.0.14'");
    }

    static void Executar(string sql, params object[] valores)
    {
        using (MySqlConnection conexao = new MySqlConnection("SERVER=" + Servidor + ";DATABASE=sca;UID=" + Usuario + ";PASSWORD=" + Senha + ";"))
        {
            conexao.Open();
            MySqlCommand command = new MySqlCommand(sql, conexao);
            for (int i = 0; i < valores.Length; i++)
                command.Parameters.AddWithValue("@p" + i, valores[i]);
            command.ExecuteNonQuery();
        }
    }

    [Fact]
    public void ArquivoDeConfiguracaoGuardaOsCamposNaOrdem()
    {
        RegistryAccessClass.writeFile("servidor|usuario|senha");
        Assert.True(RegistryAccessClass.checkIfConfigFileExists());
        Assert.Equal("servidor", RegistryAccessClass.readFile(0));
        Assert.Equal("usuario", RegistryAccessClass.readFile(1));
        Assert.Equal("senha", RegistryAccessClass.readFile(2));
    }

    [Fact]
    public void AssistenteSalvaOLoginConferido()
    {
        frmAssistente assistente = new frmAssistente();
        assistente.txtServidor.Text = Servidor;
        assistente.txtUsuario.Text = Usuario;
        assistente.txtSenha.Text = Senha;
        assistente.btnConcluir_Click(null, EventArgs.Empty);
        Assert.Equal(Servidor, RegistryAccessClass.readFile(0));
        Assert.Equal(Usuario, RegistryAccessClass.readFile(1));
        Assert.Equal(Senha, RegistryAccessClass.readFile(2));
    }

    [Fact]
    public void ChecarVersaoComparaComoVersao()
    {
        Assert.True(new DAL().ChecarVersao());
        Executar("UPDATE padrao SET versao = '4.1.0'");
        Assert.True(new DAL().ChecarVersao());
        Executar("UPDATE padrao SET versao = '4.0.13'");
        // The check passes for 4.0.14 and 4.1.0 and fails for 4.0.13.
        Assert.False(new DAL().ChecarVersao());
    }

    [Fact]
    public void SenhaErradaLancaErroDaDAL()
    {
        DAL.DataBasePassword = "errada";
        // Assert.Throws matches the exact type, so a subclass of Exception would fail the test.
        Exception erro = Assert.Throws<Exception>(() => new DAL().ChecarVersao());
        Assert.StartsWith("Classe DAL: ", erro.Message);
    }

    [Fact]
    public void HoraDoServidorVoltaNaCulturaAtual()
    {
        DateTime hora = Convert.ToDateTime(new DAL().GetHoraServidor());
        // Passes only if the database clock agrees with the local clock to within one minute.
        Assert.InRange(hora, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void PeriodoBloqueadoSoDentroDoHorarioMesmoEmInglesDosEUA()
    {
        CultureInfo cultura = Thread.CurrentThread.CurrentCulture;
        // The culture is switched to en-US so that date handling is not tied to the machine's
        // culture. The finally block restores it for later tests.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        try
        {
            // 2026-12-13 is a Sunday: diasemana 1.
            Executar("INSERT INTO bloqueio_horario VALUES (@p0, '14:00:00', '16:00:00')", 1);
            Assert.False(new DAL().FindDataBetween(new DateTime(2026, 12, 13, 15, 30, 0)));
            Assert.True(new DAL().FindDataBetween(new DateTime(2026, 12, 13, 17, 0, 0)));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = cultura;
        }
    }

    [Fact]
    public void TitulosBloqueadosEmOrdemOuNulo()
    {
        Assert.Null(new DAL().LerProcessosBloqueados());
        Executar("INSERT INTO bloqueio_janela VALUES (@p0), (@p1)", "Jogo", "Chat");
        // Inserted as Jogo, Chat and read back as Chat, Jogo, that is, in alphabetical order.
        Assert.Equal(new[] { "Chat", "Jogo" }, new DAL().LerProcessosBloqueados());
    }

    [Fact]
    public void PassagemFechaSoAsJanelasBloqueadas()
    {
        // Blocks the whole of the current weekday, so the pass sees a blocked time whenever the
        // test runs.
        Executar("INSERT INTO bloqueio_horario VALUES (DAYOFWEEK(NOW()), '00:00:00', '23:59:59')");
        Executar("INSERT INTO bloqueio_janela VALUES (@p0)", "jogo proibido");
        // "Meu JOGO Proibido" contains "jogo proibido" when case is ignored, while "Editor de
        // texto" does not.
        Process bloqueada = Process.Start("xmessage", "-title \"Meu JOGO Proibido\" teste");
        Process liberada = Process.Start("xmessage", "-title \"Editor de texto\" teste");
        try
        {
            // Gives both windows time to appear before enumeration.
            Thread.Sleep(2000);
            // Calling VerificarJanelas directly runs one pass without Load or the timer, using the
            // login set in the constructor.
            new frmPrincipal().VerificarJanelas();
            Assert.True(bloqueada.WaitForExit(5000));
            Assert.False(liberada.HasExited);
        }
        finally
        {
            foreach (Process xmessage in new[] { bloqueada, liberada })
                if (!xmessage.HasExited) xmessage.Kill();
        }
    }
}
