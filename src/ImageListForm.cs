/*
 * Shows the images recorded in SaveList.txt beside the executable as a list of thumbnails, with a
 * larger preview of the selected one. Re_List reads the history, drops paths whose files no longer
 * exist, rewrites the file with the rest and builds one ImageItem per readable image. The
 * owner-drawn ListBox sizes and paints each row from that item's thumbnail. Selecting a row sets
 * the path label and repaints the preview box, whose Paint handler reloads the file from disk on
 * every paint. Either control can drag the file out as a file drop plus a bitmap, and the buttons
 * delete the history, copy the path or open the folder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Text;

namespace ToBlog {
    public class ImageListForm : Form {
        IContainer components;

        /// <summary>
        /// Owner-drawn list whose items are ImageItem objects; every handler below casts its items
        /// to that type.
        /// </summary>
        ListBox lb;
        PictureBox pb;
        PathLabel pathLabel1;

        Button button1;
        Button button2;
        Button button3;

        /// <summary>
        /// thumbnailPadding is the padding in pixels on each side of a thumbnail; rowHeight is the
        /// target row height, so thumbnails fit in 64 - 2*3 = 58 pixels of height.
        /// </summary>
        const int thumbnailPadding = 3;
        const int rowHeight = 64;

        public ImageListForm() {
            InitializeComponent();

        }

        /// <summary>
        /// Thumbnails of the old items are disposed before clearing, since the list items are their
        /// only holder.
        /// </summary>
        void Re_List() {
            //一旦リストアイテムを削除
            foreach (ImageItem item in lb.Items) item.Thumbnail.Dispose();
            lb.Items.Clear();

            //saveリストがあるかチェック
            string path = Path.GetDirectoryName(Application.ExecutablePath);
            //バックスラッシュは半角
            path += @"\SaveList.txt";

            if( !File.Exists( path ) ) {
                MessageBox.Show( "保存履歴がありません。", "BlogSize" );
                Close();
                return;
            }


            // Code page 932 (Shift_JIS) is used both to read the history file and to write it back
            // below.
            StreamReader sr = new StreamReader( path, Encoding.GetEncoding( 932 ) );

            string line;
            List<string> list = new List<string>();

            // Each line holds one full path; paths whose file no longer exists are left out of the
            // list.
            while((line=sr.ReadLine())!=null){
                //line == one path

                if (File.Exists(line)) {
                    list.Add(line);
                }
            }

            sr.Close();

            // Close only queues the form to close; execution continues with the file emptied, the
            // loop below writes nothing and the list stays empty.
            if ( list.Count == 0 ) {
                MessageBox.Show("保存履歴がありません。", "BlogSize");
                Close();
                File.WriteAllText( path, "", Encoding.GetEncoding( 932 ) );
            }

            //ファイルの更新
            for ( int i = 0; i < list.Count; i++ ) {
                if (i==0) {
                    File.WriteAllText( path, list[i]+"\r\n", Encoding.GetEncoding( 932 ) );
                } else {
                    File.AppendAllText( path, list[i] +"\r\n", Encoding.GetEncoding( 932 ) );
                }
            }
            //ファイルの更新クリア

            Bitmap bitmap = null;
            foreach (string n in list) {

                using (FileStream file = File.OpenRead( n )) {


                    // Validation is off to load faster; a non-image file throws here and its entry
                    // is skipped.
                    System.Drawing.Image image;
                    try {
                        image = System.Drawing.Image.FromStream(file, false, false);
                    } catch (ArgumentException) {
                        continue;
                    }
                    try {

                        float p1 = 0.0f;
                        float p2 = 0.0f;


                        // Scaling happens when the image reaches the usable height or width; the
                        // smaller of the two ratios keeps the aspect ratio. For example, with a
                        // client width of 100 a 188x58 image gives p1 = 94/188 = 0.5 and p2 =
                        // 58/58 = 1.0, so it is scaled by 0.5.
                        if ((rowHeight - thumbnailPadding * 2) <= image.Height || (lb.ClientSize.Width - thumbnailPadding * 2) <= image.Width) {

                            p1 = (float)(lb.ClientSize.Width - thumbnailPadding * 2) / image.Width;
                            p2 = (float)(rowHeight - thumbnailPadding * 2) / image.Height;

                            bitmap = ImageEffects.Resize((Bitmap)image, Math.Min(p1, p2), InterpolationMode.HighQualityBicubic);

                            ImageItem item = new ImageItem();
                            item.Thumbnail = bitmap;
                            item.FilePath = n;

                            lb.Items.Add(item);

                        } else {
                            // Smaller images keep their size at factor 1.0, but still go through
                            // Resize so the item holds its own bitmap.
                            bitmap = ImageEffects.Resize((Bitmap)image, 1.0f, InterpolationMode.HighQualityBicubic);

                            ImageItem item = new ImageItem();
                            item.Thumbnail = bitmap;
                            item.FilePath = n;

                            lb.Items.Add(item);

                        }

                    } finally {
                        // The decoded source image is disposed even if Resize throws; only the
                        // bitmap returned by Resize is kept in the item.
                        if (image != null) image.Dispose();
                    }
                }
            }

            // Selecting the first row raises SelectedIndexChanged, which fills the path label and
            // the preview.
            if(lb.Items.Count!=0)
                lb.SelectedIndex = 0;

        }

        void ImageListForm_Load(object sender, EventArgs e) {

            // The form stays invisible while the list is built.
            Opacity = 0;

            //ListBoxは下にスクロールバーがデフォルトでない
            lb.ScrollAlwaysVisible = true;

            //描画をオーナードロード
            lb.DrawMode = DrawMode.OwnerDrawVariable;

            //ここで再読込
            Re_List();

            Opacity = 100;
        }

        /// <summary>
        /// Centers the thumbnail in the row; for bounds 112x64 and a 94x29 thumbnail it is drawn at
        /// x = 9, y = 17.
        /// </summary>
        void listBox1_DrawItem( object sender, DrawItemEventArgs e ) {
            if ( e.Index == -1 ) {
                return;
            }

            e.DrawBackground();


            System.Drawing.Image img = ((ImageItem)lb.Items[e.Index]).Thumbnail;
            System.Console.WriteLine( e.Index + ":" + e.Bounds );//0:{X=0,Y=0,Width=112,Height=64}

            e.Graphics.DrawImage(img, (e.Bounds.X + (e.Bounds.Width - img.Width) / 2), (e.Bounds.Y + (e.Bounds.Height - img.Height) / 2));
            e.DrawFocusRectangle();
        }
        void listBox1_MeasureItem( object sender, MeasureItemEventArgs e ) {

            System.Drawing.Image img = ((ImageItem)lb.Items[e.Index]).Thumbnail;
            // Row height is the thumbnail height plus padding on both sides, so a 58-pixel-high
            // thumbnail gives a 64-pixel row.
            e.ItemHeight = img.Height + thumbnailPadding * 2;

        }

        /// <summary>
        /// A left press starts a copy drag of the selected file, offering both its path as a file
        /// drop and the decoded image as a bitmap.
        /// </summary>
        void listBox1_MouseDown( object sender, MouseEventArgs e ) {
            //パス(file)をコピー

            if ( e.Button == MouseButtons.Left ) {

                String[] data = new String[] { ((ImageItem)lb.Items[lb.SelectedIndex]).FilePath };

                try {
                    DataObject dataObject = new DataObject( DataFormats.FileDrop, data );
                    dataObject.SetData( DataFormats.Bitmap, Image.FromStream( File.OpenRead( data[0] ) ) );

                    lb.DoDragDrop( dataObject, System.Windows.Forms.DragDropEffects.Copy );

                } catch ( Exception ) {
                    MessageBox.Show("ファイルの読み込みに失敗しました。", "BlogSize");
                    Re_List();

                }
            }
            UpdatePreview();

        }

        void listBox1_SelectedIndexChanged( object sender, EventArgs e ) {
            UpdatePreview();
        }

        void UpdatePreview() {
            if ( lb.SelectedIndex == -1 ) {
                return;
            }
            pathLabel1.Text = ((ImageItem)lb.Items[lb.SelectedIndex]).FilePath;
            // Refresh repaints the preview at once, and pictureBox1_Paint reads the selected file
            // again.
            pb.Refresh();
        }

        /// <summary>
        /// The preview is decoded from disk on each paint rather than cached. It is scaled by the
        /// smaller of the box-to-image ratios when the image is at least as large as the box in
        /// either dimension; for example, a 508x209 image in the 254x209 box gives ratios 0.5 and
        /// 1.0, so it is scaled by 0.5 and centered.
        /// </summary>
        void pictureBox1_Paint( object sender, PaintEventArgs e ) {
            if ( lb.SelectedIndex != -1 ) {

                try {
                    using (FileStream file = File.OpenRead(((ImageItem)lb.Items[lb.SelectedIndex]).FilePath)) {

                        using (System.Drawing.Image image = System.Drawing.Image.FromStream(file, false, false)) {

                            float p1 = 0.0f;
                            float p2 = 0.0f;



                            if (pb.Height <= image.Height || pb.Width <= image.Width) {

                                p1 = (float)pb.Width / image.Width;
                                p2 = (float)pb.Height / image.Height;


                                using (Image preview = ImageEffects.Resize((Bitmap)image, Math.Min(p1, p2), InterpolationMode.HighQualityBicubic)) {

                                    e.Graphics.DrawImage(preview, new Point((pb.Width - preview.Width) / 2, (pb.Height - preview.Height) / 2));
                                }

                            } else {
                                using (Image preview = ImageEffects.Resize((Bitmap)image, 1.0f, InterpolationMode.HighQualityBicubic)) {
                                    e.Graphics.DrawImage(preview, new Point((pb.Width - preview.Width) / 2, (pb.Height - preview.Height) / 2));
                                }
                            }

                        }

                    }
                } catch (Exception) {
                    MessageBox.Show("ファイルの読み込みに失敗しました。", "BlogSize");
                    Re_List();
                }
            }
        }

        /// <summary>
        /// Same drag as in listBox1_MouseDown, started from the preview; it does not update the
        /// preview afterwards.
        /// </summary>
        void pictureBox1_MouseDown( object sender, MouseEventArgs e ) {
            //パス(file)をコピー

            if ( e.Button == MouseButtons.Left ) {

                String[] data = new String[] { ((ImageItem)lb.Items[lb.SelectedIndex]).FilePath };

                try {
                    DataObject dataObject = new DataObject( DataFormats.FileDrop, data );
                    dataObject.SetData( DataFormats.Bitmap, Image.FromStream( File.OpenRead( data[0] ) ) );


                    pb.DoDragDrop( dataObject, System.Windows.Forms.DragDropEffects.Copy );
                } catch ( Exception ) {
                    MessageBox.Show("ファイルの読み込みに失敗しました。", "BlogSize");
                    Re_List();
                }

            }
        }

        /// <summary>
        /// After a Yes answer the whole history file is deleted and the form closes.
        /// </summary>
        void button1_Click( object sender, EventArgs e ) {
            DialogResult result = MessageBox.Show( "保存履歴を全て削除していいですか？", "BlogSize", MessageBoxButtons.YesNo );

            if ( result == DialogResult.Yes ) {
                string path = Path.GetDirectoryName(Application.ExecutablePath);

                path += @"\SaveList.txt";

                File.Delete( path );
                Close();
            }
        }

        /// <summary>
        /// Copies the full path of the selected image to the clipboard as text.
        /// </summary>
        void button2_Click(object sender, EventArgs e) {
            Clipboard.SetText(((ImageItem)( lb.Items[lb.SelectedIndex] )).FilePath );
            MessageBox.Show("画像のファイルパスをクリップボードにコピーしました。", "BlogSize");
        }


        /// <summary>
        /// Passes the folder of the selected image to Process.Start, which lets the shell open that
        /// folder.
        /// </summary>
        void button3_Click(object sender, EventArgs e) {
            string txt = Path.GetDirectoryName(((ImageItem)(lb.Items[lb.SelectedIndex])).FilePath);

             Process.Start( txt );
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 112-pixel-wide list on the left, the preview with two buttons to its right,
        /// the delete button under the list and the path label along the bottom. The form starts at
        /// zero opacity and stays out of the taskbar.
        /// </summary>
        void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ImageListForm));
            lb = new ListBox();
            pb = new PictureBox();
            button1 = new Button();
            button2 = new Button();
            button3 = new Button();
            pathLabel1 = new PathLabel();
            ((ISupportInitialize)pb).BeginInit();
            this.SuspendLayout();

            lb.AllowDrop = true;
            lb.FormattingEnabled = true;
            lb.ItemHeight = 12;
            lb.Location = new Point(0, 0);
            lb.Name = "listBox1";
            lb.Size = new Size(112, 232);
            lb.TabIndex = 0;
            lb.DrawItem += new DrawItemEventHandler(listBox1_DrawItem);
            lb.MeasureItem += new MeasureItemEventHandler(listBox1_MeasureItem);
            lb.SelectedIndexChanged += new EventHandler(listBox1_SelectedIndexChanged);
            lb.MouseDown += new MouseEventHandler(listBox1_MouseDown);

            pb.BackColor = Color.White;
            pb.Location = new Point(112, 0);
            pb.Name = "pictureBox1";
            pb.Size = new Size(254, 209);
            pb.TabIndex = 2;
            pb.TabStop = false;
            pb.MouseDown += new MouseEventHandler(pictureBox1_MouseDown);
            pb.Paint += new PaintEventHandler(pictureBox1_Paint);

            button1.Location = new Point(0, 232);
            button1.Name = "button1";
            button1.Size = new Size(112, 24);
            button1.TabIndex = 4;
            button1.Text = "全保存履歴の削除";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);

            button2.Location = new Point(112, 209);
            button2.Name = "button2";
            button2.Size = new Size(254, 24);
            button2.TabIndex = 5;
            button2.Text = "画像のフォルダ＋ファイル名をクリップボードにコピー";
            button2.UseVisualStyleBackColor = true;
            button2.Click += new EventHandler(button2_Click);

            button3.Location = new Point(112, 232);
            button3.Name = "button3";
            button3.Size = new Size(254, 24);
            button3.TabIndex = 6;
            button3.Text = "画像のフォルダを開く";
            button3.UseVisualStyleBackColor = true;
            button3.Click += new EventHandler(button3_Click);

            pathLabel1.Location = new Point(1, 259);
            pathLabel1.Name = "pathLabel1";
            pathLabel1.Size = new Size(365, 20);
            pathLabel1.TabIndex = 3;
            pathLabel1.Text = "pathLabel1";

            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(365, 275);
            this.Controls.Add(button3);
            this.Controls.Add(button2);
            this.Controls.Add(button1);
            this.Controls.Add(pathLabel1);
            this.Controls.Add(pb);
            this.Controls.Add(lb);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "FormRev";
            Opacity = 0;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "BlogSize";
            Load += new EventHandler(ImageListForm_Load);
            ((ISupportInitialize)pb).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Pairs a list row's thumbnail with the path it was loaded from; the thumbnail is disposed
        /// when Re_List rebuilds the list.
        /// </summary>
        class ImageItem {
            public System.Drawing.Image Thumbnail;
            public string FilePath;
        }

    }
}
