namespace Jallavik.Client.GoogleConnector
{
    partial class CalendarPicker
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
            this.infolabel = new System.Windows.Forms.Label();
            this.calendars = new System.Windows.Forms.CheckedListBox();
            this.ID_OK = new System.Windows.Forms.Button();
            this.ID_CANCEL = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // infolabel
            // 
            this.infolabel.Location = new System.Drawing.Point(12, 9);
            this.infolabel.Name = "infolabel";
            this.infolabel.Size = new System.Drawing.Size(408, 30);
            this.infolabel.TabIndex = 0;
            this.infolabel.Text = "Select which calendars should be imported and used:";
            // 
            // calendars
            // 
            this.calendars.CheckOnClick = true;
            this.calendars.FormattingEnabled = true;
            this.calendars.Location = new System.Drawing.Point(12, 42);
            this.calendars.Name = "calendars";
            this.calendars.Size = new System.Drawing.Size(408, 154);
            this.calendars.TabIndex = 1;
            // 
            // ID_OK
            // 
            this.ID_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ID_OK.Location = new System.Drawing.Point(264, 205);
            this.ID_OK.Name = "ID_OK";
            this.ID_OK.Size = new System.Drawing.Size(75, 23);
            this.ID_OK.TabIndex = 2;
            this.ID_OK.Text = "OK";
            this.ID_OK.UseVisualStyleBackColor = true;
            // 
            // ID_CANCEL
            // 
            this.ID_CANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ID_CANCEL.Location = new System.Drawing.Point(345, 205);
            this.ID_CANCEL.Name = "ID_CANCEL";
            this.ID_CANCEL.Size = new System.Drawing.Size(75, 23);
            this.ID_CANCEL.TabIndex = 3;
            this.ID_CANCEL.Text = "Cancel";
            this.ID_CANCEL.UseVisualStyleBackColor = true;
            // 
            // CalendarPicker
            // 
            this.AcceptButton = this.ID_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.ID_CANCEL;
            this.ClientSize = new System.Drawing.Size(432, 240);
            this.Controls.Add(this.ID_CANCEL);
            this.Controls.Add(this.ID_OK);
            this.Controls.Add(this.calendars);
            this.Controls.Add(this.infolabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalendarPicker";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select your calendars";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label infolabel;
        private System.Windows.Forms.CheckedListBox calendars;
        private System.Windows.Forms.Button ID_OK;
        private System.Windows.Forms.Button ID_CANCEL;
    }
}
