/*
 * These tests run the add-in loader's Initialize, and sometimes CmdHK, against a local update
 * folder that Serve fills with a version.txt and a files tree. RunClosingForms runs each call
 * while a background thread closes every dialog or toast it opens and records its type, caption
 * and control texts for the assertions. The tests share the loader folder's activeSYVENIX.txt and
 * the server folder. Each test therefore restores the active file and serves version 1.0.0 with no
 * files in its finally block, so the next test starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace IxtaZa.Tests
{
    /// <summary>
    /// J01, AutoCAD load: Loader48.Initialize -> Class1.UpdateVaLoadDLL against the update stand-in
    /// (stubs/server/start.sh, folder BRIRENO_UPDATE_DIR or /tmp/brireno-updates).
    /// </summary>
    public class UpdaterTests
    {
        /// <summary>
        /// Falls back to /tmp/brireno-updates when the environment variable is unset; Serve writes
        /// version.txt and files/ here.
        /// </summary>
        static readonly string ServerDir = Environment.GetEnvironmentVariable("BRIRENO_UPDATE_DIR") ?? "/tmp/brireno-updates";
        /// <summary>
        /// Folder of the assembly holding Class1; downloaded files and cleanup-list deletions land
        /// relative to it.
        /// </summary>
        static readonly string LoaderDir = Path.GetDirectoryName(typeof(global::BrireNo.Update.Class1).Assembly.Location);

        [Fact]
        public void NewerVersion_DownloadsListedFilesBesideLoader_AndAppliesCleanupList()
        {
            string active = Path.Combine(LoaderDir, "activeSYVENIX.txt");
            // The update overwrites the active file, so its prior text is kept for the finally
            // block.
            string activeBefore = File.ReadAllText(active);
            // Sits one level above LoaderDir and is named in the cleanup list as
            // "../outside_upd.txt", so it shows whether cleanup can climb out of the folder.
            string outside = Path.Combine(Path.GetDirectoryName(LoaderDir), "outside_upd.txt");
            try
            {
                Serve("9.9.9", new Dictionary<string, string> {
                    { "activeSYVENIX.txt", "# payload-version=9.9.9\n24.0=IxtaZa.dll\n" },
                    { "cleanupSYVENIX.txt", "old_upd.dll\n../outside_upd.txt\n" },
                    { "sub/new_upd.txt", "new" } });
                // Pre-created so the cleanup entry old_upd.dll has something to delete.
                File.WriteAllText(Path.Combine(LoaderDir, "old_upd.dll"), "old");
                File.WriteAllText(outside, "keep");

                // The completion toast can appear after Initialize returns, so the helper keeps
                // polling until it has been recorded.
                var forms = RunClosingForms(() => new global::BrireNo.Loader48.Loader().Initialize(),
                    seen => seen.Any(s => s.Contains("Cập nhật hoàn tất")));

                Assert.Contains(forms, s => s.Contains("Đã nâng cấp lên phiên bản mới V9.9.9"));
                // Records start with the form's type name, so this rules out any MessageBox form.
                Assert.DoesNotContain(forms, s => s.StartsWith("MessageBox"));
                Assert.Equal("new", File.ReadAllText(Path.Combine(LoaderDir, "sub", "new_upd.txt")));
                Assert.Equal("9.9.9", global::BrireNo.Update.Class1.GetPayloadVersionFromTxt(active));
                Assert.False(File.Exists(Path.Combine(LoaderDir, "old_upd.dll")));
                Assert.True(File.Exists(outside)); // the cleanup list reaches nothing outside the loader's folder
            }
            finally
            {
                File.WriteAllText(active, activeBefore);
                if (Directory.Exists(Path.Combine(LoaderDir, "sub"))) Directory.Delete(Path.Combine(LoaderDir, "sub"), true);
                foreach (var f in new[] { "cleanupSYVENIX.txt", "old_upd.dll" }) File.Delete(Path.Combine(LoaderDir, f));
                File.Delete(outside);
                Serve("1.0.0", new Dictionary<string, string>());
            }
        }

        [Fact]
        public void SameVersion_DownloadsNothing_AndCommandAsksToCheckForUpdate()
        {
            // Serving the version already installed means the check should find nothing newer.
            string version = global::BrireNo.Update.Class1.GetPayloadVersionFromTxt(Path.Combine(LoaderDir, "activeSYVENIX.txt"));
            var stdout = Console.Out;
            var output = new StringWriter();
            try
            {
                Serve(version, new Dictionary<string, string> { { "sub/new_upd.txt", "new" } });
                // CmdHK's reply is written to the console, so output is captured here.
                Console.SetOut(output);

                // With a null predicate the helper returns as soon as the action finishes.
                var forms = RunClosingForms(() => { var loader = new global::BrireNo.Loader48.Loader(); loader.Initialize(); loader.CmdHK(); }, null);

                Assert.Empty(forms);
                Assert.False(File.Exists(Path.Combine(LoaderDir, "sub", "new_upd.txt")));
                // Under Mono the running process has no AutoCAD file version, so no DLL is chosen.
                Assert.Contains("Vui lòng kiểm tra cập nhật phiên bản mới", output.ToString());
            }
            finally
            {
                Console.SetOut(stdout);
                Serve("1.0.0", new Dictionary<string, string>());
            }
        }

        [Fact]
        public void NoVersionOnServer_OrBrokenActiveFile_LoaderAlertsInsteadOfThrowing()
        {
            string active = Path.Combine(LoaderDir, "activeSYVENIX.txt");
            string activeBefore = File.ReadAllText(active);
            var stdout = Console.Out;
            var output = new StringWriter();
            try
            {
                Console.SetOut(output);
                File.Delete(Path.Combine(ServerDir, "version.txt")); // the check answers success false, no version
                var forms = RunClosingForms(() => { var loader = new global::BrireNo.Loader48.Loader(); loader.Initialize(); loader.CmdHK(); }, null);
                // Counts by type prefix, so toast forms recorded in the same list are not counted.
                Assert.Equal(2, forms.Count(s => s.StartsWith("MessageBox"))); // the server's message, once a try
                Assert.DoesNotContain("Lỗi khi khởi tạo Loader", output.ToString());
                Assert.Contains("Vui lòng kiểm tra cập nhật phiên bản mới", output.ToString());

                Serve("1.0.0", new Dictionary<string, string>());
                File.WriteAllText(active, "# payload-version=\n24.0=IxtaZa.dll\n"); // no version to compare
                RunClosingForms(() => { var loader = new global::BrireNo.Loader48.Loader(); loader.Initialize(); loader.CmdHK(); }, null);
                // Splitting on the text and subtracting one counts its occurrences; for example,
                // "a X b X c" splits into three pieces, which means two occurrences.
                Assert.Equal(2, output.ToString().Split(new[] { "Lỗi khi khởi tạo Loader" }, StringSplitOptions.None).Length - 1);
            }
            finally
            {
                Console.SetOut(stdout);
                File.WriteAllText(active, activeBefore);
                Serve("1.0.0", new Dictionary<string, string>());
            }
        }

        // Puts a version and the update files in the stand-in's folder.
        static void Serve(string version, Dictionary<string, string> files)
        {
            string dir = Path.Combine(ServerDir, "files");
            // Wiping files/ first keeps files from an earlier Serve call from being offered again.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            foreach (var f in files)
            {
                // Keys such as sub/new_upd.txt need their parent folder before the write.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, f.Key)));
                File.WriteAllText(Path.Combine(dir, f.Key), f.Value);
            }
            File.WriteAllText(Path.Combine(ServerDir, "version.txt"), version);
        }

        // Runs action while a background thread closes every form that opens meanwhile (MessageBox, toast) and
        // records "type|caption|texts"; then waits up to 10 s more until enough(seen) holds.
        static List<string> RunClosingForms(Action action, Func<List<string>, bool> enough)
        {
            var seen = new List<string>();
            // Forms already open are seeded as handled so they are neither recorded nor closed;
            // HashSet.Add returning false later keeps each form to one close.
            var handled = new HashSet<Form>(Application.OpenForms.Cast<Form>()); // forms of earlier tests are left alone
            bool done = false;
            var closer = new Thread(() =>
            {
                // Volatile read so the loop sees the flag set by the test thread in the finally
                // block.
                while (!Volatile.Read(ref done))
                {
                    Form[] open;
                    // Enumerating OpenForms while a form opens or closes can throw; the pass is
                    // skipped and retried on the next loop.
                    try { open = Application.OpenForms.Cast<Form>().ToArray(); } catch (InvalidOperationException) { continue; }
                    // BeginInvoke needs a window handle; because of the && short-circuit, a form
                    // without one is not yet added to handled and is picked up on a later pass.
                    foreach (var f in open.Where(f => f.IsHandleCreated && handled.Add(f)))
                        f.BeginInvoke(new Action(() =>
                        {
                            // Runs on the form's own thread; the lock is needed because the test
                            // thread takes snapshots concurrently.
                            lock (seen) seen.Add(f.GetType().Name + "|" + f.Text + "|" + string.Join("|", f.Controls.Cast<Control>().Select(c => c.Text)));
                            f.Close();
                        }));
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            closer.Start();
            try
            {
                action();
                // At most 100 polls of 100 ms, about 10 s, before returning whatever was seen.
                for (int i = 0; i < 100 && enough != null && !enough(Snapshot(seen)); i++) Thread.Sleep(100);
            }
            finally { Volatile.Write(ref done, true); closer.Join(); }
            return Snapshot(seen);
        }

        /// <summary>
        /// Copies under the lock so callers can enumerate while the closer thread may still add.
        /// </summary>
        static List<string> Snapshot(List<string> seen) { lock (seen) return seen.ToList(); }
    }
}
