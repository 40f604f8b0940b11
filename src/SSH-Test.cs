/*
 * Runs a list of device tasks from a Windows Forms grid. Edited rows become cTask entries in
 * Tasks, and a row's Run button looks up its profile by name in the list read from profile.json.
 * SSH profiles start a thread that logs into the device through an interactive shell, sends the
 * profile's commands and names a TFTP copy after the device and the time. RAC9 profiles run racadm
 * once per command with the shared iDRAC settings. The shared cConInfo holds the TFTP, SFTP and
 * iDRAC settings edited in a separate dialog, and its TFTP/SFTP values are copied into an SSH run
 * before the thread starts. Save and Load write Tasks and cConInfo with BinaryFormatter to two
 * files in the working directory and rebuild the grid from them, with TaskListBinder resolving
 * only the task and settings types.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Serialization;
using Renci.SshNet;

namespace SSH_Test
{
    /// <summary>
    /// Holds the three pieces of state the handlers share: Tasks, aligned with the grid rows;
    /// conInfo, the global service settings; and Profiles, the named command sets offered in the
    /// Profile column.
    /// </summary>
    public class TastList : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button bRunAll;
        private System.Windows.Forms.DataGridView dataGridViewTask;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.BindingSource profileBindingSource;
        private System.Windows.Forms.BindingSource profileBindingSource1;
        private System.Windows.Forms.BindingSource profileCommandsBindingSource;
        private System.Windows.Forms.BindingSource programBindingSource;
        private System.Windows.Forms.BindingSource programBindingSource1;
        public System.Windows.Forms.Button buttonConf;
        private System.Windows.Forms.DataGridViewTextBoxColumn TaskNum;
        private System.Windows.Forms.DataGridViewTextBoxColumn TaskDescription;
        private System.Windows.Forms.DataGridViewTextBoxColumn TaskDevice;
        private System.Windows.Forms.DataGridViewTextBoxColumn TaskIp;
        private System.Windows.Forms.DataGridViewTextBoxColumn Port;
        private System.Windows.Forms.DataGridViewButtonColumn Run;
        private System.Windows.Forms.DataGridViewButtonColumn Configuration;
        private System.Windows.Forms.DataGridViewComboBoxColumn Profile;

        /// <summary>
        /// Index i belongs to grid row i. CellEndEdit appends entries, while Load assigns a whole
        /// new list rather than filling this one.
        /// </summary>
        public List<cTask> Tasks = new List<cTask>();
        /// <summary>
        /// Starts with all nine fields empty, and buttonConf_Click and Load replace its values. SSH
        /// runs copy its strings into their cHostInfo when they start, so later edits do not reach
        /// a thread that is already running.
        /// </summary>
        public cConInfo conInfo = new cConInfo("", "", "", "", "", "", "", "", "");
        private List<Profile> Profiles = new List<Profile>();

        public TastList()
        {
            InitializeComponent();

            // The relative path resolves against the current working directory. With no file the
            // list stays empty and the Profile combo offers no choices.
            Profiles = LoadProfile("profile.json");

            foreach (Profile p in Profiles)
            {
                Console.WriteLine("Profile: {0}", p.ProfileName);
            }
            // The Profile combo column shows and stores each profile's name, and that name is what
            // cTask.sProfile holds. The form gets its BindingContext before the column is bound:
            // Mono would create it during the first combo edit and end that edit.
            BindingContext = new BindingContext();
            Profile.DataSource = Profiles;
            Profile.DisplayMember = "ProfileName";
            Profile.ValueMember = "ProfileName";
            dataGridViewTask.Refresh();
        }

        private void fSSHTest_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Bundles one run's target, credentials, shared TFTP/SFTP settings and command list into
        /// the single object handed to the worker thread. The defaults apply only to fields the
        /// caller leaves unset, and Commands has no default, so it stays null.
        /// </summary>
        public class cHostInfo
        {
            public string device { get; set; }
            public string host { get; set; }
            public string username { get; set; }
            public string password { get; set; }

            public string TftpIP { get; set; }
            public string SftpIP { get; set; }
            public string SftpUsername { get; set; }
            public string SftpPassword { get; set; }
            public string[] Commands { get; set; }  

            public cHostInfo()
            {
                device = "";
                host = "localhost";
                username = "";
                password = "";
                TftpIP = "127.0.0.1";
                SftpIP = "127.0.0.1";
                SftpUsername = "";
                SftpPassword = "";
            }
        }

        /// <summary>
        /// One grid row. Serializable is required for BinaryFormatter in Save, and TaskListBinder
        /// accepts this type on Load.
        /// </summary>
        [Serializable()]
        public class cTask
        {
            public int iTaskNum { get; set; }
            public string sTaskDescription { get; set; }
            public string sTaskDevice { get; set; }
            public string sTaskIP { get; set; }
            public string uTaskPort { get; set; }

            public string sUsername { get; set; }
            public string sPassword { get; set; }

            public string sProfile { get; set; }

            public cTask(int iTaskNum, string sTaskDescription, string sTaskDevice, string sTaskIP, string uTaskPort, string sUsername, string sPassword, string sProfile)
            {
                this.iTaskNum = iTaskNum;
                this.sTaskDescription = sTaskDescription;
                this.sTaskDevice = sTaskDevice;
                this.sTaskIP = sTaskIP;
                this.uTaskPort = uTaskPort;
                this.sUsername = sUsername;
                this.sPassword = sPassword;
            }
        }

        /// <summary>
        /// The global service settings shared by every task, written to ftpInfo.dat alongside the
        /// task list.
        /// </summary>
        [Serializable()]
        public class cConInfo
        {
            public string sTftpIP { get; set; }
            public string sTftpUsername { get; set; }
            public string sTftpPassword { get; set; }

            public string sSftpIP { get; set; }
            public string sSftpUsername { get; set; }
            public string sSftpPassword { get; set; }
            public string sIDracIP { get; set; }

            public string sIDracUsername { get; set; }
            public string sIDracPassword { get; set; }

            public cConInfo(string TftpIP, string TftpUsername, string TftpPassword, string SftpIP, string SftpUsername, string SftpPassword, string IdracIP, string IdracUsername, string IdracPassword)
            {
                this.sTftpIP = TftpIP;
                this.sTftpUsername = TftpUsername;
                this.sTftpPassword = TftpPassword;
                this.sSftpIP = SftpIP;
                this.sSftpUsername = SftpUsername;
                this.sSftpPassword = SftpPassword;
                this.sIDracIP = IdracIP;
                this.sIDracUsername = IdracUsername;
                this.sIDracPassword = IdracPassword;
            }
        }

        /// <summary>
        /// Here sender is bRunAll, not the grid; the click handler never reads it. SSH tasks return
        /// at once after starting their thread, so their sessions overlap, while RAC9 tasks block
        /// this loop until each racadm process exits.
        /// </summary>
        private void bRunAll_Click(object sender, EventArgs e)
        {
            // Every task runs as its own Run button (column 5) runs it.
            for (int i = 0; i < Tasks.Count; i++)
            {
                dataGridViewTask_CellContentClick(sender, new DataGridViewCellEventArgs(5, i));
            }
        }


        /// <summary>
        /// Acts on clicks in the Run (5) and Configuration (6) button columns. Other columns match
        /// no case, but the task lookup and the credential reads still run first.
        /// </summary>
        private void dataGridViewTask_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            string sHost = ""; 
            string sUser = "";
            string sPass = "";

            try
            {
                // Tasks is indexed by grid row, and CellEndEdit keeps the two aligned. Clicking a
                // row that has no cTask yet throws here, the outer catch prints the error, and
                // nothing runs.
                cTask currentTask = Tasks[e.RowIndex];

                // A field that is null, as when its text cell was cleared, makes ToString throw
                // into the outer catch.
                sHost = currentTask.sTaskIP.ToString();
                sUser = currentTask.sUsername.ToString();
                sPass = currentTask.sPassword.ToString();


                switch ( e.ColumnIndex )
                {
                    case 5:  //Run
                        {
                            // The profile is matched by name against the list loaded from
                            // profile.json. If no profile has that name, p is null and the next
                            // use of it throws; the outer catch prints the error.
                            Profile p = Profiles.Find(x => x.ProfileName == currentTask.sProfile.ToString());

                            // Host, credentials, device and commands come from the task and its
                            // profile. For the SSH types the shared TFTP/SFTP fields are added
                            // below before the thread starts.
                            cHostInfo hI = new cHostInfo();

                            hI.host = sHost;
                            hI.username = sUser;
                            hI.password = sPass;
                            hI.device = currentTask.sTaskDevice.ToString();

                            Console.WriteLine("Current task profile {0}:", hI.device);
                            foreach(string c in p.ProfileCommands)
                            {
                                Console.WriteLine(c);
                            }

                            hI.Commands = p.ProfileCommands;

                            // A ProfileType other than these three matches no case, so the click
                            // does nothing beyond the console listing.
                            switch(p.ProfileType)
                            {
                                case "SSH":
                                    {
                                        // Each run gets its own foreground thread, so the UI stays
                                        // responsive and the process keeps running until the
                                        // session ends. The thread writes only to the console and
                                        // never touches the form.
                                        Thread thrd = new Thread(new ParameterizedThreadStart(fSSH));

                                        hI.TftpIP = conInfo.sTftpIP;
                                        hI.SftpIP = conInfo.sSftpIP;
                                        hI.SftpPassword = conInfo.sSftpPassword;
                                        hI.SftpUsername = conInfo.sSftpUsername;

                                        thrd.Start(hI);
                                        break;
                                    }
                                // Set up the same way as "SSH"; only the worker differs, in how it
                                // logs in and detects prompts.
                                case "SSH_Catalyst":
                                    {
                                        Thread thrd = new Thread(new ParameterizedThreadStart(fSSH_Catalyst));

                                        hI.TftpIP = conInfo.sTftpIP;
                                        hI.SftpIP = conInfo.sSftpIP;
                                        hI.SftpPassword = conInfo.sSftpPassword;
                                        hI.SftpUsername = conInfo.sSftpUsername;

                                        thrd.Start(hI);
                                        break;
                                    }
                                case "RAC9":
                                    {
                                        // Every racadm call shares this prefix. Each value is
                                        // quoted by QuoteArgument, so a password such as ab"c
                                        // reaches racadm as "ab\"c" and stays one argument.
                                        string idrac_config = " --nocertwarn" + " -r " + QuoteArgument(conInfo.sIDracIP) + " -u " + QuoteArgument(conInfo.sIDracUsername) + " -p " + QuoteArgument(conInfo.sIDracPassword) + " ";


                                        // One racadm process per profile command, run one after
                                        // another on the UI thread. If one command fails to start,
                                        // the failure is logged and the loop goes on to the next.
                                        foreach (string cmd in p.ProfileCommands)
                                        {
                                            System.Diagnostics.Process process = new System.Diagnostics.Process();
                                            process.StartInfo.FileName = "racadm.exe";
                                            process.StartInfo.UseShellExecute = false;
                                            process.StartInfo.Verb = "runas";
                                            process.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                                            process.StartInfo.RedirectStandardOutput = true;

                                            try
                                            {
                                                process.StartInfo.Arguments = idrac_config + " " + cmd;
                                                process.Start();

                                                // Output is read to the end before WaitForExit,
                                                // because waiting first could stall once racadm
                                                // filled the redirected pipe.
                                                string output = process.StandardOutput.ReadToEnd();

                                                Console.WriteLine("From RAC9 {0}: {1}", currentTask.sTaskDevice.ToString(), output);

                                                process.WaitForExit();
                                            }
                                            catch (System.ComponentModel.Win32Exception ex)
                                            {
                                                Console.WriteLine("Error: " + ex.Message + ". The user likely declined the UAC prompt.");
                                            }
                                            // Runs whether or not Start succeeded, because the
                                            // catch above does not rethrow.
                                            process.Dispose();

                                        }

                                        break;
                                    }
                            }
                            break;
                        }
                        case 6: //Configuration
                        {
                            // The dialog opens with the current credentials. After it closes, a
                            // value replaces the task's value only when it is non-empty and
                            // different, so clearing a field in the dialog keeps the old value.
                            FormCredential fCre = new FormCredential(sUser, sPass);
                            fCre.ShowDialog();

                            if (fCre.Username != "" && fCre.Username != sUser)
                            {
                                sUser = currentTask.sUsername = fCre.Username;
                            }

                             if (fCre.Password != "" && fCre.Password != sPass)
                            {
                                sPass = currentTask.sPassword = fCre.Password;
                            }
                            
                            break;
                        }
                    case 7:
                        {

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Quotes one command-line argument so that Windows argument parsing gives back the exact
        /// string. Backslashes before a quote are doubled and the quote is escaped, and trailing
        /// backslashes are doubled so they do not escape the closing quote. Null becomes an empty
        /// quoted pair.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
            {
                return "\"\"";
            }
            // Example: x\"y becomes x\\\"y, because the single backslash before the quote turns
            // into two plus one that escapes the quote.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Example: C:\dir\ becomes C:\dir\\, so the closing quote added next is not escaped.
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }


        /// <summary>
        /// Copies an edited cell back into Tasks[row]. The Run column is skipped, and the
        /// Configuration column falls through without changing anything.
        /// </summary>
        private void dataGridViewTask_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex != 5)
            {
                // When the row has no cTask yet, one is appended; editing row 0 of an empty list
                // adds a task numbered 1.
                if (Tasks.Count < e.RowIndex + 1)
                {
                    Tasks.Add(new cTask(e.RowIndex + 1, "", "", "", "", "", "", ""));
                }
                switch (e.ColumnIndex)
                {
                    case 0:     // task num
                        {
                            // The stored number is always the row position plus one, whatever was
                            // typed in the cell.
                            Tasks[e.RowIndex].iTaskNum = e.RowIndex + 1;
                            break;
                        }
                    case 1:     // task description
                        {
                            // Cell values are cast to string, so a text cell the user cleared
                            // gives null here.
                            Tasks[e.RowIndex].sTaskDescription = (string)dataGridViewTask.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                            break;
                        }
                    case 2:     // device
                        {
                            Tasks[e.RowIndex].sTaskDevice = (string)dataGridViewTask.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                            break;
                        }
                    case 3:     // IP address
                        {
                            Tasks[e.RowIndex].sTaskIP = (string)dataGridViewTask.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                            break;
                        }
                    case 4:     // IP port
                        {
                            Tasks[e.RowIndex].uTaskPort = (string)dataGridViewTask.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                            break;
                        }
                    case 6:
                        {

                            break;
                        }
                    case 7:
                        {
                            // The Profile combo stores the profile name, which the Run handler
                            // later matches against Profiles.
                            Tasks[e.RowIndex].sProfile = (string)dataGridViewTask.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                            Console.WriteLine("Task {0}, profile {1}", e.RowIndex, Tasks[e.RowIndex].sProfile);
                            break;
                        }
                    default: { break; }
                }
            }
        }

        /// <summary>
        /// Nothing is written when Tasks is empty, so an empty grid never overwrites a saved list.
        /// FileMode.Create truncates existing files, and both files are written together so that
        /// Load finds a matching pair.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            if(Tasks.Count >= 1)
            {
                using (Stream stream = File.Open("tasklist.dat", FileMode.Create))
                {
                    Console.WriteLine("Saving Tasklist.dat");

                    var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    binaryFormatter.Serialize(stream, Tasks);
                }

                using (Stream stream = File.Open("ftpInfo.dat", FileMode.Create))
                {
                    var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    binaryFormatter.Serialize(stream, conInfo);
                }
            }

        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            // Before the first Save there is nothing to load, and the current list stays.
            if (!File.Exists("tasklist.dat") || !File.Exists("ftpInfo.dat"))
            {
                Console.WriteLine("No saved task list to load");
                return;
            }
            // The binder lets the formatter resolve only the task and settings types. Any other
            // type in the file throws SerializationException, and this handler does not catch it.
            using(Stream stream = File.Open("tasklist.dat", FileMode.Open))
            {
                var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binaryFormatter.Binder = new TaskListBinder();
                // Tasks is replaced, not merged, so grid rows and list indices line up again once
                // the rows are rebuilt below.
                Tasks = (List<cTask>)binaryFormatter.Deserialize(stream);
            }

            using (Stream stream = File.Open("ftpInfo.dat", FileMode.Open))
            {
                var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binaryFormatter.Binder = new TaskListBinder();
                conInfo = (cConInfo)binaryFormatter.Deserialize(stream);
            }

            // Clear keeps the grid's new-row placeholder, so Rows[0] below still exists as a
            // template to clone.
            dataGridViewTask.Rows.Clear();

            foreach (cTask task in Tasks)
            {
                // The clone takes its cells and column layout from row 0. Only the text columns
                // and the Profile column are filled; the two button columns keep their defaults.
                DataGridViewRow newRow = (DataGridViewRow)dataGridViewTask.Rows[0].Clone();

                newRow.Cells[0].Value = task.iTaskNum;
                newRow.Cells[1].Value = task.sTaskDescription;
                newRow.Cells[2].Value = task.sTaskDevice;
                newRow.Cells[3].Value = task.sTaskIP;
                newRow.Cells[4].Value = task.uTaskPort;
                newRow.Cells[7].Value = task.sProfile;

                dataGridViewTask.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Thread body for "SSH" profiles. After the SSH connection it answers a username and
        /// password prompt inside the shell, waits for a '#' prompt, then sends each profile
        /// command in order. Any failure is printed and ends only this thread.
        /// </summary>
        public void fSSH(object data)
        {
            cHostInfo hI = (cHostInfo)data;

            string host = hI.host;
            string device = hI.device;
            string username = hI.username;
            string password = hI.password;

            string tftpIP = hI.TftpIP;

            string[] cmds = hI.Commands;

            try
            {
                // The using block disposes the client after Disconnect, and also when an exception
                // skips Disconnect.
                using (var client = new SshClient(host, username, password))
                {
                    Console.WriteLine("From fSSH {0}: Establishing a connection", device);
                    client.Connect();
                    Console.WriteLine(client.ConnectionInfo.ServerVersion);
                    if (client.IsConnected)
                    {
                        // Opens an interactive xterm shell of 80 by 24 characters with a 1024-byte
                        // buffer. Expect reads from it until its pattern appears and returns the
                        // text up to and including the match.
                        ShellStream stream = client.CreateShellStream("xterm", 80, 24, 800, 600, 1024);

                        string lastResult = "";

                        // The device asks for credentials again inside the shell. Either 'Name:'
                        // or 'name:' is accepted, then 'word:', and '#' marks the logged-in
                        // prompt.
                        lastResult = stream.Expect(new Regex(@"Name:|name:"));
                        Console.WriteLine("From fSSH {0}: {1}", device, lastResult);
                        stream.WriteLine(username);
                        lastResult = stream.Expect(new Regex(@"word:"));
                        Console.WriteLine("From fSSH {0}: {1}", device, lastResult);
                        stream.WriteLine(password);
                        lastResult = stream.Expect(new Regex(@"#"));
                        Console.WriteLine("From fSSH {0}: {1}", device, lastResult);

                        // The timestamp depends on the current culture; ':', '/' and '-' are dropped so the
                        // name holds no folder. "12/29/2021 2:30:32 PM" becomes "12292021_23032_PM", which
                        // gives a file name like "sw1_12292021_23032_PM.txt".
                        String timetag = DateTime.Now.ToString().Replace(":", "").Replace("/", ""); //12/29/2021 2:30:32 PM
                        timetag = timetag.Replace(" ", "_");
                        String outputfile = String.Format("{0}_{1}.txt", device, timetag.Replace("-", ""));

                        foreach (string cmd in cmds)
                        {
                            switch (cmd)
                            {
                                // 'enable' is answered with the login password. No prompt is
                                // awaited afterwards, so the next command's Expect also consumes
                                // the enable prompt.
                                case "enable":
                                    {
                                        stream.WriteLine(cmd);
                                        lastResult = stream.Expect(new Regex(@"word:"));
                                        Console.WriteLine("From fSSH {0}: {1}", device, cmd);
                                        stream.WriteLine(password);

                                        break;
                                    }
                                default:
                                    {
                                        if (Regex.IsMatch(cmd, @"tftp"))
                                        {

                                            lastResult = "";

                                            String command = string.Format("{0}{1}/{2}", cmd, tftpIP, outputfile);

                                            Console.WriteLine("From fSSH {0}: {1}", device, command);
                                            stream.WriteLine(command);
                                            // Extract the command output from the stream.
                                            while (!Regex.IsMatch(lastResult, "#"))
                                            {
                                                // Pages through the output. Each match on More,
                                                // <return> or '#' is followed by a space, including
                                                // the final '#', and the loop stops once the matched
                                                // text holds '#'.
                                                lastResult = stream.Expect(new Regex(@"More|<return>|#"));
                                                stream.WriteLine(" ");

                                                // All lines but the last are joined without newlines
                                                // for the console. The last piece, which holds the
                                                // pager or prompt text, is dropped.
                                                string[] lines = lastResult.Split('\n');

                                                string saveLine = "";

                                                for (int i = 0; i < lines.Length - 1; i++)
                                                {
                                                    saveLine += lines[i];
                                                }

                                                Console.WriteLine(saveLine);
                                            }
                                        }

                                        else
                                        {
                                            // Other commands wait for the next '#' anywhere in the
                                            // output.
                                            stream.WriteLine(cmd);
                                            lastResult = stream.Expect(new Regex(@"#"));
                                            Console.WriteLine("From fSSH_Test {0}: {1}", device, lastResult);
                                        }

                                        break;
                                    }

                            }
                        }
                    }
                    // Also reached when IsConnected is false, which skips the shell entirely.
                    client.Disconnect();
                    Console.WriteLine("From SSH_Test: Disconnected");
                }
            }
            catch (Exception ex)
            {
                // A host that cannot be reached or a refused login ends this task alone.
                Console.WriteLine("From fSSH {0}: {1}", device, ex.Message);
            }
        }

        /// <summary>
        /// Thread body for "SSH_Catalyst" profiles. Unlike fSSH, it does no login inside the shell.
        /// Commands wait for the device's own captured prompt text instead of any '#', and tftp
        /// confirmation questions are answered with empty lines.
        /// </summary>
        public void fSSH_Catalyst(object data)
        {
            cHostInfo hI = (cHostInfo)data;

            string host = hI.host;
            string device = hI.device;
            string username = hI.username;
            string password = hI.password;

            string tftpIP = hI.TftpIP;

            string[] cmds = hI.Commands;

            try
            {
                using (var client = new SshClient(host, username, password))
                {
                    Console.WriteLine("From fSSH_Catalyst {0}: Establishing a connection", device);
                    client.Connect();
                    Console.WriteLine("From fSSH_Catalyst {0}: {1}", device, client.ConnectionInfo.ServerVersion);
                    if (client.IsConnected)
                    {
                        ShellStream stream = client.CreateShellStream("xterm", 80, 24, 800, 600, 1024);

                        string lastResult = "";
                        String prompt = "";

                        // The last line of the first text up to '#' is kept as the prompt signature, so a
                        // login banner before it is left out, and later commands wait for it.
                        lastResult = stream.Expect(new Regex(@"#"));
                        Console.WriteLine("From fSSH_Catalyst {0}: {1}", device, lastResult);

                        // Example: a first read of "banner\r\nSwitch1#" leaves the prompt
                        // "Switch1#".
                        prompt = lastResult.Substring(lastResult.LastIndexOf('\n') + 1);

                        // An empty line makes the device print the prompt again, and that fresh
                        // copy is consumed below, so the first command starts on a clean stream.
                        stream.WriteLine("");

                        stream.Flush();

                        // The captured prompt is matched as plain text, so characters such as '.' or '('
                        // in it do not act as regex syntax.
                        lastResult = stream.Expect(new Regex(Regex.Escape(prompt)));
                        Console.WriteLine("From fSSH_Catalyst {0}: {1}", device, lastResult);

                        String timetag = DateTime.Now.ToString().Replace(":", "").Replace("/", ""); //12/29/2021 2:30:32 PM
                        timetag = timetag.Replace(" ", "_");
                        String outputfile = String.Format("{0}_{1}.txt", device, timetag.Replace("-", ""));

                        foreach (string cmd in cmds)
                        {
                            switch (cmd)
                            {
                                case "enable":
                                    {
                                        stream.WriteLine(cmd);
                                        lastResult = stream.Expect(new Regex(@"word:"));
                                        Console.WriteLine("From fSSH_Catalyst {0}: {1}", device, cmd);
                                        stream.WriteLine(password);

                                        break;
                                    }
                                default:
                                    {
                                        if (Regex.IsMatch(cmd, @"tftp"))
                                        {
                                            String command = string.Format("{0}{1}/{2}", cmd, tftpIP, outputfile);
                                            Console.WriteLine("From fSSH_Catalyst {0}: {1}", device, command);

                                            stream.WriteLine(command);
                                            stream.Flush();
                                            // A tftp copy is expected to ask at least one question
                                            // ending in '?'.
                                            lastResult = stream.Expect(new Regex(@"\?"));
                                            Console.WriteLine("From fSSH{0}: {1}", device, lastResult);

                                            // Each question is accepted with an empty line. The
                                            // loop ends when '#' comes before any further '?',
                                            // because Expect returns text only up to the earliest
                                            // match.
                                            while (lastResult.Contains("?"))
                                            {
                                                stream.WriteLine("");
                                                stream.Flush();
                                                lastResult = stream.Expect(new Regex(@"\?|#"));

                                                Console.WriteLine("From fSSH_Catalyst  {0}: {1}", device, lastResult);

                                            }
                                        }
                                        else
                                        {
                                            stream.WriteLine(cmd);
                                            // The string overload matches the stored prompt as
                                            // plain text, such as 'Switch1#', so a bare '#' in the
                                            // output does not end the wait.
                                            lastResult = stream.Expect(prompt);
                                            Console.WriteLine("From fSSH_Test {0}: {1}", device, lastResult);
                                        }
                                        break;
                                    }

                            }

                        }
                    }
                    client.Disconnect();
                    Console.WriteLine("From SSH_Test: Disconnected");
                }
            }
            catch (Exception ex)
            {
                // A host that cannot be reached or a refused login ends this task alone.
                Console.WriteLine("From fSSH_Catalyst {0}: {1}", device, ex.Message);
            }
        }

        /// <summary>
        /// The dialog opens with the current settings. All seven values are copied back after it
        /// closes, whatever closed it, and the TFTP username and password are left unchanged.
        /// </summary>
        private void buttonConf_Click(object sender, EventArgs e)
        {
            FormConfiguration fConf = new FormConfiguration
                                        (
                                            conInfo.sTftpIP,
                                            conInfo.sSftpIP,
                                            conInfo.sSftpUsername,
                                            conInfo.sSftpPassword,
                                            conInfo.sIDracIP,
                                            conInfo.sIDracUsername,
                                            conInfo.sIDracPassword
                                        );

            
            fConf.ShowDialog();

            conInfo.sTftpIP         = fConf.Tftp_IP;
            conInfo.sSftpIP         = fConf.Sftp_IP;
            conInfo.sSftpUsername   = fConf.Sftp_Username;
            conInfo.sSftpPassword   = fConf.Sftp_Password;
            conInfo.sIDracIP        = fConf.IDRAC_IP;
            conInfo.sIDracUsername  = fConf.IDRAC_Username;
            conInfo.sIDracPassword  = fConf.IDRAC_Password;

        }

        //Json profile handling
        static void SaveProfile(List<Profile> data, string filePath)
        {
            // Writes the profile list as indented JSON to filePath, replacing any existing file,
            // in the form LoadProfile reads back.
            JsonSerializerOptions jsO = new JsonSerializerOptions()
            {
                WriteIndented = true,
            };

            var jString = JsonSerializer.Serialize(data, jsO);

            File.WriteAllText(filePath, jString);
      }

        /// <summary>
        /// A missing file gives an empty list. A file that is present but not valid JSON throws,
        /// and neither this method nor the constructor catches it.
        /// </summary>
        static List<Profile> LoadProfile(string filePath)
        {
            if(File.Exists(filePath))
            {
                var jString = File.ReadAllText(filePath);
                return JsonSerializer.Deserialize<List<Profile>>(jString);
            }
            return new List<Profile>();
        }

        /// <summary>
        /// Disposing the designer container also disposes the binding sources created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order in Columns.AddRange fixes the indices the handlers switch on: 0 number, 1
        /// description, 2 device, 3 IP, 4 port, 5 Run, 6 Configuration, 7 Profile.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.bRunAll = new System.Windows.Forms.Button();
            this.dataGridViewTask = new System.Windows.Forms.DataGridView();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.buttonConf = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.profileCommandsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.profileBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.profileBindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.programBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.programBindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.TaskNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TaskDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TaskDevice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TaskIp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Port = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Run = new System.Windows.Forms.DataGridViewButtonColumn();
            this.Configuration = new System.Windows.Forms.DataGridViewButtonColumn();
            this.Profile = new System.Windows.Forms.DataGridViewComboBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTask)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.profileCommandsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.profileBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.profileBindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.programBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.programBindingSource1)).BeginInit();
            this.SuspendLayout();
            // 
            // bRunAll
            // 
            this.bRunAll.Location = new System.Drawing.Point(737, 9);
            this.bRunAll.Name = "bRunAll";
            this.bRunAll.Size = new System.Drawing.Size(137, 50);
            this.bRunAll.TabIndex = 1;
            this.bRunAll.Text = "Run All";
            this.bRunAll.UseVisualStyleBackColor = true;
            this.bRunAll.Click += new System.EventHandler(this.bRunAll_Click);
            // 
            // dataGridViewTask
            // 
            this.dataGridViewTask.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTask.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TaskNum,
            this.TaskDescription,
            this.TaskDevice,
            this.TaskIp,
            this.Port,
            this.Run,
            this.Configuration,
            this.Profile});
            this.dataGridViewTask.Location = new System.Drawing.Point(12, 65);
            this.dataGridViewTask.Name = "dataGridViewTask";
            this.dataGridViewTask.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewTask.Size = new System.Drawing.Size(1023, 373);
            this.dataGridViewTask.TabIndex = 2;
            this.dataGridViewTask.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTask_CellContentClick);
            this.dataGridViewTask.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTask_CellEndEdit);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(114, 9);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(96, 50);
            this.buttonSave.TabIndex = 3;
            this.buttonSave.Text = "Save Task List";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonLoad
            // 
            this.buttonLoad.Location = new System.Drawing.Point(12, 9);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(96, 50);
            this.buttonLoad.TabIndex = 4;
            this.buttonLoad.Text = "Load Tasklist";
            this.buttonLoad.UseMnemonic = false;
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // buttonConf
            // 
            this.buttonConf.Location = new System.Drawing.Point(216, 9);
            this.buttonConf.Name = "buttonConf";
            this.buttonConf.Size = new System.Drawing.Size(96, 50);
            this.buttonConf.TabIndex = 5;
            this.buttonConf.Text = "General Configuration";
            this.buttonConf.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonConf.UseVisualStyleBackColor = true;
            this.buttonConf.Click += new System.EventHandler(this.buttonConf_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(349, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(206, 55);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // profileCommandsBindingSource
            // 
            this.profileCommandsBindingSource.DataMember = "ProfileCommands";
            this.profileCommandsBindingSource.DataSource = this.profileBindingSource;
            // 
            // TaskNum
            // 
            this.TaskNum.HeaderText = "Task #";
            this.TaskNum.Name = "TaskNum";
            this.TaskNum.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // TaskDescription
            // 
            this.TaskDescription.HeaderText = "Description";
            this.TaskDescription.MinimumWidth = 50;
            this.TaskDescription.Name = "TaskDescription";
            this.TaskDescription.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TaskDescription.Width = 200;
            // 
            // TaskDevice
            // 
            this.TaskDevice.HeaderText = "Device";
            this.TaskDevice.Name = "TaskDevice";
            this.TaskDevice.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // TaskIp
            // 
            this.TaskIp.HeaderText = "IP";
            this.TaskIp.Name = "TaskIp";
            this.TaskIp.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.TaskIp.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TaskIp.ToolTipText = "IP address";
            // 
            // Port
            // 
            this.Port.HeaderText = "Port";
            this.Port.Name = "Port";
            this.Port.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Port.ToolTipText = "Port SSH=22";
            this.Port.Width = 50;
            // 
            // Run
            // 
            this.Run.HeaderText = "Run";
            this.Run.Name = "Run";
            this.Run.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Run.Text = "Run";
            this.Run.Width = 50;
            // 
            // Configuration
            // 
            this.Configuration.HeaderText = "Configuration";
            this.Configuration.Name = "Configuration";
            this.Configuration.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Configuration.Width = 80;
            // 
            // Profile
            // 
            this.Profile.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.Profile.HeaderText = "Profile";
            this.Profile.Name = "Profile";
            this.Profile.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Profile.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Profile.Width = 300;
            // 
            // TastList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1039, 450);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonConf);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.dataGridViewTask);
            this.Controls.Add(this.bRunAll);
            this.Name = "TastList";
            this.Text = "Task List";
            this.Load += new System.EventHandler(this.fSSHTest_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTask)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Limits BinaryFormatter in buttonLoad_Click to the types that Save writes.
    /// </summary>
    internal sealed class TaskListBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null for a name it cannot resolve. Null matches none of the
            // checks, so it also ends in the exception.
            Type t = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));

            // cTask[] is listed because List<cTask> is stored together with its backing array.
            if (t == typeof(List<TastList.cTask>) ||
                t == typeof(TastList.cTask) ||
                t == typeof(TastList.cTask[]) ||
                t == typeof(TastList.cConInfo))
            {
                return t;
            }

            throw new SerializationException("Unexpected type in stored data: " + typeName);
        }
    }
    

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles and text rendering must be set before the first form is created. Run
            // returns when the form closes, but SSH threads that are still running keep the
            // process alive.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TastList());
        }
    }
}
