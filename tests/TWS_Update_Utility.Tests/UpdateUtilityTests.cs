/*
 * xUnit tests that drive frmUtility through ProgramRun against the loopback SFTP and FTP servers
 * of the UpdateServers assembly fixture. Most tests publish one update into the servers' folder
 * and start a fresh ProgramRun with its own install and data folders. They then click Replace
 * through ProgramRun and check the installed files, the Backup copy, the local database folder,
 * the log and the message box text. Publish deletes the subfolders of the shared server root, so
 * each test lays down its own update before clicking Replace.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace TWS_Update_Utility.Tests
{
  public class UpdateUtilityTests
  {
    // No restricted day: the window never holds.
    private const string Open = "<RestrictionParameters><StartTime>00:00</StartTime><EndTime>23:59</EndTime>"
      + "<monday/><tuesday/><wednesday/><thursday/><friday/></RestrictionParameters>";
    /// <summary>
    /// One instance serves every test in the assembly, injected by xUnit through the constructor
    /// below.
    /// </summary>
    private readonly UpdateServers servers;

    public UpdateUtilityTests(UpdateServers servers) => this.servers = servers;

    [Fact]
    public void StartFillsTheFieldsFromLoginParameters()
    {
      using (var run = new ProgramRun())
      {
        // Fields and Settings list the same four values in the same order (user id, server,
        // password, port), so the arrays compare position by position.
        Assert.Equal(Settings("LoginParameters.xml"), Fields(run));
        Assert.True(run.Find<RadioButton>("rdoTws").Checked);
      }
    }

    [Fact]
    public void ApplicationTypeReloadsTheFieldsFromItsSettings()
    {
      using (var run = new ProgramRun())
      {
        // Typed text is set before switching, so the equality below proves that switching
        // overwrites it from the other settings file instead of keeping it.
        run.Find<TextBox>("txtUserId").Text = "typed";
        run.Choose("rdoIpo");
        Assert.Equal(Settings("LoginParametersIPO.xml"), Fields(run));
        run.Find<TextBox>("txtServer").Text = "typed";
        run.Choose("rdoTws");
        Assert.Equal(Settings("LoginParameters.xml"), Fields(run));
      }
    }

    [Fact]
    public void PortIsEnabledForSftpOnly()
    {
      using (var run = new ProgramRun())
      {
        // Port starts enabled, so SFTP is the initial method; for FTP the port travels in the
        // Server text instead, as ProgramRun.Connect writes "localhost:" plus the port.
        Assert.True(run.Find<TextBox>("txtPort").Enabled);
        run.Choose("rbFTP");
        Assert.False(run.Find<TextBox>("txtPort").Enabled);
        run.Choose("rbSFTP");
        Assert.True(run.Find<TextBox>("txtPort").Enabled);
      }
    }

    [Fact]
    public void MovingTheMouseOverTheStatusLineClearsIt()
    {
      using (var run = new ProgramRun())
      {
        Label status = run.Find<Label>("lblStatus");
        status.Text = "Operation completed successfully";
        // This moves the real screen cursor to the label's centre; Pump then lets the resulting
        // mouse event reach the form before the check.
        Cursor.Position = status.PointToScreen(new System.Drawing.Point(status.Width / 2, status.Height / 2));
        run.Pump();
        Assert.Equal(string.Empty, status.Text);
      }
    }

    [Theory]
    [InlineData("rbSFTP")]
    [InlineData("rbFTP")]
    public void ReplaceBacksUpAndReplacesTheListedFilesAndDeletesTheDatabase(string method)
    {
      // Each Filename.txt line is name|subfolder|flag: an empty subfolder puts Main.dll in the
      // install root, and "\Reports" puts Report.rpt under Install/Reports, as checked below.
      servers.Publish("tws", "Restrict.xml", Open, "Filename.txt", "Main.dll||false\nReport.rpt|\\Reports|false\n",
        "Main.dll", "main version 2", "Report.rpt", "report version 2");
      using (var run = new ProgramRun())
      {
        File.WriteAllText(Path.Combine(run.Install, "Main.dll"), "main version 1");
        string database = Directory.CreateDirectory(Path.Combine(run.Data, "TWS_LDB_V14")).FullName;
        File.WriteAllText(Path.Combine(database, "local.ldb"), "cached");
        run.Connect(method, servers);

        // Null means Replace showed no message box.
        Assert.Null(run.Replace());
        Assert.Equal("main version 2", File.ReadAllText(Path.Combine(run.Install, "Main.dll")));
        Assert.Equal("report version 2", File.ReadAllText(Path.Combine(run.Install, "Reports", "Report.rpt")));
        // The Backup folder beside the exe holds the installed copy as it was before the update.
        Assert.Equal("main version 1", File.ReadAllText(ProgramRun.At("Backup/Main.dll")));
        // The TWS database folder lives under the XDG_DATA_HOME folder that ProgramRun points at
        // Data.
        Assert.False(Directory.Exists(database));
        Assert.True(run.Find<Button>("btnReplace").Enabled);
        string log = run.Log;
        foreach (string step in new[] { "registryinstallpath", "File downloaded successfully", "Files replaced successfully", "LDB deleted successfully" })
          Assert.Contains(step, log);

        // A later, smaller update: its shorter file list and component come down whole.
        servers.Publish("tws", "Restrict.xml", Open, "Filename.txt", "Main.dll||false\n", "Main.dll", "main v3");
        Assert.Null(run.Replace());
        Assert.Equal("main v3", File.ReadAllText(Path.Combine(run.Install, "Main.dll")));
        // The second Replace in the same run backs up version 2, so Backup ends up holding the
        // copy that this replace overwrote.
        Assert.Equal("main version 2", File.ReadAllText(ProgramRun.At("Backup/Main.dll")));
      }
    }

    [Fact]
    public void FilenameLinesChooseTheCustomOrTheInstallFolder()
    {
      string custom = Path.Combine(servers.Root, "custom");
      // The lines "true|path" and "false|" switch the target folder for the lines after them.
      // Custom.dll lands under custom/Lib and Plain.dll under the install folder's Lib.
      servers.Publish("tws", "Restrict.xml", Open,
        "Filename.txt", "true|" + custom + "\nCustom.dll|\\Lib|true\nfalse|\nPlain.dll|\\Lib|false\n",
        "Custom.dll", "custom", "Plain.dll", "plain");
      using (var run = new ProgramRun())
      {
        run.Connect("rbSFTP", servers);
        Assert.Null(run.Replace());
        Assert.Equal("custom", File.ReadAllText(Path.Combine(custom, "Lib", "Custom.dll")));
        Assert.Equal("plain", File.ReadAllText(Path.Combine(run.Install, "Lib", "Plain.dll")));
        Assert.False(File.Exists(Path.Combine(run.Install, "Lib", "Custom.dll")));
        Assert.False(File.Exists(Path.Combine(custom, "Lib", "Plain.dll")));
      }
    }

    [Fact]
    public void IpoReplaceUsesTheIpoFilesAndDatabase()
    {
      servers.Publish("ipo", "RestrictIPO.xml", Open, "FilenameIPO.txt", "Ipo.dll||false\n", "Ipo.dll", "ipo version 2");
      using (var run = new ProgramRun())
      {
        // Both databases exist so that the checks can show only the IPO one is deleted.
        string ipoDatabase = Directory.CreateDirectory(Path.Combine(run.Data, "IPO_LDB_V13")).FullName;
        string twsDatabase = Directory.CreateDirectory(Path.Combine(run.Data, "TWS_LDB_V14")).FullName;
        // IPO is chosen before Connect because switching reloads all four fields, which would
        // overwrite the port Connect types.
        run.Choose("rdoIpo");
        run.Connect("rbSFTP", servers);
        Assert.Null(run.Replace());
        Assert.Equal("ipo version 2", File.ReadAllText(Path.Combine(run.Install, "Ipo.dll")));
        Assert.False(Directory.Exists(ipoDatabase));
        Assert.True(Directory.Exists(twsDatabase));
      }
    }

    [Fact]
    public void RestrictedWindowRefusesAndReplacesNothing()
    {
      // Naming today's weekday in a day element marks today as restricted, so the window holds
      // now.
      string today = DateTime.Now.DayOfWeek.ToString();
      servers.Publish("tws", "Restrict.xml", Open.Replace("<monday/>", "<monday>" + today + "</monday>"),
        "Filename.txt", "Main.dll||false\n", "Main.dll", "main version 2");
      using (var run = new ProgramRun())
      {
        string database = Directory.CreateDirectory(Path.Combine(run.Data, "TWS_LDB_V14")).FullName;
        run.Connect("rbSFTP", servers);
        Assert.Equal("FTP not allowed at current time", run.Replace());
        Assert.False(File.Exists(Path.Combine(run.Install, "Main.dll")));
        Assert.True(Directory.Exists(database));
      }
    }

    [Fact]
    public void FailedDownloadSaysSoAndReplacesNothing()
    {
      // Gone.dll is listed but not published, so its download fails after Main.dll's succeeds.
      servers.Publish("tws", "Restrict.xml", Open, "Filename.txt", "Main.dll||false\nGone.dll||false\n", "Main.dll", "main version 2");
      using (var run = new ProgramRun())
      {
        // The Password stored for the plain password "WrongPw1": the servers refuse it.
        run.Find<TextBox>("txtPassword").Text = "30316236656135613937643134613836";
        run.Connect("rbFTP", servers);
        // With the login refused, the first file fetched, Restrict.xml, already fails.
        Assert.Equal("Download for Restrict.xml failed", run.Replace());
        Assert.True(run.Find<Button>("btnReplace").Enabled);
        Assert.Contains("Download for Restrict.xml failed", run.Log);
      }
      using (var run = new ProgramRun())
      {
        File.WriteAllText(Path.Combine(run.Install, "Main.dll"), "main version 1");
        run.Connect("rbSFTP", servers);
        Assert.Equal("Download for Gone.dll failed", run.Replace());
        // Main.dll keeps version 1: a failed download stops the run before any file is replaced.
        Assert.Equal("main version 1", File.ReadAllText(Path.Combine(run.Install, "Main.dll")));
        Assert.True(run.Find<Button>("btnReplace").Enabled);
        Assert.Contains("Download for Gone.dll failed", run.Log);
      }
    }

    [Fact]
    public void InstallFolderComesFromTheFolderDialogWhenTheRegistryHasNone()
    {
      servers.Publish("tws", "Restrict.xml", Open, "Filename.txt", "Main.dll||false\n", "Main.dll", "main version 2");
      // With no InstallLocation in the registry, Replace opens the folder dialog, which ProgramRun
      // answers by walking its tree to DialogFolder.
      using (var run = new ProgramRun(installFolderInRegistry: false))
      {
        run.DialogFolder = run.Install;
        run.Connect("rbSFTP", servers);
        Assert.Null(run.Replace());
        Assert.Equal("main version 2", File.ReadAllText(Path.Combine(run.Install, "Main.dll")));
        Assert.Contains("User Selected Path", run.Log);
      }
    }

    private static string[] Fields(ProgramRun run) =>
      new[] { "txtUserId", "txtServer", "txtPassword", "txtPort" }.Select(name => run.Find<TextBox>(name).Text).ToArray();

    /// <summary>
    /// This reads the settings file beside the exe and returns User_Id, Server, Password and Port
    /// in the order Fields uses.
    /// </summary>
    private static string[] Settings(string file)
    {
      var settings = new XmlDocument();
      settings.Load(ProgramRun.At(file));
      return new[] { "User_Id", "Server", "Password", "Port" }.Select(name => settings.DocumentElement[name].InnerText).ToArray();
    }
  }
}
