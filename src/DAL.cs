/*
 * Each call builds a connection string for the "sca" MySQL database from the three static fields,
 * opens a new connection in the shared Conexao field, runs one query and closes the connection in
 * its finally block. Any error is rethrown as a plain Exception whose message starts with "Classe
 * DAL: ". Callers can check the schema version, read the server's clock, test a moment against
 * blocked time slots and fetch blocked window titles. The server, user and password fields must be
 * set before any method runs.
 */
namespace ralvoNix
{
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;

    internal class DAL
    {
        /// <summary>
        /// Static, so every DAL instance shares these three values; they are placed as written into
        /// each connection string.
        /// </summary>
        public static string DataBaseServer;
        public static string DataBaseUser;
        public static string DataBasePassword;
        /// <summary>
        /// Holds the connection of the most recent call; each method replaces it with a new one, so
        /// concurrent calls on one instance would share this field.
        /// </summary>
        protected MySqlConnection Conexao = null;

        /// <summary>
        /// Returns true when the first row of padrao holds version 4.0.14 or newer; an empty table
        /// throws, which surfaces as a "Classe DAL:" exception.
        /// </summary>
        public bool ChecarVersao()
        {
            string connectionString = "SERVER=" + DataBaseServer + ";DATABASE=sca;UID=" + DataBaseUser + ";PASSWORD=" + DataBasePassword + ";";
            try
            {
                this.Conexao = new MySqlConnection(connectionString);
                this.Conexao.Open();
                string cmdText = "select versao from padrao";
                DataTable dataTable = new DataTable();
                new MySqlDataAdapter(new MySqlCommand(cmdText, this.Conexao)).Fill(dataTable);
                string strVersao = dataTable.Rows[0]["versao"].ToString();
                // Compared as a version, so "4.0.14" and anything newer pass; a non-numeric value
                // throws.
                if (new Version(strVersao) < new Version(4, 0, 14))
                {
                    return false;
                }
                return true;
            }
            catch (Exception exception)
            {
                // Only the message is carried over; the original exception type and stack trace
                // are lost, so callers can only catch Exception.
                throw new Exception("Classe DAL: " + exception.Message);
            }
            finally
            {
                this.Conexao.Close();
            }
        }

        /// <summary>
        /// Returns false when dtHoraServidor falls inside any bloqueio_horario row for its weekday
        /// and true otherwise; BETWEEN includes both the start and the end times.
        /// </summary>
        public bool FindDataBetween(DateTime dtHoraServidor)
        {
            string connectionString = "SERVER=" + DataBaseServer + ";DATABASE=sca;UID=" + DataBaseUser + ";PASSWORD=" + DataBasePassword + ";";
            try
            {
                this.Conexao = new MySqlConnection(connectionString);
                this.Conexao.Open();
                int iDiaSemana = (int) dtHoraServidor.DayOfWeek;
                // DayOfWeek runs from Sunday as 0 to Saturday as 6, so adding one maps to
                // diasemana 1 to 7; for example, Monday (1) becomes 2.
                iDiaSemana++;
                string cmdText = "SELECT * FROM bloqueio_horario WHERE diasemana = @diasemana AND @hora BETWEEN horaInicio AND horafinal;";
                MySqlCommand command = new MySqlCommand(cmdText, this.Conexao);
                command.Parameters.AddWithValue("@diasemana", iDiaSemana);
                // The time is sent as 24-hour text, whatever the culture, to compare with the TIME
                // columns horaInicio and horafinal.
                command.Parameters.AddWithValue("@hora", dtHoraServidor.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                MySqlDataReader reader = command.ExecuteReader();
                // The rows are never read; one matching row or several both give false.
                if (reader.HasRows)
                {
                    this.Conexao.Close();
                    reader.Close();
                    return false;
                }
                this.Conexao.Close();
                reader.Close();
                return true;
            }
            catch (Exception exception)
            {
                throw new Exception("Classe DAL: " + exception.Message);
            }
            finally
            {
                this.Conexao.Close();
            }
        }

        /// <summary>
        /// Returns the MySQL server's NOW() converted with ToString, so the text layout follows the
        /// current culture of the client machine.
        /// </summary>
        public string GetHoraServidor()
        {
            string connectionString = "SERVER=" + DataBaseServer + ";DATABASE=sca;UID=" + DataBaseUser + ";PASSWORD=" + DataBasePassword + ";";
            try
            {
                this.Conexao = new MySqlConnection(connectionString);
                this.Conexao.Open();
                string cmdText = "select now() as hora";
                DataTable dataTable = new DataTable();
                new MySqlDataAdapter(new MySqlCommand(cmdText, this.Conexao)).Fill(dataTable);
                return dataTable.Rows[0]["hora"].ToString();
            }
            catch (Exception exception)
            {
                throw new Exception("Classe DAL: " + exception.Message);
            }
            finally
            {
                this.Conexao.Close();
            }
        }

        /// <summary>
        /// Returns the titulo values from bloqueio_janela in alphabetical order, or null rather
        /// than an empty array when the table is empty, so callers must check for null.
        /// </summary>
        public string[] LerProcessosBloqueados()
        {
            string connectionString = "SERVER=" + DataBaseServer + ";DATABASE=sca;UID=" + DataBaseUser + ";PASSWORD=" + DataBasePassword + ";";
            try
            {
                this.Conexao = new MySqlConnection(connectionString);
                this.Conexao.Open();
                string cmdText = "SELECT titulo FROM bloqueio_janela order by titulo";
                MySqlDataReader reader = new MySqlCommand(cmdText, this.Conexao).ExecuteReader();
                if (reader.HasRows)
                {
                    List<string> list = new List<string>();
                    // All rows are read before the connection closes, because the reader needs the
                    // connection open.
                    while (reader.Read())
                    {
                        list.Add(reader.GetString(0));
                    }
                    this.Conexao.Close();
                    reader.Close();
                    // Copies the list into an array of the same length and order.
                    string[] strTitulos = new string[list.Count];
                    int iIndice = 0;
                    foreach (string strTitulo in list)
                    {
                        strTitulos[iIndice] = strTitulo;
                        iIndice++;
                    }
                    return strTitulos;
                }
                this.Conexao.Close();
                reader.Close();
                return null;
            }
            catch (Exception exception)
            {
                throw new Exception("Classe DAL: " + exception.Message);
            }
            finally
            {
                // Also runs after the early Close calls above; closing an already closed
                // connection is allowed.
                this.Conexao.Close();
            }
        }
    }
}
