/*
 * Shows whether a Windows service is running and lets the user start, stop or restart it, or open
 * a settings dialog. The constructor builds the controls, reads the server port from the service's
 * config file, then calls FillStatus. FillStatus looks up the service once, caches it and sets
 * each button's enabled state and colour to match the service status. Each button handler disables
 * the form, acts on the cached controller, waits up to a minute, then re-enables the form and
 * calls FillStatus again. The displayed address joins the first IP-bearing adapter from
 * NetworkAdapter with the port. A tray icon toggles the window's visibility.
 */
using System;
using System.Drawing;
using System.ServiceProcess;
using System.Configuration;
using System.Windows.Forms;

namespace Alnotor.MobileSMARTS.Server
{
	public class ConfigForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button stopButton;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.Button startButton;
		private System.Windows.Forms.Button restartButton;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.Label headLabel;
		private System.Windows.Forms.Label labelstop;
		private System.Windows.Forms.Label labelstart;
		private System.Windows.Forms.Label labelrestart;
		private System.Windows.Forms.LinkLabel linkServerInfo;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.PictureBox pictureBox9;
		private System.Windows.Forms.LinkLabel linknoConnection;
		private System.Windows.Forms.Label optlabel;
		private System.Windows.Forms.Button optbutton;
		/// <summary>
		/// Parsed service configuration; replaced on every LoadConfig call so the port reflects the
		/// latest saved settings.
		/// </summary>
		private Special.Configuration.ConfigurationFile serviceConfig;
		private Special.Configuration.ConfigurationFile webConfig;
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigForm));
            this.statusLabel = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.headLabel = new System.Windows.Forms.Label();
            this.labelstop = new System.Windows.Forms.Label();
            this.labelstart = new System.Windows.Forms.Label();
            this.labelrestart = new System.Windows.Forms.Label();
            this.linkServerInfo = new System.Windows.Forms.LinkLabel();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.linknoConnection = new System.Windows.Forms.LinkLabel();
            this.pictureBox9 = new System.Windows.Forms.PictureBox();
            this.stopButton = new System.Windows.Forms.Button();
            this.startButton = new System.Windows.Forms.Button();
            this.restartButton = new System.Windows.Forms.Button();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.optlabel = new System.Windows.Forms.Label();
            this.optbutton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            this.SuspendLayout();
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Font = new System.Drawing.Font("Trebuchet MS", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.statusLabel.ForeColor = System.Drawing.Color.SteelBlue;
            this.statusLabel.Location = new System.Drawing.Point(141, 128);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(132, 37);
            this.statusLabel.TabIndex = 2;
            this.statusLabel.Text = "Включен";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "Сервер MobileSMARTS";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.Click += new System.EventHandler(this.notifyIcon1_Click);
            // 
            // headLabel
            // 
            this.headLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.headLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.headLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 24F, System.Drawing.FontStyle.Bold);
            this.headLabel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.headLabel.Location = new System.Drawing.Point(108, 9);
            this.headLabel.Name = "headLabel";
            this.headLabel.Size = new System.Drawing.Size(456, 93);
            this.headLabel.TabIndex = 28;
            this.headLabel.Text = "Конфигурация сервера\r\nДрайвер WiFi ПРОФ";
            // 
            // labelstop
            // 
            this.labelstop.AutoSize = true;
            this.labelstop.BackColor = System.Drawing.Color.LightGray;
            this.labelstop.Font = new System.Drawing.Font("Trebuchet MS", 18F, System.Drawing.FontStyle.Bold);
            this.labelstop.ForeColor = System.Drawing.Color.DarkGray;
            this.labelstop.Location = new System.Drawing.Point(217, 221);
            this.labelstop.Name = "labelstop";
            this.labelstop.Size = new System.Drawing.Size(147, 29);
            this.labelstop.TabIndex = 31;
            this.labelstop.Text = "Остановить";
            // 
            // labelstart
            // 
            this.labelstart.AutoSize = true;
            this.labelstart.BackColor = System.Drawing.Color.LightGray;
            this.labelstart.Font = new System.Drawing.Font("Trebuchet MS", 18F, System.Drawing.FontStyle.Bold);
            this.labelstart.ForeColor = System.Drawing.Color.DarkGray;
            this.labelstart.Location = new System.Drawing.Point(43, 221);
            this.labelstart.Name = "labelstart";
            this.labelstart.Size = new System.Drawing.Size(129, 29);
            this.labelstart.TabIndex = 32;
            this.labelstart.Text = "Запустить";
            // 
            // labelrestart
            // 
            this.labelrestart.AutoSize = true;
            this.labelrestart.BackColor = System.Drawing.Color.LightGray;
            this.labelrestart.Font = new System.Drawing.Font("Trebuchet MS", 18F, System.Drawing.FontStyle.Bold);
            this.labelrestart.ForeColor = System.Drawing.Color.DarkGray;
            this.labelrestart.Location = new System.Drawing.Point(404, 221);
            this.labelrestart.Name = "labelrestart";
            this.labelrestart.Size = new System.Drawing.Size(148, 29);
            this.labelrestart.TabIndex = 33;
            this.labelrestart.Text = "Перезапуск";
            // 
            // linkServerInfo
            // 
            this.linkServerInfo.AutoSize = true;
            this.linkServerInfo.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.linkServerInfo.LinkColor = System.Drawing.Color.SteelBlue;
            this.linkServerInfo.Location = new System.Drawing.Point(161, 175);
            this.linkServerInfo.Name = "linkServerInfo";
            this.linkServerInfo.Size = new System.Drawing.Size(298, 22);
            this.linkServerInfo.TabIndex = 35;
            this.linkServerInfo.TabStop = true;
            this.linkServerInfo.Text = "http://localhost:9500/DataStorage.asmx";
            this.linkServerInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkServerInfo_LinkClicked);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Trebuchet MS", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label5.Location = new System.Drawing.Point(14, 136);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(129, 33);
            this.label5.TabIndex = 37;
            this.label5.Text = "Состояние";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Trebuchet MS", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label3.Location = new System.Drawing.Point(15, 173);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(150, 33);
            this.label3.TabIndex = 38;
            this.label3.Text = "Адрес сервера:";
            // 
            // linknoConnection
            // 
            this.linknoConnection.AutoSize = true;
            this.linknoConnection.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.linknoConnection.LinkColor = System.Drawing.Color.SteelBlue;
            this.linknoConnection.Location = new System.Drawing.Point(36, 278);
            this.linknoConnection.Name = "linknoConnection";
            this.linknoConnection.Size = new System.Drawing.Size(423, 22);
            this.linknoConnection.TabIndex = 40;
            this.linknoConnection.TabStop = true;
            this.linknoConnection.Text = "Мой сервер работает, но ТСД его \"не видит\". Как быть?";
            this.linknoConnection.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linknoConnection_LinkClicked);
            // 
            // pictureBox9
            // 
            this.pictureBox9.ErrorImage = null;
            this.pictureBox9.Image = global::Server.Config.Properties.Resources.internet;
            this.pictureBox9.Location = new System.Drawing.Point(19, 282);
            this.pictureBox9.Name = "pictureBox9";
            this.pictureBox9.Size = new System.Drawing.Size(16, 16);
            this.pictureBox9.TabIndex = 41;
            this.pictureBox9.TabStop = false;
            // 
            // stopButton
            // 
            this.stopButton.BackColor = System.Drawing.Color.LightGray;
            this.stopButton.Enabled = false;
            this.stopButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.stopButton.Font = new System.Drawing.Font("Trebuchet MS", 18F, System.Drawing.FontStyle.Bold);
            this.stopButton.ForeColor = System.Drawing.Color.White;
            this.stopButton.Image = global::Server.Config.Properties.Resources.stop;
            this.stopButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.stopButton.Location = new System.Drawing.Point(184, 212);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(186, 46);
            this.stopButton.TabIndex = 3;
            this.stopButton.Text = "Остановить";
            this.stopButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.stopButton.UseVisualStyleBackColor = false;
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // startButton
            // 
            this.startButton.BackColor = System.Drawing.Color.LightGray;
            this.startButton.Enabled = false;
            this.startButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.startButton.Font = new System.Drawing.Font("Trebuchet MS", 18F, System.Drawing.FontStyle.Bold);
            this.startButton.ForeColor = System.Drawing.Color.White;
            this.startButton.Image = global::Server.Config.Properties.Resources.start;
            this.startButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.startButton.Location = new System.Drawing.Point(17, 212);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(160, 46);
            this.startButton.TabIndex = 1;
            this.startButton.Text = "Запустить";
            this.startButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.startButton.UseVisualStyleBackColor = false;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // restartButton
            // 
            this.restartButton.BackColor = System.Drawing.Color.LightGray;
            this.restartButton.Enabled = false;
            this.restartButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.restartButton.Font = new System.Drawing.Font("Trebuchet MS", 18F, System.Drawing.FontStyle.Bold);
            this.restartButton.ForeColor = System.Drawing.Color.White;
            this.restartButton.Image = global::Server.Config.Properties.Resources.restart;
            this.restartButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.restartButton.Location = new System.Drawing.Point(377, 212);
            this.restartButton.Name = "restartButton";
            this.restartButton.Size = new System.Drawing.Size(180, 46);
            this.restartButton.TabIndex = 4;
            this.restartButton.Text = "Перезапуск";
            this.restartButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.restartButton.UseVisualStyleBackColor = false;
            this.restartButton.Click += new System.EventHandler(this.restartButton_Click);
            // 
            // pictureBox5
            // 
            this.pictureBox5.Image = global::Server.Config.Properties.Resources.НастройкиСервера;
            this.pictureBox5.Location = new System.Drawing.Point(17, 18);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(83, 83);
            this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox5.TabIndex = 29;
            this.pictureBox5.TabStop = false;
            // 
            // optlabel
            // 
            this.optlabel.AutoSize = true;
            this.optlabel.BackColor = System.Drawing.Color.LightGray;
            this.optlabel.Font = new System.Drawing.Font("Trebuchet MS", 18F, System.Drawing.FontStyle.Bold);
            this.optlabel.ForeColor = System.Drawing.Color.DarkGray;
            this.optlabel.Location = new System.Drawing.Point(399, 134);
            this.optlabel.Name = "optlabel";
            this.optlabel.Size = new System.Drawing.Size(135, 29);
            this.optlabel.TabIndex = 43;
            this.optlabel.Text = "Настройки";
            // 
            // optbutton
            // 
            this.optbutton.BackColor = System.Drawing.Color.LightGray;
            this.optbutton.Enabled = false;
            this.optbutton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.optbutton.Font = new System.Drawing.Font("Trebuchet MS", 18F, System.Drawing.FontStyle.Bold);
            this.optbutton.ForeColor = System.Drawing.Color.White;
            this.optbutton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.optbutton.Location = new System.Drawing.Point(377, 125);
            this.optbutton.Name = "optbutton";
            this.optbutton.Size = new System.Drawing.Size(180, 46);
            this.optbutton.TabIndex = 42;
            this.optbutton.Text = "Настройки";
            this.optbutton.UseVisualStyleBackColor = false;
            this.optbutton.Click += new System.EventHandler(this.optbutton_Click);
            // 
            // ConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(576, 328);
            this.Controls.Add(this.optlabel);
            this.Controls.Add(this.optbutton);
            this.Controls.Add(this.pictureBox9);
            this.Controls.Add(this.linknoConnection);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.linkServerInfo);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.labelrestart);
            this.Controls.Add(this.labelstart);
            this.Controls.Add(this.labelstop);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.restartButton);
            this.Controls.Add(this.pictureBox5);
            this.Controls.Add(this.headLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ConfigForm";
            this.Text = "Конфигурация сервера MobileSMARTS 2008";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Compared against ServiceName, the short service name rather than the display name, when
		/// FillStatus scans installed services.
		/// </summary>
		public static string DefaultServiceName = "MobileSMARTS 2008 server";
		/// <summary>
		/// Port text placed into server addresses; set by LoadConfig.
		/// </summary>
		string portStr = "";
		/// <summary>
		/// Order matters: LoadConfig must fill portStr before FillStatus builds the address link.
		/// </summary>
		public ConfigForm()
		{
			InitializeComponent();
			InitializeLocalization();
			LoadConfig();
			FillStatus();
		}

		void InitializeLocalization()
		{
			// The heading reuses the window title, replacing the two-line text set in
			// InitializeComponent.
			this.Text = "Конфигурация сервера MobileSMARTS 2008";
			notifyIcon1.Text = "Сервер MobileSMARTS";
			this.headLabel.Text = this.Text;
		}

		void LoadConfig()
		{
			// The config file is looked for in the application's startup folder, next to this
			// executable.
			string servicePath = System.IO.Path.Combine(Application.StartupPath, "Alnotor.MobileSMARTS.Server.exe.config");
			serviceConfig = new Special.Configuration.ConfigurationFile(servicePath);
			
			portStr = serviceConfig.AppSettings["serverPort"];
			// Only an empty string is replaced by the default port 8000.
			if (portStr == "") portStr = "8000";
		}

		/// <summary>
		/// Cached controller for the service, found by FillStatus and shared by the start, stop and
		/// restart handlers.
		/// </summary>
		System.ServiceProcess.ServiceController whService = null;
		void FillStatus()
		{
			// While no match has been found, each call rescans the installed services, so a
			// service installed later is picked up on the next refresh.
			if (whService == null)
			{
				System.ServiceProcess.ServiceController[] services = System.ServiceProcess.ServiceController.GetServices();
				foreach(System.ServiceProcess.ServiceController service in services)
				{
					if (service.ServiceName == DefaultServiceName)
					{
						whService = service;
						break;
					}
				}
			}

			// Each grey caption label sits over its button and is shown while that button is
			// disabled and hidden while it is enabled.
			if (whService == null)
			{
				optbutton.Enabled = false;
				optbutton.BackColor = System.Drawing.Color.LightGray;

				this.optlabel.Visible = true;

				statusLabel.Text = "Не найден";
				statusLabel.ForeColor = System.Drawing.Color.IndianRed;
				linkServerInfo.Text = "неизвестно";
				linkServerInfo.Enabled = false;
				startButton.Enabled = false;
				startButton.BackColor = System.Drawing.Color.LightGray;

				this.labelstart.Visible = true;

				stopButton.Enabled = false;
				stopButton.BackColor = System.Drawing.Color.LightGray;

				this.labelstop.Visible = true;

				restartButton.Enabled = false;
				restartButton.BackColor = System.Drawing.Color.LightGray;

				this.labelrestart.Visible = true;
			}
			else
			{
				optbutton.Enabled = true;
				optbutton.BackColor = System.Drawing.Color.DodgerBlue;

				this.optlabel.Visible = false;

				// Refresh re-queries the status, because a ServiceController keeps the value from
				// its last query.
				whService.Refresh();
				// Any state other than Running, pending states included, is shown as off with only
				// Start enabled.
				if (whService.Status == ServiceControllerStatus.Running)
				{
					statusLabel.Text = "Включен";
					statusLabel.ForeColor = System.Drawing.Color.SteelBlue;
					linkServerInfo.Enabled = true;
					linkServerInfo.Text = CreateServerAdress(true);
					startButton.Enabled = false;
					startButton.BackColor = System.Drawing.Color.LightGray;

					this.labelstart.Visible = true;

					stopButton.Enabled = true;
					stopButton.BackColor = System.Drawing.Color.DodgerBlue;

					this.labelstop.Visible = false;

					restartButton.Enabled = true;
					restartButton.BackColor = System.Drawing.Color.DodgerBlue;

					this.labelrestart.Visible = false;
				}
				else
				{
					statusLabel.Text = "Выключен";
					statusLabel.ForeColor = System.Drawing.Color.IndianRed;
					linkServerInfo.Enabled = false;
					linkServerInfo.Text = CreateServerAdress(true);

					stopButton.Enabled = false;
					stopButton.BackColor = System.Drawing.Color.LightGray;

					this.labelstop.Visible = true;

					startButton.Enabled = true;
					startButton.BackColor = System.Drawing.Color.DodgerBlue;

					this.labelstart.Visible = false;

					restartButton.Enabled = false;
					restartButton.BackColor = System.Drawing.Color.LightGray;

					this.labelrestart.Visible = true;
				}
			}
		}

		string CreateServerAdress(bool full)
		{
			string ip = "localhost";
			NetworkAdapter[] items = NetworkAdapter.GetNetworkAdapters(true);
			if (items != null && items.Length > 0)
			{
				ip = items[0].IPAddress;
			}
				
			if (full)
				return string.Format("http://{0}:{1}/DataStorage.asmx", ip, portStr);
			else 
				return string.Format("http://{0}:{1}", ip, portStr);
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
		}

		private void stopButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The form is disabled during the blocking wait; finally re-enables it and
				// refreshes the status, even after the early return or a failure.
				this.Enabled = false;
				if (whService == null) return;
			
				whService.Refresh();
				// Stop is sent only when the service is Running; in any other state the handler
				// just refreshes the display.
				if (whService.Status == System.ServiceProcess.ServiceControllerStatus.Running)
				{
					try
					{
						whService.Stop();
						// Blocks the UI thread for up to one minute; on timeout WaitForStatus
						// throws, and the error is shown like any other stop failure.
						whService.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));
					}
					catch(Exception err)
					{
						MessageBox.Show("Не удалось остановить сервер. " + err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			finally
			{
				this.Enabled = true;
				FillStatus();
			}
		}

		private void startButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Enabled = false;
				if (whService == null) return;

				whService.Refresh();
				// Start is sent only from Stopped; a service in a pending state is left untouched.
				if (whService.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
				{
					try
					{
						whService.Start();
						whService.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));
					}
					catch(Exception err)
					{
						MessageBox.Show("Не удалось запустить сервер. " + err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			finally
			{
				this.Enabled = true;
				FillStatus();
			}
		}

		private void restartButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Enabled = false;
	
				whService.Refresh();
				// The stop phase runs only if the service is Running, while the start is attempted
				// in every case, so on a stopped service this works as a plain start.
				if (whService.Status == System.ServiceProcess.ServiceControllerStatus.Running)
				{
					try
					{
						whService.Stop();
						whService.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));
					}
					catch(Exception err)
					{
						MessageBox.Show("Не удалось остановить сервер. " + err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				try
				{
					whService.Start();
					whService.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));
				}
				catch(Exception err)
				{
					MessageBox.Show("Не удалось запустить сервер. " + err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			finally
			{
				this.Enabled = true;
				FillStatus();
			}
		}

		private void notifyIcon1_Click(object sender, System.EventArgs e)
		{
			// Restores the window and brings it to the front when hidden, and hides it when shown.
			if( this.Visible == false )
			{
				this.Visible = true;
				this.WindowState = FormWindowState.Normal;
				this.Activate();
			}
			else this.Visible = false;
		}

		/// <summary>
		/// Once minimized, losing focus hides the window, leaving only the tray icon; the base
		/// handler runs only in that case.
		/// </summary>
		protected override void OnDeactivate (EventArgs e) 
		{
			if(this.WindowState==FormWindowState.Minimized)
			{
				base.OnDeactivate(e);
				this.Visible = false;
			}		
	     }

		private void linkServerInfo_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the base address, without the endpoint path.
			OpenPage(CreateServerAdress(false));
		}

		void OpenPage(string url)
		{
			try
			{
				// Arguments not starting with "http" are quoted so a path containing spaces
				// reaches explorer.exe as one argument; launch failures are swallowed.
				if(!url.StartsWith("http")) url = "\"" + url + "\"";
				System.Diagnostics.ProcessStartInfo pfi = new System.Diagnostics.ProcessStartInfo("explorer.exe", url);
				System.Diagnostics.Process.Start(pfi);
			}
			catch {}
		}

		private void linknoConnection_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			OpenPage("http://www.support.example/techsupport/noconnection-wi-fi.htm");
		}

		private void optbutton_Click(object sender, System.EventArgs e)
		{
			// The config is reloaded after the dialog so a new port is used; after OK with the
			// service shown as running (Start disabled, Stop enabled), it restarts the service,
			// and the return skips FillStatus because the restart handler already calls it.
			ParamsForm form = new ParamsForm();
			
			System.Windows.Forms.DialogResult res = form.ShowDialog();
			form.Dispose();
			LoadConfig();
			if (res == System.Windows.Forms.DialogResult.OK)
			{
				// wsservice is running?
				if (!startButton.Enabled && stopButton.Enabled)
				{
					System.Windows.Forms.MessageBox.Show("После сохранения настроек сервер будет перезапущен.", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
					restartButton_Click(this, EventArgs.Empty);
					return;
				}
			}

			FillStatus();
		}
	}
}
