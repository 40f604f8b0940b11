/*
 * Drives the TastList form by invoking its private event handlers through reflection and reading
 * its private grid field, then checks Tasks, conInfo, grid cells and captured console output. Each
 * test builds a fresh form while the test binary folder is current, then works inside a new
 * temporary folder where Save and Load write their files. PATH gets the stubs folder prepended,
 * and Dispose restores it along with Console.Out. A WinForms timer answers modal dialogs while
 * ShowDialog blocks the test thread. Parallel runs are disabled because every test changes
 * process-wide state: the current directory, PATH and Console.Out.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SSH_Test.Tests
{
    // Each job through TastList as the program joins it. The SSH runs need the stand-in
    // switches of stubs/switches on 127.0.0.1:22; the RAC9 runs find stubs/racadm.exe on PATH.
    public class TastListTests : IDisposable
    {
        /// <summary>
        /// Found once per run, by walking up from the binary folder until some ancestor holds a
        /// folder named stubs.
        /// </summary>
        static readonly string Stubs = FindStubs();
        readonly string path = Environment.GetEnvironmentVariable("PATH");
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;
        readonly TastList form;
        /// <summary>
        /// Each test gets a new random folder under the temp path; the constructor creates it and
        /// Dispose deletes it with everything in it.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TastListTests()
        {
            // The form is built with the binary folder current, so what it reads relatively at
            // construction, profile.json included, comes from there. Only afterwards does the
            // current directory move to the empty temp folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Environment.SetEnvironmentVariable("PATH", Stubs + Path.PathSeparator + path);
            form = new TastList();
            Environment.CurrentDirectory = Directory.CreateDirectory(folder).FullName;
            // Output reads the captured text under a lock on Console.Out, so it can poll while
            // runs are still writing.
            Console.SetOut(TextWriter.Synchronized(output));
        }

        public void Dispose()
        {
            // Undoes the constructor's changes. The current directory moves to Stubs before the
            // delete, because a folder that is the current directory cannot be removed on Windows.
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("PATH", path);
            form.Dispose();
            Environment.CurrentDirectory = Stubs;
            Directory.Delete(folder, true);
        }

        static string FindStubs()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                // BaseDirectory usually ends in a separator, and TrimEnd removes it so
                // GetDirectoryName steps up one level: bin\Debug\ becomes bin\Debug, then bin.
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return Path.Combine(dir, "stubs");
        }

        /// <summary>
        /// Looks up the private field by the name dataGridViewTask, so renaming that field in
        /// TastList breaks every test that uses the grid.
        /// </summary>
        static DataGridView GridOf(TastList target) => (DataGridView)typeof(TastList).GetField("dataGridViewTask", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        DataGridView Grid => GridOf(form);

        /// <summary>
        /// Invokes a private handler with a null sender. Reflection wraps anything it throws in
        /// TargetInvocationException, so the inner exception is rethrown for Assert.Throws to
        /// match.
        /// </summary>
        void Call(string handler, EventArgs e, TastList target = null)
        {
            try
            {
                typeof(TastList).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target ?? form, new object[] { null, e });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// In these tests, column 5 starts a task's run and column 6 opens its credential dialog.
        /// </summary>
        void Click(int column, int row) => Call("dataGridViewTask_CellContentClick", new DataGridViewCellEventArgs(column, row));

        void AddTask(string device, string user, string profile)
        {
            // The task number is one past the current count, so the first task gets 1. The
            // address, port and password are fixed: the seventh argument is the password that the
            // credential test expects to survive.
            var task = new TastList.cTask(form.Tasks.Count + 1, "test", device, "127.0.0.1", "22", user, "stand-in", "");
            task.sProfile = profile;
            form.Tasks.Add(task);
        }

        string Output()
        {
            lock (Console.Out) { return output.ToString(); }
        }

        // Waits up to 30 seconds for text in the console output, and returns the output.
        string WaitFor(string text)
        {
            // Polls every 100 ms for up to 30 seconds; if the text never appears, Assert.Contains
            // fails and shows the captured output.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!Output().Contains(text) && DateTime.Now < end)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.Contains(text, Output());
            return Output();
        }

        // Answers the next modal dialog from a timer: fill sets its text boxes, then OK closes it.
        static void Answer(Action<Form> fill)
        {
            // A Forms timer ticks through the message loop that ShowDialog keeps pumping on the
            // test thread, so the tick can reach the dialog that is blocking the test.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // A tick that fires before the dialog is up finds no modal form and waits for the
                // next one.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null) return;
                timer.Stop();
                // OK is clicked in the finally, so ShowDialog returns even when an assertion
                // inside fill fails.
                try { fill(dialog); }
                finally { dialog.AcceptButton.PerformClick(); }
            };
            timer.Start();
        }

        static string Box(Form dialog, string name, string text = null)
        {
            // Finds the control by its designer Name among the dialog's top-level controls; called
            // without text, it only reads.
            Control box = dialog.Controls[name];
            if (text != null) box.Text = text;
            return box.Text;
        }

        [Fact]
        public void StartOffersTheProfilesOfProfileJson()
        {
            // Column 7 is the profile combo. Its DataSource is the list of Profile objects the
            // form read at construction, kept in file order.
            var column = (DataGridViewComboBoxColumn)Grid.Columns[7];
            var profiles = ((System.Collections.Generic.List<Profile>)column.DataSource);
            Assert.Equal(new[] { "Switch backup", "Catalyst backup", "iDRAC info" }, profiles.Select(p => p.ProfileName));
            Assert.Equal(new[] { "SSH", "SSH_Catalyst", "RAC9" }, profiles.Select(p => p.ProfileType));
            Assert.Equal("Task List", form.Text);

            // Started where there is no profile.json, the column offers nothing.
            using (var empty = new TastList())
            {
                Assert.Empty((System.Collections.IList)((DataGridViewComboBoxColumn)GridOf(empty).Columns[7]).DataSource);
            }
        }

        [Fact]
        public void GridEditsFillTheTaskAndItsProfileName()
        {
            form.Show();
            DataGridView grid = Grid;
            // Columns 5 and 6 are not typed into here; they are the run and credential cells,
            // which respond to clicks.
            string[][] rows = { new[] { "1", "core switch", "sw1", "127.0.0.1", "22", "", "", "Switch backup" },
                                new[] { "2", "access switch", "sw2", "127.0.0.2", "23", "", "", "Catalyst backup" } };
            foreach (int row in new[] { 0, 1 })
            {
                foreach (int column in new[] { 0, 1, 2, 3, 4, 7 })
                {
                    // Editing cells of the grid's new row commits a task for it, so after both
                    // rows Tasks holds two entries.
                    grid.CurrentCell = grid[column, row];
                    grid.BeginEdit(true);
                    // The profile cell edits through a ComboBox, so the value is chosen by its
                    // exact display text; every other cell takes typed text.
                    if (grid.EditingControl is ComboBox combo)
                        combo.SelectedIndex = combo.FindStringExact(rows[row][column]);
                    else
                        grid.EditingControl.Text = rows[row][column];
                    grid.EndEdit();
                }
            }
            Assert.Equal(2, form.Tasks.Count);
            TastList.cTask task = form.Tasks[1];
            Assert.Equal(new[] { "access switch", "sw2", "127.0.0.2", "23", "Catalyst backup" },
                new[] { task.sTaskDescription, task.sTaskDevice, task.sTaskIP, task.uTaskPort, task.sProfile });
            Assert.Equal("Catalyst backup", grid[7, 1].FormattedValue);

            // A click on a column header leaves each row on its task.
            foreach (int column in new[] { 7, 1 })
            {
                // The protected OnColumnHeaderMouseClick is called directly, with row -1 marking
                // the header. After clicks on column 7 and then column 1, row 0 must still show
                // sw1 and row 1 sw2.
                typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid,
                    new object[] { new DataGridViewCellMouseEventArgs(column, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
                Assert.Equal(new[] { "sw1", "sw2" }, new[] { grid[2, 0].Value, grid[2, 1].Value });
            }
        }

        [Fact]
        public void CredentialDialogSetsTheTaskAndAnEmptyFieldKeepsItsValue()
        {
            AddTask("sw1", "old", "Switch backup");
            // The dialog must open showing the task's current user. It is then answered with a new
            // user and an empty password, and the asserts below check that the old password stays.
            Answer(d => { Assert.Equal("old", Box(d, "textBoxUsername")); Box(d, "textBoxUsername", "admin"); Box(d, "textBoxPassword", ""); });
            Click(6, 0);
            Assert.Equal("admin", form.Tasks[0].sUsername);
            Assert.Equal("stand-in", form.Tasks[0].sPassword);
        }

        [Fact]
        public void GeneralConfigurationIsSavedAndSeedsTheDialogAgain()
        {
            string[] names = { "TftpIP", "SftpIP", "SftpUsername", "SftpPassword", "IDracIP", "IDracUsername", "IDracPassword" };
            // Each box gets its own suffix name plus "!", such as TftpIP!, so two swapped fields
            // show up as a mismatch.
            Answer(d => { foreach (string n in names) Box(d, "textBox" + n, n + "!"); });
            Call("buttonConf_Click", EventArgs.Empty);
            TastList.cConInfo c = form.conInfo;
            Assert.Equal(names.Select(n => n + "!"), new[] { c.sTftpIP, c.sSftpIP, c.sSftpUsername, c.sSftpPassword, c.sIDracIP, c.sIDracUsername, c.sIDracPassword });

            string[] seen = null;
            // The second opening only reads the boxes, which checks that the dialog is seeded from
            // the saved conInfo.
            Answer(d => seen = names.Select(n => Box(d, "textBox" + n)).ToArray());
            Call("buttonConf_Click", EventArgs.Empty);
            Assert.Equal(names.Select(n => n + "!"), seen);
        }

        [Fact]
        public void SaveWritesBothFilesAndNothingWithoutTasks()
        {
            Call("buttonSave_Click", EventArgs.Empty);
            // With no tasks, Save writes neither file.
            Assert.False(File.Exists("tasklist.dat") || File.Exists("ftpInfo.dat"));

            AddTask("sw1", "switch", "Switch backup");
            Call("buttonSave_Click", EventArgs.Empty);
            Assert.True(File.Exists("tasklist.dat") && File.Exists("ftpInfo.dat"));
        }

        [Fact]
        public void LoadRebuildsTheGridFromTheSavedFiles()
        {
            AddTask("sw1", "switch", "Switch backup");
            AddTask("rac", "root", "iDRAC info");
            // This value must come back on a fresh form through the saved files.
            form.conInfo.sIDracIP = "127.0.0.1";
            // Before the first Save, Load leaves the list as it is.
            Call("buttonLoad_Click", EventArgs.Empty);
            Assert.Equal(2, form.Tasks.Count);
            Call("buttonSave_Click", EventArgs.Empty);

            // A second form starts without these tasks. Load alone must restore them, their
            // profile names and conInfo, and fill the grid rows, with the number shown as "2" for
            // the second task.
            using (var loaded = new TastList())
            {
                Call("buttonLoad_Click", EventArgs.Empty, loaded);
                Assert.Equal(new[] { "sw1", "rac" }, loaded.Tasks.Select(t => t.sTaskDevice));
                Assert.Equal("iDRAC info", loaded.Tasks[1].sProfile);
                Assert.Equal("127.0.0.1", loaded.conInfo.sIDracIP);
                DataGridView grid = GridOf(loaded);
                Assert.Equal("rac", grid[2, 1].Value);
                Assert.Equal("2", grid[0, 1].FormattedValue);
                Assert.Equal("iDRAC info", grid[7, 1].Value);
            }
        }

        [Fact]
        public void LoadRefusesATypeTheBinderDoesNotAllow()
        {
            using (Stream stream = File.Create("tasklist.dat"))
            {
                // An ArrayList holding one string is written as tasklist.dat; Load must throw
                // SerializationException instead of returning it.
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new System.Collections.ArrayList { "x" });
            }
            File.WriteAllText("ftpInfo.dat", "");
            Assert.Throws<SerializationException>(() => Call("buttonLoad_Click", EventArgs.Empty));
        }

        // Runs one switch task and returns the console output and the file name of its tftp command.
        string RunSwitch(string user, string profile, string runner, out string file)
        {
            form.conInfo.sTftpIP = "127.0.0.1";
            AddTask("sw1", user, profile);
            // Column 5 starts the run; the run's end is detected by Disconnected appearing in the
            // console within 30 seconds.
            Click(5, 0);
            string log = WaitFor("Disconnected");

            Assert.Contains(user + ": \"show version\" done, 2 words", log);
            // Takes the file name from the logged copy command; it must start with the device name
            // and end in .txt, e.g. sw1_x.txt.
            file = Regex.Match(log, "From " + runner + @" sw1: copy running-config tftp://127\.0\.0\.1/(\S+)").Groups[1].Value;
            Assert.Matches(@"^sw1_[^/]+\.txt$", file);
            return log;
        }

        [Fact]
        public void RunSshLogsInInsideTheShellAndCopiesToTftp()
        {
            string log = RunSwitch("switch", "Switch backup", "fSSH", out string file);
            Assert.Contains("From fSSH sw1: User Name:", log);
            Assert.Contains("switch#", log);
            Assert.Contains("Transfer of running-config to 127.0.0.1:" + file + " completed.", log);

            // A refused login ends that task alone.
            AddTask("sw2", "switch", "Switch backup");
            // Only the second task's password differs, and its refused login must appear under
            // sw2.
            form.Tasks[1].sPassword = "wrong";
            Click(5, 1);
            WaitFor("From fSSH sw2: Permission denied");
        }

        [Fact]
        public void RunSshCatalystTakesThePromptAndAnswersTheCopyQuestions()
        {
            string log = RunSwitch("catalyst", "Catalyst backup", "fSSH_Catalyst", out string file);
            Assert.Matches(@"From fSSH_Catalyst sw1: Stand-in switch catalyst\. Authorized access only\.\s+catalyst#", log);
            Assert.Contains("Destination filename [" + file + "]?", log);
            Assert.Contains("running-config copied to tftp://127.0.0.1/" + file, log);
        }

        [Fact]
        public void RunRac9RunsRacadmForEachCommand()
        {
            form.conInfo.sIDracIP = "127.0.0.1";
            form.conInfo.sIDracUsername = "root";
            form.conInfo.sIDracPassword = "two words";
            AddTask("rac", "", "iDRAC info");
            Click(5, 0);
            // Output is read without waiting, so the RAC9 run has to finish before Click returns.
            string log = Output();

            // Each of the profile's two commands logs the connection line once, giving 2 matches.
            // The password "two words" is 9 characters counting the space, so it reached racadm as
            // one argument.
            Assert.Equal(2, Regex.Matches(log, @"iDRAC 127\.0\.0\.1, user root, password of 9 characters").Count);
            Assert.Contains("getsysinfo: done with 0 argument(s)", log);
            Assert.Contains("get: done with 1 argument(s): iDRAC.Info.Version", log);
        }

        [Fact]
        public void RunRac9WithoutRacadmReportsEachCommandAndGoesOn()
        {
            // With PATH pointing nowhere, racadm cannot start; each of the two commands must log
            // its own error and the run moves on to the next.
            Environment.SetEnvironmentVariable("PATH", "/nonexistent");
            AddTask("rac", "", "iDRAC info");
            Click(5, 0);
            Assert.Equal(2, Regex.Matches(Output(), "Error: .*UAC prompt").Count);
        }

        [Fact]
        public void RunAllRunsEveryTask()
        {
            form.conInfo.sIDracIP = "127.0.0.1";
            form.conInfo.sTftpIP = "127.0.0.1";
            AddTask("rac", "", "iDRAC info");
            AddTask("sw1", "switch", "Switch backup");
            // Run All must start both tasks: the RAC9 line is logged, and the switch task's log
            // ends in Disconnected.
            Call("bRunAll_Click", EventArgs.Empty);
            string log = WaitFor("Disconnected");

            Assert.Contains("From RAC9 rac: iDRAC 127.0.0.1", log);
            Assert.Contains("Transfer of running-config to 127.0.0.1:sw1_", log);
        }
    }
}
