/*
 * Prints a text file to a named printer when the form loads, taking the file path and printer name
 * from the command line and logging a wrong argument count or an invalid printer. Ticket_Load
 * opens streamToPrint, runs a synchronous print and closes the stream afterwards. pd_PrintPage
 * reads the stream line by line, choosing font and spacing from each line's leading characters.
 * printFont is shared between rows: each row replaces it, and its height sets the next page's line
 * budget.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace Ticket
{
    public class Ticket : System.Windows.Forms.Form
    {
        private PictureBox pictureBox1;
        /// <summary>
        /// Opened in Ticket_Load before printing starts and read by pd_PrintPage; it must stay open
        /// until Print returns.
        /// </summary>
        private StreamReader streamToPrint;
        private Font printFont = new Font("Arial", 8);
        private Font printEspacio = new Font("Arial", 1);

        private int maxPrecio = 20;
        private int maxCaracteres = 38;
        private int numGuiones = 80;

        /// <summary>
        /// Log file kept beside the executable for argument and printer errors.
        /// </summary>
        private string archivoLog = Path.Combine(Application.StartupPath, "gir002001r.txt");

        private System.ComponentModel.IContainer components = null;

        public Ticket()
        {
            InitializeComponent();
        }

        #region Imprimir

        private void pd_PrintPage(object sender, PrintPageEventArgs ev)
        {
            float linesPerPage = 0;
            int count = 0;

            string texto = null;

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            // Margins are zero, so MarginBounds is the whole page; the budget uses whichever font
            // the previous row left in printFont.
            linesPerPage = ev.MarginBounds.Height / printFont.GetHeight(ev.Graphics);

            int textPosition = 0;
            int espacio = 0;

            // The count test runs first, so no line is read and lost once the page budget is
            // spent.
            while (count < linesPerPage &&
               ((texto = streamToPrint.ReadLine()) != null))
            {
                // espacio is the extra gap below each row: 14 for barcodes, 5 for dash lines, 0
                // for lines starting with $, and 7 for plain lines.
                espacio = 5;
                string sTexto = ReemplazarCaracteres(texto);
                // Every branch below makes a new font for this row, so the previous row's is released.
                printFont.Dispose();

                // Markers are tested on the raw line, so leading spaces make a line plain. A
                // barcode line is drawn unchanged, asterisks included.
                if (texto.StartsWith("*") && texto.EndsWith("*"))
                {
                    printFont = new Font("3 of 9 Barcode", 18);
                    espacio = 14;
                    sTexto = texto;
                }
                else
                {
                    printFont = new Font("Arial", 8);

                    if (texto.StartsWith("--"))
                    {
                        espacio = 5;
                        // Lines shorter than 80 get dashes prepended, so "--" becomes 80 dashes;
                        // longer lines stay as they are.
                        sTexto = texto.PadLeft(numGuiones, '-');
                    }
                    else
                    {
                        espacio = 0;
                        if (texto.StartsWith("$"))
                        {
                            printFont = new Font("Arial", 10, FontStyle.Bold);
                        }
                        else
                        {
                            espacio = 7;
                            // Only plain lines wrap. Each full 38 characters are drawn here, and
                            // the last piece, 38 or fewer, becomes the next drawn row. For example,
                            // 50 characters give rows of 38 and 12, and 90 give 38, 38 and 14.
                            // Each drawn row counts toward the page budget.
                            // Wrapped lines are sliced from the trimmed text with its
                            // replacements, like every other plain line.
                            texto = sTexto;
                            while (texto.Length > maxCaracteres)
                            {
                                sTexto = texto.Substring(0, maxCaracteres);
                                textPosition = textPosition + (int)printFont.GetHeight(ev.Graphics) + espacio;
                                Rectangle rectTitulo = new Rectangle(0, textPosition, 250, printFont.Height + 20);
                                ev.Graphics.DrawString(sTexto, printFont, Brushes.Black, rectTitulo, sf);
                                count++;
                                sTexto = texto.Substring(maxCaracteres);
                                texto = sTexto;
                            }
                        }
                    }
                }
                // Any row whose final text starts with -- gets a spacer before and after it; the
                // empty draw shows nothing, and only the 1-point height moves the position.
                if (sTexto.StartsWith("--"))
                {
                    textPosition = textPosition + (int)printEspacio.GetHeight(ev.Graphics);
                    Rectangle rectEspacio = new Rectangle(0, textPosition, 250, printEspacio.Height);
                    ev.Graphics.DrawString("", printEspacio, Brushes.Black, rectEspacio, sf);
                }
                // The position advances before drawing, so even the first row sits one row height
                // plus its gap below the top; rows are centered in a 250-wide box.
                textPosition = textPosition + (int)printFont.GetHeight(ev.Graphics) + espacio;               
                Rectangle rect = new Rectangle(0, textPosition, 250, printFont.Height);
                ev.Graphics.DrawString(sTexto, printFont, Brushes.Black, rect, sf);
                if (sTexto.StartsWith("--"))
                {
                    textPosition = textPosition + (int)printEspacio.GetHeight(ev.Graphics);
                    Rectangle rectEspacio = new Rectangle(0, textPosition, 250, printEspacio.Height);
                    ev.Graphics.DrawString("", printEspacio, Brushes.Black, rectEspacio, sf);
                }

                count++;
            }

            // texto is null only when the file is exhausted; if the budget ended the loop, it
            // still holds the last printed line, so another page is requested.
            if (texto != null)
                ev.HasMorePages = true;
            else
                ev.HasMorePages = false;
            // The form is asked to close at the end of each page handler call.
            Close();
        }

        /// <summary>
        /// Trims the line and maps the listed Spanish accented letters and ¡ to ASCII, so "  Año ¡"
        /// becomes "Ano !".
        /// </summary>
        private string ReemplazarCaracteres(string texto)
        {
            texto = texto.Trim();
            texto = texto.Replace("á", "a");
            texto = texto.Replace("é", "e");
            texto = texto.Replace("í", "i");
            texto = texto.Replace("ó", "o");
            texto = texto.Replace("ú", "u");
            texto = texto.Replace("ñ", "n");

            texto = texto.Replace("Á", "A");
            texto = texto.Replace("É", "E");
            texto = texto.Replace("Í", "I");
            texto = texto.Replace("Ó", "O");
            texto = texto.Replace("Ú", "U");

            texto = texto.Replace("¡", "!");

            return texto;
        }        

        #endregion

        private void Ticket_Load(object sender, EventArgs e)
        {
            String[] CmdArgs;
            Archivo archivo = new Archivo();

            // Index 0 is the executable path, so three entries means exactly a file path and a
            // printer name.
            CmdArgs = Environment.GetCommandLineArgs();

            // The file is decoded as Latin-1 so accented bytes become the characters
            // ReemplazarCaracteres replaces.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("ISO-8859-1");

            if (CmdArgs.Length != 3)
            {
                MessageBox.Show("El número de parámetros esta incorrecto");
                archivo.CreaLog(archivoLog, "El número de parámetros esta incorrecto");
                return;
            }
            // This font sets the first page's line budget before any row changes it.
            printFont = new Font("Arial", 8, System.Drawing.FontStyle.Bold);
            PrintDocument pd = new PrintDocument();

            pd.PrinterSettings.PrinterName = CmdArgs[2];

            Margins margins = new Margins(0, 0, 0, 0);
            pd.DefaultPageSettings.Margins = margins;

            if (pd.PrinterSettings.IsValid)
            {
                if (archivo.ExisteArchivo(CmdArgs[1]))
                {
                    // A relative file argument is read from the working directory, the same
                    // place the existence check above looks.
                    streamToPrint = new
                       StreamReader(CmdArgs[1], enc);
                    pd.PrintPage += new PrintPageEventHandler(this.pd_PrintPage);
                    try
                    {
                        // Print runs synchronously, raising PrintPage per page; finally closes the
                        // stream even if printing throws.
                        pd.Print();
                    }
                    finally
                    {
                        streamToPrint.Close();
                    }
                }
            }
            else
            {
                MessageBox.Show("Impresora no valida");
                archivo.CreaLog(archivoLog, "Impresora no valida");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; it wires Load to Ticket_Load, which starts the whole print run.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(65, 13);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 20);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // Ticket
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(238, 45);
            this.Controls.Add(this.pictureBox1);
            this.Name = "Ticket";
            this.ShowInTaskbar = false;
            this.Text = "Impresion";
            this.Load += new System.EventHandler(this.Ticket_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }  
    }
}
