using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: AssemblyFixture(typeof(TWS_Update_Utility.Tests.UpdateServers))]

namespace TWS_Update_Utility.Tests
{
  /// <summary>The SFTP and FTP servers of stubs/ on loopback, both serving one temporary folder.</summary>
  public sealed class UpdateServers : IDisposable
  {
    /// <summary>The keys under HKEY_CURRENT_USER whose InstallLocation names the TWS and the IPO install folders.</summary>
    private static readonly string[] InstallKeys = { "Software\\OBDAVIO BaNCS Securities Trading V14", "Software\\OBDAVIO BaNCS IPOT V14" };
    public readonly string Root = ProgramRun.TempFolder();
    public readonly int SftpPort = FreePort(), FtpPort = FreePort();
    private readonly Process sftp, ftp;

    public UpdateServers()
    {
      string stubs = Path.GetFullPath(Path.Combine(Application.StartupPath, "../../../../../stubs"));
      sftp = Server(Path.Combine(stubs, "sftp_server.py") + " " + SftpPort + " \"" + Root + "\"", SftpPort);
      ftp = Server("-m pyftpdlib -i 127.0.0.1 -p " + FtpPort + " -u update -P Upd8Pass -d \"" + Root + "\"", FtpPort);
    }

    /// <summary>Lays the files of one update into the server folder, in place of all that was there.</summary>
    public void Publish(string remotePath, params string[] namesAndTexts)
    {
      foreach (string old in Directory.GetDirectories(Root))
        Directory.Delete(old, true);
      string folder = Directory.CreateDirectory(Path.Combine(Root, remotePath)).FullName;
      for (int i = 0; i < namesAndTexts.Length; i += 2)
        File.WriteAllText(Path.Combine(folder, namesAndTexts[i]), namesAndTexts[i + 1]);
    }

    public void Dispose()
    {
      foreach (Process server in new[] { sftp, ftp })
        server.Kill();
      Directory.Delete(Root, true);
      SetInstallLocation(null);
    }

    /// <summary>Sets the TWS and IPO registry values InstallLocation to this folder; null deletes them.</summary>
    public static void SetInstallLocation(string folder)
    {
      foreach (string key in InstallKeys)
        using (RegistryKey install = Registry.CurrentUser.CreateSubKey(key))
        {
          if (folder != null)
            install.SetValue("InstallLocation", folder);
          else
            install.DeleteValue("InstallLocation", false);
        }
    }

    private static int FreePort()
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint) listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    private static Process Server(string arguments, int port)
    {
      Process server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-W ignore " + arguments) { UseShellExecute = false });
      for (int tries = 0; tries < 100; tries++)
      {
        try
        {
          using (new TcpClient("127.0.0.1", port))
            return server;
        }
        catch (SocketException)
        {
          Thread.Sleep(100);
        }
      }
      throw new TimeoutException("server on port " + port + " did not start: " + arguments);
    }
  }
}
