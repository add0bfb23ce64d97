// Stand-in for the Quik trading terminal (info.exe), not the terminal itself. MultiOrder only
// checks that a process named "info" with a main window runs from the Quik path it is set to;
// this program opens that window and does nothing else.
using System;
using System.Windows.Forms;

namespace Info
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form { Text = "info (stand-in for Quik)" });
        }
    }
}
