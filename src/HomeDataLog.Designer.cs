namespace DAQ
{
    partial class HomeDataLog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomeDataLog));
            this.label1 = new System.Windows.Forms.Label();
            this.timeLbl = new System.Windows.Forms.Label();
            this.timeCounter = new System.Windows.Forms.Label();
            this.portlBL = new System.Windows.Forms.Label();
            this.portName = new System.Windows.Forms.Label();
            this.loggingService = new System.Windows.Forms.NotifyIcon(this.components);
            this.timeTimer = new System.Windows.Forms.Timer(this.components);
            this.terminal = new System.Windows.Forms.RichTextBox();
            this.dummy = new System.Windows.Forms.Button();
            this.serialMonitor = new System.Windows.Forms.Timer(this.components);
            this.serialSts = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.usbTimer = new System.Windows.Forms.Timer(this.components);
            this.voltLbl = new System.Windows.Forms.Label();
            this.ampVal = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 152);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Information:";
            // 
            // timeLbl
            // 
            this.timeLbl.AutoSize = true;
            this.timeLbl.Location = new System.Drawing.Point(4, 128);
            this.timeLbl.Name = "timeLbl";
            this.timeLbl.Size = new System.Drawing.Size(103, 13);
            this.timeLbl.TabIndex = 2;
            this.timeLbl.Text = "Current TimeStamp: ";
            // 
            // timeCounter
            // 
            this.timeCounter.AutoSize = true;
            this.timeCounter.Location = new System.Drawing.Point(113, 128);
            this.timeCounter.Name = "timeCounter";
            this.timeCounter.Size = new System.Drawing.Size(117, 13);
            this.timeCounter.TabIndex = 3;
            this.timeCounter.Text = "00/00/00 00:00:00 AM";
            // 
            // portlBL
            // 
            this.portlBL.AutoSize = true;
            this.portlBL.Location = new System.Drawing.Point(10, 17);
            this.portlBL.Name = "portlBL";
            this.portlBL.Size = new System.Drawing.Size(32, 13);
            this.portlBL.TabIndex = 4;
            this.portlBL.Text = "Port :";
            // 
            // portName
            // 
            this.portName.AutoSize = true;
            this.portName.Location = new System.Drawing.Point(39, 18);
            this.portName.Name = "portName";
            this.portName.Size = new System.Drawing.Size(52, 13);
            this.portName.TabIndex = 5;
            this.portName.Text = "COMXXX";
            // 
            // loggingService
            // 
            this.loggingService.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Warning;
            this.loggingService.Icon = ((System.Drawing.Icon)(resources.GetObject("loggingService.Icon")));
            this.loggingService.Text = "Logging Service";
            this.loggingService.Visible = true;
            // 
            // timeTimer
            // 
            this.timeTimer.Enabled = true;
            this.timeTimer.Interval = 500;
            this.timeTimer.Tick += new System.EventHandler(this.timeTimer_Tick);
            // 
            // terminal
            // 
            this.terminal.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.terminal.Location = new System.Drawing.Point(7, 168);
            this.terminal.Name = "terminal";
            this.terminal.Size = new System.Drawing.Size(615, 158);
            this.terminal.TabIndex = 6;
            this.terminal.Text = "";
            this.terminal.TextChanged += new System.EventHandler(this.terminal_TextChanged);
            // 
            // dummy
            // 
            this.dummy.Enabled = false;
            this.dummy.Location = new System.Drawing.Point(547, 8);
            this.dummy.Name = "dummy";
            this.dummy.Size = new System.Drawing.Size(75, 23);
            this.dummy.TabIndex = 7;
            this.dummy.Text = "dummy";
            this.dummy.UseVisualStyleBackColor = true;
            this.dummy.Visible = false;
            this.dummy.Click += new System.EventHandler(this.dummy_Click);
            // 
            // serialMonitor
            // 
            this.serialMonitor.Interval = 500;
            this.serialMonitor.Tick += new System.EventHandler(this.serialMonitor_Tick);
            // 
            // serialSts
            // 
            this.serialSts.AutoSize = true;
            this.serialSts.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serialSts.Location = new System.Drawing.Point(132, 17);
            this.serialSts.Name = "serialSts";
            this.serialSts.Size = new System.Drawing.Size(94, 15);
            this.serialSts.TabIndex = 8;
            this.serialSts.Text = "Disconnected";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(522, 10);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 23);
            this.button1.TabIndex = 9;
            this.button1.Text = "Thresold Change";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // usbTimer
            // 
            this.usbTimer.Interval = 30000;
            this.usbTimer.Tick += new System.EventHandler(this.usbTimer_Tick);
            // 
            // voltLbl
            // 
            this.voltLbl.AutoSize = true;
            this.voltLbl.Location = new System.Drawing.Point(7, 95);
            this.voltLbl.Name = "voltLbl";
            this.voltLbl.Size = new System.Drawing.Size(55, 13);
            this.voltLbl.TabIndex = 10;
            this.voltLbl.Text = "Volt : XXX";
            // 
            // ampVal
            // 
            this.ampVal.AutoSize = true;
            this.ampVal.Location = new System.Drawing.Point(132, 95);
            this.ampVal.Name = "ampVal";
            this.ampVal.Size = new System.Drawing.Size(58, 13);
            this.ampVal.TabIndex = 11;
            this.ampVal.Text = "Amp : XXX";
            // 
            // HomeDataLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(634, 338);
            this.ControlBox = false;
            this.Controls.Add(this.ampVal);
            this.Controls.Add(this.voltLbl);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.serialSts);
            this.Controls.Add(this.dummy);
            this.Controls.Add(this.terminal);
            this.Controls.Add(this.portName);
            this.Controls.Add(this.portlBL);
            this.Controls.Add(this.timeCounter);
            this.Controls.Add(this.timeLbl);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HomeDataLog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Home | Data Log";
            this.Load += new System.EventHandler(this.HomeDataLog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label timeLbl;
        private System.Windows.Forms.Label timeCounter;
        private System.Windows.Forms.Label portlBL;
        private System.Windows.Forms.Label portName;
        private System.Windows.Forms.NotifyIcon loggingService;
        private System.Windows.Forms.Timer timeTimer;
        private System.Windows.Forms.RichTextBox terminal;
        private System.Windows.Forms.Button dummy;
        private System.Windows.Forms.Timer serialMonitor;
        private System.Windows.Forms.Label serialSts;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Timer usbTimer;
        private System.Windows.Forms.Label voltLbl;
        private System.Windows.Forms.Label ampVal;
    }
}
