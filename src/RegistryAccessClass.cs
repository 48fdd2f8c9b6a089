/*
 * Keeps settings as one pipe-separated string in a file under the user's roaming AppData folder,
 * not in the registry. writeFile replaces the whole file. readFile re-reads it on every call and
 * returns a single field.
 */
namespace ralvoNix
{
    using System;
    using System.IO;

    public static class RegistryAccessClass
    {
        private static string workfile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CGD\FechaJanelas\conf.scwcfg";

        /// <summary>
        /// Position is zero-based, so "a|b|c" with 1 gives "b"; a position past the last field
        /// throws, and so does a missing file.
        /// </summary>
        public static string readFile(int position)
        {
            string[] strCampos;
            using (StreamReader reader = new StreamReader(workfile))
            {
                strCampos = reader.ReadToEnd().Split('|');
            }
            return strCampos[position];
        }

        public static bool checkIfConfigFileExists()
        {
            return File.Exists(workfile);
        }

        /// <summary>
        /// Creates the folder first because WriteAllText does not create directories; any existing
        /// content is overwritten.
        /// </summary>
        public static void writeFile(string strToWrite)
        {
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CGD\FechaJanelas"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CGD\FechaJanelas");
            }
            File.WriteAllText(workfile, strToWrite);
        }
    }
}
