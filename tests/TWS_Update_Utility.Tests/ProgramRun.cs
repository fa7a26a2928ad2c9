using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace TWS_Update_Utility.Tests
{
  /// <summary>One start of the program as Program starts it, with its own install and database folders.</summary>
  internal sealed class ProgramRun : IDisposable
  {
    public readonly string Install = TempFolder(), Data = TempFolder();
    public readonly frmUtility Form;
    /// <summary>The folder that the folder dialog is answered with; null cancels it.</summary>
    public string DialogFolder;

    public ProgramRun(bool installFolderInRegistry = true)
    {
      foreach (string folder in new[] { "Backup", "Downloaded Components" })
        if (Directory.Exists(At(folder)))
          Directory.Delete(At(folder), true);
      foreach (string file in new[] { "log.txt", "Restrict.xml", "RestrictIPO.xml", "Filename.txt", "FilenameIPO.txt" })
        File.Delete(At(file));
      UpdateServers.SetInstallLocation(installFolderInRegistry ? Install : null);
      Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
      Form = new frmUtility();
      Form.Show();
      Application.DoEvents();
    }

    /// <summary>A file or folder beside the exe.</summary>
    public static string At(string name) => Path.Combine(Application.StartupPath, name);

    public string Log => File.ReadAllText(At("log.txt"));

    public T Find<T>(string name) where T : Control => (T) Form.Controls.Find(name, true).Single();

    public void Choose(string radioButton) => Find<RadioButton>(radioButton).PerformClick();

    /// <summary>Chooses the download method and points Server and Port at that test server.</summary>
    public void Connect(string method, UpdateServers servers)
    {
      Choose(method);
      if (method == "rbFTP")
        Find<TextBox>("txtServer").Text = "localhost:" + servers.FtpPort;
      else
        Find<TextBox>("txtPort").Text = servers.SftpPort.ToString();
    }

    /// <summary>Clicks Replace and answers what it opens; returns the text of the message box it showed, if any.</summary>
    public string Replace()
    {
      string said = null;
      using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
      {
        timer.Tick += (sender, e) =>
        {
          timer.Stop();
          foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(form => form != Form).ToList())
          {
            FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (message != null)
            {
              said = (string) message.GetValue(dialog);
              dialog.Close();
            }
            else
              AnswerFolderDialog(dialog);
          }
          timer.Start();
        };
        timer.Start();
        Find<Button>("btnReplace").PerformClick();
      }
      Pump();
      return said;
    }

    /// <summary>Lets the form handle what is queued for it, such as the asynchronous "Files Replaced".</summary>
    public void Pump()
    {
      for (int i = 0; i < 10; i++)
      {
        Application.DoEvents();
        Thread.Sleep(50);
      }
    }

    private void AnswerFolderDialog(Form dialog)
    {
      if (DialogFolder != null)
      {
        TreeView tree = dialog.Controls.OfType<TreeView>().Single();
        TreeNode node = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(child => child.Text == "My Computer");
        node.Expand();
        node = node.Nodes[0];
        foreach (string part in DialogFolder.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
        {
          node.Expand();
          node = node.Nodes.Cast<TreeNode>().Single(child => child.Text == part);
        }
        tree.SelectedNode = node;
      }
      dialog.Controls.OfType<Button>().Single(button => button.Text == (DialogFolder != null ? "OK" : "Cancel")).PerformClick();
    }

    public void Dispose()
    {
      Form.Close();
      Form.Dispose();
      Directory.Delete(Install, true);
      Directory.Delete(Data, true);
    }

    public static string TempFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tws-update-" + Guid.NewGuid())).FullName;
  }
}
