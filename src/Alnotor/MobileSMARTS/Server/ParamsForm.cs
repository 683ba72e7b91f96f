/*
 * Shows the serverPort setting of the service config beside the program and writes it back. The
 * constructor builds the controls, then opens the file and puts its port into portUpDown. The save
 * click stores the control's value in the same loaded document, and only that click saves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.MobileSMARTS.Server
{
	/// <summary>
	/// Server settings dialog. It edits serverPort in the service config that ConfigForm.LoadConfig
	/// reads; Save writes the file and returns OK, Cancel writes nothing.
	/// </summary>
	public class ParamsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.NumericUpDown portUpDown;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Loaded once in the constructor and kept so that okButton_Click writes into the same
		/// document, which keeps the file's other content as read.
		/// </summary>
		private Special.Configuration.ConfigurationFile serviceConfig;
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.portLabel = new System.Windows.Forms.Label();
            this.portUpDown = new System.Windows.Forms.NumericUpDown();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.portUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.portLabel.Location = new System.Drawing.Point(15, 20);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(112, 22);
            this.portLabel.TabIndex = 0;
            this.portLabel.Text = "Порт сервера:";
            // 
            // portUpDown
            // 
            this.portUpDown.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.portUpDown.Location = new System.Drawing.Point(140, 18);
            this.portUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.portUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.portUpDown.Name = "portUpDown";
            this.portUpDown.Size = new System.Drawing.Size(120, 26);
            this.portUpDown.TabIndex = 1;
            this.portUpDown.Value = new decimal(new int[] {
            8000,
            0,
            0,
            0});
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(60, 65);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(95, 28);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "Сохранить";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(165, 65);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(95, 28);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Отмена";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ParamsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(280, 108);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.portUpDown);
            this.Controls.Add(this.portLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParamsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройки";
            ((System.ComponentModel.ISupportInitialize)(this.portUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		private System.ComponentModel.IContainer components = null;

		public ParamsForm()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it sets portUpDown.Value, so the control must
			// already exist.
			LoadConfig();
		}

		void LoadConfig()
		{
			// The same file as ConfigForm.LoadConfig, with its default port.
			string servicePath = System.IO.Path.Combine(Application.StartupPath, "Alnotor.MobileSMARTS.Server.exe.config");
			serviceConfig = new Special.Configuration.ConfigurationFile(servicePath);

			string portStr = serviceConfig.AppSettings["serverPort"];
			// The indexer answers "" for an absent key or section, so "" here means the port was
			// never set.
			if (portStr == "") portStr = "8000";
			portUpDown.Value = decimal.Parse(portStr);
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// The value lies within the control's range of 1 to 65535 set in InitializeComponent.
			serviceConfig.AppSettings["serverPort"] = portUpDown.Value.ToString();
			serviceConfig.Save();
			// Setting DialogResult closes a form shown with ShowDialog. The cancel button needs no
			// handler because its own DialogResult is Cancel, so that path never calls Save.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}
	}
}
