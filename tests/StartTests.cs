/*
 * Opens the main window with no photo and checks its title, its icon and the menu bar's items in
 * order, then that every item stays on the bar rather than in the overflow once the client area is
 * 370 wide.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ToBlog.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensWithItsMenus()
        {
            Ui.Run(() =>
            {
                using (var form = new BlogSizeForm())
                {
                    // Show and DoEvents let the window create its handle and lay out before
                    // anything is read.
                    form.Show();
                    Application.DoEvents();
                    Assert.Equal("BlogSize", form.Text);
                    var menu = Ui.Get<MenuStrip>(form, "menuStrip1");
                    Assert.Equal(new[] { "ファイル", "保存履歴", "回転", "リサイズ", "明るさ", "鮮明", "URL" },
                        menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
                    Assert.NotNull(form.Icon);
                    // All fit on the bar, also once a photo narrows the window to 370.
                    form.ClientSize = new System.Drawing.Size(370, 300);
                    Application.DoEvents();
                    Assert.All(menu.Items.Cast<ToolStripItem>(), i => Assert.Equal(ToolStripItemPlacement.Main, i.Placement));
                }
            });
        }
    }
}
