/*
 * Runs the app's message loop on an STA thread with visual styles on, showing Form1 until it
 * closes.
 */
using System;
using System.Windows.Forms;

namespace practice3
{
    // The program's start: opens Form1.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
