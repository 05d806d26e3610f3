/*
 * A Windows Forms window that loads one image, turns it upright, scales it into a square box
 * chosen by a zoom value, applies gamma and a sharpness pass, lets the user drag a crop rectangle,
 * and writes the result as a quality-100 JPEG. Every zoom or rotation change reloads the file from
 * disk through MyOpen, which rebuilds picture1 and then calls ShowAdjusted. Brightness and
 * sharpness changes only rerun ShowAdjusted on picture1, so effects never pile up on an earlier
 * result. SaveFile crops and encodes the image shown in m_PictureBox1, using the selection
 * coordinates kept by the mouse handlers. Two text files beside the executable keep state between
 * runs: URLList.txt feeds the five URL menu items, and SaveList.txt lists saved paths, newest
 * first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.ComponentModel;

namespace ToBlog
{
	public class BlogSizeForm : Form
	{
		/// <summary>
		/// Wheel delta of one notch. BlogSizeForm_MouseWheel divides Delta by this, so one notch
		/// forward raises zoom by 1 and one notch back lowers it by 1.
		/// </summary>
		private const int MOUSE_WHEEL = 120;

		private string url1;
		private string url2;
		private string url3;
		private string url4;
		private string url5;
		/// <summary>
		/// The scaled and rotated image built by MyOpen, before gamma and sharpness are applied.
		/// ShowAdjusted always starts from this image, so repeated slider moves do not compound.
		/// </summary>
		private Image picture1;
		/// <summary>
		/// Sharpness slider value, 0 to 100 in its dialog, passed to
		/// ImageEffects.ApplyErrorDiffusionBlend. It is set back to 0 on every new open.
		/// </summary>
		private int sharpness;
		/// <summary>
		/// Quarter turns clockwise, applied after the orientation tag: 0 is none, 1 is 90, 2 is 180
		/// and 3 is 270 degrees. The rotate handlers keep it in 0..3, and MyOpen applies it to the
		/// freshly read file.
		/// </summary>
		private int rotation;
		/// <summary>
		/// Position in the double-click colour cycle, 0 to 4. It starts at 0, which is black.
		/// </summary>
		private int frameColorIndex;
		/// <summary>
		/// Path of the loaded file, null until a file is first chosen. Zoom and rotation changes
		/// reload this path, and SaveFile builds output names from it.
		/// </summary>
		private string sourceFilePath;
		/// <summary>
		/// selectionStart is where the left button went down and selectionEnd where the drag is now
		/// or ended. They are not sorted, so the start may be the larger value.
		/// </summary>
		private int selectionStartX;
		private int selectionStartY;
		private int selectionEndX;
		private int selectionEndY;
		/// <summary>
		/// True from a left-button press on the picture until its release. MouseMove and MouseUp
		/// update the selection end only while it is set.
		/// </summary>
		private bool cutFlag;
		private IContainer components;
		private PictureBox m_PictureBox1;
		private OpenFileDialog openFileDialog1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem ToolStripMenuItemContextSave;
		private ToolStripMenuItem ToolStripMenuItemContextOpen;
		private ToolStripMenuItem ToolStripMenuItemFileSave0;
		private ToolStripMenuItem ToolStripMenuItemFileSave1;
		private ToolStripMenuItem ToolStripMenuItemFileSave2;
		private ToolStripMenuItem ToolStripMenuItemContextAnotherSave;
		private SaveFileDialog SaveFileDialog1;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripStatusLabel toolStripStatusLabel1;
		private StatusStrip statusStrip1;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem ToolStripMenuItemFile;
		private ToolStripMenuItem ToolStripMenuItemFileOpen;
		private ToolStripMenuItem ToolStripMenuItemSave;
		private ToolStripMenuItem ToolStripMenuItemAnotherSave;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem ToolStripMenuItemSaveSameFolder;
		private ToolStripMenuItem ToolStripMenuItemSaveSameFolderBlog;
		private ToolStripMenuItem ToolStripMenuItemSaveMyPicture;
		private ToolStripMenuItem ToolStripMenuItemExit;
		private ToolStripSeparator toolStripSeparator7;
		private ToolStripMenuItem ToolStripMenuItemKoudo;
		private ToolStripMenuItem ToolStripMenuItemRotate;
		private ToolStripMenuItem ToolStripMenuItemRotateRight;
		private ToolStripMenuItem ToolStripMenuItemRotateLeft;
		private ToolStripMenuItem ToolStripMenuItemRotateBack;
		private ToolStripMenuItem ToolStripMenuItemResize;
		private ToolStripDropDownButton toolStripDropDownButton1;
		private ToolStripMenuItem ToolStripMenuItemFrameYellow;
		private ToolStripMenuItem ToolStripMenuItemFrameGreen;
		private ToolStripMenuItem ToolStripMenuItemFrameRed;
		private ToolStripMenuItem ToolStripMenuItemFrameWhite;
		private ToolStripMenuItem ToolStripMenuItemFrameBlack;
		private ToolStripMenuItem toolStripMenuItemURL;
		private ToolStripMenuItem ToolStripMenuItemURLOpen1;
		private ToolStripMenuItem ToolStripMenuItemURLOpen2;
		private ToolStripMenuItem ToolStripMenuItemURLOpen3;
		private ToolStripMenuItem ToolStripMenuItemURLOpen4;
		private ToolStripMenuItem ToolStripMenuItemURLOpen5;
		private ToolStripSeparator toolStripURLSep;
		private ToolStripMenuItem ToolStripMenuItemURLSetting;
		private ToolTip m_toolTip;
		private ToolStripMenuItem ToolStripMenuItemSharpness;
		private ToolStripMenuItem ToolStripMenuItemHistory;

		private void LoadUrls()
		{
			string myPath = Path.GetDirectoryName(Application.ExecutablePath);
			myPath += "\\URLList.txt";

			// Without the file, every URL item and the separator are hidden, which leaves only the
			// settings item.
			if (!File.Exists(myPath))
			{
				ToolStripMenuItemURLOpen1.Visible = false;
				ToolStripMenuItemURLOpen2.Visible = false;
				ToolStripMenuItemURLOpen3.Visible = false;
				ToolStripMenuItemURLOpen4.Visible = false;
				ToolStripMenuItemURLOpen5.Visible = false;
				toolStripURLSep.Visible = false;
			}
			else
			{
				// Decoded as code page 932, the same encoding SaveFile uses for SaveList.txt.
				StreamReader sr = new StreamReader(myPath, Encoding.GetEncoding(932));

				string line;
				int i = 1;
				// All five items are hidden first, so a slot whose line was removed or emptied
				// since the last load does not stay visible with old text. This matters because
				// LoadUrls runs again after the settings dialog returns Yes.
				ToolStripMenuItemURLOpen1.Visible = false;
				ToolStripMenuItemURLOpen2.Visible = false;
				ToolStripMenuItemURLOpen3.Visible = false;
				ToolStripMenuItemURLOpen4.Visible = false;
				ToolStripMenuItemURLOpen5.Visible = false;

				bool anyVisible = false;

                while ((line = sr.ReadLine()) != null)
                {
                    string[] fields = line.Split(new char[] { '\t' });
					// A line needs at least one tab with non-blank text before it. "Name<TAB>"
					// qualifies with an empty URL, while "Name" alone or "<TAB>url" is skipped but
					// still uses up its slot number.
					if (fields.Length > 1 && !fields[0].Trim().Equals(""))
					{
						switch (i)
						{
							case 1:
								ToolStripMenuItemURLOpen1.Text = fields[0];
								url1 = fields[1];
								ToolStripMenuItemURLOpen1.Visible = true;
								anyVisible = true;
								break;
							case 2:
								ToolStripMenuItemURLOpen2.Text = fields[0];
								url2 = fields[1];
								ToolStripMenuItemURLOpen2.Visible = true;
								anyVisible = true;
								break;
							case 3:
								ToolStripMenuItemURLOpen3.Text = fields[0];
								url3 = fields[1];
								ToolStripMenuItemURLOpen3.Visible = true;
								anyVisible = true;
								break;
							case 4:
								ToolStripMenuItemURLOpen4.Text = fields[0];
								url4 = fields[1];
								ToolStripMenuItemURLOpen4.Visible = true;
								anyVisible = true;
								break;
							case 5:
								ToolStripMenuItemURLOpen5.Text = fields[0];
								url5 = fields[1];
								ToolStripMenuItemURLOpen5.Visible = true;
								anyVisible = true;
								break;
						}
					}

					i++;
				}
				sr.Close();

				// The separator between the URL items and the settings item appears only when at
				// least one URL item is visible.
				if (anyVisible)
				{
					toolStripURLSep.Visible = true;
				}
				else
				{
					toolStripURLSep.Visible = false;
				}
			}
		}

		/// <summary>
		/// Brightness value: divided by 100 it gives the gamma used in ShowAdjusted; the default is
		/// 127.
		/// </summary>
		private int brightness = 127;
		/// <summary>
		/// Zoom step, 1 to 100, clamped by every handler that changes it. The default of 31 gives a
		/// 240-pixel box.
		/// </summary>
		private int zoom = 31;
		private Color m_FrameColor = Color.Black;
		/// <summary>
		/// Box size in pixels that MyOpen fits the image into, set to 120 + (zoom - 1) * 4: zoom 1
		/// gives 120, zoom 31 gives 240 and zoom 100 gives 516. MyLoad replaces the initial 120
		/// before any image is opened.
		/// </summary>
		private long hsize = 120L;
		private long wsize = 120L;

		/// <summary>
		/// Builds the controls only. The picture box mouse and paint handlers are attached later,
		/// in MyLoad.
		/// </summary>
		public BlogSizeForm()
		{
			MyInitialize();
		}

		//サイズ変更を反映
		private void ApplyZoom()
		{
			// Recomputes the box and reloads the file, so the new size is taken from the
			// full-resolution source and not from the already reduced picture1. Before any file is
			// open, only the numbers change.
			hsize = 120 + (zoom - 1) * 4;
			wsize = hsize;
			if (sourceFilePath != null)
			{
				MyOpen(sourceFilePath);
			}
		}

		//フォーム表示直後
		private void MyLoad(object sender, EventArgs e)
		{
			// Mouse and paint handlers are attached here, after construction, and MyFormClosing
			// detaches the four picture box ones again. The status text stays empty until MyOpen
			// writes the size line.
			m_toolTip.SetToolTip(m_PictureBox1, "ここをドラッグすると切り抜きできます。");
			toolStripStatusLabel1.Text = "";
		
			//マウスホイールイベントを定義
			this.MouseWheel += new MouseEventHandler(this.BlogSizeForm_MouseWheel);
			//マウスイベントの割り当て
			m_PictureBox1.MouseDown += new MouseEventHandler(this.PictureBoxMouseDown);
			m_PictureBox1.MouseMove += new MouseEventHandler(this.PictureBoxMouseMove);
			m_PictureBox1.MouseUp += new MouseEventHandler(this.PictureBoxMouseUp);
			m_PictureBox1.Paint += new PaintEventHandler(this.PictureBoxPaint);

			// Fills the URL menu before the user can open it.
			LoadUrls();

			// Brings hsize and wsize in line with the default zoom of 31, which is 240 pixels.
			hsize = 120 + (zoom - 1) * 4;
			wsize = hsize;
		}

		//フォーカスを取得したとき
		private void MyMouseEnter(object sender, EventArgs e)
		{
			// Taking focus when the pointer enters lets the form receive wheel events for
			// BlogSizeForm_MouseWheel without a click first.
			this.Focus();
		}

		//マウスホイールイベント
		private void BlogSizeForm_MouseWheel(object sender, MouseEventArgs e)
		{
			// A delta of +240 (two notches up) adds 2 and -120 subtracts 1. Partial deltas below
			// 120 truncate to 0 in integer division and change nothing.
			zoom += e.Delta / MOUSE_WHEEL;

			if (zoom < 1)
			{
				zoom = 1;
			}
			if (zoom > 100)
			{
				zoom = 100;
			}

			// Runs even when no file is open; then only the box size changes.
			ApplyZoom();
		}

		/// <summary>
		/// Loads an image and rebuilds the display. With a path, it reuses that path and keeps the
		/// current zoom, rotation, brightness and sharpness. With null, it resets brightness, zoom
		/// and sharpness (not rotation) and shows the file dialog. If that dialog is cancelled, the
		/// previous sourceFilePath is reloaded; only when no file was ever chosen does the form
		/// close.
		/// </summary>
		private void MyOpen(string s)
		{
			//ファイルを開く
			if (s != null)
			{
				sourceFilePath = s;
			}
			else
			{
				brightness = 127;
				zoom = 31;
				hsize = 120 + (zoom - 1) * 4;
				sharpness = 0;
				wsize = hsize;

				// Only jpg, gif and bmp are offered, and the working directory is restored after
				// the dialog closes.
				openFileDialog1.Filter =
				"JPGファイル(*.jpg)|*.jpg|gif files (*.gif)|*.gif|bmp files (*.bmp)|*.bmp";
				openFileDialog1.Title = "BlogSize:サイズ変更/切抜きをするファイルを開く";
				openFileDialog1.FilterIndex = 0;
				openFileDialog1.RestoreDirectory = true;

				// Cleared so the dialog does not prefill the placeholder name set in MyInitialize.
				openFileDialog1.FileName = "";

				//ダイアログを表示する
				if (openFileDialog1.ShowDialog() == DialogResult.OK)
				{
					//OKボタンがクリックされたとき、選択されたファイル名を表示する
					sourceFilePath = openFileDialog1.FileName;
				}
			}

			if (sourceFilePath == null)
			{
				//プログラムを終了
				Close();

				return;
			}

			try
			{
				// GDI+ needs the stream open for the image's whole lifetime, which the nested
				// using blocks provide until picture1 has been built.
				using (FileStream fs = File.OpenRead(sourceFilePath))
				{
					using (Image source = Image.FromStream(fs, false, false))
					{
						// 画像の向きを取得
						ushort nOrientation1 = GetOrientationInt16((Bitmap)source);

						// 画像の向きを呼び戻す for JPEG
						switch (nOrientation1)
						{
							// Values 3, 4, 6 and 8 are turned or flipped upright here. Any other
							// value, including the 0 returned when the tag is missing, leaves the
							// pixels as stored.
							case 3:
								source.RotateFlip(RotateFlipType.Rotate180FlipNone);
								break;
							case 4:
								source.RotateFlip(RotateFlipType.Rotate180FlipX);
								break;
							case 6:
								source.RotateFlip(RotateFlipType.Rotate90FlipNone);
								break;
							case 8:
								source.RotateFlip(RotateFlipType.Rotate270FlipNone);
								break;
						}

						switch (rotation)
						{
							// Rotate90FlipNone turns clockwise, so rotation 1 is a right turn and
							// 3 a left turn, matching the rotate handlers.
							case 1:
								source.RotateFlip(RotateFlipType.Rotate90FlipNone);
								break;
							case 3:
								source.RotateFlip(RotateFlipType.Rotate270FlipNone);
								break;
							case 2:
								source.RotateFlip(RotateFlipType.Rotate180FlipNone);
								break;
							case 0:
								source.RotateFlip(RotateFlipType.RotateNoneFlipNone);
								break;
						}

						float scale = 0.0f;

						// Shrinks so the shorter side equals the box size; pictures are never
						// enlarged. At zoom 31 (box 240), a 4000x3000 photo is landscape, so scale
						// = 240 / 3000 = 0.08 and it becomes 320x240. A 3000x4000 photo scales by
						// width, 240 / 3000, to 240x320. A 200x300 image has its shorter side
						// under 240 and keeps scale 1.0.
						if (hsize <= source.Height || wsize <= source.Width)
						{
							if (source.Height >= source.Width)
							{
								if (wsize < source.Width)
								{
									scale = wsize / (float)source.Width;
								}
								else
								{
									scale = 1.0f;
								}
							}
							else
							{
								if (hsize <= source.Height)
								{
									scale = hsize / (float)source.Height;
								}
								else
								{
									scale = 1.0f;
								}
							}

							picture1 = ImageEffects.Resize((Bitmap)source, scale, InterpolationMode.HighQualityBicubic);
						}
						else
						{
							// Both sides already fit inside the box, so the image keeps its size.
							scale = 1.0f;
							picture1 = ImageEffects.Resize((Bitmap)source, scale, InterpolationMode.HighQualityBicubic);
						}
						// Shows the size after rotation and the displayed size, for example
						// 4000x3000→320x240.
						toolStripStatusLabel1.Text = source.Width.ToString() + "x" + source.Height.ToString() + "→" +
						picture1.Width.ToString() + "x" + picture1.Height.ToString();

						// Client width is the picture width plus 16, but at least 370. A
						// 240-pixel-wide picture therefore gets a 370-wide window and is centred
						// at x = (370 - 240) / 2 = 65.
						int ww = picture1.Width + 16;
						if (ww < 370)
						{
							ww = 370;
						}

						m_PictureBox1.Size = new Size(picture1.Width, picture1.Height);
						// The y term reduces to (menu height + status height + 16) / 2 + 8, which
						// does not depend on the picture. With the heights 38 and 24 set in
						// MyInitialize, that is 78 / 2 + 8 = 47.
						m_PictureBox1.Location = new Point((ww - picture1.Width) / 2, (picture1.Height + menuStrip1.Height + statusStrip1.Height + 16 - picture1.Height) / 2 + 8);

						// ShowAdjusted needs picture1 and fills m_PictureBox1.Image before the
						// window is resized and repainted.
						ShowAdjusted();

						this.ClientSize = new System.Drawing.Size(ww, picture1.Height + menuStrip1.Height + statusStrip1.Height + 16);
						// A new picture clears any selection and ends a drag in progress, because
						// the old coordinates may lie outside the new size.
						selectionStartX = 0;
						selectionStartY = 0;
						selectionEndX = 0;
						selectionEndY = 0;
						cutFlag = false;

						this.Activate();
						this.Refresh();

                        // Replaces the context-menu save texts set in MyInitialize with the
                        // shorter folder labels.
                        ToolStripMenuItemFileSave0.Text = "開いたフォルダ\\";
						ToolStripMenuItemFileSave1.Text = "開いたフォルダ\\Blog\\";
						ToolStripMenuItemFileSave2.Text = "マイピクチャー\\Blog\\";

						// Enables the editing menus that MyInitialize leaves disabled, so they
						// stay unusable until a file has loaded.
						ToolStripMenuItemKoudo.Enabled = true;
						ToolStripMenuItemRotate.Enabled = true;
						ToolStripMenuItemResize.Enabled = true;
						ToolStripMenuItemSharpness.Enabled = true;
					}
				}
			}
			catch
			{
				// Any failure in opening, decoding or resizing lands here. After the message box,
				// nothing further in the method runs.
				MessageBox.Show("画像が不正なため読み込むことができませんでした。", "BlogSize");
				return;
			}
		}

		/// <summary>
		/// Draws the crop overlay over the picture box's own image. cl and ct become the top-left
		/// corner of the rectangle spanned by start and end, whichever corner the drag began from;
		/// cw and ch are its size. Nothing is drawn unless both are non-zero. A drag from (100, 80)
		/// back to (40, 20) gives cl 40, ct 20, cw 60 and ch 60.
		/// </summary>
		private void PictureBoxPaint(object sender, PaintEventArgs e)
		{
			if (m_PictureBox1.Image != null)
			{
				int cw = Math.Abs(selectionEndX - selectionStartX);
				int ch = Math.Abs(selectionEndY - selectionStartY);

				int cl = selectionStartX;
				int ct = selectionStartY;

				if (selectionStartX != selectionEndX && selectionStartY != selectionEndY)
				{
					if (selectionStartX > selectionEndX && selectionStartY > selectionEndY)
					{
						cl = selectionEndX;
						ct = selectionEndY;
					}
					else if (selectionStartX > selectionEndX && selectionStartY < selectionEndY)
					{
						cl = selectionEndX;
						ct = selectionStartY;
					}
					else if (selectionStartX < selectionEndX && selectionStartY > selectionEndY)
					{
						cl = selectionStartX;
						ct = selectionEndY;
					}
					else if (selectionStartX < selectionEndX && selectionStartY < selectionEndY)
					{
						cl = selectionStartX;
						ct = selectionStartY;
					}

					// The frame colour brush draws both the dashed rectangle and the size label.
					using (SolidBrush myBrush = new SolidBrush(m_FrameColor))
					{
						using (Pen myPen = new Pen(myBrush, 1.0f))
						{
							//背景処理
							using (Bitmap myBitmap = new Bitmap(m_PictureBox1.Width, m_PictureBox1.Height))
							{
								using (Graphics myGraphics = Graphics.FromImage(myBitmap))
								{
									myGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

									System.Drawing.Imaging.ColorMatrix cMx = new System.Drawing.Imaging.ColorMatrix();
									cMx.Matrix00 = 1.0f;
									cMx.Matrix11 = 1.0f;
									cMx.Matrix22 = 1.0f;
									cMx.Matrix33 = 0.3f;	//背景を半透明に表示
									cMx.Matrix44 = 1.0f;

									//新しいImageAttributesの作成
									System.Drawing.Imaging.ImageAttributes iA = new System.Drawing.Imaging.ImageAttributes();
									//ColorMatrixを設定する
									iA.SetColorMatrix(cMx);

									myGraphics.Clear(Color.White);			//透過を無視して背景を白に設定
									myGraphics.Clear(Color.Transparent);	//キャンバスの background color を無色にします。

									using (SolidBrush myBrush2 = new SolidBrush(Color.Black))
									{
										// The four fills cover everything left of, right of, above
										// and below the selection. Parts past the bitmap edge are
										// clipped, and the selection rectangle itself is never
										// filled.
										myGraphics.FillRectangle(myBrush2, 0, 0, cl, m_PictureBox1.Height);
										myGraphics.FillRectangle(myBrush2, cl + cw, 0, m_PictureBox1.Width, m_PictureBox1.Height);
										myGraphics.FillRectangle(myBrush2, cl, 0, cl + cw, ct);
										myGraphics.FillRectangle(myBrush2, cl, ct + ch, m_PictureBox1.Width, m_PictureBox1.Height);

										// Drawn through iA, so the mask's alpha is multiplied by
										// 0.3.
										e.Graphics.DrawImage(myBitmap, new Rectangle(0, 0, m_PictureBox1.Width, m_PictureBox1.Height),
											0, 0, m_PictureBox1.Width, m_PictureBox1.Height, GraphicsUnit.Pixel, iA);
									}

									//枠線(破線)の描画
									myPen.DashStyle = DashStyle.Dash;
									e.Graphics.DrawRectangle(myPen, cl, ct, cw, ch);

									//切り抜きサイズ表示
									e.Graphics.DrawString(cw.ToString() + "x" + ch.ToString(), this.Font, myBrush, cl + 2, ct + 2);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ends the drag on left release and stores the final corner, clamped to 0..Width-1 and
		/// 0..Height-1. A release outside the picture box still gives a point on the image; with a
		/// 320-wide box, X = 400 becomes 319 and X = -15 becomes 0.
		/// </summary>
		private void PictureBoxMouseUp(object sender, MouseEventArgs mouseEvent)
		{
			if (cutFlag)
			{
				if (mouseEvent.Button == MouseButtons.Left)
				{
					cutFlag = false;

					if (mouseEvent.X >= 0 && mouseEvent.X <= m_PictureBox1.Width - 1)
					{
						selectionEndX = mouseEvent.X;
					}
					else
					{
						if (mouseEvent.X < 0)
						{
							selectionEndX = 0;
						}
						if (mouseEvent.X > m_PictureBox1.Width - 1)
						{
							selectionEndX = m_PictureBox1.Width - 1;
						}
					}

					if (mouseEvent.Y >= 0 && mouseEvent.Y <= m_PictureBox1.Height - 1)
					{
						selectionEndY = mouseEvent.Y;
					}
					else
					{
						if (mouseEvent.Y < 0)
						{
							selectionEndY = 0;
						}
						if (mouseEvent.Y > m_PictureBox1.Height - 1)
						{
							selectionEndY = m_PictureBox1.Height - 1;
						}
					}

					m_PictureBox1.Refresh();
				}
			}
		}

		/// <summary>
		/// Uses the same clamping as PictureBoxMouseUp on every move with the left button held, so
		/// the overlay follows the pointer. Refresh repaints at once instead of waiting for the
		/// next idle paint.
		/// </summary>
		private void PictureBoxMouseMove(object sender, MouseEventArgs mouseEvent)
		{
			if (cutFlag)
			{
				if (mouseEvent.Button == MouseButtons.Left)
				{
					if (mouseEvent.X >= 0 && mouseEvent.X <= m_PictureBox1.Width - 1)
					{
						selectionEndX = mouseEvent.X;
					}
					else
					{
						if (mouseEvent.X < 0)
						{
							selectionEndX = 0;
						}
						if (mouseEvent.X > m_PictureBox1.Width - 1)
						{
							selectionEndX = m_PictureBox1.Width - 1;
						}
					}

					if (mouseEvent.Y >= 0 && mouseEvent.Y <= m_PictureBox1.Height - 1)
					{
						selectionEndY = mouseEvent.Y;
					}
					else
					{
						if (mouseEvent.Y < 0)
						{
							selectionEndY = 0;
						}
						if (mouseEvent.Y > m_PictureBox1.Height - 1)
						{
							selectionEndY = m_PictureBox1.Height - 1;
						}
					}
					m_PictureBox1.Refresh();
				}
			}
		}

		/// <summary>
		/// Starts a new selection at the press point with end equal to start. PictureBoxPaint and
		/// SaveFile both treat that as no selection until the pointer moves on both axes, so a
		/// plain click clears an earlier rectangle.
		/// </summary>
		private void PictureBoxMouseDown(object sender, MouseEventArgs mouseEvent)
		{
			if (cutFlag == false)
			{
				if (mouseEvent.Button == MouseButtons.Left)
				{
					cutFlag = true;
					selectionStartX = mouseEvent.X;
					selectionStartY = mouseEvent.Y;
					selectionEndX = mouseEvent.X;
					selectionEndY = mouseEvent.Y;
					m_PictureBox1.Refresh();
				}
			}
		}

		//ダブルクリックで選択枠色を切り替え
		private void PictureBoxMouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Cycles the colour through black, white, red, green, yellow and back to black; the
			// first double-click after start gives white. Only m_FrameColor changes here.
			frameColorIndex++;
			if (frameColorIndex > 4)
			{
				frameColorIndex = 0;
			}

			switch (frameColorIndex)
			{
				case 0:
					m_FrameColor = Color.Black;
					break;
				case 1:
					m_FrameColor = Color.White;
					break;
				case 2:
					m_FrameColor = Color.Red;
					break;
				case 3:
					m_FrameColor = Color.Green;
					break;
				case 4:
					m_FrameColor = Color.Yellow;
					break;
			}
		}

		//終了
		private void MyFormClosing(object sender, EventArgs e)
		{
			// Exit handler: detaches the four picture box handlers attached in MyLoad, then closes
			// the form.
			m_PictureBox1.MouseDown -= new MouseEventHandler(this.PictureBoxMouseDown);
			m_PictureBox1.MouseMove -= new MouseEventHandler(this.PictureBoxMouseMove);
			m_PictureBox1.MouseUp -= new MouseEventHandler(this.PictureBoxMouseUp);
			m_PictureBox1.Paint -= new PaintEventHandler(this.PictureBoxPaint);
			Close();
		}

		//フォームリセット
		private void MyReset(object sender, EventArgs e)
		{
			// Target of both Open items. Resets every view setting, rotation included, then lets
			// MyOpen show the file dialog. MyOpen(null) alone would leave rotation unchanged.
			rotation = 0;

			zoom = 31;
			hsize = 120 + (zoom - 1) * 4;
			wsize = hsize;

			//濃淡変更をリセット
			sharpness = 0;

			//コントラスト
			brightness = 127;

			MyOpen(null);
		}

		private void MyDragDrop(object sender, DragEventArgs e)
		{
			// Opens the first dropped file with all settings reset, like MyReset but without the
			// dialog; any further dropped files are ignored. It is wired to both the form and the
			// picture box.
			string[] tmp = (string[])e.Data.GetData(DataFormats.FileDrop, false);
			if (tmp.Length > 0)
			{
				rotation = 0;
				sharpness = 0;
				zoom = 31;
				hsize = 120 + (zoom - 1) * 4;
				wsize = hsize;
				brightness = 127;

				MyOpen(tmp[0]);
			}
		}

		private void MyDragEnter(object sender, DragEventArgs e)
		{
			//ドラッグされているデータがファイルの時はコピーを許可
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		//同一フォルダに保存
		private void ToolStripMenuItemSaveSameFolder_Click(object sender, EventArgs e)
		{
			// The string is a key that SaveFile compares literally, so it must match the text
			// there exactly.
			SaveFile("同一フォルダ");
		}

		//同一フォルダのBlogフォルダに保存
		private void ToolStripMenuItemSaveSameFolderBlog_Click(object sender, EventArgs e)
		{
			SaveFile("同一フォルダBLOG");
		}

		//マイピクチャ
		private void ToolStripMenuItemSaveMyPicture_Click(object sender, EventArgs e)
		{
			SaveFile("マイピクチャー");
		}

		//回転順回転
		private void ToolStripMenuItemRotateRight_Click(object sender, EventArgs e)
		{
			// Advances one quarter turn clockwise, wrapping 3 to 0. The file is then reloaded, so
			// the turn applies to the original and not to the displayed copy, and the reload
			// clears the selection.
			if (rotation == 0)
			{
				rotation = 1;
			}
			else if (rotation == 1)
			{
				rotation = 2;
			}
			else if (rotation == 2)
			{
				rotation = 3;
			}
			else if (rotation == 3)
			{
				rotation = 0;
			}
			MyOpen(sourceFilePath);
		}

		//回転逆回転
		private void ToolStripMenuItemRotateLeft_Click(object sender, EventArgs e)
		{
			// Counter-clockwise step: 0 goes to 3, and every other value drops by one.
			if (rotation == 0)
			{
				rotation = 3;
			}
			else if (rotation == 1)
			{
				rotation = 0;
			}
			else if (rotation == 2)
			{
				rotation = 1;
			}
			else if (rotation == 3)
			{
				rotation = 2;
			}

			MyOpen(sourceFilePath);
		}

		//回転を相対的に元に戻す
		private void ToolStripMenuItemRotateBack_Click(object sender, EventArgs e)
		{
			// Back to the orientation given by the file's tag alone.
			rotation = 0;
			MyOpen(sourceFilePath);
		}

		//任意の場所に保存　//任意フォルダ
		private void ToolStripMenuItemAnotherSave_Click(object sender, EventArgs e)
		{
			SaveFile("任意フォルダ");
		}

		//ファイルメニューの有効/無効
		private void ToolStripMenuItemFile_Click(object sender, EventArgs e)
		{
			// Save is enabled only once an image is shown. Open and Exit are enabled on every
			// click.
			if (m_PictureBox1.Image != null)
			{
				ToolStripMenuItemSave.Enabled = true;
			}
			else
			{
				ToolStripMenuItemSave.Enabled = false;
			}
			ToolStripMenuItemFileOpen.Enabled = true;
			ToolStripMenuItemExit.Enabled = true;
		}

		//右クリックメニューの有効/無効
		private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
		{
			// The same rule for the context menu's save submenu.
			if (m_PictureBox1.Image != null)
			{
				ToolStripMenuItemContextSave.Enabled = true;
			}
			else
			{
				ToolStripMenuItemContextSave.Enabled = false;
			}
			ToolStripMenuItemContextOpen.Enabled = true;
		}

		//明るさ設定
		private void ToolStripMenuItemKoudo_Click(object sender, EventArgs e)
		{
			// Shows the brightness slider modally, next to the main window. The handler attached
			// here is detached again before the dialog is disposed.
			using (BrightnessForm dialog = new BrightnessForm())
			{
				dialog.Changed += new EventHandler(this.dialog_BrightnessChanged);
				dialog.Caption = "明るさ";
				dialog.TickStep = 128;
				// Placement: directly below the form if it fits above the bottom of the working
				// area of the screen holding (0, 0); otherwise directly above, or at the top edge
				// when there is no room there either. Horizontally, it lines up with the form's
				// left edge, moves to the left of the form if it would run past the right edge,
				// and goes to x = 0 when the form sits partly off the left side.
				if (this.Top + this.Height + dialog.Height > Screen.GetWorkingArea(new Point(0, 0)).Bottom)
				{
					if (this.Top - dialog.Height > 0)
					{
						dialog.Top = this.Top - dialog.Height;
					}
					else
					{
						dialog.Top = 0;
					}
				}
				else
				{
					dialog.Top = this.Top + this.Height;
				}
				if (this.Left < 0)
				{
					dialog.Left = 0;
				}
				else
				{
					if (this.Left + dialog.Width > Screen.GetWorkingArea(new Point(0, 0)).Right)
					{
						dialog.Left = this.Left - dialog.Width;
					}
					else
					{
						dialog.Left = this.Left;
					}
				}
				// Changed updates the image live while the slider moves. On cancel the saved value
				// is restored and ShowAdjusted runs again to undo that preview; on OK the value is
				// already shown.
				int savedValue = brightness;
				dialog.Value = brightness;
				// 127 matches the field's initial value and the value MyReset and MyDragDrop
				// restore.
				dialog.DefaultValue = 127;
				dialog.ShowDialog();
				if (dialog.IsConfirmed)
				{
					//OKボタンが押された場合
					brightness = dialog.Value;
				}
				else
				{
					brightness = savedValue;
					ShowAdjusted();
					//Cancelボタンが押されるかウィンドウがとじら
				}
				// -= with a new delegate for the same method and target removes the earlier
				// subscription.
				dialog.Changed -= new EventHandler(this.dialog_BrightnessChanged);
			}
		}

		private void dialog_BrightnessChanged(object sender, EventArgs e)
		{
			// Live preview: gamma follows the slider at once, and the value is kept or rolled back
			// when the dialog returns.
			brightness = ((BrightnessForm)sender).Value;
			ShowAdjusted();
		}

		private void dialog_ZoomChanged(object sender, EventArgs e)
		{
			// Each slider step reloads the file from disk at the new box size through ApplyZoom.
			zoom = ((BrightnessForm)sender).Value;
			ApplyZoom();
		}

		private void dialog_SharpnessChanged(object sender, EventArgs e)
		{
			// Live preview of sharpness; like brightness, it is rolled back on Cancel.
			sharpness = ((BrightnessForm)sender).Value;
			ShowAdjusted();
		}

		//拡大
		private void ToolStripMenuItemZoomIn_Click(object sender, EventArgs e)
		{
			// One step up, capped at 100, which is a 516-pixel box.
			zoom++;
			if (zoom > 100)
			{
				zoom = 100;
			}

			ApplyZoom();
		}

		//縮小
		private void ToolStripMenuItemZoomOut_Click(object sender, EventArgs e)
		{
			// One step down, floored at 1, which is a 120-pixel box.
			zoom--;
			if (zoom < 1)
			{
				zoom = 1;
			}
			ApplyZoom();
		}

		/// <summary>
		/// Builds the output bitmap from the image shown in m_PictureBox1, so gamma, sharpness,
		/// rotation and scaling are all in the saved file. The picture box is sized to that image,
		/// so selection coordinates are image pixels and serve directly as the source rectangle.
		/// The key b chooses the folder, and every name is Blog_ plus the source base name plus
		/// .jpg.
		/// </summary>
		private void SaveFile(string b)
		{
			Bitmap picture2;

			// Empty means no destination. The any-folder branch leaves it empty on Cancel, and
			// then nothing is written.
			string outFilePath = "";

			// A click without dragging, or a drag along one axis only, leaves start equal to end on
			// at least one axis. That frames no area and counts as no selection, and the whole image
			// is saved.
			if (selectionStartX == selectionEndX || selectionStartY == selectionEndY)
			{
				// Whole-image copy at the shown size, drawn 1:1 from pixel (0, 0).
				picture2 = new Bitmap(m_PictureBox1.Image.Width, m_PictureBox1.Image.Height);

				using (Graphics pg = Graphics.FromImage(picture2))
				{
					pg.DrawImage(m_PictureBox1.Image, 0, 0,
						new Rectangle(0, 0, m_PictureBox1.Image.Width, m_PictureBox1.Image.Height), GraphicsUnit.Pixel);
				}
			}
			else
			{
				// Same corner choice as PictureBoxPaint: cl and ct are the smaller x and y. A drag
				// from (300, 50) to (100, 150) gives cl 100, ct 50 and a 200x100 bitmap.
				int cl = 0;
				int ct = 0;

				if (selectionStartX > selectionEndX && selectionStartY > selectionEndY)
				{
					cl = selectionEndX;
					ct = selectionEndY;
				}
				else if (selectionStartX > selectionEndX && selectionStartY < selectionEndY)
				{
					cl = selectionEndX;
					ct = selectionStartY;
				}
				else if (selectionStartX < selectionEndX && selectionStartY > selectionEndY)
				{
					cl = selectionStartX;
					ct = selectionEndY;
				}
				else if (selectionStartX < selectionEndX && selectionStartY < selectionEndY)
				{
					cl = selectionStartX;
					ct = selectionStartY;
				}

				picture2 = new Bitmap(Math.Abs(selectionEndX - selectionStartX), Math.Abs(selectionEndY - selectionStartY));

				using (Graphics pg = Graphics.FromImage(picture2))
				{
					pg.DrawImage(m_PictureBox1.Image, 0, 0,
					new Rectangle(cl, ct, Math.Abs(selectionEndX - selectionStartX), Math.Abs(selectionEndY - selectionStartY)), GraphicsUnit.Pixel);
				}
			}

			// Beside the source file. File.Create truncates, so an existing file with that name is
			// replaced without asking.
			if (b.Equals("同一フォルダ"))
			{
				string d = Path.GetDirectoryName(sourceFilePath);
				// GetDirectoryName keeps a trailing backslash only for a drive root such as C:\,
				// so it is dropped here to avoid a doubled separator.
				if (d.Substring(d.Length - 1, 1).Equals("\\"))
				{
					d = d.Substring(0, d.Length - 1);
				}
				string f = Path.GetFileName(sourceFilePath);
				string ext = Path.GetExtension(sourceFilePath);
				// Strips the extension: "cat.png" minus ".png" leaves "cat", giving Blog_cat.jpg.
				// A name without an extension stays whole, because GetExtension returns an empty
				// string.
				f = f.Substring(0, f.Length - ext.Length);

				outFilePath = d + "\\Blog_" + f + ".jpg";
			}
			else
			{
				if (b.Equals("同一フォルダBLOG"))
				{
					string d = Path.GetDirectoryName(sourceFilePath);
					string f = Path.GetFileName(sourceFilePath);
					string ext = Path.GetExtension(sourceFilePath);
					f = f.Substring(0, f.Length - ext.Length);
					// The Blog subfolder is created if absent, before the output path is built.
					if (!Directory.Exists(d + "\\Blog"))
					{
						Directory.CreateDirectory(d + "\\Blog");
					}
					if (d.Substring(d.Length - 1, 1).Equals("\\"))
					{
						d = d.Substring(0, d.Length - 1);
					}
					outFilePath = d + "\\Blog\\Blog_" + f + ".jpg";
				}
				else if (b.Equals("マイピクチャー"))
				{
					// The user's Pictures folder; output goes to its Blog subfolder, which is
					// created on first use.
					string mydoc = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

					string f = Path.GetFileName(sourceFilePath);
					string ext = Path.GetExtension(sourceFilePath);
					f = f.Substring(0, f.Length - ext.Length);
					if (!Directory.Exists(mydoc + "\\Blog"))
					{
						Directory.CreateDirectory(mydoc + "\\Blog");
					}
					if (mydoc.Substring(mydoc.Length - 1, 1).Equals("\\"))
					{
						mydoc = mydoc.Substring(0, mydoc.Length - 1);
					}
					outFilePath = mydoc + "\\Blog\\Blog_" + f + ".jpg";
				}
				else if (b.Equals("任意フォルダ"))
				{
					string d = Path.GetDirectoryName(sourceFilePath);
					string f = Path.GetFileName(sourceFilePath);
					string ext = Path.GetExtension(sourceFilePath);
					f = f.Substring(0, f.Length - ext.Length);

					// Lets the user pick any location and proposes Blog_name.jpg.
					SaveFileDialog1.Filter = "JPGファイル(*.jpg)|*.jpg";
					SaveFileDialog1.AddExtension = true;
					SaveFileDialog1.DefaultExt = "jpg";
					SaveFileDialog1.FileName = "Blog_" + f + ".jpg";
					SaveFileDialog1.Title = "保存先を設定してください。";
					SaveFileDialog1.RestoreDirectory = true;

					if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
					{
						outFilePath = SaveFileDialog1.FileName;
					}
					else
					{
						outFilePath = "";
					}
				}
			}

			if (!outFilePath.Equals(""))
			{
				//品質の設定

				long qlty = 100;

				//JPEG圧縮に関する情報取得
				ImageCodecInfo myImageCodecInfo = null;
				// Finds the JPEG encoder among the installed GDI+ encoders by format GUID; quality
				// 100 is its only parameter.
				ImageCodecInfo[] myEncoders = ImageCodecInfo.GetImageEncoders();
				foreach (ImageCodecInfo iInfo in myEncoders)
				{
					if (iInfo.FormatID == ImageFormat.Jpeg.Guid)
					{
						myImageCodecInfo = iInfo;
						break;
					}
				}

				//EncoderParameterインスタンスを作成して画質設定
				EncoderParameter myEncoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qlty);

				//EncoderParameterインスタンスを渡してパラメータ作成
				EncoderParameters myEncoderParameters = new EncoderParameters(1);
				myEncoderParameters.Param[0] = myEncoderParameter;

				//ファイル保存
				using (FileStream fs = File.Create(outFilePath))
				{
					// Encoded with the JPEG codec found above, whatever extension the chosen file
					// name has.
					picture2.Save(fs, myImageCodecInfo, myEncoderParameters);
				}

				// History file beside the executable. The new path goes first, then every old line
				// except copies of this path, so each path appears once and the list runs newest
				// first. With lines B and A, saving A again rewrites the file as A, B.
				string saveListPath = Path.GetDirectoryName(Application.ExecutablePath);
				saveListPath += "\\SaveList.txt";

				List<string> l = new List<string>();
				l.Add(outFilePath);

				if (File.Exists(saveListPath))
				{
					// Uses code page 932, the same as URLList.txt, for both reading and writing.
					StreamReader f = new StreamReader(saveListPath, Encoding.GetEncoding(932));
					string getLine;
					while ((getLine = f.ReadLine()) != null)
					{
						if (!getLine.Equals(outFilePath))
						{
							l.Add(getLine);
						}
					}
					f.Close();
				}

				for (int i = 0; i < l.Count; i++)
				{
					// The reader is closed before this loop. The first write replaces the file and
					// the rest append, so the old content is fully replaced; each entry ends in
					// CRLF.
					if (i == 0)
					{
						File.WriteAllText(saveListPath, l[i] + "\r\n",
							Encoding.GetEncoding(932));
					}
					else
					{
						File.AppendAllText(saveListPath, l[i] + "\r\n",
							Encoding.GetEncoding(932));
					}
				}

				// Confirms with the full path that was written.
				MessageBox.Show("\"" + outFilePath + "\"\nを保存しました。", "BlogSize");
			}
			// Disposed both after a save and when no destination was chosen.
			picture2.Dispose();
		}

		//リサイズ
		private void ToolStripMenuItemResize_Click(object sender, EventArgs e)
		{
			// Zoom slider from 1 to 100, with the same placement as the brightness dialog. On
			// Cancel, ApplyZoom reloads at the previous size to undo the live preview.
			using (BrightnessForm dialog = new BrightnessForm())
			{
				dialog.Changed += new EventHandler(this.dialog_ZoomChanged);
				dialog.Caption = "サイズ";
				dialog.Minimum = 1;
				dialog.Maximum = 100;
				dialog.TickStep = 10;
				if (this.Top + this.Height + dialog.Height > Screen.GetWorkingArea(new Point(0, 0)).Bottom)
				{
					if (this.Top - dialog.Height > 0)
					{
						dialog.Top = this.Top - dialog.Height;
					}
					else
					{
						dialog.Top = 0;
					}
				}
				else
				{
					dialog.Top = this.Top + this.Height;
				}
				if (this.Left < 0)
				{
					dialog.Left = 0;
				}
				else
				{
					if (this.Left + dialog.Width > Screen.GetWorkingArea(new Point(0, 0)).Right)
					{
						dialog.Left = this.Left - dialog.Width;
					}
					else
					{
						dialog.Left = this.Left;
					}
				}
				int savedValue = zoom;
				dialog.Value = zoom;
				// 31 is the default zoom, a 240-pixel box.
				dialog.DefaultValue = 31;
				dialog.ShowDialog();
				if (dialog.IsConfirmed)
				{
					//OKボタンが押された場合
					zoom = dialog.Value;
				}
				else
				{
					zoom = savedValue;
					ApplyZoom();
					//Cancelボタンが押されるかウィンドウがとじら
				}
				dialog.Changed -= new EventHandler(this.dialog_ZoomChanged);
			}
		}

		//選択枠色設定
		private void ToolStripMenuItemFrameColor_Click(object sender, EventArgs e)
		{
			// Shared by the five colour items, and exactly one stays checked. The colour is picked
			// by the item's Text, so the texts set in MyInitialize must match these case labels.
			ToolStripMenuItemFrameBlack.Checked = false;
			ToolStripMenuItemFrameWhite.Checked = false;
			ToolStripMenuItemFrameRed.Checked = false;
			ToolStripMenuItemFrameGreen.Checked = false;
			ToolStripMenuItemFrameYellow.Checked = false;

			((ToolStripMenuItem)sender).Checked = true;

			string name = ((ToolStripMenuItem)sender).Text;
			switch (name)
			{
				case "黒":
					m_FrameColor = Color.Black;
					break;
				case "白":
					m_FrameColor = Color.White;
					break;
				case "赤":
					m_FrameColor = Color.Red;
					break;
				case "緑":
					m_FrameColor = Color.Green;
					break;
				case "黄":
					m_FrameColor = Color.Yellow;
					break;
			}

			//部分を再描画する
			m_PictureBox1.Refresh();
		}

		private void ToolStripMenuItemURLMenu_Click(object sender, EventArgs e)
		{
		}

		private void ToolStripMenuItemURL_Click(object sender, EventArgs e)
		{
			// Opens the URL settings dialog and rereads URLList.txt only when it closes with Yes.
			using (UrlEntryForm dialog = new UrlEntryForm())
			{
				if (dialog.ShowDialog() == DialogResult.Yes)
				{
					LoadUrls();
				}
			}
		}

		private static string GetDefaultBrowserFilePath()
		{
			// Reads the command registered under HKEY_CLASSES_ROOT for opening http links and
			// returns its program path, or an empty string.
			return GetFilePathFromRegistry(
				"http\\shell\\open\\command");
		}

		//レジストリから、パスを取得する
		private static string GetFilePathFromRegistry(string pathInRegistry)
		{
			// Extracts the program path from a command line stored as a key's default value. A
			// quoted start returns the text between the first two quotes; otherwise it returns the
			// text up to the first space, or the whole value if there is none. "C:\App\b.exe" -url
			// "%1" gives C:\App\b.exe. The result is empty when the key or value is missing,
			// blank, or opens a quote that never closes.
			string path = "";

			//レジストリキーを取得する
			using (Microsoft.Win32.RegistryKey cr = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(pathInRegistry))
			if (cr != null)
			{
				//"既定値"で設定されている値を取得する
				string s = (string)cr.GetValue(string.Empty);
				if (s == null)
				{
					//未登録
					return path;
				}
				//前後の空白を削除する
				s = s.Trim();
				if (s.Length == 0)
				{
					//「""」（空文字列）なので未登録
					return path;
				}
				//文字列の最初が「"」かどうか。
				if (s[0] == '"')
				{
					//2個目の「"」の位置を調べる
					int secondQuote = s.IndexOf('"', 1);
					if (secondQuote != -1)
					{
						//2個の「"」で囲まれた文字列を取得する
						path = s.Substring(1, secondQuote - 1);
					}
				}
				else
				{
					//先頭の文字が「"」で始まっていない場合
					//「　」（空白）の位置を取得する
					int firstSpace = s.IndexOf(' ');
					if (firstSpace != -1)
					{
						//スペースの位置までの文字列を取得する
						path = s.Substring(0, firstSpace);
					}
					else
					{
						//スペースがない場合
						//そのまま返す
						path = s;
					}
				}
			}

			return path;
		}

		//URLを一つの引数として渡す
		private static string QuoteUrl(string url)
		{
			// Wraps the URL in double quotes so a space does not split it into several arguments.
			// An inner quote becomes %22 so it cannot end the argument early: a"b c becomes "a%22b
			// c". Null passes through.
			if (url == null)
			{
				return null;
			}
			return "\"" + url.Replace("\"", "%22") + "\"";
		}

		private void ToolStripMenuItemURLOpen_Click(object sender, EventArgs e)
		{
			// The clicked item's Name, ts1 to ts5 as set in MyInitialize, picks the URL to pass to
			// the registry browser path. Hidden items cannot be clicked, so only slots filled by
			// LoadUrls are reached here.
			ToolStripMenuItem tss = (ToolStripMenuItem)sender;
			string defaultBrowserPath = GetDefaultBrowserFilePath();

			switch (tss.Name)
			{
				case "ts1":
					System.Diagnostics.Process.Start(defaultBrowserPath, QuoteUrl(url1));
					break;
				case "ts2":
					System.Diagnostics.Process.Start(defaultBrowserPath, QuoteUrl(url2));
					break;
				case "ts3":
					System.Diagnostics.Process.Start(defaultBrowserPath, QuoteUrl(url3));
					break;
				case "ts4":
					System.Diagnostics.Process.Start(defaultBrowserPath, QuoteUrl(url4));
					break;
				case "ts5":
					System.Diagnostics.Process.Start(defaultBrowserPath, QuoteUrl(url5));
					break;
			}
		}

		/// <summary>
		/// Returns property 274, the orientation read by MyOpen, as a 16-bit value, or 0 for a null
		/// image or one without the property.
		/// </summary>
		private ushort GetOrientationInt16(Bitmap img)
        {
			if (img == null)
            {
				return 0;
            }
			foreach (var prop in img.PropertyItems)
            {
				if (prop.Id == 274)
                {
					// Only the first two bytes of the property value are used.
					return BitConverter.ToUInt16(prop.Value, 0);
                }
            }
			return 0;
		}

		//鮮明度設定(0から100まで)
		private void ToolStripMenuItemSharpness_Click(object sender, EventArgs e)
		{
			// Sharpness slider from 0 to 100, with 0 as the default and the value every new open
			// resets to. Placement and preview rollback follow the brightness dialog.
			using (BrightnessForm dialog = new BrightnessForm())
			{
				dialog.Changed += new EventHandler(dialog_SharpnessChanged);
				dialog.Caption = "鮮明";
				dialog.Minimum = 0;
				dialog.Maximum = 100;
				dialog.TickStep = 10;
				if (this.Top + this.Height + dialog.Height > Screen.GetWorkingArea(new Point(0, 0)).Bottom)
				{
					if (this.Top - dialog.Height > 0)
					{
						dialog.Top = this.Top - dialog.Height;
					}
					else
					{
						dialog.Top = 0;
					}
				}
				else
				{
					dialog.Top = this.Top + this.Height;
				}
				if (this.Left < 0)
				{
					dialog.Left = 0;
				}
				else
				{
					if (this.Left + dialog.Width > Screen.GetWorkingArea(new Point(0, 0)).Right)
					{
						dialog.Left = this.Left - dialog.Width;
					}
					else
					{
						dialog.Left = this.Left;
					}
				}
				int savedValue = sharpness;
				dialog.Value = sharpness;
				dialog.DefaultValue = 0;
				dialog.ShowDialog();
				if (dialog.IsConfirmed)
				{
					//OKボタンが押された場合
					sharpness = dialog.Value;
				}
				else
				{
					sharpness = savedValue;
					ShowAdjusted();
					//Cancelボタンが押されるかウィンドウがとじら
				}
				dialog.Changed -= new EventHandler(dialog_SharpnessChanged);
			}		
		}

		//明るさと鮮明度を反映して表示
		private void ShowAdjusted()
		{
			// Rebuilds the displayed image from picture1 under a wait cursor. It copies the pixels
			// into a 24bpp RGB bitmap, applies gamma brightness / 100 (1.5 for a value of 150),
			// runs the sharpness pass, and swaps the result into the picture box. Because it
			// always starts from picture1, the same values give the same picture each time.
			this.Cursor = Cursors.WaitCursor;
			Bitmap bmp = new Bitmap(picture1.Width, picture1.Height, PixelFormat.Format24bppRgb);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.DrawImage(picture1, new Point(0, 0));
			}

			double gamma = brightness / 100d;
			ImageEffects.ApplyGamma(ref bmp, gamma);
			ImageEffects.ApplyErrorDiffusionBlend(ref bmp, 2, sharpness);
			// A 32bpp copy: Mono's PictureBox shows no 24bpp image on screen. The working bitmap
			// and the image shown before are released.
			using (Image shown = m_PictureBox1.Image)
			{
				m_PictureBox1.Image = new Bitmap(bmp);
			}
			bmp.Dispose();
			m_PictureBox1.Refresh();
			this.Cursor = Cursors.Default;
		}

		private void ToolStripMenuItemHistory_Click(object sender, EventArgs e)
		{
			// Shows ImageListForm modally from the 保存履歴 menu item.
			using (ImageListForm dialog = new ImageListForm())
			{
				dialog.ShowDialog();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The components container owns the context menu and tool tip created with it, so both
			// are released here.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and wires every control. Layout is suspended before the items are added and
		/// resumed at the end, and BeginInit/EndInit bracket the picture box setup. Rotate, resize,
		/// brightness and sharpness start disabled, and MyOpen enables them after a load.
		/// </summary>
		private void MyInitialize()
		{
			this.components = new Container();
			// Supplies the drop-down button image and the window icon from the form's resources.
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BlogSizeForm));
			this.contextMenuStrip1 = new ContextMenuStrip(this.components);
			this.ToolStripMenuItemContextSave = new ToolStripMenuItem();
			this.ToolStripMenuItemContextAnotherSave = new ToolStripMenuItem();
			this.toolStripSeparator5 = new ToolStripSeparator();
			this.ToolStripMenuItemFileSave0 = new ToolStripMenuItem();
			this.ToolStripMenuItemFileSave1 = new ToolStripMenuItem();
			this.ToolStripMenuItemFileSave2 = new ToolStripMenuItem();
			this.ToolStripMenuItemContextOpen = new ToolStripMenuItem();
			this.openFileDialog1 = new OpenFileDialog();
			this.SaveFileDialog1 = new SaveFileDialog();
			this.toolStripStatusLabel1 = new ToolStripStatusLabel();
			this.statusStrip1 = new StatusStrip();
			this.toolStripDropDownButton1 = new ToolStripDropDownButton();
			this.ToolStripMenuItemFrameYellow = new ToolStripMenuItem();
			this.ToolStripMenuItemFrameGreen = new ToolStripMenuItem();
			this.ToolStripMenuItemFrameRed = new ToolStripMenuItem();
			this.ToolStripMenuItemFrameWhite = new ToolStripMenuItem();
			this.ToolStripMenuItemFrameBlack = new ToolStripMenuItem();
			this.menuStrip1 = new MenuStrip();
			this.ToolStripMenuItemFile = new ToolStripMenuItem();
			this.ToolStripMenuItemFileOpen = new ToolStripMenuItem();
			this.ToolStripMenuItemSave = new ToolStripMenuItem();
			this.ToolStripMenuItemAnotherSave = new ToolStripMenuItem();
			this.toolStripSeparator6 = new ToolStripSeparator();
			this.ToolStripMenuItemSaveSameFolder = new ToolStripMenuItem();
			this.ToolStripMenuItemSaveSameFolderBlog = new ToolStripMenuItem();
			this.ToolStripMenuItemSaveMyPicture = new ToolStripMenuItem();
			this.toolStripSeparator7 = new ToolStripSeparator();
			this.ToolStripMenuItemExit = new ToolStripMenuItem();
			this.ToolStripMenuItemHistory = new ToolStripMenuItem();
			this.ToolStripMenuItemRotate = new ToolStripMenuItem();
			this.ToolStripMenuItemRotateRight = new ToolStripMenuItem();
			this.ToolStripMenuItemRotateLeft = new ToolStripMenuItem();
			this.ToolStripMenuItemRotateBack = new ToolStripMenuItem();
			this.ToolStripMenuItemResize = new ToolStripMenuItem();
			this.ToolStripMenuItemKoudo = new ToolStripMenuItem();
			this.ToolStripMenuItemSharpness = new ToolStripMenuItem();
			this.toolStripMenuItemURL = new ToolStripMenuItem();
			this.ToolStripMenuItemURLOpen1 = new ToolStripMenuItem();
			this.ToolStripMenuItemURLOpen2 = new ToolStripMenuItem();
			this.ToolStripMenuItemURLOpen3 = new ToolStripMenuItem();
			this.ToolStripMenuItemURLOpen4 = new ToolStripMenuItem();
			this.ToolStripMenuItemURLOpen5 = new ToolStripMenuItem();
			this.toolStripURLSep = new ToolStripSeparator();
			this.ToolStripMenuItemURLSetting = new ToolStripMenuItem();
			this.m_toolTip = new ToolTip(this.components);
			this.m_PictureBox1 = new PictureBox();
			this.contextMenuStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			((ISupportInitialize)this.m_PictureBox1).BeginInit();
			this.SuspendLayout();
			//
			// contextMenuStrip1
			//
			this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
				this.ToolStripMenuItemContextSave,
				this.ToolStripMenuItemContextOpen});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new Size(101, 48);
			// Enables the context Save entry only while an image is shown.
			this.contextMenuStrip1.Opening += new CancelEventHandler(this.contextMenuStrip1_Opening);
			//
			// ToolStripMenuItemContextSave
			//
			this.ToolStripMenuItemContextSave.DropDownItems.AddRange(new ToolStripItem[] {
				this.ToolStripMenuItemContextAnotherSave,
				this.toolStripSeparator5,
				this.ToolStripMenuItemFileSave0,
				this.ToolStripMenuItemFileSave1,
				this.ToolStripMenuItemFileSave2});
			this.ToolStripMenuItemContextSave.Name = "ファイル保存して終了ToolStripMenuItem";
			this.ToolStripMenuItemContextSave.Size = new Size(100, 22);
			this.ToolStripMenuItemContextSave.Text = "保存";
			//
			// ToolStripMenuItemContextAnotherSave
			//
			this.ToolStripMenuItemContextAnotherSave.Name = "任意の場所を指定して保存ToolStripMenuItem";
			this.ToolStripMenuItemContextAnotherSave.Size = new Size(337, 22);
			this.ToolStripMenuItemContextAnotherSave.Text = "任意の場所を指定して保存";
			this.ToolStripMenuItemContextAnotherSave.Click += new EventHandler(this.ToolStripMenuItemAnotherSave_Click);
			//
			// toolStripSeparator5
			//
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new Size(334, 6);
			//
			// ToolStripMenuItemFileSave0
			//
			this.ToolStripMenuItemFileSave0.Name = "開いたファイルと同一フォルダToolStripMenuItem";
			this.ToolStripMenuItemFileSave0.Size = new Size(337, 22);
			this.ToolStripMenuItemFileSave0.Text = "開いたファイルと同一フォルダ";
			this.ToolStripMenuItemFileSave0.Click += new EventHandler(this.ToolStripMenuItemSaveSameFolder_Click);
			//
			// ToolStripMenuItemFileSave1
			//
			this.ToolStripMenuItemFileSave1.Name = "開いたファイルと同一フォルダのBLOGフォルダToolStripMenuItem";
			this.ToolStripMenuItemFileSave1.Size = new Size(337, 22);
			this.ToolStripMenuItemFileSave1.Text = "開いたファイルと同一フォルダのBLOGフォルダ";
			this.ToolStripMenuItemFileSave1.Click += new EventHandler(this.ToolStripMenuItemSaveSameFolderBlog_Click);
			//
			// ToolStripMenuItemFileSave2
			//
			this.ToolStripMenuItemFileSave2.Name = "マイピクチャーToolStripMenuItem";
			this.ToolStripMenuItemFileSave2.Size = new Size(337, 22);
			this.ToolStripMenuItemFileSave2.Text = "マイピクチャー";
			this.ToolStripMenuItemFileSave2.Click += new EventHandler(this.ToolStripMenuItemSaveMyPicture_Click);
			//
			// ToolStripMenuItemContextOpen
			//
			this.ToolStripMenuItemContextOpen.Name = "ファイルを開くToolStripMenuItem";
			this.ToolStripMenuItemContextOpen.Size = new Size(100, 22);
			this.ToolStripMenuItemContextOpen.Text = "開く";
			// The context Open item starts hidden; contextMenuStrip1_Opening enables it but never
			// changes Visible.
			this.ToolStripMenuItemContextOpen.Visible = false;
			// Open goes through MyReset, which clears every setting before the file dialog.
			this.ToolStripMenuItemContextOpen.Click += new EventHandler(this.MyReset);
			//
			// openFileDialog1
			//
			this.openFileDialog1.FileName = "openFileDialog1";
			//
			// toolStripStatusLabel1
			//
			this.toolStripStatusLabel1.BackColor = SystemColors.Control;
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new Size(0, 19);
			//
			// statusStrip1
			//
			this.statusStrip1.GripMargin = new Padding(0);
			this.statusStrip1.GripStyle = ToolStripGripStyle.Visible;
			this.statusStrip1.Items.AddRange(new ToolStripItem[] {
				this.toolStripDropDownButton1,
				this.toolStripStatusLabel1});
			this.statusStrip1.Location = new Point(0, 205);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.ShowItemToolTips = true;
			this.statusStrip1.Size = new Size(360, 24);
			this.statusStrip1.SizingGrip = false;
			this.statusStrip1.Stretch = false;
			this.statusStrip1.TabIndex = 2;
			this.statusStrip1.Text = "statusStrip1";
			//
			// toolStripDropDownButton1
			//
			this.toolStripDropDownButton1.DropDownItems.AddRange(new ToolStripItem[] {
				this.ToolStripMenuItemFrameYellow,
				this.ToolStripMenuItemFrameGreen,
				this.ToolStripMenuItemFrameRed,
				this.ToolStripMenuItemFrameWhite,
				this.ToolStripMenuItemFrameBlack});
			this.toolStripDropDownButton1.Image = (Image)resources.GetObject("toolStripDropDownButton1.Image");
			this.toolStripDropDownButton1.ImageTransparentColor = Color.Magenta;
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			this.toolStripDropDownButton1.Size = new Size(85, 22);
			this.toolStripDropDownButton1.Text = "選択枠色";
			this.toolStripDropDownButton1.ToolTipText = "切り抜き時の選択枠の色を変更します。";
			//
			// ToolStripMenuItemFrameYellow
			//
			this.ToolStripMenuItemFrameYellow.Name = "黄ToolStripMenuItem";
			this.ToolStripMenuItemFrameYellow.Size = new Size(88, 22);
			this.ToolStripMenuItemFrameYellow.Text = "黄";
			this.ToolStripMenuItemFrameYellow.Click += new EventHandler(this.ToolStripMenuItemFrameColor_Click);
			//
			// ToolStripMenuItemFrameGreen
			//
			this.ToolStripMenuItemFrameGreen.Name = "緑ToolStripMenuItem";
			this.ToolStripMenuItemFrameGreen.Size = new Size(88, 22);
			this.ToolStripMenuItemFrameGreen.Text = "緑";
			this.ToolStripMenuItemFrameGreen.Click += new EventHandler(this.ToolStripMenuItemFrameColor_Click);
			//
			// ToolStripMenuItemFrameRed
			//
			this.ToolStripMenuItemFrameRed.Name = "赤ToolStripMenuItem";
			this.ToolStripMenuItemFrameRed.Size = new Size(88, 22);
			this.ToolStripMenuItemFrameRed.Text = "赤";
			this.ToolStripMenuItemFrameRed.Click += new EventHandler(this.ToolStripMenuItemFrameColor_Click);
			//
			// ToolStripMenuItemFrameWhite
			//
			this.ToolStripMenuItemFrameWhite.Name = "白ToolStripMenuItem";
			this.ToolStripMenuItemFrameWhite.Size = new Size(88, 22);
			this.ToolStripMenuItemFrameWhite.Text = "白";
			this.ToolStripMenuItemFrameWhite.Click += new EventHandler(this.ToolStripMenuItemFrameColor_Click);
			//
			// ToolStripMenuItemFrameBlack
			//
			this.ToolStripMenuItemFrameBlack.Checked = true;
			this.ToolStripMenuItemFrameBlack.CheckState = CheckState.Checked;
			this.ToolStripMenuItemFrameBlack.Name = "黒ToolStripMenuItem";
			this.ToolStripMenuItemFrameBlack.Size = new Size(88, 22);
			this.ToolStripMenuItemFrameBlack.Text = "黒";
			this.ToolStripMenuItemFrameBlack.Click += new EventHandler(this.ToolStripMenuItemFrameColor_Click);
			//
			// menuStrip1
			//
			this.menuStrip1.Items.AddRange(new ToolStripItem[] {
				this.ToolStripMenuItemFile,
				this.ToolStripMenuItemHistory,
				this.ToolStripMenuItemRotate,
				this.ToolStripMenuItemResize,
				this.ToolStripMenuItemKoudo,
				this.ToolStripMenuItemSharpness,
				this.toolStripMenuItemURL});
			// 9 points, the menu size the bar was laid out for; Mono's menu font is 11 points, which
			// pushes 鮮明 and URL off the bar.
			this.menuStrip1.Font = new Font(SystemFonts.MenuFont.FontFamily, 9F);
			this.menuStrip1.Location = new Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Padding = new Padding(0);
			this.menuStrip1.ShowItemToolTips = true;
			this.menuStrip1.Size = new Size(360, 38);
			this.menuStrip1.TabIndex = 3;
			this.menuStrip1.Text = "menuStrip1";
			//
			// ToolStripMenuItemFile
			//
			this.ToolStripMenuItemFile.DropDownItems.AddRange(new ToolStripItem[] {
				this.ToolStripMenuItemFileOpen,
				this.ToolStripMenuItemSave,
				this.toolStripSeparator7,
				this.ToolStripMenuItemExit});
			this.ToolStripMenuItemFile.Image = Properties.Resources2.Fairuu;
			this.ToolStripMenuItemFile.Name = "ファイルToolStripMenuItem";
			this.ToolStripMenuItemFile.Padding = new Padding(0);
			this.ToolStripMenuItemFile.Size = new Size(60, 38);
			this.ToolStripMenuItemFile.Text = "ファイル";
			this.ToolStripMenuItemFile.TextImageRelation = TextImageRelation.ImageAboveText;
			// Sets the Save item's enabled state each time the File menu is clicked.
			this.ToolStripMenuItemFile.Click += new EventHandler(this.ToolStripMenuItemFile_Click);
			//
			// ToolStripMenuItemFileOpen
			//
			this.ToolStripMenuItemFileOpen.AutoToolTip = true;
			this.ToolStripMenuItemFileOpen.Image = Properties.Resources2.Hirakuuu;
			this.ToolStripMenuItemFileOpen.Name = "開くToolStripMenuItem";
			this.ToolStripMenuItemFileOpen.Size = new Size(152, 22);
			this.ToolStripMenuItemFileOpen.Text = "開く";
			this.ToolStripMenuItemFileOpen.ToolTipText = "画面中央にファイルをドラッグしても開くことができます。";
			this.ToolStripMenuItemFileOpen.Click += new EventHandler(this.MyReset);
			//
			// ToolStripMenuItemSave
			//
			this.ToolStripMenuItemSave.DropDownItems.AddRange(new ToolStripItem[] {
				this.ToolStripMenuItemAnotherSave,
				this.toolStripSeparator6,
				this.ToolStripMenuItemSaveSameFolder,
				this.ToolStripMenuItemSaveSameFolderBlog,
				this.ToolStripMenuItemSaveMyPicture});
			this.ToolStripMenuItemSave.Image = Properties.Resources2.Hozon;
			this.ToolStripMenuItemSave.Name = "toolStripMenuItem1";
			this.ToolStripMenuItemSave.Size = new Size(152, 22);
			this.ToolStripMenuItemSave.Text = "保存";
			//
			// ToolStripMenuItemAnotherSave
			//
			this.ToolStripMenuItemAnotherSave.Image = Properties.Resources2.Uwahozon;
			this.ToolStripMenuItemAnotherSave.Name = "toolStripMenuItem2";
			this.ToolStripMenuItemAnotherSave.Size = new Size(337, 22);
			this.ToolStripMenuItemAnotherSave.Text = "任意の場所を指定して保存";
			this.ToolStripMenuItemAnotherSave.Click += new EventHandler(this.ToolStripMenuItemAnotherSave_Click);
			//
			// toolStripSeparator6
			//
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new Size(334, 6);
			//
			// ToolStripMenuItemSaveSameFolder
			//
			this.ToolStripMenuItemSaveSameFolder.Image = Properties.Resources2.Uwahozon;
			this.ToolStripMenuItemSaveSameFolder.Name = "toolStripMenuItem3";
			this.ToolStripMenuItemSaveSameFolder.Size = new Size(337, 22);
			this.ToolStripMenuItemSaveSameFolder.Text = "開いたファイルと同一フォルダ";
			this.ToolStripMenuItemSaveSameFolder.Click += new EventHandler(this.ToolStripMenuItemSaveSameFolder_Click);
			//
			// ToolStripMenuItemSaveSameFolderBlog
			//
			this.ToolStripMenuItemSaveSameFolderBlog.Image = Properties.Resources2.Uwahozon;
			this.ToolStripMenuItemSaveSameFolderBlog.Name = "toolStripMenuItem4";
			this.ToolStripMenuItemSaveSameFolderBlog.Size = new Size(337, 22);
			this.ToolStripMenuItemSaveSameFolderBlog.Text = "開いたファイルと同一フォルダのBLOGフォルダ";
			this.ToolStripMenuItemSaveSameFolderBlog.Click += new EventHandler(this.ToolStripMenuItemSaveSameFolderBlog_Click);
			//
			// ToolStripMenuItemSaveMyPicture
			//
			this.ToolStripMenuItemSaveMyPicture.Image = Properties.Resources2.Uwahozon;
			this.ToolStripMenuItemSaveMyPicture.Name = "toolStripMenuItem5";
			this.ToolStripMenuItemSaveMyPicture.Size = new Size(337, 22);
			this.ToolStripMenuItemSaveMyPicture.Text = "マイピクチャーのBLOGフォルダ";
			this.ToolStripMenuItemSaveMyPicture.Click += new EventHandler(this.ToolStripMenuItemSaveMyPicture_Click);
			//
			// toolStripSeparator7
			//
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new Size(149, 6);
			//
			// ToolStripMenuItemExit
			//
			this.ToolStripMenuItemExit.Image = Properties.Resources2.Syuryo;
			this.ToolStripMenuItemExit.Name = "終了ToolStripMenuItem1";
			this.ToolStripMenuItemExit.Size = new Size(152, 22);
			this.ToolStripMenuItemExit.Text = "終了";
			// Exit goes to MyFormClosing, which unhooks the picture box handlers before closing.
			this.ToolStripMenuItemExit.Click += new EventHandler(this.MyFormClosing);
			//
			// ToolStripMenuItemHistory
			//
			this.ToolStripMenuItemHistory.Image = Properties.Resources2.Hirakuuu;
			this.ToolStripMenuItemHistory.Name = "保存履歴ToolStripMenuItem";
			this.ToolStripMenuItemHistory.Size = new Size(68, 38);
			this.ToolStripMenuItemHistory.Text = "保存履歴";
			this.ToolStripMenuItemHistory.TextImageRelation = TextImageRelation.ImageAboveText;
			this.ToolStripMenuItemHistory.Click += new EventHandler(this.ToolStripMenuItemHistory_Click);
			//
			// ToolStripMenuItemRotate
			//
			this.ToolStripMenuItemRotate.DropDownItems.AddRange(new ToolStripItem[] {
				this.ToolStripMenuItemRotateRight,
				this.ToolStripMenuItemRotateLeft,
				this.ToolStripMenuItemRotateBack});
			this.ToolStripMenuItemRotate.Enabled = false;
			this.ToolStripMenuItemRotate.Image = Properties.Resources2.Kaitennn;
			this.ToolStripMenuItemRotate.Name = "toolStripMenuItem10";
			this.ToolStripMenuItemRotate.Padding = new Padding(0);
			this.ToolStripMenuItemRotate.Size = new Size(36, 38);
			this.ToolStripMenuItemRotate.Text = "回転";
			this.ToolStripMenuItemRotate.TextImageRelation = TextImageRelation.ImageAboveText;
			//
			// ToolStripMenuItemRotateRight
			//
			this.ToolStripMenuItemRotateRight.Image = Properties.Resources2.Migi;
			this.ToolStripMenuItemRotateRight.Name = "toolStripMenuItem11";
			this.ToolStripMenuItemRotateRight.Size = new Size(126, 22);
			this.ToolStripMenuItemRotateRight.Text = "右へ90度";
			this.ToolStripMenuItemRotateRight.Click += new EventHandler(this.ToolStripMenuItemRotateRight_Click);
			//
			// ToolStripMenuItemRotateLeft
			//
			this.ToolStripMenuItemRotateLeft.Image = Properties.Resources2.Hidari;
			this.ToolStripMenuItemRotateLeft.Name = "toolStripMenuItem12";
			this.ToolStripMenuItemRotateLeft.Size = new Size(126, 22);
			this.ToolStripMenuItemRotateLeft.Text = "左へ90度";
			this.ToolStripMenuItemRotateLeft.Click += new EventHandler(this.ToolStripMenuItemRotateLeft_Click);
			//
			// ToolStripMenuItemRotateBack
			//
			this.ToolStripMenuItemRotateBack.Image = Properties.Resources2.Kaitennn;
			this.ToolStripMenuItemRotateBack.Name = "toolStripMenuItem13";
			this.ToolStripMenuItemRotateBack.Size = new Size(126, 22);
			this.ToolStripMenuItemRotateBack.Text = "元に戻す";
			this.ToolStripMenuItemRotateBack.Click += new EventHandler(this.ToolStripMenuItemRotateBack_Click);
			//
			// ToolStripMenuItemResize
			//
			this.ToolStripMenuItemResize.Enabled = false;
			this.ToolStripMenuItemResize.Image = Properties.Resources2.Risaizu;
			this.ToolStripMenuItemResize.Name = "ずーむtoolStripMenuItem";
			this.ToolStripMenuItemResize.Padding = new Padding(0);
			this.ToolStripMenuItemResize.Size = new Size(60, 38);
			this.ToolStripMenuItemResize.Text = "リサイズ";
			this.ToolStripMenuItemResize.TextImageRelation = TextImageRelation.ImageAboveText;
			this.ToolStripMenuItemResize.Click += new EventHandler(this.ToolStripMenuItemResize_Click);
			//
			// ToolStripMenuItemKoudo
			//
			this.ToolStripMenuItemKoudo.Enabled = false;
			this.ToolStripMenuItemKoudo.Image = Properties.Resources2.Akarusa;
			this.ToolStripMenuItemKoudo.Name = "明るさToolStripMenuItem";
			this.ToolStripMenuItemKoudo.Padding = new Padding(0);
			this.ToolStripMenuItemKoudo.Size = new Size(48, 38);
			this.ToolStripMenuItemKoudo.Text = "明るさ";
			this.ToolStripMenuItemKoudo.TextImageRelation = TextImageRelation.ImageAboveText;
			this.ToolStripMenuItemKoudo.Click += new EventHandler(this.ToolStripMenuItemKoudo_Click);
			//
			// ToolStripMenuItemSharpness
			//
			this.ToolStripMenuItemSharpness.Enabled = false;
			this.ToolStripMenuItemSharpness.Image = Properties.Resources2.Sentakuha1;
			this.ToolStripMenuItemSharpness.Name = "鮮明ToolStripMenuItem";
			this.ToolStripMenuItemSharpness.Size = new Size(44, 38);
			this.ToolStripMenuItemSharpness.Text = "鮮明";
			this.ToolStripMenuItemSharpness.TextImageRelation = TextImageRelation.ImageAboveText;
			this.ToolStripMenuItemSharpness.Click += new EventHandler(this.ToolStripMenuItemSharpness_Click);
			//
			// toolStripMenuItemURL
			//
			this.toolStripMenuItemURL.DropDownItems.AddRange(new ToolStripItem[] {
				this.ToolStripMenuItemURLOpen1,
				this.ToolStripMenuItemURLOpen2,
				this.ToolStripMenuItemURLOpen3,
				this.ToolStripMenuItemURLOpen4,
				this.ToolStripMenuItemURLOpen5,
				this.toolStripURLSep,
				this.ToolStripMenuItemURLSetting});
			this.toolStripMenuItemURL.Image = Properties.Resources2.Url;
			this.toolStripMenuItemURL.Name = "toolStripMenuItemURL";
			this.toolStripMenuItemURL.Size = new Size(44, 38);
			this.toolStripMenuItemURL.Text = "URL";
			this.toolStripMenuItemURL.TextImageRelation = TextImageRelation.ImageAboveText;
			this.toolStripMenuItemURL.Click += new EventHandler(this.ToolStripMenuItemURLMenu_Click);
			//
			// ToolStripMenuItemURLOpen1
			//
			this.ToolStripMenuItemURLOpen1.Image = Properties.Resources2.Url;
			// The names ts1 to ts5 are the keys ToolStripMenuItemURLOpen_Click switches on.
			// LoadUrls replaces the texts URL1 to URL5 for filled slots.
			this.ToolStripMenuItemURLOpen1.Name = "ts1";
			this.ToolStripMenuItemURLOpen1.Size = new Size(107, 22);
			this.ToolStripMenuItemURLOpen1.Text = "URL1";
			this.ToolStripMenuItemURLOpen1.Click += new EventHandler(this.ToolStripMenuItemURLOpen_Click);
			//
			// ToolStripMenuItemURLOpen2
			//
			this.ToolStripMenuItemURLOpen2.Image = Properties.Resources2.Url;
			this.ToolStripMenuItemURLOpen2.Name = "ts2";
			this.ToolStripMenuItemURLOpen2.Size = new Size(107, 22);
			this.ToolStripMenuItemURLOpen2.Text = "URL2";
			this.ToolStripMenuItemURLOpen2.Click += new EventHandler(this.ToolStripMenuItemURLOpen_Click);
			//
			// ToolStripMenuItemURLOpen3
			//
			this.ToolStripMenuItemURLOpen3.Image = Properties.Resources2.Url;
			this.ToolStripMenuItemURLOpen3.Name = "ts3";
			this.ToolStripMenuItemURLOpen3.Size = new Size(107, 22);
			this.ToolStripMenuItemURLOpen3.Text = "URL3";
			this.ToolStripMenuItemURLOpen3.Click += new EventHandler(this.ToolStripMenuItemURLOpen_Click);
			//
			// ToolStripMenuItemURLOpen4
			//
			this.ToolStripMenuItemURLOpen4.Image = Properties.Resources2.Url;
			this.ToolStripMenuItemURLOpen4.Name = "ts4";
			this.ToolStripMenuItemURLOpen4.Size = new Size(107, 22);
			this.ToolStripMenuItemURLOpen4.Text = "URL4";
			this.ToolStripMenuItemURLOpen4.Click += new EventHandler(this.ToolStripMenuItemURLOpen_Click);
			//
			// ToolStripMenuItemURLOpen5
			//
			this.ToolStripMenuItemURLOpen5.Image = Properties.Resources2.Url;
			this.ToolStripMenuItemURLOpen5.Name = "ts5";
			this.ToolStripMenuItemURLOpen5.Size = new Size(107, 22);
			this.ToolStripMenuItemURLOpen5.Text = "URL5";
			this.ToolStripMenuItemURLOpen5.Click += new EventHandler(this.ToolStripMenuItemURLOpen_Click);
			//
			// toolStripURLSep
			//
			this.toolStripURLSep.Name = "toolStripSeparator1";
			this.toolStripURLSep.Size = new Size(104, 6);
			//
			// ToolStripMenuItemURLSetting
			//
			this.ToolStripMenuItemURLSetting.Image = Properties.Resources2.Enpitu;
			this.ToolStripMenuItemURLSetting.Name = "設定ToolStripMenuItem";
			this.ToolStripMenuItemURLSetting.Size = new Size(107, 22);
			this.ToolStripMenuItemURLSetting.Text = "設定";
			this.ToolStripMenuItemURLSetting.ToolTipText = "開くURLを設定します。";
			this.ToolStripMenuItemURLSetting.Click += new EventHandler(this.ToolStripMenuItemURL_Click);
			//
			// m_PictureBox1
			//
			this.m_PictureBox1.BackColor = Color.White;
			this.m_PictureBox1.BackgroundImageLayout = ImageLayout.Center;
			// Right-clicking the picture opens contextMenuStrip1.
			this.m_PictureBox1.ContextMenuStrip = this.contextMenuStrip1;
			this.m_PictureBox1.Location = new Point(0, 41);
			this.m_PictureBox1.Name = "pictureBox1";
			this.m_PictureBox1.Size = new Size(297, 161);
			this.m_PictureBox1.TabIndex = 1;
			this.m_PictureBox1.TabStop = false;
			// Double-click cycles the frame colour. The drop handlers are attached here as well as
			// on the form.
			this.m_PictureBox1.MouseDoubleClick += new MouseEventHandler(this.PictureBoxMouseDoubleClick);
			this.m_PictureBox1.DragDrop += new DragEventHandler(this.MyDragDrop);
			this.m_PictureBox1.DragEnter += new DragEventHandler(this.MyDragEnter);
			//
			// BlogSizeForm
			//
			this.AllowDrop = true;
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.ClientSize = new Size(360, 229);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.menuStrip1);
			this.Controls.Add(this.m_PictureBox1);
			this.DoubleBuffered = true;
			// Fixed border and no maximize box; MyOpen sets the client size after each load.
			this.FormBorderStyle = FormBorderStyle.Fixed3D;
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Location = new Point(16, 16);
			this.MainMenuStrip = this.menuStrip1;
			this.MaximizeBox = false;
			this.Name = "Form1";
			// Manual start position, so the window appears at the (16, 16) set above.
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "BlogSize";
			// Load runs MyLoad, which attaches the picture box mouse and paint handlers and reads
			// the URL list.
			this.Load += new EventHandler(this.MyLoad);
			this.MouseEnter += new EventHandler(this.MyMouseEnter);
			this.DragDrop += new DragEventHandler(this.MyDragDrop);
			this.DragEnter += new DragEventHandler(this.MyDragEnter);
			this.contextMenuStrip1.ResumeLayout(false);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			((ISupportInitialize)this.m_PictureBox1).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
