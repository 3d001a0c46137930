/*
 * Runs Form_upgrate as the application's main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace APUpgrade
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form_upgrate());
        }
    }
}
