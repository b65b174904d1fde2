using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BBSApp
{
    partial class MainForm
    {
        private IContainer components;
        private System.Windows.Forms.TextBox memo;
        /// <summary>
        /// Watches CommandArea for *.rq changes. SynchronizingObject makes the handler run on the
        /// form's thread, where it can touch controls and Baxi.
        /// </summary>
        private System.IO.FileSystemWatcher fileWatcher;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip Meny;
        private System.Windows.Forms.ToolStripMenuItem visToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem avsluttToolStripMenuItem;
        private System.Windows.Forms.Button btnSkjul;
        private System.Windows.Forms.GroupBox pnlTools;
        private System.Windows.Forms.Button btnAvstem;
        private System.Windows.Forms.Button btnZRapport;
        private System.Windows.Forms.Button btnDagligOms;
        private System.Windows.Forms.Button btnAnnul;
        private System.Windows.Forms.Button btnXRapport;
        private System.Windows.Forms.Label lblBaxiVer;
        private System.Windows.Forms.ToolStripMenuItem aktiverLoggingToolStripMenuItem;
        /// <summary>
        /// Terminal control. Its OnLocalMode, OnDisplayText and OnError events drive the request
        /// answers and the text shown in memo.
        /// </summary>
        private AxBAXILib.AxBaxiCtrl Baxi;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.memo = new System.Windows.Forms.TextBox();
            this.fileWatcher = new System.IO.FileSystemWatcher();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.Meny = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.visToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aktiverLoggingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.avsluttToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSkjul = new System.Windows.Forms.Button();
            this.pnlTools = new System.Windows.Forms.GroupBox();
            this.btnZRapport = new System.Windows.Forms.Button();
            this.btnDagligOms = new System.Windows.Forms.Button();
            this.btnAnnul = new System.Windows.Forms.Button();
            this.btnXRapport = new System.Windows.Forms.Button();
            this.btnAvstem = new System.Windows.Forms.Button();
            this.lblBaxiVer = new System.Windows.Forms.Label();
            this.Baxi = new AxBAXILib.AxBaxiCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.fileWatcher)).BeginInit();
            this.Meny.SuspendLayout();
            this.pnlTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Baxi)).BeginInit();
            this.SuspendLayout();
            // 
            // memo
            // 
            this.memo.Location = new System.Drawing.Point(12, 30);
            this.memo.Multiline = true;
            this.memo.Name = "memo";
            this.memo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.memo.Size = new System.Drawing.Size(242, 202);
            this.memo.TabIndex = 1;
            // 
            // fileWatcher
            // 
            this.fileWatcher.EnableRaisingEvents = true;
            this.fileWatcher.Filter = "*.rq";
            this.fileWatcher.NotifyFilter = ((System.IO.NotifyFilters)(((System.IO.NotifyFilters.Attributes | System.IO.NotifyFilters.LastWrite)
                        | System.IO.NotifyFilters.CreationTime)));
            this.fileWatcher.SynchronizingObject = this;
            this.fileWatcher.Changed += new System.IO.FileSystemEventHandler(this.fileWatcher_Changed);
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.Meny;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "BBS Betalingsterminal";
            this.notifyIcon.Visible = true;
            // 
            // Meny
            // 
            this.Meny.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.visToolStripMenuItem,
            this.aktiverLoggingToolStripMenuItem,
            this.avsluttToolStripMenuItem});
            this.Meny.Name = "Meny";
            this.Meny.Size = new System.Drawing.Size(147, 70);
            this.Meny.Opening += new System.ComponentModel.CancelEventHandler(this.Meny_Opening);
            // 
            // visToolStripMenuItem
            // 
            this.visToolStripMenuItem.Name = "visToolStripMenuItem";
            this.visToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.visToolStripMenuItem.Text = "Vis";
            this.visToolStripMenuItem.Click += new System.EventHandler(this.visToolStripMenuItem_Click);
            // 
            // aktiverLoggingToolStripMenuItem
            // 
            this.aktiverLoggingToolStripMenuItem.Name = "aktiverLoggingToolStripMenuItem";
            this.aktiverLoggingToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.aktiverLoggingToolStripMenuItem.Text = "Start logging";
            this.aktiverLoggingToolStripMenuItem.Click += new System.EventHandler(this.aktiverLoggingToolStripMenuItem_Click);
            // 
            // avsluttToolStripMenuItem
            // 
            this.avsluttToolStripMenuItem.Name = "avsluttToolStripMenuItem";
            this.avsluttToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.avsluttToolStripMenuItem.Text = "Avslutt";
            this.avsluttToolStripMenuItem.Click += new System.EventHandler(this.avsluttToolStripMenuItem_Click);
            // 
            // btnSkjul
            // 
            this.btnSkjul.Location = new System.Drawing.Point(92, 238);
            this.btnSkjul.Name = "btnSkjul";
            this.btnSkjul.Size = new System.Drawing.Size(75, 23);
            this.btnSkjul.TabIndex = 3;
            this.btnSkjul.Text = "Gjem admin";
            this.btnSkjul.UseVisualStyleBackColor = true;
            this.btnSkjul.Click += new System.EventHandler(this.btnSkjul_Click);
            // 
            // pnlTools
            // 
            this.pnlTools.Controls.Add(this.btnZRapport);
            this.pnlTools.Controls.Add(this.btnDagligOms);
            this.pnlTools.Controls.Add(this.btnAnnul);
            this.pnlTools.Controls.Add(this.btnXRapport);
            this.pnlTools.Controls.Add(this.btnAvstem);
            this.pnlTools.Location = new System.Drawing.Point(12, 267);
            this.pnlTools.Name = "pnlTools";
            this.pnlTools.Size = new System.Drawing.Size(242, 105);
            this.pnlTools.TabIndex = 4;
            this.pnlTools.TabStop = false;
            this.pnlTools.Text = "Betalingsterminalverktøy";
            // 
            // btnZRapport
            // 
            this.btnZRapport.Location = new System.Drawing.Point(126, 48);
            this.btnZRapport.Name = "btnZRapport";
            this.btnZRapport.Size = new System.Drawing.Size(110, 23);
            this.btnZRapport.TabIndex = 4;
            this.btnZRapport.Text = "Z-rapport";
            this.btnZRapport.UseVisualStyleBackColor = true;
            this.btnZRapport.Click += new System.EventHandler(this.btnZRapport_Click);
            // 
            // btnDagligOms
            // 
            this.btnDagligOms.Location = new System.Drawing.Point(126, 19);
            this.btnDagligOms.Name = "btnDagligOms";
            this.btnDagligOms.Size = new System.Drawing.Size(110, 23);
            this.btnDagligOms.TabIndex = 3;
            this.btnDagligOms.Text = "Daglig omsetning";
            this.btnDagligOms.UseVisualStyleBackColor = true;
            this.btnDagligOms.Click += new System.EventHandler(this.btnDagligOms_Click);
            // 
            // btnAnnul
            // 
            this.btnAnnul.Location = new System.Drawing.Point(6, 77);
            this.btnAnnul.Name = "btnAnnul";
            this.btnAnnul.Size = new System.Drawing.Size(110, 23);
            this.btnAnnul.TabIndex = 2;
            this.btnAnnul.Text = "Annuller siste";
            this.btnAnnul.UseVisualStyleBackColor = true;
            this.btnAnnul.Click += new System.EventHandler(this.btnAnnul_Click);
            // 
            // btnXRapport
            // 
            this.btnXRapport.Location = new System.Drawing.Point(6, 48);
            this.btnXRapport.Name = "btnXRapport";
            this.btnXRapport.Size = new System.Drawing.Size(110, 23);
            this.btnXRapport.TabIndex = 1;
            this.btnXRapport.Text = "X-rapport";
            this.btnXRapport.UseVisualStyleBackColor = true;
            this.btnXRapport.Click += new System.EventHandler(this.btnXRapport_Click);
            // 
            // btnAvstem
            // 
            this.btnAvstem.Location = new System.Drawing.Point(6, 19);
            this.btnAvstem.Name = "btnAvstem";
            this.btnAvstem.Size = new System.Drawing.Size(110, 23);
            this.btnAvstem.TabIndex = 0;
            this.btnAvstem.Text = "Avstemming";
            this.btnAvstem.UseVisualStyleBackColor = true;
            this.btnAvstem.Click += new System.EventHandler(this.btnAvstem_Click);
            // 
            // lblBaxiVer
            // 
            this.lblBaxiVer.AutoSize = true;
            this.lblBaxiVer.Location = new System.Drawing.Point(21, 9);
            this.lblBaxiVer.Name = "lblBaxiVer";
            this.lblBaxiVer.Size = new System.Drawing.Size(73, 13);
            this.lblBaxiVer.TabIndex = 5;
            this.lblBaxiVer.Text = "Baxi versjon --";
            // 
            // Baxi
            // 
            this.Baxi.Enabled = true;
            this.Baxi.Location = new System.Drawing.Point(126, 9);
            this.Baxi.Name = "Baxi";
            this.Baxi.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("Baxi.OcxState")));
            this.Baxi.Size = new System.Drawing.Size(128, 40);
            this.Baxi.TabIndex = 6;
            this.Baxi.OnLocalMode += new AxBAXILib._IBaxiCtrlEvents_OnLocalModeEventHandler(this.Baxi_OnLocalMode);
            this.Baxi.OnDisplayText += new System.EventHandler(this.Baxi_OnDisplayText);
            this.Baxi.OnError += new System.EventHandler(this.Baxi_OnError);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(266, 384);
            this.Controls.Add(this.Baxi);
            this.Controls.Add(this.lblBaxiVer);
            this.Controls.Add(this.pnlTools);
            this.Controls.Add(this.btnSkjul);
            this.Controls.Add(this.memo);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BBS Betalingsterminal";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.fileWatcher)).EndInit();
            this.Meny.ResumeLayout(false);
            this.pnlTools.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Baxi)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
