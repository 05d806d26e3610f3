/*
 * Tests the bookmarks: a settings dialog writes five name and URL slots to a list file in the
 * program folder, the menu shows an item per filled slot, and picking one hands its URL to the
 * registered http handler. The file is deleted before and after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ToBlog.Tests
{
    public class UrlTests : IDisposable
    {
        readonly string listPath = Photos.ProgramFile("URLList.txt");

        /// <summary>
        /// File.Delete does nothing when the file is missing, so this and Dispose give each test an
        /// empty start.
        /// </summary>
        public UrlTests()
        {
            File.Delete(listPath);
        }

        public void Dispose()
        {
            File.Delete(listPath);
        }

        /// <summary>
        /// Reads Available rather than Visible, since Visible is false while the item's drop-down
        /// is closed; slot numbers start at 1.
        /// </summary>
        static bool Shown(BlogSizeForm form, int slot)
        {
            return Ui.Get<ToolStripMenuItem>(form, "ToolStripMenuItemURLOpen" + slot).Available;
        }

        [Fact]
        public void SettingBookmarksWritesTheListAndTheMenuShowsThem()
        {
            Ui.Run(() =>
            {
                using (var form = Photos.ShowMain())
                {
                    Assert.False(Shown(form, 1));
                    Assert.False(Ui.Get<ToolStripSeparator>(form, "toolStripURLSep").Available);
                    Ui.OnNextDialog(f =>
                    {
                        var names = Ui.Get<TextBox[]>(f, "textBoxNames");
                        var urls = Ui.Get<TextBox[]>(f, "textBoxUrls");
                        names[0].Text = "ブログ";
                        urls[0].Text = "http://a.example/";
                        names[2].Text = "写真";
                        urls[2].Text = "http://c.example/";
                        Ui.Get<Button>(f, "buttonSave").PerformClick();
                    });
                    Photos.Click(form, "ToolStripMenuItemURLSetting");

                    // Each slot is written as name, tab, URL in code page 932, so an empty slot is
                    // a lone tab; text box index 2 becomes menu slot 3.
                    Assert.Equal(new[] { "ブログ\thttp://a.example/", "\t", "写真\thttp://c.example/", "\t", "\t" },
                        File.ReadAllLines(listPath, Encoding.GetEncoding(932)));
                    Assert.True(Shown(form, 1));
                    Assert.Equal("ブログ", Ui.Get<ToolStripMenuItem>(form, "ToolStripMenuItemURLOpen1").Text);
                    Assert.False(Shown(form, 2));
                    Assert.True(Shown(form, 3));
                    Assert.Equal("写真", Ui.Get<ToolStripMenuItem>(form, "ToolStripMenuItemURLOpen3").Text);
                    Assert.False(Shown(form, 4));
                    Assert.True(Ui.Get<ToolStripSeparator>(form, "toolStripURLSep").Available);

                    // The dialog shows what is saved; Cancel writes nothing.
                    byte[] saved = File.ReadAllBytes(listPath);
                    Ui.OnNextDialog(f =>
                    {
                        Assert.Equal("写真", Ui.Get<TextBox[]>(f, "textBoxNames")[2].Text);
                        Assert.Equal("http://c.example/", Ui.Get<TextBox[]>(f, "textBoxUrls")[2].Text);
                        // Typing into slot 2 and cancelling must leave the bytes on disk and slot
                        // 2's hidden menu item unchanged.
                        Ui.Get<TextBox[]>(f, "textBoxNames")[1].Text = "x";
                        Ui.Get<Button>(f, "buttonCancel").PerformClick();
                    });
                    Photos.Click(form, "ToolStripMenuItemURLSetting");
                    Assert.Equal(saved, File.ReadAllBytes(listPath));
                    Assert.False(Shown(form, 2));
                }
            });
        }

        [Fact]
        public void OpeningABookmarkHandsItsUrlToTheDefaultBrowser()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
            string browser = Path.Combine(root, "stubs", "browser.sh");
            // A shell script stub, made executable, is registered as the http open command with
            // the URL as one quoted argument.
            Process.Start("chmod", "+x \"" + browser + "\"").WaitForExit();
            using (var key = Registry.ClassesRoot.CreateSubKey("http\\shell\\open\\command"))
                key.SetValue("", "\"" + browser + "\" \"%1\"");
            string log = Path.Combine(Photos.NewFolder(), "browser.log");
            Environment.SetEnvironmentVariable("BLOGSIZE_BROWSER_LOG", log);
            // Slot 1 is empty, so the only bookmark is slot 2, whose URL holds double quotes.
            File.WriteAllText(listPath, "\t\r\nA\thttp://a.example/?q=\"x\"\r\n", Encoding.GetEncoding(932));

            Ui.Run(() =>
            {
                using (var form = Photos.ShowMain())
                    Photos.Click(form, "ToolStripMenuItemURLOpen2");
            });
            // The stub runs as a separate process, so the test polls up to 100 times at 100 ms for
            // the log, then waits 200 ms more.
            for (int i = 0; i < 100 && !File.Exists(log); i++) Thread.Sleep(100);
            Thread.Sleep(200);
            // Each quote in the URL must arrive as %22.
            Assert.Equal(new[] { "http://a.example/?q=%22x%22" }, File.ReadAllLines(log));
        }
    }
}
