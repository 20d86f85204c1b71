/*
 * Checks file existence and writes one timestamped message to a log file.
 */
using System;
using System.IO;

namespace Ticket
{
    public class Archivo
    {
        public bool ExisteArchivo(string archivo)
        {
            return File.Exists(archivo);
        }

        public void CreaLog(string fileName, string mensaje)
        {
            mensaje = String.Format("{0}:{1}", System.DateTime.Now.ToString(), mensaje);
            // The writer opens without append, so each call replaces the file's earlier contents.
            using (StreamWriter escritor = new System.IO.StreamWriter(fileName))
            {
                escritor.Write(mensaje);
            }
        }
    }
}
