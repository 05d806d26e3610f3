/*
 * Loads up to five label and URL pairs from the tab-separated list file beside the executable into
 * paired text boxes, and writes all five back on save. The constructor fills the two box arrays
 * after InitializeComponent and before ReadList, which indexes them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.ComponentModel;

namespace ToBlog
{
	/// <summary>
	/// Edits the five bookmark slots of URLList.txt next to the executable: one line per slot,
	/// label, tab, URL, in code page 932, as BlogSizeForm.LoadUrls reads them. Saving closes with
	/// DialogResult.Yes.
	/// </summary>
	public class UrlEntryForm : Form
	{
		private IContainer components;
		private Label labelName;
		private Label labelUrl;
		private TextBox textBoxName1;
		private TextBox textBoxName2;
		private TextBox textBoxName3;
		private TextBox textBoxName4;
		private TextBox textBoxName5;
		private TextBox textBoxUrl1;
		private TextBox textBoxUrl2;
		private TextBox textBoxUrl3;
		private TextBox textBoxUrl4;
		private TextBox textBoxUrl5;
		private TextBox[] textBoxNames;
		private TextBox[] textBoxUrls;
		private Button buttonSave;
		private Button buttonCancel;

		public UrlEntryForm()
		{
			InitializeComponent();
			textBoxNames = new TextBox[] { textBoxName1, textBoxName2, textBoxName3, textBoxName4, textBoxName5 };
			textBoxUrls = new TextBox[] { textBoxUrl1, textBoxUrl2, textBoxUrl3, textBoxUrl4, textBoxUrl5 };
			ReadList();
		}

		private static string ListPath()
		{
			return Path.GetDirectoryName(Application.ExecutablePath) + "\\URLList.txt";
		}

		private void ReadList()
		{
			if (!File.Exists(ListPath()))
			{
				return;
			}
			string[] lines = File.ReadAllLines(ListPath(), Encoding.GetEncoding(932));
			// Lines past the fifth are ignored, slots without a line stay empty, and a line with
			// no tab gives an empty URL.
			for (int i = 0; i < lines.Length && i < 5; i++)
			{
				string[] fields = lines[i].Split(new char[] { '\t' });
				textBoxNames[i].Text = fields[0];
				textBoxUrls[i].Text = fields.Length > 1 ? fields[1] : "";
			}
		}

		//保存
		private void buttonSave_Click(object sender, EventArgs e)
		{
			StringBuilder sb = new StringBuilder();
			// Every slot is written even when blank, so the file always holds five lines.
			for (int i = 0; i < 5; i++)
			{
				sb.Append(textBoxNames[i].Text).Append('\t').Append(textBoxUrls[i].Text).Append("\r\n");
			}
			File.WriteAllText(ListPath(), sb.ToString(), Encoding.GetEncoding(932));

			// Assigning DialogResult closes the form; Yes signals a written file, whereas the
			// Cancel button closes with Cancel and writes nothing.
			this.DialogResult = DialogResult.Yes;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.labelName = new Label();
			this.labelUrl = new Label();
			this.textBoxName1 = new TextBox();
			this.textBoxName2 = new TextBox();
			this.textBoxName3 = new TextBox();
			this.textBoxName4 = new TextBox();
			this.textBoxName5 = new TextBox();
			this.textBoxUrl1 = new TextBox();
			this.textBoxUrl2 = new TextBox();
			this.textBoxUrl3 = new TextBox();
			this.textBoxUrl4 = new TextBox();
			this.textBoxUrl5 = new TextBox();
			this.buttonSave = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			//
			// labelName
			//
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(8, 8);
			this.labelName.Name = "labelName";
			this.labelName.Text = "表示名";
			//
			// labelUrl
			//
			this.labelUrl.AutoSize = true;
			this.labelUrl.Location = new Point(136, 8);
			this.labelUrl.Name = "labelUrl";
			this.labelUrl.Text = "URL";
			//
			// textBoxName1
			//
			this.textBoxName1.Location = new Point(8, 26);
			this.textBoxName1.Name = "textBoxName1";
			this.textBoxName1.Size = new Size(120, 19);
			this.textBoxName1.TabIndex = 0;
			//
			// textBoxUrl1
			//
			this.textBoxUrl1.Location = new Point(136, 26);
			this.textBoxUrl1.Name = "textBoxUrl1";
			this.textBoxUrl1.Size = new Size(300, 19);
			this.textBoxUrl1.TabIndex = 1;
			//
			// textBoxName2
			//
			this.textBoxName2.Location = new Point(8, 52);
			this.textBoxName2.Name = "textBoxName2";
			this.textBoxName2.Size = new Size(120, 19);
			this.textBoxName2.TabIndex = 2;
			//
			// textBoxUrl2
			//
			this.textBoxUrl2.Location = new Point(136, 52);
			this.textBoxUrl2.Name = "textBoxUrl2";
			this.textBoxUrl2.Size = new Size(300, 19);
			this.textBoxUrl2.TabIndex = 3;
			//
			// textBoxName3
			//
			this.textBoxName3.Location = new Point(8, 78);
			this.textBoxName3.Name = "textBoxName3";
			this.textBoxName3.Size = new Size(120, 19);
			this.textBoxName3.TabIndex = 4;
			//
			// textBoxUrl3
			//
			this.textBoxUrl3.Location = new Point(136, 78);
			this.textBoxUrl3.Name = "textBoxUrl3";
			this.textBoxUrl3.Size = new Size(300, 19);
			this.textBoxUrl3.TabIndex = 5;
			//
			// textBoxName4
			//
			this.textBoxName4.Location = new Point(8, 104);
			this.textBoxName4.Name = "textBoxName4";
			this.textBoxName4.Size = new Size(120, 19);
			this.textBoxName4.TabIndex = 6;
			//
			// textBoxUrl4
			//
			this.textBoxUrl4.Location = new Point(136, 104);
			this.textBoxUrl4.Name = "textBoxUrl4";
			this.textBoxUrl4.Size = new Size(300, 19);
			this.textBoxUrl4.TabIndex = 7;
			//
			// textBoxName5
			//
			this.textBoxName5.Location = new Point(8, 130);
			this.textBoxName5.Name = "textBoxName5";
			this.textBoxName5.Size = new Size(120, 19);
			this.textBoxName5.TabIndex = 8;
			//
			// textBoxUrl5
			//
			this.textBoxUrl5.Location = new Point(136, 130);
			this.textBoxUrl5.Name = "textBoxUrl5";
			this.textBoxUrl5.Size = new Size(300, 19);
			this.textBoxUrl5.TabIndex = 9;
			//
			// buttonSave
			//
			this.buttonSave.Location = new Point(280, 160);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new Size(75, 23);
			this.buttonSave.TabIndex = 10;
			this.buttonSave.Text = "保存";
			this.buttonSave.UseVisualStyleBackColor = true;
			this.buttonSave.Click += new EventHandler(this.buttonSave_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(361, 160);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 11;
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.UseVisualStyleBackColor = true;
			//
			// UrlEntryForm
			//
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(444, 191);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelUrl);
			this.Controls.Add(this.textBoxName1);
			this.Controls.Add(this.textBoxUrl1);
			this.Controls.Add(this.textBoxName2);
			this.Controls.Add(this.textBoxUrl2);
			this.Controls.Add(this.textBoxName3);
			this.Controls.Add(this.textBoxUrl3);
			this.Controls.Add(this.textBoxName4);
			this.Controls.Add(this.textBoxUrl4);
			this.Controls.Add(this.textBoxName5);
			this.Controls.Add(this.textBoxUrl5);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UrlEntryForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "URLの設定";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
