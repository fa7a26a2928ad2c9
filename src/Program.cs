/*
 * Starts the WinForms message loop on an STA thread with frmUtility.
 */
using System;
using System.Windows.Forms;

namespace TWS_Update_Utility
{
  internal static class Program
  {
    [STAThread]
    private static void Main() => Application.Run(new frmUtility());
  }
}
