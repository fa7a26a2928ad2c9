/*
 * Updates locally installed application files from a remote server over FTP or SFTP, then clears a
 * per-user data directory. btnReplace_Click runs the steps in a fixed order: download a
 * restriction XML and check its weekday time window, download a manifest text file, resolve the
 * install folder, download every file the manifest lists into "Downloaded Components", back up and
 * overwrite the installed copies, then delete LDBDirectory. The steps pass state to each other
 * through fields: ftp credentials are copied from the text boxes by the first download step,
 * installationPath is resolved before ReplaceFiles uses it, and the file names are static fields
 * that the app-type radio buttons rewrite. The password box holds hex text that goes through a
 * native decryption library before any connection. Progress goes to lblStatus and to log.txt
 * beside the executable.
 */
using Microsoft.Win32;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TWS_Update_Utility
{
  /// <summary>
  /// Runs every step on the UI thread. Each step that fails re-enables btnReplace and frpAppType
  /// itself, because btnReplace_Click disables them before starting and only re-enables them on
  /// some paths.
  /// </summary>
  public class frmUtility : Form
  {
    /// <summary>
    /// Declared length of each key array in DESSTRUCT; it is used in MarshalAs, so it has to be a
    /// compile-time constant.
    /// </summary>
    public const int DES_KEY_LEN = 8;
    /// <summary>
    /// Declared length of PlainText and CipherText in DESSTRUCT; DecryptPassword pads the text to
    /// this length before the native call.
    /// </summary>
    public const int DES_TEXT_LEN = 16;
    /// <summary>
    /// Name of the native library that both DllImport declarations load.
    /// </summary>
    public const string gstrCryptoMatrix = "CryptoMatrix.dll";
    /// <summary>
    /// Copied into DES.Key1 before DES3_Decrypt; its 8 characters match DES_KEY_LEN.
    /// </summary>
    public const string gstrKey1 = "XXXXXXXX";
    public const short gshtDES_TEXT_LEN = 16;
    /// <summary>
    /// Passed to the native f call as its Direction argument.
    /// </summary>
    public const short gshtDIR_REV_OBFUSCATE = 1;
    /// <summary>
    /// Stays 0 when txtPort is blank; SftpSocketConnect then uses the SftpClient constructor
    /// without a port.
    /// </summary>
    private int ftpPort;
    /// <summary>
    /// Created lazily by ConnectToServer and reused until DisconnectFromServer disposes it and sets
    /// it to null, so its credentials are fixed at the first FTP call in each batch.
    /// </summary>
    private WebClient webclient = null;
    /// <summary>
    /// Static, so one SFTP session is shared and stays connected across the restriction, manifest
    /// and component downloads until DisconnectFromServer runs.
    /// </summary>
    private static SftpClient mobjSftpClient = null;
    /// <summary>
    /// ftpUserId, ftpPassword and ftpServer are refreshed from the UI by DownloadRestrictFile and
    /// DownloadFTPFiles; DownloadFilenameFile relies on the values left by the first of these.
    /// </summary>
    private string ftpUserId = string.Empty;
    private string ftpPassword = string.Empty;
    private string ftpServer = string.Empty;
    /// <summary>
    /// The next seven fields are filled by ReadConfigSetting from the login XML. LDBpath and
    /// version_no are concatenated under LocalApplicationData to form LDBDirectory.
    /// </summary>
    private string User_Id = string.Empty;
    private string Password = string.Empty;
    private string Server = string.Empty;
    private string Port = string.Empty;
    private string LDBpath = string.Empty;
    private string version_no = string.Empty;
    private string RemotePath = string.Empty;
    private string LDBDirectory = string.Empty;
    private string installationPath = string.Empty;
    /// <summary>
    /// Registry.GetValue returns null when the key itself is absent, and the empty default when
    /// only the value name is missing. The rdo handlers replace this per app type.
    /// </summary>
    private object registryinstallpath = Registry.GetValue("HKEY_CURRENT_USER\\Software\\OBDAVIO BaNCS Securities Trading V14", "InstallLocation", string.Empty);
    /// <summary>
    /// SetInstallPath checks the first default path, then the second, before it tries the registry
    /// value.
    /// </summary>
    private string FirstDefaultLocalinstallpath = "C:\\Program Files (x86)\\Sellanex Consultancy Services\\OBDAVIO BaNCS Securities Trading";
    private string SecondDefaultLocalInstallpath = "C:\\Program Files (x86)\\Sellanex Consultancy Services\\OBDAVIO BaNCS Securities Trading";
    private FolderBrowserDialog fbd = new FolderBrowserDialog();
    /// <summary>
    /// The file names are static so the rdo handlers can switch them. The derived instance paths
    /// below must be rebuilt whenever a name changes, which both handlers do.
    /// </summary>
    private static string Xmlfilename = "LoginParameters.xml";
    private static string RestrictXmlfilename = "Restrict.xml";
    /// <summary>
    /// Passed by ref to DownloadFile as the local folder for the restriction XML and the manifest.
    /// </summary>
    private static string AppStartupPath = Application.StartupPath.Trim();
    private string XmlPathWithName = (Application.StartupPath + "\\" + frmUtility.Xmlfilename).Trim();
    private static string filename = "Filename.txt";
    private string FileNameTXTPath = (Application.StartupPath + "\\" + frmUtility.filename).Trim();
    /// <summary>
    /// Positional: index 0 is the start time, index 1 the end time, and the rest are weekday names.
    /// Duplicates are skipped on insert, so the indexes hold only when the values differ.
    /// </summary>
    private List<string> RestrictList = new List<string>();
    /// <summary>
    /// Target folder for component downloads and source folder for ReplaceFiles; DownloadFTPFiles
    /// creates it if it is missing.
    /// </summary>
    private string ComponentsPath = frmUtility.AppStartupPath + "\\Downloaded Components";
    /// <summary>
    /// Incremented by TotalNumberOfFiles and never reset, so it keeps accumulating across runs.
    /// </summary>
    private float NumOfLines;
    private float NumOfFilesCounter;
    /// <summary>
    /// Return values of DownloadFTPFiles and ReplaceFiles; each method clears its flag at the
    /// start.
    /// </summary>
    private bool isFileDownloaded;
    private bool isFileReplaced;
    private IContainer components;
    private Label lblIP;
    private Label lblPort;
    private Label lblPassword;
    private TextBox txtPassword;
    private TextBox txtPort;
    private TextBox txtServer;
    private Button btnReplace;
    private RadioButton rbtnLocal;
    private RadioButton rbtnServer;
    private Label lblUserId;
    private TextBox txtUserId;
    private Button btnDltLdb;
    private Button btnGetFiles;
    private ProgressBar prbProgress;
    private Label lblStatus;
    private RadioButton rbFTP;
    private RadioButton rbSFTP;
    private GroupBox gbDownloadMethod;
    private BackgroundWorker backgroundWorker1;
    private GroupBox frpAppType;
    private RadioButton rdoIpo;
    private RadioButton rdoTws;

    /// <summary>
    /// ReplaceFiles raises this with BeginInvoke. Subscribe must have attached writeFileName first,
    /// otherwise the event is null and the call throws into ReplaceFiles' catch.
    /// </summary>
    private event frmUtility.SetTextCallBack writeFileNameEvent;

    private event frmUtility.EnableDisableButton EnableDisableButtonEvent;

    private event frmUtility.EnableDisableProgressBar EnableDisableProgressBarEvent;

    public frmUtility() => this.InitializeComponent();

    /// <summary>
    /// Passing ref cipherBytes[0] hands the native code a pointer to the first byte of the buffer.
    /// DecryptPassword reads the DES fields afterwards.
    /// </summary>
    [DllImport(frmUtility.gstrCryptoMatrix, EntryPoint = "f")]
    public static extern int f(ref frmUtility.DESSTRUCT DES, ref byte pString, int Direction);

    /// <summary>
    /// Works on DES in place; DecryptPassword sets Key1 and PlainText beforehand and reads
    /// PlainText back afterwards.
    /// </summary>
    [DllImport(frmUtility.gstrCryptoMatrix, EntryPoint = "DES3_Decrypt")]
    public static extern int DES3_Decrypt(ref frmUtility.DESSTRUCT DES);

    /// <summary>
    /// Reads manifest lines of the form "name|subFolder|useCustomFolder". A line whose name is
    /// "true" sets the custom folder from its second field; a line whose name is "false" restores
    /// the default install path. Any other line backs up the installed file under Backup and copies
    /// the downloaded one over it. Example: installationPath "C:\App" and line "a.dll|\bin|false"
    /// copy Downloaded Components\a.dll to C:\App\bin\a.dll, after saving the old copy to
    /// &lt;startup&gt;\Backup\bin\a.dll.
    /// </summary>
    private bool ReplaceFiles()
    {
      string fileName = string.Empty;
      string destinationFolder = string.Empty;
      string destinationFile = string.Empty;
      string downloadedFile = string.Empty;
      string subFolder = string.Empty;
      // Captured once because installationPath is overwritten per line when a custom folder is
      // chosen.
      string defaultInstallPath = this.installationPath;
      string customFolder = string.Empty;
      // Persists across lines, so a line without a third field reuses the previous line's choice.
      string useCustomFolder = "true";
      FileStream fileStream = null;
      StreamReader streamReader = null;
      string backupPath = frmUtility.AppStartupPath + "\\Backup";
      this.lblStatus.Text = "Replacing Files...";
      try
      {
        if (this.isFileReplaced)
          this.isFileReplaced = false;
        if (!Directory.Exists(backupPath))
          Directory.CreateDirectory(backupPath);
        // FileMode.Open throws if the manifest was not downloaded; the catch reports the failure
        // and returns false.
        fileStream = new FileStream(this.FileNameTXTPath, FileMode.Open);
        streamReader = new StreamReader(fileStream);
        while (!streamReader.EndOfStream)
        {
          this.lblStatus.Text = "Replacing Files...";
          string[] fields = streamReader.ReadLine().Split('|');
          if (fields.Length != 0)
          {
            fileName = fields[0].Trim();
          }
          else
          {
            this.lblStatus.Text = "FileName incorrect.";
            continue;
          }
          // A line with fewer than two fields is skipped, because the subfolder field decides the
          // destination.
          if (fields.Length > 1)
          {
            subFolder = fields[1].Trim();
            if (string.IsNullOrEmpty(subFolder))
              this.LogInformation(fileName, "Copying to default path: " + this.installationPath);
            else
              this.LogInformation(fileName, "Copying to specified path: " + subFolder);
          }
          else
          {
            this.lblStatus.Text = "FilePath incorrect.";
            continue;
          }
          if (fields.Length > 2)
          {
            useCustomFolder = fields[2].Trim();
            this.LogInformation(fileName, "Value of using InstallPath: " + useCustomFolder);
          }
          // Control lines are recognised by their first field, not their third. They only update
          // folder state and copy nothing.
          if ("true".Equals(fileName.Trim().ToLower()))
          {
            customFolder = subFolder;
            if (!Directory.Exists(customFolder))
              Directory.CreateDirectory(customFolder);
          }
          else if ("false".Equals(fileName.Trim().ToLower()))
          {
            this.installationPath = defaultInstallPath;
          }
          else
          {
            if ("false".Equals(useCustomFolder.Trim().ToLower()))
              this.installationPath = defaultInstallPath;
            else if ("true".Equals(useCustomFolder.Trim().ToLower()))
              this.installationPath = customFolder;
            // The path is built by plain concatenation, so subFolder needs a leading separator:
            // "C:\App" + "\bin" gives "C:\App\bin", while "bin" would give "C:\Appbin".
            destinationFolder = this.installationPath;
            // Reset on each line; otherwise the subfolders of earlier lines would keep stacking
            // onto the backup path.
            backupPath = frmUtility.AppStartupPath + "\\Backup";
            if (!string.IsNullOrEmpty(subFolder))
            {
              destinationFolder += subFolder;
              backupPath += subFolder;
            }
            if (!Directory.Exists(destinationFolder))
              Directory.CreateDirectory(destinationFolder);
            if (!Directory.Exists(backupPath))
              Directory.CreateDirectory(backupPath);
            destinationFile = Path.Combine(destinationFolder, fileName);
            string backupFile = Path.Combine(backupPath, fileName);
            // Overwrites any earlier backup, so only the copy made before the latest run is kept.
            if (File.Exists(destinationFile))
              File.Copy(destinationFile, backupFile, true);
            downloadedFile = Path.Combine(this.ComponentsPath, fileName);
            // If a listed file was not downloaded, it is skipped without an error.
            if (File.Exists(downloadedFile))
              File.Copy(downloadedFile, destinationFile, true);
          }
        }
        streamReader.Close();
        fileStream.Close();
        this.writeFileNameEvent.BeginInvoke("Files Replaced", null, null);
        this.isFileReplaced = true;
        // When LDBDirectory exists, DeleteLDB re-enables the controls after deleting it; here they
        // are re-enabled only when no deletion will follow.
        if (!Directory.Exists(this.LDBDirectory))
        {
          this.btnReplace.Enabled = true;
          this.frpAppType.Enabled = true;
        }
        this.LogInformation("ReplaceFiles()", "Files replaced successfully");
        return this.isFileReplaced;
      }
      catch (Exception ex)
      {
        this.lblStatus.Text = "Couldn't replace files.";
        this.LogInformation("Exception Occured", ex.ToString());
        this.btnReplace.Enabled = true;
        this.frpAppType.Enabled = true;
        return this.isFileReplaced;
      }
      finally
      {
        // Reached on both success and failure. Closing the reader and stream a second time after
        // the explicit Close calls has no effect.
        streamReader?.Close();
        fileStream?.Close();
      }
    }

    /// <summary>
    /// Returns true, which blocks the update, when today's name is in RestrictList and the current
    /// time lies strictly between the start and end times. Example: "10:00", "15:00", "Monday" and
    /// a current time of Monday 12:30 block. Start must be earlier than end within the same day, or
    /// no time can match.
    /// </summary>
    private bool isRestricted()
    {
      DateTime now = DateTime.Now;
      // DayOfWeek.ToString gives capitalised English names such as "Monday", and List.Contains is
      // case-sensitive, so the XML day values must use that exact spelling.
      string dayOfWeek = now.DayOfWeek.ToString();
      // Formatting to "HH:mm" and parsing back drops seconds: 10:00:45 becomes 10:00, which is not
      // after a 10:00 start.
      DateTime currentTime = DateTime.Parse(DateTime.Now.ToString("HH:mm"));
      bool flag = false;
      try
      {
        this.ReadRestrictConfigSetting(frmUtility.AppStartupPath + "\\" + frmUtility.RestrictXmlfilename);
        DateTime startTime = DateTime.Parse(this.RestrictList[0]);
        DateTime endTime = DateTime.Parse(this.RestrictList[1]);
        if (this.RestrictList.Contains(dayOfWeek))
        {
          if (currentTime.TimeOfDay > startTime.TimeOfDay && currentTime.TimeOfDay < endTime.TimeOfDay)
          {
            MessageBox.Show("FTP not allowed at current time", "Error");
            flag = true;
          }
          return flag;
        }
        return flag;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
        flag = true;
        return flag;
      }
    }

    /// <summary>
    /// Clears RestrictList before reading, so a second run does not append to the first run's
    /// values. The XPath matches only a root element named RestrictionParameters. Only five weekday
    /// elements are read, so Saturday and Sunday can never be restricted. If an element is missing,
    /// the list is left partly filled and the error is logged.
    /// </summary>
    private void ReadRestrictConfigSetting(string restrictXmlfilename)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(restrictXmlfilename);
        this.RestrictList.Clear();
        foreach (XmlNode node in doc.DocumentElement.SelectNodes("/RestrictionParameters"))
        {
          string startTime = node.SelectSingleNode("StartTime").InnerText;
          if (!this.RestrictList.Contains(startTime))
            this.RestrictList.Add(startTime);
          string endTime = node.SelectSingleNode("EndTime").InnerText;
          if (!this.RestrictList.Contains(endTime))
            this.RestrictList.Add(endTime);
          string monday = node.SelectSingleNode("monday").InnerText;
          if (!this.RestrictList.Contains(monday))
            this.RestrictList.Add(monday);
          string tuesday = node.SelectSingleNode("tuesday").InnerText;
          if (!this.RestrictList.Contains(tuesday))
            this.RestrictList.Add(tuesday);
          string wednesday = node.SelectSingleNode("wednesday").InnerText;
          if (!this.RestrictList.Contains(wednesday))
            this.RestrictList.Add(wednesday);
          string thursday = node.SelectSingleNode("thursday").InnerText;
          if (!this.RestrictList.Contains(thursday))
            this.RestrictList.Add(thursday);
          string friday = node.SelectSingleNode("friday").InnerText;
          if (!this.RestrictList.Contains(friday))
            this.RestrictList.Add(friday);
        }
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
      }
    }

    /// <summary>
    /// The first step of a run: it copies the connection settings from the UI and downloads the
    /// restriction XML into the startup folder. A non-numeric port makes Convert.ToInt32 throw, and
    /// the catch returns false.
    /// </summary>
    private bool DownloadRestrictFile()
    {
      string message = string.Empty;
      string caption = string.Empty;
      this.ftpUserId = this.txtUserId.Text;
      // Hex text is decoded to bytes, turned into a string with Encoding.Default, and then
      // decrypted natively. This line is outside the try, so an exception here reaches
      // btnReplace_Click's catch.
      this.ftpPassword = this.DecryptPassword(Encoding.Default.GetString(this.HexToBin(this.txtPassword.Text)));
      this.ftpServer = this.txtServer.Text;
      bool flag = true;
      try
      {
        if (!string.IsNullOrEmpty(this.txtPort.Text.Trim()))
          this.ftpPort = Convert.ToInt32(this.txtPort.Text.Trim());
        if (!this.DownloadFile(frmUtility.RestrictXmlfilename, ref frmUtility.AppStartupPath))
        {
          message = "Download for " + frmUtility.RestrictXmlfilename + " failed";
          caption = "Error";
          this.LogInformation(frmUtility.RestrictXmlfilename, message);
          MessageBox.Show(message, caption);
          flag = false;
          this.btnReplace.Enabled = true;
          this.frpAppType.Enabled = true;
        }
        return flag;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
        flag = false;
        return flag;
      }
    }

    /// <summary>
    /// Downloads every non-control manifest entry into ComponentsPath and stops at the first
    /// failure. The connection left open by the earlier restriction and manifest downloads is
    /// reused here, and the finally block closes it with DisconnectFromServer.
    /// </summary>
    private bool DownloadFTPFiles()
    {
      this.isFileDownloaded = false;
      this.ftpUserId = this.txtUserId.Text;
      this.ftpPassword = this.DecryptPassword(Encoding.Default.GetString(this.HexToBin(this.txtPassword.Text)));
      this.ftpServer = this.txtServer.Text;
      string fileName = string.Empty;
      string message = string.Empty;
      string caption = string.Empty;
      FileStream fileStream = null;
      StreamReader streamReader = null;
      this.lblStatus.Text = "Downloading files...";
      try
      {
        try
        {
          if (!string.IsNullOrEmpty(this.txtPort.Text.Trim()))
            this.ftpPort = Convert.ToInt32(this.txtPort.Text.Trim());
          if (!Directory.Exists(this.ComponentsPath))
            Directory.CreateDirectory(this.ComponentsPath);
        }
        catch (Exception ex)
        {
          this.LogInformation("Exception Occured", ex.ToString());
        }
        // The manifest is read twice: first to count its lines, then, after seeking back to the
        // start, to download each file.
        fileStream = new FileStream(this.FileNameTXTPath, FileMode.Open);
        streamReader = new StreamReader(fileStream);
        this.TotalNumberOfFiles(streamReader);
        streamReader.BaseStream.Seek(0L, SeekOrigin.Begin);
        // A new reader is needed because the first one has already buffered data past the seek
        // point. The old reader is not closed, since closing it would also close fileStream.
        streamReader = new StreamReader(fileStream);
        while (!streamReader.EndOfStream)
        {
          string[] fields = streamReader.ReadLine().Split('|');
          if (fields.Length != 0)
          {
            fileName = fields[0].Trim();
          }
          else
          {
            this.lblStatus.Text = "FileName incorrect.";
            continue;
          }
          // "true" and "false" lines only carry folder settings for ReplaceFiles and name no
          // remote file.
          if (!"true".Equals(fileName.Trim().ToLower()) && !"false".Equals(fileName.Trim().ToLower()))
          {
            if (this.DownloadFile(fileName, ref this.ComponentsPath))
            {
              message = "File downloaded successfully";
              this.LogInformation(fileName, message);
            }
            else
            {
              message = "Download for " + fileName + " failed";
              caption = "Error";
              this.LogInformation(fileName, message);
              MessageBox.Show(message, caption);
              this.isFileDownloaded = false;
              // On an early return the finally block closes the reader and stream again and also
              // disconnects.
              streamReader.Close();
              fileStream.Close();
              this.btnReplace.Enabled = true;
              this.frpAppType.Enabled = true;
              return this.isFileDownloaded;
            }
          }
        }
        streamReader.Close();
        fileStream.Close();
        this.isFileDownloaded = true;
        this.lblStatus.Text = "Download operation completed";
        this.prbProgress.Visible = false;
        return this.isFileDownloaded;
      }
      catch (Exception ex)
      {
        this.lblStatus.Text = "Couldn't do ftp/sftp. Check logs.";
        this.LogInformation("Exception Occured", ex.ToString());
        this.btnReplace.Enabled = true;
        this.frpAppType.Enabled = true;
        return this.isFileDownloaded;
      }
      finally
      {
        streamReader?.Close();
        fileStream?.Close();
        this.DisconnectFromServer();
      }
    }

    /// <summary>
    /// Chooses installationPath in this order: first default path, second default path, registry
    /// value, then a folder dialog. It returns false only when the dialog is cancelled or an
    /// exception occurs.
    /// </summary>
    private bool SetInstallPath()
    {
      bool flag = false;
      try
      {
        if (Directory.Exists(this.FirstDefaultLocalinstallpath))
        {
          this.installationPath = this.FirstDefaultLocalinstallpath;
          this.LogInformation("FirstDefaultLocalinstallpath", this.installationPath);
          flag = true;
        }
        else if (Directory.Exists(this.SecondDefaultLocalInstallpath))
        {
          this.installationPath = this.SecondDefaultLocalInstallpath;
          this.LogInformation("SecondDefaultLocalinstallpath", this.installationPath);
          flag = true;
        }
        else if (!string.IsNullOrEmpty(this.registryinstallpath.ToString()))
        {
          this.installationPath = this.registryinstallpath.ToString();
          this.LogInformation("registryinstallpath", this.installationPath);
          flag = true;
        }
        else
        {
          this.fbd.Description = "Please select the TWS application installation folder";
          if (this.fbd.ShowDialog() == DialogResult.OK)
          {
            this.installationPath = this.fbd.SelectedPath;
            this.LogInformation("User Selected Path", this.installationPath);
            flag = true;
          }
        }
        return flag;
      }
      catch (Exception ex)
      {
        this.lblStatus.Text = "Couldn't set installation path.";
        this.LogInformation("Exception Occured", ex.ToString());
        this.btnReplace.Enabled = true;
        this.frpAppType.Enabled = true;
        return flag;
      }
    }

    /// <summary>
    /// Deletes LDBDirectory recursively. If the directory is absent, the method returns without
    /// touching the controls, because ReplaceFiles already re-enabled them in that case.
    /// </summary>
    private void DeleteLDB()
    {
      try
      {
        if (!Directory.Exists(this.LDBDirectory))
          return;
        this.lblStatus.Text = "Deleting LDB...";
        Directory.Delete(this.LDBDirectory, true);
        this.lblStatus.Text = "LDB Deleted successfully";
        this.btnReplace.Enabled = true;
        this.frpAppType.Enabled = true;
        this.LogInformation("DeleteLDB()", "LDB deleted successfully");
      }
      catch (Exception ex)
      {
        this.lblStatus.Text = "Couldn't delete LDB";
        this.LogInformation("Exception Occured", ex.ToString());
        this.btnReplace.Enabled = true;
        this.frpAppType.Enabled = true;
      }
    }

    /// <summary>
    /// Locks the form so FTP transfers on this instance never overlap.
    /// </summary>
    private bool FtpFileDownload(
      string pstrServer,
      string ftpUserid,
      string ftpPassword,
      string pstrftpFile,
      string pstrLocalFile,
      string Filename)
    {
      lock (this)
      {
        bool flag = false;
        try
        {
          try
          {
            // Any existing local copy is removed first. A failed transfer therefore leaves no
            // older file behind for ReplaceFiles to install, since ReplaceFiles copies only files
            // that exist.
            if (File.Exists(pstrLocalFile))
              File.Delete(pstrLocalFile);
          }
          catch (Exception ex)
          {
            this.LogInformation("Exception Occured", ex.ToString());
          }
          string source = pstrftpFile;
          if (this.ConnectToServer(ftpUserid, ftpPassword))
          {
            this.lblStatus.Text = "Downloading " + Filename;
            this.webclient.DownloadFile(source, pstrLocalFile);
            this.lblStatus.Text = "Downloaded " + Filename;
            flag = true;
          }
          else
            this.lblStatus.Text = "Unable to connect to server";
        }
        catch (Exception ex)
        {
          this.LogInformation("Exception Occured", ex.ToString());
        }
        return flag;
      }
    }

    /// <summary>
    /// Opens no network connection. It creates the WebClient once with the given credentials and
    /// returns true while it exists. Setting Proxy to null skips the system proxy.
    /// </summary>
    private bool ConnectToServer(string ftpUserid, string ftpPassword)
    {
      bool flag = false;
      try
      {
        if (this.webclient == null)
        {
          this.webclient = new WebClient();
          this.webclient.Credentials = new NetworkCredential(ftpUserid, ftpPassword);
          this.webclient.Proxy = null;
          flag = true;
        }
        else if (this.webclient != null)
          flag = true;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured: ConnectToServer", ex.ToString());
      }
      return flag;
    }

    /// <summary>
    /// Builds a new SftpClient whenever there is none or the old one is disconnected, then
    /// connects. When Connect throws, the exception is logged and false is returned.
    /// </summary>
    private bool SftpSocketConnect(
      string ftpUserid,
      string ftpPassword,
      string ftpHost,
      int ftpPort)
    {
      bool flag = false;
      try
      {
        if (frmUtility.mobjSftpClient == null || !frmUtility.mobjSftpClient.IsConnected)
        {
          if (ftpPort != 0)
            frmUtility.mobjSftpClient = new SftpClient(ftpHost, ftpPort, ftpUserid, ftpPassword);
          else
            frmUtility.mobjSftpClient = new SftpClient(ftpHost, ftpUserid, ftpPassword);
          frmUtility.mobjSftpClient.Connect();
          flag = true;
        }
        else if (frmUtility.mobjSftpClient.IsConnected)
          flag = true;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured: SftpSocketConnect", ex.ToString());
      }
      return flag;
    }

    /// <summary>
    /// Picks what to close from rbFTP at call time. For FTP the WebClient is disposed and set to
    /// null. For SFTP the client is disconnected but kept, and SftpSocketConnect replaces it on the
    /// next use because IsConnected is then false. The return value is false on every path.
    /// </summary>
    private bool DisconnectFromServer()
    {
      bool flag = false;
      try
      {
        if (this.rbFTP.Checked)
        {
          if (this.webclient != null)
          {
            this.webclient.Dispose();
            this.webclient = null;
            flag = false;
          }
        }
        else if (frmUtility.mobjSftpClient != null && frmUtility.mobjSftpClient.IsConnected)
        {
          frmUtility.mobjSftpClient.Disconnect();
          flag = false;
        }
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured: ConnectToServer", ex.ToString());
      }
      return flag;
    }

    private bool DownloadFile(string pstrFileName, ref string pstrLocalFolder)
    {
      bool flag = false;
      try
      {
        if (this.rbFTP.Checked)
        {
          // The FTP URL does not include ftpPort, so the port box affects only SFTP.
          string pstrftpFile = "ftp://" + this.ftpServer + "//" + this.RemotePath.Trim();
          flag = this.FtpFileDownload(this.ftpServer, this.ftpUserId, this.ftpPassword, pstrftpFile + "\\" + pstrFileName, pstrLocalFolder + "\\" + pstrFileName, pstrFileName);
        }
        else
        {
          string serverFilePath = this.RemotePath.Trim();
          flag = this.SFTPFileDownload(this.ftpServer, this.ftpPort, this.ftpUserId, this.ftpPassword, serverFilePath + pstrFileName, pstrLocalFolder + "\\" + pstrFileName, pstrFileName);
        }
        return flag;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
        flag = false;
        return flag;
      }
    }

    /// <summary>
    /// Connects if the session is not already up, then streams the remote file into a new local
    /// file. File.Create truncates any existing file. The ".", ".." and empty checks leave the
    /// result false without transferring anything. If the connection attempt fails, DownloadFile
    /// throws and the catch returns false.
    /// </summary>
    private bool SFTPFileDownload(
      string ftpServer,
      int ftpPort,
      string ftpUserId,
      string ftpPassword,
      string serverFilePath,
      string pstrLocalFileName,
      string pstrFileName)
    {
      bool flag = false;
      Stream stream = null;
      try
      {
        if (frmUtility.mobjSftpClient != null && frmUtility.mobjSftpClient.IsConnected)
        {
          if (serverFilePath != "." && serverFilePath != ".." && !string.IsNullOrEmpty(serverFilePath))
          {
            stream = File.Create(pstrLocalFileName);
            frmUtility.mobjSftpClient.DownloadFile(serverFilePath, stream);
            stream.Close();
            flag = true;
          }
        }
        else
        {
          this.SftpSocketConnect(ftpUserId, ftpPassword, ftpServer, ftpPort);
          if (serverFilePath != "." && serverFilePath != ".." && !string.IsNullOrEmpty(serverFilePath))
          {
            stream = File.Create(pstrLocalFileName);
            frmUtility.mobjSftpClient.DownloadFile(serverFilePath, stream);
            stream.Close();
            flag = true;
          }
        }
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
        flag = false;
      }
      finally
      {
        stream?.Close();
      }
      return flag;
    }

    /// <summary>
    /// Returns null for blank input or when any step throws, including a Trim on null. The native f
    /// fills DES from the buffer. PlainText is then cut at its first NUL and padded to
    /// DES_TEXT_LEN, Key1 is set, and DES3_Decrypt rewrites PlainText, which is cleaned up again
    /// and trimmed.
    /// </summary>
    private string DecryptPassword(string lstrCipherText)
    {
      string lstrPlainText = null;
      frmUtility.DESSTRUCT DES;
      // The DES fields are assigned so the struct is definitely assigned before it is passed by
      // ref.
      DES.Key1 = null;
      DES.Key2 = null;
      DES.Key3 = null;
      DES.PlainText = null;
      DES.CipherText = null;
      byte[] cipherBytes = null;
      try
      {
        if (!string.IsNullOrEmpty(lstrCipherText.Trim()))
        {
          cipherBytes = Encoding.Default.GetBytes(lstrCipherText);
          frmUtility.f(ref DES, ref cipherBytes[0], frmUtility.gshtDIR_REV_OBFUSCATE);
          // Padding makes the array exactly the length declared in MarshalAs for the next native
          // call.
          DES.PlainText = this.getString(DES.PlainText).PadRight(frmUtility.DES_TEXT_LEN).ToCharArray();
          DES.Key1 = frmUtility.gstrKey1.ToCharArray();
          frmUtility.DES3_Decrypt(ref DES);
          lstrPlainText = this.getString(DES.PlainText).Trim();
        }
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
      }
      finally
      {
        cipherBytes = null;
      }
      return lstrPlainText;
    }

    /// <summary>
    /// Returns the text before the first NUL after trimming NULs and spaces from both ends.
    /// Example: {'a','b','\0','x',' '} trims to "ab\0x", splits to ["ab","x"], and returns "ab".
    /// </summary>
    private string getString(char[] pchrValue)
    {
      try
      {
        string[] strArray = new string(pchrValue).Trim(char.MinValue, ' ').Split(char.MinValue);
        return strArray.Length != 0 ? strArray[0] : string.Empty;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured in bwDownloader.", ex.ToString());
        return string.Empty;
      }
    }

    /// <summary>
    /// Converts each pair of hex digits to one byte: "4A3F" gives {0x4A, 0x3F}. An odd-length
    /// string makes the last Substring throw, and so does a non-hex digit; in both cases the method
    /// returns null.
    /// </summary>
    private byte[] HexToBin(string lstrStrg)
    {
      byte[] bytes = new byte[lstrStrg.Length / 2];
      int index = 0;
      try
      {
        for (int startIndex = 0; startIndex <= lstrStrg.Length - 1; startIndex += 2)
        {
          bytes[index] = Convert.ToByte(Convert.ToInt32(lstrStrg.Substring(startIndex, 2), 16));
          ++index;
        }
        return bytes;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
        return null;
      }
    }

    /// <summary>
    /// Only a root element named LoginParameters matches. Fields are assigned in order, so a
    /// missing element throws a NullReferenceException after the earlier fields are updated, and
    /// the later fields keep their previous values.
    /// </summary>
    private void ReadConfigSetting(string pstrApplicationPath)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(pstrApplicationPath);
        foreach (XmlNode node in doc.DocumentElement.SelectNodes("/LoginParameters"))
        {
          this.User_Id = node.SelectSingleNode("User_Id").InnerText;
          this.Password = node.SelectSingleNode("Password").InnerText;
          this.Server = node.SelectSingleNode("Server").InnerText;
          this.Port = node.SelectSingleNode("Port").InnerText;
          this.RemotePath = node.SelectSingleNode("remotePath").InnerText;
          this.LDBpath = node.SelectSingleNode("LDBpath").InnerText;
          this.version_no = node.SelectSingleNode("version_no").InnerText;
        }
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
      }
    }

    /// <summary>
    /// Appends one block per call to log.txt and creates the file if needed. File.AppendText is
    /// outside the try, so a failure to open the log propagates to the caller.
    /// </summary>
    private void LogInformation(string ftpfilename, string printmessage)
    {
      TextWriter textWriter = File.AppendText(frmUtility.AppStartupPath + "\\log.txt");
      try
      {
        textWriter.WriteLine("=============================================================================================================");
        textWriter.WriteLine("Request time: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
        textWriter.WriteLine("Filename: " + ftpfilename);
        textWriter.WriteLine("Message: " + printmessage);
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
      }
      finally
      {
        textWriter.Close();
      }
    }

    /// <summary>
    /// Relies on ftpServer, ftpUserId, ftpPassword and ftpPort set by DownloadRestrictFile, so it
    /// must run after that step.
    /// </summary>
    private bool DownloadFilenameFile()
    {
      string message = string.Empty;
      string caption = string.Empty;
      bool flag = true;
      try
      {
        if (!this.DownloadFile(frmUtility.filename, ref frmUtility.AppStartupPath))
        {
          message = "Download for " + frmUtility.filename + " failed";
          caption = "Error";
          this.LogInformation(frmUtility.filename, message);
          MessageBox.Show(message, caption);
          flag = false;
          this.btnReplace.Enabled = true;
          this.frpAppType.Enabled = true;
        }
        return flag;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
        flag = false;
        return flag;
      }
    }

    /// <summary>
    /// When called off the UI thread, Invoke reruns this method on the UI thread before it writes
    /// lblStatus.
    /// </summary>
    private void writeFileName(string text)
    {
      try
      {
        if (this.InvokeRequired)
          this.Invoke(new frmUtility.SetTextCallBack(this.writeFileName), text);
        else
          this.lblStatus.Text = text;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured in bwDownloader.", ex.ToString());
      }
    }

    /// <summary>
    /// Same UI-thread marshalling as writeFileName, applied to prbProgress visibility.
    /// </summary>
    private void metEnableDisableProgressBar(bool enableDisablePrb)
    {
      try
      {
        if (this.InvokeRequired)
          this.Invoke(new frmUtility.EnableDisableProgressBar(this.metEnableDisableProgressBar), enableDisablePrb);
        else
          this.prbProgress.Visible = enableDisablePrb;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured in bwDownloader.", ex.ToString());
      }
    }

    /// <summary>
    /// Same marshalling, applied only to btnReplace.Enabled.
    /// </summary>
    private void metEnableDisableButtonOnForm(bool enableDisable)
    {
      try
      {
        if (this.InvokeRequired)
          this.Invoke(new frmUtility.EnableDisableButton(this.metEnableDisableButtonOnForm), enableDisable);
        else
          this.btnReplace.Enabled = enableDisable;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured in bwDownloader.", ex.ToString());
      }
    }

    /// <summary>
    /// Reads the reader to its end, so the caller must seek and build a new reader before reading
    /// the lines again.
    /// </summary>
    private void TotalNumberOfFiles(StreamReader reader)
    {
      try
      {
        while (reader.ReadLine() != null)
          ++this.NumOfLines;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
      }
    }

    /// <summary>
    /// Called from the Load handler; the events stay null until it runs.
    /// </summary>
    private void Subscribe()
    {
      try
      {
        this.writeFileNameEvent += new frmUtility.SetTextCallBack(this.writeFileName);
        this.EnableDisableButtonEvent += new frmUtility.EnableDisableButton(this.metEnableDisableButtonOnForm);
        this.EnableDisableProgressBarEvent += new frmUtility.EnableDisableProgressBar(this.metEnableDisableProgressBar);
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
      }
    }

    /// <summary>
    /// Removal works with new delegate instances because delegates compare equal by target and
    /// method.
    /// </summary>
    private void UnSubscribe()
    {
      try
      {
        this.writeFileNameEvent -= new frmUtility.SetTextCallBack(this.writeFileName);
        this.EnableDisableButtonEvent -= new frmUtility.EnableDisableButton(this.metEnableDisableButtonOnForm);
        this.EnableDisableProgressBarEvent -= new frmUtility.EnableDisableProgressBar(this.metEnableDisableProgressBar);
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
      }
    }

    /// <summary>
    /// Setting rdoTws.Checked changes it from unchecked and fires rdoTws_CheckedChanged. That
    /// handler reloads the same config and sets LDBDirectory, so the IsNullOrEmpty check below
    /// normally finds it already filled.
    /// </summary>
    private void frmUtility_Load(object sender, EventArgs e)
    {
      this.ReadConfigSetting(this.XmlPathWithName);
      this.txtUserId.Text = this.User_Id;
      this.txtServer.Text = this.Server;
      this.txtPassword.Text = this.Password;
      this.txtPort.Text = this.Port;
      this.rbtnLocal.Visible = false;
      this.rbtnLocal.Enabled = false;
      this.rbtnServer.Visible = false;
      this.rbtnServer.Enabled = false;
      this.btnDltLdb.Visible = false;
      this.btnDltLdb.Enabled = false;
      this.btnGetFiles.Visible = false;
      this.btnGetFiles.Enabled = false;
      this.prbProgress.Visible = false;
      this.lblStatus.TextAlign = ContentAlignment.MiddleCenter;
      this.rdoTws.Checked = true;
      try
      {
        if (string.IsNullOrEmpty(this.LDBDirectory))
          this.LDBDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + this.LDBpath + this.version_no;
        this.Subscribe();
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
      }
    }

    /// <summary>
    /// Runs the update steps in sequence, and each || or ! short-circuits at the first step that
    /// fails. The UI is disabled for the run and is re-enabled either by the failing step or by the
    /// catch.
    /// </summary>
    private void btnReplace_Click(object sender, EventArgs e)
    {
      this.btnReplace.Enabled = false;
      this.lblStatus.Text = string.Empty;
      this.frpAppType.Enabled = false;
      try
      {
        if (!this.DownloadRestrictFile() || this.isRestricted())
          return;
        if (this.DownloadFilenameFile())
        {
          // The install path is resolved before ReplaceFiles uses installationPath, and downloads
          // must finish before anything is overwritten.
          if (!this.SetInstallPath() || !this.DownloadFTPFiles() || !this.ReplaceFiles())
            return;
          // The data directory is removed only after the files have been replaced successfully.
          this.DeleteLDB();
          this.lblStatus.Text = "Operation completed successfully";
        }
        else
        {
          this.frpAppType.Enabled = true;
          this.btnReplace.Enabled = true;
        }
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured", ex.ToString());
        this.btnReplace.Enabled = true;
        this.frpAppType.Enabled = true;
      }
    }

    private void frmUtility_FormClosing(object sender, FormClosingEventArgs e) => this.UnSubscribe();

    private void lblStatus_MouseMove(object sender, MouseEventArgs e) => this.lblStatus.Text = string.Empty;

    /// <summary>
    /// The port box is editable only for SFTP, because the FTP URL ignores the port.
    /// </summary>
    private void rbSFTP_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        this.txtPort.Enabled = this.rbSFTP.Checked;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured: rbSFTP_CheckedChanged", ex.ToString());
      }
    }

    /// <summary>
    /// Switching to IPO rewrites the registry lookup, default paths, static file names and derived
    /// paths, then reloads the config into the text boxes. The early return means only the handler
    /// of the button being checked does this work.
    /// </summary>
    private void rdoIpo_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        if (!this.rdoIpo.Checked)
          return;
        // Unchecking rdoTws fires its handler, which returns at once because it is not checked.
        this.rdoTws.Checked = false;
        this.registryinstallpath = Registry.GetValue("HKEY_CURRENT_USER\\Software\\OBDAVIO BaNCS IPOT V14", "InstallLocation", string.Empty);
        this.FirstDefaultLocalinstallpath = "C:\\Program Files\\OBDAVIO BaNCS IPO Trading V1.3\\OBDAVIO BaNCS IPO Trading-INDIA (IPOT Workstation)";
        this.SecondDefaultLocalInstallpath = "C:\\Program Files (x86)\\OBDAVIO BaNCS IPO Trading V1.3\\OBDAVIO BaNCS IPO Trading-INDIA (IPOT Workstation)";
        frmUtility.Xmlfilename = "LoginParametersIPO.xml";
        frmUtility.RestrictXmlfilename = "RestrictIPO.xml";
        this.XmlPathWithName = (Application.StartupPath + "\\" + frmUtility.Xmlfilename).Trim();
        frmUtility.filename = "FilenameIPO.txt";
        this.FileNameTXTPath = (Application.StartupPath + "\\" + frmUtility.filename).Trim();
        this.ReadConfigSetting(this.XmlPathWithName);
        this.txtUserId.Text = this.User_Id;
        this.txtServer.Text = this.Server;
        this.txtPassword.Text = this.Password;
        this.txtPort.Text = this.Port;
        this.LDBDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + this.LDBpath + this.version_no;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured: rdoTws_CheckedChanged", ex.ToString());
      }
    }

    /// <summary>
    /// Restores the rdoTws settings, which are the same as the field initialisers, and reloads that
    /// config.
    /// </summary>
    private void rdoTws_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        if (!this.rdoTws.Checked)
          return;
        this.rdoIpo.Checked = false;
        this.registryinstallpath = Registry.GetValue("HKEY_CURRENT_USER\\Software\\OBDAVIO BaNCS Securities Trading V14", "InstallLocation", string.Empty);
        this.FirstDefaultLocalinstallpath = "C:\\Program Files (x86)\\Sellanex Consultancy Services\\OBDAVIO BaNCS Securities Trading";
        this.SecondDefaultLocalInstallpath = "C:\\Program Files (x86)\\Sellanex Consultancy Services\\OBDAVIO BaNCS Securities Trading";
        frmUtility.Xmlfilename = "LoginParameters.xml";
        frmUtility.RestrictXmlfilename = "Restrict.xml";
        this.XmlPathWithName = (Application.StartupPath + "\\" + frmUtility.Xmlfilename).Trim();
        frmUtility.filename = "Filename.txt";
        this.FileNameTXTPath = (Application.StartupPath + "\\" + frmUtility.filename).Trim();
        this.ReadConfigSetting(this.XmlPathWithName);
        this.txtUserId.Text = this.User_Id;
        this.txtServer.Text = this.Server;
        this.txtPassword.Text = this.Password;
        this.txtPort.Text = this.Port;
        this.LDBDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + this.LDBpath + this.version_no;
      }
      catch (Exception ex)
      {
        this.LogInformation("Exception Occured: rdoTws_CheckedChanged", ex.ToString());
      }
    }

    /// <summary>
    /// Disposes the designer container along with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout and wires the Click, MouseMove, CheckedChanged, Load and FormClosing
    /// handlers. rbSFTP.Checked is set before its handler is attached, so rbSFTP_CheckedChanged
    /// does not run during setup.
    /// </summary>
    private void InitializeComponent()
    {
      this.lblIP = new Label();
      this.lblPort = new Label();
      this.lblPassword = new Label();
      this.txtPassword = new TextBox();
      this.txtPort = new TextBox();
      this.txtServer = new TextBox();
      this.btnReplace = new Button();
      this.rbtnLocal = new RadioButton();
      this.rbtnServer = new RadioButton();
      this.lblUserId = new Label();
      this.txtUserId = new TextBox();
      this.btnDltLdb = new Button();
      this.btnGetFiles = new Button();
      this.prbProgress = new ProgressBar();
      this.lblStatus = new Label();
      this.rbFTP = new RadioButton();
      this.rbSFTP = new RadioButton();
      this.gbDownloadMethod = new GroupBox();
      this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
      this.frpAppType = new GroupBox();
      this.rdoIpo = new RadioButton();
      this.rdoTws = new RadioButton();
      this.gbDownloadMethod.SuspendLayout();
      this.frpAppType.SuspendLayout();
      this.SuspendLayout();
      this.lblIP.AutoSize = true;
      this.lblIP.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
      this.lblIP.Location = new Point(15, 46);
      this.lblIP.Name = "lblIP";
      this.lblIP.Size = new Size(38, 13);
      this.lblIP.TabIndex = 0;
      this.lblIP.Text = "Server";
      this.lblPort.AutoSize = true;
      this.lblPort.Location = new Point(70, 48);
      this.lblPort.Name = "lblPort";
      this.lblPort.Size = new Size(26, 13);
      this.lblPort.TabIndex = 1;
      this.lblPort.Text = "Port";
      this.lblPassword.AutoSize = true;
      this.lblPassword.Location = new Point(15, 82);
      this.lblPassword.Name = "lblPassword";
      this.lblPassword.Size = new Size(53, 13);
      this.lblPassword.TabIndex = 2;
      this.lblPassword.Text = "Password";
      this.txtPassword.Location = new Point(72, 78);
      this.txtPassword.Name = "txtPassword";
      this.txtPassword.PasswordChar = '*';
      this.txtPassword.Size = new Size(156, 20);
      this.txtPassword.TabIndex = 3;
      this.txtPort.Location = new Point(105, 44);
      this.txtPort.Name = "txtPort";
      this.txtPort.Size = new Size(61, 20);
      this.txtPort.TabIndex = 4;
      this.txtServer.Location = new Point(72, 42);
      this.txtServer.Name = "txtServer";
      this.txtServer.Size = new Size(121, 20);
      this.txtServer.TabIndex = 2;
      this.btnReplace.Location = new Point(185, 154);
      this.btnReplace.Name = "btnReplace";
      this.btnReplace.Size = new Size(75, 23);
      this.btnReplace.TabIndex = 8;
      this.btnReplace.Text = "Replace";
      this.btnReplace.UseVisualStyleBackColor = true;
      this.btnReplace.Click += new EventHandler(this.btnReplace_Click);
      this.rbtnLocal.AutoSize = true;
      this.rbtnLocal.Location = new Point(186, 118);
      this.rbtnLocal.Name = "rbtnLocal";
      this.rbtnLocal.Size = new Size(51, 17);
      this.rbtnLocal.TabIndex = 6;
      this.rbtnLocal.TabStop = true;
      this.rbtnLocal.Text = "Local";
      this.rbtnLocal.UseVisualStyleBackColor = true;
      this.rbtnServer.AutoSize = true;
      this.rbtnServer.Location = new Point(111, 118);
      this.rbtnServer.Name = "rbtnServer";
      this.rbtnServer.Size = new Size(56, 17);
      this.rbtnServer.TabIndex = 5;
      this.rbtnServer.TabStop = true;
      this.rbtnServer.Text = "Server";
      this.rbtnServer.UseVisualStyleBackColor = true;
      this.lblUserId.AutoSize = true;
      this.lblUserId.Location = new Point(15, 10);
      this.lblUserId.Name = "lblUserId";
      this.lblUserId.Size = new Size(41, 13);
      this.lblUserId.TabIndex = 10;
      this.lblUserId.Text = "User Id";
      this.txtUserId.Location = new Point(72, 10);
      this.txtUserId.Name = "txtUserId";
      this.txtUserId.Size = new Size(84, 20);
      this.txtUserId.TabIndex = 1;
      this.btnDltLdb.Location = new Point(296, 154);
      this.btnDltLdb.Name = "btnDltLdb";
      this.btnDltLdb.Size = new Size(75, 23);
      this.btnDltLdb.TabIndex = 11;
      this.btnDltLdb.Text = "Delete LDB";
      this.btnDltLdb.UseVisualStyleBackColor = true;
      this.btnGetFiles.Location = new Point(65, 154);
      this.btnGetFiles.Name = "btnGetFiles";
      this.btnGetFiles.Size = new Size(75, 23);
      this.btnGetFiles.TabIndex = 12;
      this.btnGetFiles.Text = "Get Files";
      this.btnGetFiles.UseVisualStyleBackColor = true;
      this.prbProgress.Location = new Point(42, 116);
      this.prbProgress.Name = "prbProgress";
      this.prbProgress.Size = new Size(353, 18);
      this.prbProgress.TabIndex = 13;
      this.lblStatus.Location = new Point(42, 137);
      this.lblStatus.Name = "lblStatus";
      this.lblStatus.Size = new Size(350, 13);
      this.lblStatus.TabIndex = 14;
      this.lblStatus.TextAlign = ContentAlignment.MiddleCenter;
      this.lblStatus.MouseMove += new MouseEventHandler(this.lblStatus_MouseMove);
      this.rbFTP.AutoSize = true;
      this.rbFTP.Location = new Point(9, 20);
      this.rbFTP.Name = "rbFTP";
      this.rbFTP.Size = new Size(45, 17);
      this.rbFTP.TabIndex = 5;
      this.rbFTP.TabStop = true;
      this.rbFTP.Text = "FTP";
      this.rbFTP.UseVisualStyleBackColor = true;
      this.rbSFTP.AutoSize = true;
      this.rbSFTP.Checked = true;
      this.rbSFTP.Location = new Point(9, 46);
      this.rbSFTP.Name = "rbSFTP";
      this.rbSFTP.Size = new Size(52, 17);
      this.rbSFTP.TabIndex = 6;
      this.rbSFTP.TabStop = true;
      this.rbSFTP.Text = "SFTP";
      this.rbSFTP.UseVisualStyleBackColor = true;
      this.rbSFTP.CheckedChanged += new EventHandler(this.rbSFTP_CheckedChanged);
      this.gbDownloadMethod.Controls.Add(this.txtPort);
      this.gbDownloadMethod.Controls.Add(this.rbSFTP);
      this.gbDownloadMethod.Controls.Add(this.lblPort);
      this.gbDownloadMethod.Controls.Add(this.rbFTP);
      this.gbDownloadMethod.Location = new Point(250, 38);
      this.gbDownloadMethod.Name = "gbDownloadMethod";
      this.gbDownloadMethod.Size = new Size(175, 72);
      this.gbDownloadMethod.TabIndex = 4;
      this.gbDownloadMethod.TabStop = false;
      this.gbDownloadMethod.Text = "Download Method";
      this.frpAppType.Controls.Add(this.rdoIpo);
      this.frpAppType.Controls.Add(this.rdoTws);
      this.frpAppType.Location = new Point(250, 4);
      this.frpAppType.Name = "frpAppType";
      this.frpAppType.Size = new Size(124, 28);
      this.frpAppType.TabIndex = 15;
      this.frpAppType.TabStop = false;
      this.rdoIpo.AutoSize = true;
      this.rdoIpo.Location = new Point(78, 9);
      this.rdoIpo.Name = "rdoIpo";
      this.rdoIpo.Size = new Size(43, 17);
      this.rdoIpo.TabIndex = 1;
      this.rdoIpo.TabStop = true;
      this.rdoIpo.Text = "IPO";
      this.rdoIpo.UseVisualStyleBackColor = true;
      this.rdoIpo.CheckedChanged += new EventHandler(this.rdoIpo_CheckedChanged);
      this.rdoTws.AutoSize = true;
      this.rdoTws.Location = new Point(11, 9);
      this.rdoTws.Name = "rdoTws";
      this.rdoTws.Size = new Size(50, 17);
      this.rdoTws.TabIndex = 0;
      this.rdoTws.TabStop = true;
      this.rdoTws.Text = "TWS";
      this.rdoTws.UseVisualStyleBackColor = true;
      this.rdoTws.CheckedChanged += new EventHandler(this.rdoTws_CheckedChanged);
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.AliceBlue;
      this.ClientSize = new Size(437, 187);
      this.Controls.Add(this.frpAppType);
      this.Controls.Add(this.prbProgress);
      this.Controls.Add(this.gbDownloadMethod);
      this.Controls.Add(this.lblStatus);
      this.Controls.Add(this.btnGetFiles);
      this.Controls.Add(this.btnDltLdb);
      this.Controls.Add(this.txtUserId);
      this.Controls.Add(this.lblUserId);
      this.Controls.Add(this.btnReplace);
      this.Controls.Add(this.rbtnLocal);
      this.Controls.Add(this.rbtnServer);
      this.Controls.Add(this.txtServer);
      this.Controls.Add(this.txtPassword);
      this.Controls.Add(this.lblPassword);
      this.Controls.Add(this.lblIP);
      this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
      this.Name = nameof (frmUtility);
      this.ShowIcon = false;
      this.Text = "TWS Update Utility";
      this.FormClosing += new FormClosingEventHandler(this.frmUtility_FormClosing);
      this.Load += new EventHandler(this.frmUtility_Load);
      this.gbDownloadMethod.ResumeLayout(false);
      this.gbDownloadMethod.PerformLayout();
      this.frpAppType.ResumeLayout(false);
      this.frpAppType.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Mirrors the native layout: the fields are in sequence with 4-byte packing. Under the default
    /// ANSI char set each char marshals as one byte, so the keys take 8 bytes and the texts 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [Serializable]
    public struct DESSTRUCT
    {
      /// <summary>
      /// A ByValArray must match its SizeConst length when marshalled, which is why Key1 holds
      /// exactly 8 characters.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = frmUtility.DES_KEY_LEN)]
      public char[] Key1;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = frmUtility.DES_KEY_LEN)]
      public char[] Key2;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = frmUtility.DES_KEY_LEN)]
      public char[] Key3;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = frmUtility.DES_TEXT_LEN)]
      public char[] PlainText;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = frmUtility.DES_TEXT_LEN)]
      public char[] CipherText;
    }

    /// <summary>
    /// Signatures for the cross-thread UI updates that Subscribe attaches to the private events.
    /// </summary>
    private delegate void SetTextCallBack(string text);

    private delegate void EnableDisableButton(bool enableDisable);

    private delegate void EnableDisableProgressBar(bool enableDisablePrb);
  }
}
