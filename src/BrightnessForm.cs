/*
 * Slider dialog whose caller sets Caption, the range, TickStep, Value and DefaultValue, listens to
 * Changed for a live preview, and reads Value and IsConfirmed after the form closes. Slider moves
 * by the user and the default button raise Changed. OK sets IsConfirmed before closing, while
 * Cancel, Escape or the close box leave it false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace ToBlog
{
	/// <summary>
	/// Slider dialog for brightness, size and sharpness. Changed is raised while the user moves
	/// the slider so the caller can preview; IsConfirmed tells whether it was closed with OK.
	/// </summary>
	public class BrightnessForm : Form
	{
		private IContainer components;
		private Label labelCaption;
		private TrackBar trackBar1;
		private Button buttonOK;
		private Button buttonCancel;
		private Button buttonDefault;
		/// <summary>
		/// Never cleared once set, so a reused instance keeps reporting the first OK.
		/// </summary>
		private bool isConfirmed;
		private int defaultValue;

		public event EventHandler Changed;

		public BrightnessForm()
		{
			InitializeComponent();
		}

		public string Caption
		{
			get { return labelCaption.Text; }
			set { labelCaption.Text = value; }
		}

		public int Minimum
		{
			get { return trackBar1.Minimum; }
			set { trackBar1.Minimum = value; }
		}

		public int Maximum
		{
			get { return trackBar1.Maximum; }
			set { trackBar1.Maximum = value; }
		}

		public int TickStep
		{
			get { return trackBar1.TickFrequency; }
			set { trackBar1.TickFrequency = value; }
		}

		/// <summary>
		/// TrackBar rejects a value outside its current range, which is 0 to 255 until Minimum and
		/// Maximum change, so set the range first.
		/// </summary>
		public int Value
		{
			get { return trackBar1.Value; }
			set { trackBar1.Value = value; }
		}

		public int DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}

		public bool IsConfirmed
		{
			get { return isConfirmed; }
		}

		private void trackBar1_Scroll(object sender, EventArgs e)
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}

		//初期値に戻す
		private void buttonDefault_Click(object sender, EventArgs e)
		{
			trackBar1.Value = defaultValue;
			// Setting Value in code raises no Scroll event, so the handler is called directly to
			// keep the preview in step.
			trackBar1_Scroll(sender, e);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			isConfirmed = true;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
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
			this.labelCaption = new Label();
			this.trackBar1 = new TrackBar();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.buttonDefault = new Button();
			((ISupportInitialize)this.trackBar1).BeginInit();
			this.SuspendLayout();
			//
			// labelCaption
			//
			this.labelCaption.Location = new Point(8, 8);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new Size(64, 45);
			this.labelCaption.TabIndex = 0;
			this.labelCaption.TextAlign = ContentAlignment.MiddleLeft;
			//
			// trackBar1
			//
			this.trackBar1.LargeChange = 10;
			this.trackBar1.Location = new Point(72, 8);
			this.trackBar1.Maximum = 255;
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.Size = new Size(270, 45);
			this.trackBar1.TabIndex = 1;
			this.trackBar1.Scroll += new EventHandler(this.trackBar1_Scroll);
			//
			// buttonDefault
			//
			this.buttonDefault.Location = new Point(8, 60);
			this.buttonDefault.Name = "buttonDefault";
			this.buttonDefault.Size = new Size(75, 23);
			this.buttonDefault.TabIndex = 2;
			this.buttonDefault.Text = "初期値";
			this.buttonDefault.UseVisualStyleBackColor = true;
			this.buttonDefault.Click += new EventHandler(this.buttonDefault_Click);
			//
			// buttonOK
			//
			this.buttonOK.Location = new Point(186, 60);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.Location = new Point(267, 60);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			//
			// BrightnessForm
			//
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(350, 91);
			this.Controls.Add(this.labelCaption);
			this.Controls.Add(this.trackBar1);
			this.Controls.Add(this.buttonDefault);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BrightnessForm";
			this.ShowInTaskbar = false;
			// Manual start position so the dialog keeps the Top and Left set by BlogSizeForm.
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "BlogSize";
			((ISupportInitialize)this.trackBar1).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
