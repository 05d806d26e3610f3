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
	/// label, tab, URL, in code page 932, as BlogSizeForm.MyIni reads them. Saving closes with
	/// DialogResult.Yes.
	/// </summary>
	public class UrlEntryForm : Form
	{
		private IContainer components;
		private Label labelName;
		private Label labelUrl;
		private TextBox[] textBoxNames;
		private TextBox[] textBoxUrls;
		private Button buttonSave;
		private Button buttonCancel;

		public UrlEntryForm()
		{
			InitializeComponent();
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
			for (int i = 0; i < lines.Length && i < 5; i++)
			{
				string[] sA = lines[i].Split(new char[] { '\t' });
				textBoxNames[i].Text = sA[0];
				textBoxUrls[i].Text = sA.Length > 1 ? sA[1] : "";
			}
		}

		//保存
		private void buttonSave_Click(object sender, EventArgs e)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < 5; i++)
			{
				sb.Append(textBoxNames[i].Text).Append('\t').Append(textBoxUrls[i].Text).Append("\r\n");
			}
			File.WriteAllText(ListPath(), sb.ToString(), Encoding.GetEncoding(932));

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
			this.textBoxNames = new TextBox[5];
			this.textBoxUrls = new TextBox[5];
			for (int i = 0; i < 5; i++)
			{
				this.textBoxNames[i] = new TextBox();
				this.textBoxUrls[i] = new TextBox();
			}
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
			// textBoxNames, textBoxUrls
			//
			for (int i = 0; i < 5; i++)
			{
				this.textBoxNames[i].Location = new Point(8, 26 + i * 26);
				this.textBoxNames[i].Name = "textBoxName" + (i + 1);
				this.textBoxNames[i].Size = new Size(120, 19);
				this.textBoxNames[i].TabIndex = i * 2;
				this.textBoxUrls[i].Location = new Point(136, 26 + i * 26);
				this.textBoxUrls[i].Name = "textBoxUrl" + (i + 1);
				this.textBoxUrls[i].Size = new Size(300, 19);
				this.textBoxUrls[i].TabIndex = i * 2 + 1;
			}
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
			this.Controls.AddRange(this.textBoxNames);
			this.Controls.AddRange(this.textBoxUrls);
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
