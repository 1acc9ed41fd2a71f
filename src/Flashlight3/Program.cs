/*
 * Starts the program by running Flashlight2.Form1 as its main window.
 */
using System;
using System.Windows.Forms;

namespace Flashlight3
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Flashlight2.Form1());
        }
    }
}
