namespace DAQ
{
    partial class CloudSync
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
            this.syncSts = new System.Windows.Forms.Label();
            this.syncTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // syncSts
            // 
            this.syncSts.AutoSize = true;
            this.syncSts.Location = new System.Drawing.Point(10, 17);
            this.syncSts.Name = "syncSts";
            this.syncSts.Size = new System.Drawing.Size(103, 13);
            this.syncSts.TabIndex = 0;
            this.syncSts.Text = "Last Sync : Never";
            // 
            // syncTimer
            // 
            this.syncTimer.Interval = 60000;
            this.syncTimer.Tick += new System.EventHandler(this.syncTimer_Tick);
            // 
            // CloudSync
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 48);
            this.Controls.Add(this.syncSts);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "CloudSync";
            this.ShowIcon = false;
            this.Text = "Cloud Sync";
            this.Load += new System.EventHandler(this.CloudSync_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label syncSts;
        private System.Windows.Forms.Timer syncTimer;
    }
}
