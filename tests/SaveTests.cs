/*
 * Tests saving from the main window and the history window that lists saved files. Each test
 * starts and ends with no SaveList.txt beside the program, writes its photos to its own temp
 * folder, and reads the history in code page 932. The saves go to fixed folders, to My Pictures,
 * or to a path given in the file dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ToBlog.Tests
{
    public class SaveTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so the history
        /// file is deleted before and after every test.
        /// </summary>
        readonly string historyPath = Photos.ProgramFile("SaveList.txt");
        readonly string dir = Photos.NewFolder();

        public SaveTests()
        {
            File.Delete(historyPath);
        }

        public void Dispose()
        {
            File.Delete(historyPath);
        }

        static Bitmap Load(string path)
        {
            using (var fs = File.OpenRead(path))
                return new Bitmap(Image.FromStream(fs));
        }

        static string Save(BlogSizeForm form, string item)
        {
            // The message answer is set up before the click, and null is returned if no message
            // appeared.
            string said = null;
            Photos.AnswerMessage(m => said = m);
            Photos.Click(form, item);
            return said;
        }

        string[] History()
        {
            // Code page 932 is Shift-JIS, the encoding used for the history file in these tests.
            return File.ReadAllLines(historyPath, Encoding.GetEncoding(932));
        }

        [Fact]
        public void SaveToThePhotosFolderWritesTheShownPictureOrTheFrame()
        {
            string photo = Photos.Make(dir, "a.jpg", 400, 300);
            string saved = Path.Combine(dir, "Blog_a.jpg");
            Ui.Run(() =>
            {
                using (var form = Photos.Open(photo))
                {
                    string said = Save(form, "ToolStripMenuItemFileSave0");
                    Assert.Equal("\"" + dir + "\\Blog_a.jpg\"\nを保存しました。", said);
                    using (var b = Load(saved))
                        Assert.Equal(new Size(320, 240), b.Size);

                    var pb = Ui.Get<PictureBox>(form, "m_PictureBox1");
                    // The drag goes backwards, from (180,70) to (140,20), and the saved image is
                    // 40x50, that is |180−140| by |70−20|, in shown pixels. The frame straddles x
                    // 160, where the shown red half ends. So saved x 5 comes from shown x 145,
                    // which is red, and saved x 35 from shown x 175, which is blue.
                    Ui.Call(pb, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 180, 70, 0));
                    Ui.Call(pb, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 140, 20, 0));
                    Save(form, "ToolStripMenuItemSaveSameFolder");
                    using (var b = Load(saved))
                    {
                        Assert.Equal(new Size(40, 50), b.Size);
                        Color left = b.GetPixel(5, 25), right = b.GetPixel(35, 25);
                        Assert.True(left.R > 200 && left.B < 60, left.ToString());
                        Assert.True(right.B > 200 && right.R < 60, right.ToString());
                    }

                    // A drag along one axis frames no area, so the whole picture is saved.
                    Ui.Call(pb, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 20, 0));
                    Ui.Call(pb, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 100, 70, 0));
                    Save(form, "ToolStripMenuItemSaveSameFolder");
                    using (var b = Load(saved))
                        Assert.Equal(new Size(320, 240), b.Size);
                }
            });
        }

        [Fact]
        public void SaveToTheBlogFoldersCreatesThemAndRecordsTheNewestFirst()
        {
            string photo = Photos.Make(dir, "a.jpg", 400, 300);
            string other = Photos.Make(dir, "b.jpg", 400, 300);
            string pictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            string mine = Path.Combine(pictures, "Blog", "Blog_a.jpg");
            // The file is deleted first so that its existence afterwards proves this run wrote it.
            File.Delete(mine);
            try
            {
                Ui.Run(() =>
                {
                    using (var form = Photos.Open(photo))
                    {
                        Save(form, "ToolStripMenuItemFileSave1");
                        Save(form, "ToolStripMenuItemSaveMyPicture");
                        Save(form, "ToolStripMenuItemSaveSameFolderBlog");
                        Photos.Drop(form, other);
                        Save(form, "ToolStripMenuItemFileSave2");
                    }
                });
                Assert.True(File.Exists(Path.Combine(dir, "Blog", "Blog_a.jpg")));
                Assert.True(File.Exists(mine));
                Assert.True(File.Exists(Path.Combine(pictures, "Blog", "Blog_b.jpg")));
                // Four saves reach only three distinct files, and three entries are expected,
                // newest first. So a path saved twice is expected to be listed once.
                Assert.Equal(new[] { pictures + "\\Blog\\Blog_b.jpg", dir + "\\Blog\\Blog_a.jpg", pictures + "\\Blog\\Blog_a.jpg" }, History());
            }
            finally
            {
                // The My Pictures files are removed even if an assertion fails.
                File.Delete(mine);
                File.Delete(Path.Combine(pictures, "Blog", "Blog_b.jpg"));
            }
        }

        [Fact]
        public void SaveToAChosenPlaceWritesTheChosenFileAndCancelWritesNothing()
        {
            string photo = Photos.Make(dir, "a.jpg", 400, 300);
            string chosen = Path.Combine(Photos.NewFolder(), "mine.jpg");
            Ui.Run(() =>
            {
                using (var form = Photos.Open(photo))
                {
                    Photos.AnswerFileDialog(chosen);
                    Save(form, "ToolStripMenuItemAnotherSave");
                    // The history holds just the chosen path.
                    Assert.Equal(new[] { chosen }, History());

                    Photos.AnswerFileDialog(null);
                    // Cancelling this save must write nothing and leave the history unchanged, so
                    // the photo folder still holds only a.jpg.
                    Photos.Click(form, "ToolStripMenuItemContextAnotherSave");
                }
            });
            using (var b = Load(chosen))
                Assert.Equal(new Size(320, 240), b.Size);
            Assert.Equal(new[] { chosen }, History());
            Assert.Equal(new[] { "a.jpg" }, Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName));
        }

        static void ShowHistory(BlogSizeForm form, Action<ImageListForm> answer)
        {
            // The handler is set up before the click, because the click opens the history window.
            Ui.OnNextDialog(f => answer((ImageListForm)f));
            Photos.Click(form, "ToolStripMenuItemHistory");
        }

        [Fact]
        public void HistoryWindowListsTheFilesStillThereAndShowsTheSelectedOne()
        {
            string photo = Photos.Make(dir, "a.jpg", 400, 300);
            string gone = Path.Combine(dir, "gone.jpg");
            string bad = Path.Combine(dir, "bad.jpg");
            File.WriteAllText(bad, "not a picture");
            // Four entries: an existing photo, a missing file, a file that is not an image, and a
            // second 30x20 photo.
            string[] history = { photo, gone, bad, Photos.Make(dir, "b.jpg", 30, 20) };
            File.WriteAllLines(historyPath, history, Encoding.GetEncoding(932));
            Ui.Run(() =>
            {
                using (var form = Photos.ShowMain())
                {
                    ShowHistory(form, list =>
                    {
                        var lb = Ui.Get<ListBox>(list, "lb");
                        // Only the two readable photos are listed. Afterwards the file drops the
                        // missing entry but keeps the unreadable one.
                        Assert.Equal(2, lb.Items.Count);
                        lb.SelectedIndex = 1;
                        var label = Ui.Get<PathLabel>(list, "pathLabel1");
                        Assert.Equal(history[3], label.Text);
                        lb.SelectedIndex = 0;
                        Assert.Equal(photo, label.Text);

                        var pb = Ui.Get<PictureBox>(list, "pb");
                        using (var canvas = new Bitmap(pb.Width, pb.Height))
                        {
                            using (var g = Graphics.FromImage(canvas))
                            {
                                g.Clear(Color.White);
                                Ui.Call(pb, "OnPaint", new PaintEventArgs(g, new Rectangle(Point.Empty, pb.Size)));
                                // A path with eight repeated folders must be shortened so that it
                                // keeps the first folder and the file name, with "\...\" between
                                // them.
                                string longPath = "\\photos" + string.Concat(Enumerable.Repeat("\\a-rather-long-folder-name", 8)) + "\\picture.jpg";
                                string shortened = (string)Ui.Call(label, "FitToWidth", g, longPath);
                                Assert.StartsWith("\\photos\\", shortened);
                                Assert.Contains("\\...\\", shortened);
                                Assert.EndsWith("\\picture.jpg", shortened);
                            }
                            // 40 pixels left of centre is expected to fall on the photo's red
                            // half.
                            Color left = canvas.GetPixel(pb.Width / 2 - 40, pb.Height / 2);
                            Assert.True(left.R > 200 && left.B < 60, left.ToString());
                        }

                        // button2 is expected to show a message, which is answered with OK, and to
                        // put the selected path on the clipboard.
                        Photos.AnswerMessage(m => { });
                        Ui.Get<Button>(list, "button2").PerformClick();
                        Assert.Equal(photo, Clipboard.GetText());
                        list.Close();
                    });
                }
            });
            Assert.Equal(new[] { photo, bad, history[3] }, History());
        }

        [Fact]
        public void HistoryWindowWithoutHistorySaysSoAndDeletingTheHistoryAsksFirst()
        {
            string photo = Photos.Make(dir, "a.jpg", 400, 300);
            Ui.Run(() =>
            {
                using (var form = Photos.ShowMain())
                {
                    string said = null;
                    Photos.AnswerMessage(m => said = m);
                    Photos.Click(form, "ToolStripMenuItemHistory");
                    Assert.Equal("保存履歴がありません。", said);

                    File.WriteAllLines(historyPath, new[] { photo });
                    ShowHistory(form, list =>
                    {
                        // Answering No must keep the history file, and answering Yes deletes it.
                        // The question text is checked after the Yes.
                        Photos.AnswerMessage(m => said = m, DialogResult.No);
                        Ui.Get<Button>(list, "button1").PerformClick();
                        Assert.True(File.Exists(historyPath));
                        Photos.AnswerMessage(m => said = m, DialogResult.Yes);
                        Ui.Get<Button>(list, "button1").PerformClick();
                        Assert.Equal("保存履歴を全て削除していいですか？", said);
                    });
                }
            });
            Assert.False(File.Exists(historyPath));
        }
    }
}
