/*
 * Starts the Windows Forms message loop with a new Home form as its main window.
 */
using System.Windows.Forms;

namespace MyGoldfish
{
    static class Program
    {
        static void Main()
        {
            Application.Run(new Home());
        }
    }
}
