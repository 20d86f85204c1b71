/*
 * Runs a new Ticket on the Windows Forms message loop from an STA thread.
 */
using System;
using System.Windows.Forms;

namespace Ticket
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Ticket());
        }
    }
}
