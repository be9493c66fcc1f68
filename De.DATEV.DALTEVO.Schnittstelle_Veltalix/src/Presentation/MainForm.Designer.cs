using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper;
using De.Torderel.DALTEVO.Framework.Utils;
using Datev.Framework.Windows.Controls;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Presentation
{
   partial class MainForm
   {
      /// <summary>
      /// Erforderliche Designervariable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// Verwendete Ressourcen bereinigen.
      /// </summary>
      /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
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
      /// Erforderliche Methode für die Designerunterstützung. 
      /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
         this.menuStrip1 = new System.Windows.Forms.MenuStrip();
         this.dateiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.mi_DateiBeenden = new System.Windows.Forms.ToolStripMenuItem();
         this.einstellungenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.mi_ExtrasEinstellungen = new System.Windows.Forms.ToolStripMenuItem();
         this.hilfeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.anleitungToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.mi_HilfeInfo = new System.Windows.Forms.ToolStripMenuItem();
         this.syncBridgeControlMain2 = new SyncBridgeControl();
         this.syncBridgeControlMain1 = new SyncBridgeControl();
         this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
         this.grbxBerater = new System.Windows.Forms.GroupBox();
         this.tlpBeraterMandant = new System.Windows.Forms.TableLayoutPanel();
         this.label1 = new System.Windows.Forms.Label();
         this.label2 = new System.Windows.Forms.Label();
         this.cboAbrSystem = new System.Windows.Forms.ComboBox();
         this.btnKonfigLohnarten = new System.Windows.Forms.Button();
         this.cboBeraterMandant = new ExtendedGridComboBox();
         this.grbxAusgabe = new System.Windows.Forms.GroupBox();
         this.tlpSpeicherort = new System.Windows.Forms.TableLayoutPanel();
         this.lbAusgabeverzeichnis = new System.Windows.Forms.Label();
         this.txtAusgabeverzeichnis = new System.Windows.Forms.TextBox();
         this.btnAusgabepfadWaehlen = new System.Windows.Forms.Button();
         this.btnZeigenAusgabepfad = new System.Windows.Forms.Button();
         this.lbFachPruefung = new System.Windows.Forms.Label();
         this.btnDateienErstellen = new System.Windows.Forms.Button();
         this.btnBeenden = new System.Windows.Forms.Button();
         this.grbxAbrechnungszeitraum = new System.Windows.Forms.GroupBox();
         this.tlpAbrechnungszeitraum = new System.Windows.Forms.TableLayoutPanel();
         this.dateAbrechnung = new System.Windows.Forms.DateTimePicker();
         this.chkNachberechnungen = new System.Windows.Forms.CheckBox();
         this.picProgress = new System.Windows.Forms.PictureBox();
         this.pbRzQuery = new System.Windows.Forms.ProgressBar();
         this.chkSammel = new System.Windows.Forms.CheckBox();
         this.bindingSourceBeraterMandant = new System.Windows.Forms.BindingSource(this.components);
         this.appDataSet = new AppDataSet();
         this.toolTip = new System.Windows.Forms.ToolTip(this.components);
         this.errorProviderAbrechnung = new System.Windows.Forms.ErrorProvider(this.components);
         this.menuStrip1.SuspendLayout();
         this.tlpMain.SuspendLayout();
         this.grbxBerater.SuspendLayout();
         this.tlpBeraterMandant.SuspendLayout();
         this.grbxAusgabe.SuspendLayout();
         this.tlpSpeicherort.SuspendLayout();
         this.grbxAbrechnungszeitraum.SuspendLayout();
         this.tlpAbrechnungszeitraum.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.picProgress)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.bindingSourceBeraterMandant)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.appDataSet)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.errorProviderAbrechnung)).BeginInit();
         this.SuspendLayout();
         // 
         // menuStrip1
         // 
         this.menuStrip1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.menuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
         this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dateiToolStripMenuItem,
            this.einstellungenToolStripMenuItem,
            this.hilfeToolStripMenuItem});
         this.menuStrip1.Location = new System.Drawing.Point(0, 0);
         this.menuStrip1.Name = "menuStrip1";
         this.menuStrip1.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
         this.menuStrip1.Size = new System.Drawing.Size(474, 24);
         this.menuStrip1.TabIndex = 0;
         this.menuStrip1.Text = "mns_Main";
         // 
         // dateiToolStripMenuItem
         // 
         this.dateiToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_DateiBeenden});
         this.dateiToolStripMenuItem.Name = "dateiToolStripMenuItem";
         this.dateiToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
         this.dateiToolStripMenuItem.Text = "Datei";
         // 
         // mi_DateiBeenden
         // 
         this.mi_DateiBeenden.Name = "mi_DateiBeenden";
         this.mi_DateiBeenden.Size = new System.Drawing.Size(117, 22);
         this.mi_DateiBeenden.Text = "Beenden";
         this.mi_DateiBeenden.Click += new System.EventHandler(this.mi_DateiBeenden_Click);
         // 
         // einstellungenToolStripMenuItem
         // 
         this.einstellungenToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_ExtrasEinstellungen});
         this.einstellungenToolStripMenuItem.Name = "einstellungenToolStripMenuItem";
         this.einstellungenToolStripMenuItem.Size = new System.Drawing.Size(82, 20);
         this.einstellungenToolStripMenuItem.Text = "Einstellungen";
         // 
         // mi_ExtrasEinstellungen
         // 
         this.mi_ExtrasEinstellungen.Image = global::De.DATEV.DALTEVO.Schnittstelle_Veltalix.Properties.Resources.FI_Liste_Bearbeiten_16x16;
         this.mi_ExtrasEinstellungen.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
         this.mi_ExtrasEinstellungen.Name = "mi_ExtrasEinstellungen";
         this.mi_ExtrasEinstellungen.Size = new System.Drawing.Size(187, 22);
         this.mi_ExtrasEinstellungen.Text = "Konfiguration Lohnarten";
         this.mi_ExtrasEinstellungen.Click += new System.EventHandler(this.mi_ExtrasEinstellungen_Click);
         // 
         // hilfeToolStripMenuItem
         // 
         this.hilfeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.anleitungToolStripMenuItem,
            this.mi_HilfeInfo});
         this.hilfeToolStripMenuItem.Name = "hilfeToolStripMenuItem";
         this.hilfeToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
         this.hilfeToolStripMenuItem.Text = "Hilfe";
         // 
         // anleitungToolStripMenuItem
         // 
         this.anleitungToolStripMenuItem.Image = global::De.DATEV.DALTEVO.Schnittstelle_Veltalix.Properties.Resources.FI_Hilfe_16x16;
         this.anleitungToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
         this.anleitungToolStripMenuItem.Name = "anleitungToolStripMenuItem";
         this.anleitungToolStripMenuItem.Size = new System.Drawing.Size(101, 22);
         this.anleitungToolStripMenuItem.Text = "Hilfe";
         this.anleitungToolStripMenuItem.Click += new System.EventHandler(this.anleitungToolStripMenuItem_Click);
         // 
         // mi_HilfeInfo
         // 
         this.mi_HilfeInfo.Image = global::De.DATEV.DALTEVO.Schnittstelle_Veltalix.Properties.Resources.FI_Information_16x16;
         this.mi_HilfeInfo.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
         this.mi_HilfeInfo.Name = "mi_HilfeInfo";
         this.mi_HilfeInfo.Size = new System.Drawing.Size(101, 22);
         this.mi_HilfeInfo.Text = "Info...";
         this.mi_HilfeInfo.Click += new System.EventHandler(this.mi_HilfeInfo_Click);
         // 
         // syncBridgeControlMain2
         // 
         this.syncBridgeControlMain2.BackColor = System.Drawing.SystemColors.ControlDark;
         this.syncBridgeControlMain2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this.syncBridgeControlMain2.Location = new System.Drawing.Point(450, 12);
         this.syncBridgeControlMain2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
         this.syncBridgeControlMain2.Name = "syncBridgeControlMain2";
         this.syncBridgeControlMain2.Size = new System.Drawing.Size(29, 9);
         this.syncBridgeControlMain2.TabIndex = 3;
         this.syncBridgeControlMain2.Visible = false;
         // 
         // syncBridgeControlMain1
         // 
         this.syncBridgeControlMain1.BackColor = System.Drawing.SystemColors.ControlDark;
         this.syncBridgeControlMain1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this.syncBridgeControlMain1.Location = new System.Drawing.Point(414, 12);
         this.syncBridgeControlMain1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
         this.syncBridgeControlMain1.Name = "syncBridgeControlMain1";
         this.syncBridgeControlMain1.Size = new System.Drawing.Size(29, 9);
         this.syncBridgeControlMain1.TabIndex = 2;
         this.syncBridgeControlMain1.Visible = false;
         // 
         // tlpMain
         // 
         this.tlpMain.AutoSize = true;
         this.tlpMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tlpMain.ColumnCount = 5;
         this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpMain.Controls.Add(this.grbxBerater, 1, 1);
         this.tlpMain.Controls.Add(this.grbxAusgabe, 1, 5);
         this.tlpMain.Controls.Add(this.lbFachPruefung, 1, 10);
         this.tlpMain.Controls.Add(this.btnDateienErstellen, 1, 12);
         this.tlpMain.Controls.Add(this.btnBeenden, 3, 12);
         this.tlpMain.Controls.Add(this.grbxAbrechnungszeitraum, 1, 3);
         this.tlpMain.Controls.Add(this.picProgress, 0, 15);
         this.tlpMain.Controls.Add(this.pbRzQuery, 0, 14);
         this.tlpMain.Controls.Add(this.chkSammel, 1, 7);
         this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tlpMain.Location = new System.Drawing.Point(0, 24);
         this.tlpMain.Name = "tlpMain";
         this.tlpMain.RowCount = 16;
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 1F));
         this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpMain.Size = new System.Drawing.Size(474, 498);
         this.tlpMain.TabIndex = 1;
         // 
         // grbxBerater
         // 
         this.grbxBerater.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.grbxBerater.AutoSize = false;
         this.grbxBerater.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tlpMain.SetColumnSpan(this.grbxBerater, 3);
         this.grbxBerater.Controls.Add(this.tlpBeraterMandant);
         this.grbxBerater.Location = new System.Drawing.Point(13, 13);
         this.grbxBerater.Name = "grbxBerater";
         this.grbxBerater.Size = new System.Drawing.Size(448, 132);
         this.grbxBerater.TabIndex = 0;
         this.grbxBerater.TabStop = false;
         this.grbxBerater.Text = "Berater/Mandant auswählen";
         // 
         // tlpBeraterMandant
         // 
         this.tlpBeraterMandant.AutoSize = true;
         this.tlpBeraterMandant.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tlpBeraterMandant.ColumnCount = 6;
         this.tlpBeraterMandant.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpBeraterMandant.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tlpBeraterMandant.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
         this.tlpBeraterMandant.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tlpBeraterMandant.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tlpBeraterMandant.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpBeraterMandant.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
         this.tlpBeraterMandant.Controls.Add(this.label1, 1, 3);
         this.tlpBeraterMandant.Controls.Add(this.label2, 1, 1);
         this.tlpBeraterMandant.Controls.Add(this.cboAbrSystem, 3, 1);
         this.tlpBeraterMandant.Controls.Add(this.btnKonfigLohnarten, 4, 5);
         this.tlpBeraterMandant.Controls.Add(this.cboBeraterMandant, 3, 3);
         this.tlpBeraterMandant.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tlpBeraterMandant.Location = new System.Drawing.Point(3, 16);
         this.tlpBeraterMandant.Name = "tlpBeraterMandant";
         this.tlpBeraterMandant.RowCount = 7;
         this.tlpBeraterMandant.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpBeraterMandant.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpBeraterMandant.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tlpBeraterMandant.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpBeraterMandant.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpBeraterMandant.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpBeraterMandant.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpBeraterMandant.Size = new System.Drawing.Size(442, 113);
         this.tlpBeraterMandant.TabIndex = 0;
         // 
         // label1
         // 
         this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.label1.AutoSize = true;
         this.label1.Location = new System.Drawing.Point(13, 44);
         this.label1.Margin = new System.Windows.Forms.Padding(3);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(92, 13);
         this.label1.TabIndex = 2;
         this.label1.Text = "Berater/Mandant:";
         // 
         // label2
         // 
         this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.label2.AutoSize = true;
         this.label2.Location = new System.Drawing.Point(13, 17);
         this.label2.Name = "label2";
         this.label2.Size = new System.Drawing.Size(92, 13);
         this.label2.TabIndex = 0;
         this.label2.Text = "Abrechnung über:";
         // 
         // cboAbrSystem
         // 
         this.cboAbrSystem.Dock = System.Windows.Forms.DockStyle.Fill;
         this.cboAbrSystem.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
         this.cboAbrSystem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cboAbrSystem.FormattingEnabled = true;
         this.cboAbrSystem.Location = new System.Drawing.Point(116, 13);
         this.cboAbrSystem.Name = "cboAbrSystem";
         this.cboAbrSystem.Size = new System.Drawing.Size(121, 21);
         this.cboAbrSystem.TabIndex = 1;
         this.cboAbrSystem.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cboAbrSystem_DrawItem);
         this.cboAbrSystem.SelectedIndexChanged += new System.EventHandler(this.cboAbrSystem_SelectedIndexChanged);
         this.cboAbrSystem.Leave += new System.EventHandler(this.cboAbrSystem_Leave);
         // 
         // btnKonfigLohnarten
         // 
         this.btnKonfigLohnarten.Anchor = System.Windows.Forms.AnchorStyles.Right;
         this.btnKonfigLohnarten.AutoSize = true;
         this.btnKonfigLohnarten.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.btnKonfigLohnarten.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.btnKonfigLohnarten.Image = global::De.DATEV.DALTEVO.Schnittstelle_Veltalix.Properties.Resources.FI_Liste_Bearbeiten_16x16;
         this.btnKonfigLohnarten.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
         this.btnKonfigLohnarten.Location = new System.Drawing.Point(283, 77);
         this.btnKonfigLohnarten.Name = "btnKonfigLohnarten";
         this.btnKonfigLohnarten.Size = new System.Drawing.Size(146, 23);
         this.btnKonfigLohnarten.TabIndex = 4;
         this.btnKonfigLohnarten.Text = "Konfiguration Lohnarten";
         this.btnKonfigLohnarten.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this.btnKonfigLohnarten.UseVisualStyleBackColor = true;
         this.btnKonfigLohnarten.Click += new System.EventHandler(this.btnKonfigLohnarten_Click);
         // 
         // cboBeraterMandant
         // 
         this.cboBeraterMandant.AutoSize = true;
         this.cboBeraterMandant.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tlpBeraterMandant.SetColumnSpan(this.cboBeraterMandant, 2);
         this.cboBeraterMandant.DisplayMember = null;
         this.cboBeraterMandant.Dock = System.Windows.Forms.DockStyle.Fill;
         this.cboBeraterMandant.FilterOperator = Datev.Framework.Windows.Controls.FilterOperator.Contains;
         this.cboBeraterMandant.Location = new System.Drawing.Point(116, 40);
         this.cboBeraterMandant.MinimumSize = new System.Drawing.Size(50, 21);
         this.cboBeraterMandant.Name = "cboBeraterMandant";
         this.cboBeraterMandant.OwnerWorkItem = null;
         this.cboBeraterMandant.SearchColumnsOption = Datev.Framework.Windows.Controls.SearchColumnsOption.FieldItems;
         this.cboBeraterMandant.SelectedItem = null;
         this.cboBeraterMandant.SelectedRow = null;
         this.cboBeraterMandant.SelectedValue = null;
         this.cboBeraterMandant.Size = new System.Drawing.Size(313, 21);
         this.cboBeraterMandant.TabIndex = 3;
         this.cboBeraterMandant.ValueMember = null;
         this.cboBeraterMandant.SelectedItemChanged += new System.EventHandler(this.cboBeraterMandant_SelectedIndexChanged);
         this.cboBeraterMandant.Load += new System.EventHandler(this.cboBeraterMandant_Load);
         // 
         // grbxAusgabe
         // 
         this.grbxAusgabe.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.grbxAusgabe.AutoSize = false;
         this.grbxAusgabe.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tlpMain.SetColumnSpan(this.grbxAusgabe, 3);
         this.grbxAusgabe.Controls.Add(this.tlpSpeicherort);
         this.grbxAusgabe.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.grbxAusgabe.Location = new System.Drawing.Point(13, 242);
         this.grbxAusgabe.Name = "grbxAusgabe";
         this.grbxAusgabe.Size = new System.Drawing.Size(448, 97);
         this.grbxAusgabe.TabIndex = 2;
         this.grbxAusgabe.TabStop = false;
         this.grbxAusgabe.Text = "Speicherort der Excel-Datei";
         // 
         // tlpSpeicherort
         // 
         this.tlpSpeicherort.AutoSize = true;
         this.tlpSpeicherort.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tlpSpeicherort.ColumnCount = 7;
         this.tlpSpeicherort.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpSpeicherort.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tlpSpeicherort.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 2F));
         this.tlpSpeicherort.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tlpSpeicherort.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 2F));
         this.tlpSpeicherort.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tlpSpeicherort.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpSpeicherort.Controls.Add(this.lbAusgabeverzeichnis, 1, 1);
         this.tlpSpeicherort.Controls.Add(this.txtAusgabeverzeichnis, 1, 3);
         this.tlpSpeicherort.Controls.Add(this.btnAusgabepfadWaehlen, 3, 3);
         this.tlpSpeicherort.Controls.Add(this.btnZeigenAusgabepfad, 5, 3);
         this.tlpSpeicherort.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tlpSpeicherort.Location = new System.Drawing.Point(3, 16);
         this.tlpSpeicherort.Name = "tlpSpeicherort";
         this.tlpSpeicherort.RowCount = 5;
         this.tlpSpeicherort.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpSpeicherort.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpSpeicherort.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpSpeicherort.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpSpeicherort.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpSpeicherort.Size = new System.Drawing.Size(442, 78);
         this.tlpSpeicherort.TabIndex = 0;
         // 
         // lbAusgabeverzeichnis
         // 
         this.lbAusgabeverzeichnis.AutoSize = true;
         this.tlpSpeicherort.SetColumnSpan(this.lbAusgabeverzeichnis, 5);
         this.lbAusgabeverzeichnis.Dock = System.Windows.Forms.DockStyle.Fill;
         this.lbAusgabeverzeichnis.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.lbAusgabeverzeichnis.Location = new System.Drawing.Point(13, 13);
         this.lbAusgabeverzeichnis.Margin = new System.Windows.Forms.Padding(3);
         this.lbAusgabeverzeichnis.Name = "lbAusgabeverzeichnis";
         this.lbAusgabeverzeichnis.Size = new System.Drawing.Size(416, 13);
         this.lbAusgabeverzeichnis.TabIndex = 0;
         this.lbAusgabeverzeichnis.Text = "Ausgabeverzeichnis:";
         // 
         // txtAusgabeverzeichnis
         // 
         this.txtAusgabeverzeichnis.AllowDrop = true;
         this.txtAusgabeverzeichnis.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.txtAusgabeverzeichnis.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.txtAusgabeverzeichnis.Location = new System.Drawing.Point(13, 42);
         this.txtAusgabeverzeichnis.Name = "txtAusgabeverzeichnis";
         this.txtAusgabeverzeichnis.ReadOnly = true;
         this.txtAusgabeverzeichnis.Size = new System.Drawing.Size(300, 23);
         this.txtAusgabeverzeichnis.TabIndex = 1;
         // 
         // btnAusgabepfadWaehlen
         // 
         this.btnAusgabepfadWaehlen.AutoSize = true;
         this.btnAusgabepfadWaehlen.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.btnAusgabepfadWaehlen.Dock = System.Windows.Forms.DockStyle.Fill;
         this.btnAusgabepfadWaehlen.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.btnAusgabepfadWaehlen.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
         this.btnAusgabepfadWaehlen.Location = new System.Drawing.Point(321, 42);
         this.btnAusgabepfadWaehlen.Name = "btnAusgabepfadWaehlen";
         this.btnAusgabepfadWaehlen.Size = new System.Drawing.Size(26, 23);
         this.btnAusgabepfadWaehlen.TabIndex = 2;
         this.btnAusgabepfadWaehlen.Text = "...";
         this.btnAusgabepfadWaehlen.UseVisualStyleBackColor = true;
         this.btnAusgabepfadWaehlen.Click += new System.EventHandler(this.btnAusgabepfadWaehlen_Click);
         // 
         // btnZeigenAusgabepfad
         // 
         this.btnZeigenAusgabepfad.AutoSize = true;
         this.btnZeigenAusgabepfad.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.btnZeigenAusgabepfad.Dock = System.Windows.Forms.DockStyle.Fill;
         this.btnZeigenAusgabepfad.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.btnZeigenAusgabepfad.Image = global::De.DATEV.DALTEVO.Schnittstelle_Veltalix.Properties.Resources.FI_Ordner_16x16;
         this.btnZeigenAusgabepfad.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
         this.btnZeigenAusgabepfad.Location = new System.Drawing.Point(355, 42);
         this.btnZeigenAusgabepfad.Name = "btnZeigenAusgabepfad";
         this.btnZeigenAusgabepfad.Size = new System.Drawing.Size(74, 23);
         this.btnZeigenAusgabepfad.TabIndex = 3;
         this.btnZeigenAusgabepfad.Text = "Öffnen...";
         this.btnZeigenAusgabepfad.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this.btnZeigenAusgabepfad.UseVisualStyleBackColor = true;
         this.btnZeigenAusgabepfad.Click += new System.EventHandler(this.btnZeigenAusgabepfad_Click);
         // 
         // lbFachPruefung
         // 
         this.lbFachPruefung.AutoSize = true;
         this.tlpMain.SetColumnSpan(this.lbFachPruefung, 3);
         this.lbFachPruefung.Dock = System.Windows.Forms.DockStyle.Fill;
         this.lbFachPruefung.Location = new System.Drawing.Point(13, 393);
         this.lbFachPruefung.Margin = new System.Windows.Forms.Padding(3);
         this.lbFachPruefung.Name = "lbFachPruefung";
         this.lbFachPruefung.Size = new System.Drawing.Size(448, 26);
         this.lbFachPruefung.TabIndex = 4;
         this.lbFachPruefung.Text = "Bitte beachten Sie, dass das Programm keinerlei fachliche Prüfungen der Daten vor" +
             "nimmt. Die Prüfung der Freigrenzen der Gehaltsextras obliegt dem Anwender. \r";
         // 
         // btnDateienErstellen
         // 
         this.btnDateienErstellen.AutoSize = true;
         this.btnDateienErstellen.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.btnDateienErstellen.Dock = System.Windows.Forms.DockStyle.Fill;
         this.btnDateienErstellen.Enabled = false;
         this.btnDateienErstellen.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.btnDateienErstellen.Location = new System.Drawing.Point(13, 435);
         this.btnDateienErstellen.Name = "btnDateienErstellen";
         this.btnDateienErstellen.Size = new System.Drawing.Size(84, 23);
         this.btnDateienErstellen.TabIndex = 5;
         this.btnDateienErstellen.Text = "Datei erstellen";
         this.btnDateienErstellen.UseVisualStyleBackColor = true;
         this.btnDateienErstellen.Click += new System.EventHandler(this.btnDateienErstellen_Click);
         // 
         // btnBeenden
         // 
         this.btnBeenden.AutoSize = true;
         this.btnBeenden.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.btnBeenden.Dock = System.Windows.Forms.DockStyle.Fill;
         this.btnBeenden.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.btnBeenden.Location = new System.Drawing.Point(377, 435);
         this.btnBeenden.Name = "btnBeenden";
         this.btnBeenden.Size = new System.Drawing.Size(84, 23);
         this.btnBeenden.TabIndex = 6;
         this.btnBeenden.Text = "    Beenden    ";
         this.btnBeenden.UseVisualStyleBackColor = true;
         this.btnBeenden.Click += new System.EventHandler(this.btnBeenden_Click);
         // 
         // grbxAbrechnungszeitraum
         // 
         this.grbxAbrechnungszeitraum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.grbxAbrechnungszeitraum.AutoSize = false;
         this.grbxAbrechnungszeitraum.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tlpMain.SetColumnSpan(this.grbxAbrechnungszeitraum, 3);
         this.grbxAbrechnungszeitraum.Controls.Add(this.tlpAbrechnungszeitraum);
         this.grbxAbrechnungszeitraum.Location = new System.Drawing.Point(13, 161);
         this.grbxAbrechnungszeitraum.Name = "grbxAbrechnungszeitraum";
         this.grbxAbrechnungszeitraum.Size = new System.Drawing.Size(448, 65);
         this.grbxAbrechnungszeitraum.TabIndex = 1;
         this.grbxAbrechnungszeitraum.TabStop = false;
         this.grbxAbrechnungszeitraum.Text = "Abrechnungszeitraum";
         // 
         // tlpAbrechnungszeitraum
         // 
         this.tlpAbrechnungszeitraum.AutoSize = true;
         this.tlpAbrechnungszeitraum.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tlpAbrechnungszeitraum.ColumnCount = 5;
         this.tlpAbrechnungszeitraum.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpAbrechnungszeitraum.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tlpAbrechnungszeitraum.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 15F));
         this.tlpAbrechnungszeitraum.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tlpAbrechnungszeitraum.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpAbrechnungszeitraum.Controls.Add(this.dateAbrechnung, 1, 1);
         this.tlpAbrechnungszeitraum.Controls.Add(this.chkNachberechnungen, 3, 1);
         this.tlpAbrechnungszeitraum.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tlpAbrechnungszeitraum.Location = new System.Drawing.Point(3, 16);
         this.tlpAbrechnungszeitraum.Name = "tlpAbrechnungszeitraum";
         this.tlpAbrechnungszeitraum.RowCount = 3;
         this.tlpAbrechnungszeitraum.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpAbrechnungszeitraum.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tlpAbrechnungszeitraum.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
         this.tlpAbrechnungszeitraum.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
         this.tlpAbrechnungszeitraum.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
         this.tlpAbrechnungszeitraum.Size = new System.Drawing.Size(442, 46);
         this.tlpAbrechnungszeitraum.TabIndex = 0;
         // 
         // dateAbrechnung
         // 
         this.dateAbrechnung.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.dateAbrechnung.CustomFormat = "MM / yyyy";
         this.dateAbrechnung.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
         this.dateAbrechnung.Location = new System.Drawing.Point(13, 13);
         this.dateAbrechnung.MaxDate = new System.DateTime(9998, 12, 1, 0, 0, 0, 0);
         this.dateAbrechnung.Name = "dateAbrechnung";
         this.dateAbrechnung.ShowUpDown = true;
         this.dateAbrechnung.Size = new System.Drawing.Size(92, 20);
         this.dateAbrechnung.TabIndex = 0;
         // 
         // chkNachberechnungen
         // 
         this.chkNachberechnungen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.chkNachberechnungen.AutoSize = true;
         this.chkNachberechnungen.Location = new System.Drawing.Point(129, 14);
         this.chkNachberechnungen.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
         this.chkNachberechnungen.Name = "chkNachberechnungen";
         this.chkNachberechnungen.Size = new System.Drawing.Size(300, 17);
         this.chkNachberechnungen.TabIndex = 1;
         this.chkNachberechnungen.Text = "Nachberechnungen beim Export berücksichtigen";
         this.toolTip.SetToolTip(this.chkNachberechnungen, "Legt fest, ob Nachberechnungen beim Export berücksichtigt werden sollen oder nich" +
         "t.");
         this.chkNachberechnungen.UseVisualStyleBackColor = true;
         // 
         // picProgress
         // 
         this.tlpMain.SetColumnSpan(this.picProgress, 5);
         this.picProgress.Dock = System.Windows.Forms.DockStyle.Fill;
         this.picProgress.Location = new System.Drawing.Point(0, 472);
         this.picProgress.Margin = new System.Windows.Forms.Padding(0);
         this.picProgress.Name = "picProgress";
         this.picProgress.Size = new System.Drawing.Size(474, 26);
         this.picProgress.TabIndex = 8;
         this.picProgress.TabStop = false;
         this.picProgress.Paint += new System.Windows.Forms.PaintEventHandler(this.picProgress_Paint);
         // 
         // pbRzQuery
         // 
         this.tlpMain.SetColumnSpan(this.pbRzQuery, 5);
         this.pbRzQuery.Dock = System.Windows.Forms.DockStyle.Fill;
         this.pbRzQuery.Location = new System.Drawing.Point(0, 471);
         this.pbRzQuery.Margin = new System.Windows.Forms.Padding(0);
         this.pbRzQuery.Name = "pbRzQuery";
         this.pbRzQuery.Size = new System.Drawing.Size(474, 1);
         this.pbRzQuery.TabIndex = 7;
         // 
         // chkSammel
         // 
         this.chkSammel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.chkSammel.AutoSize = true;
         this.tlpMain.SetColumnSpan(this.chkSammel, 2);
         this.chkSammel.Location = new System.Drawing.Point(16, 355);
         this.chkSammel.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
         this.chkSammel.Name = "chkSammel";
         this.chkSammel.Size = new System.Drawing.Size(189, 17);
         this.chkSammel.TabIndex = 3;
         this.chkSammel.Text = "Sammellieferung an Firmenadresse";
         this.toolTip.SetToolTip(this.chkSammel, "Legt bei Erstausstellung der Karte fest, ob die Lieferung als Sammellieferung an " +
         "die Firmenadresse erfolgen soll. Alternativ erfolgt ein Einzelversand an die Pri" +
         "vatadresse.");
         this.chkSammel.UseVisualStyleBackColor = true;
         // 
         // bindingSourceBeraterMandant
         // 
         this.bindingSourceBeraterMandant.DataMember = "BeraterMandant";
         this.bindingSourceBeraterMandant.DataSource = this.appDataSet;
         // 
         // appDataSet
         // 
         this.appDataSet.DataSetName = "AppDataSet";
         this.appDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
         // 
         // errorProviderAbrechnung
         // 
         this.errorProviderAbrechnung.ContainerControl = this;
         // 
         // MainForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         this.ClientSize = new System.Drawing.Size(474, 522);
         this.Controls.Add(this.tlpMain);
         this.Controls.Add(this.syncBridgeControlMain2);
         this.Controls.Add(this.syncBridgeControlMain1);
         this.Controls.Add(this.menuStrip1);
         this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.MinimumSize = new System.Drawing.Size(490, 560);
         this.Name = "MainForm";
         this.Text = "DATEV Datenexport Buchungsdaten Veltalix";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
         this.Load += new System.EventHandler(this.MainForm_Load);
         this.menuStrip1.ResumeLayout(false);
         this.menuStrip1.PerformLayout();
         this.tlpMain.ResumeLayout(false);
         this.tlpMain.PerformLayout();
         this.grbxBerater.ResumeLayout(false);
         this.grbxBerater.PerformLayout();
         this.tlpBeraterMandant.ResumeLayout(false);
         this.tlpBeraterMandant.PerformLayout();
         this.grbxAusgabe.ResumeLayout(false);
         this.grbxAusgabe.PerformLayout();
         this.tlpSpeicherort.ResumeLayout(false);
         this.tlpSpeicherort.PerformLayout();
         this.grbxAbrechnungszeitraum.ResumeLayout(false);
         this.grbxAbrechnungszeitraum.PerformLayout();
         this.tlpAbrechnungszeitraum.ResumeLayout(false);
         this.tlpAbrechnungszeitraum.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.picProgress)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.bindingSourceBeraterMandant)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.appDataSet)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.errorProviderAbrechnung)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      #endregion

      private System.Windows.Forms.MenuStrip menuStrip1;
      private System.Windows.Forms.ToolStripMenuItem dateiToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem mi_DateiBeenden;
      private System.Windows.Forms.ToolStripMenuItem einstellungenToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem mi_ExtrasEinstellungen;
      private System.Windows.Forms.ToolStripMenuItem hilfeToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem mi_HilfeInfo;
      private System.Windows.Forms.ToolStripMenuItem anleitungToolStripMenuItem;
      private SyncBridgeControl syncBridgeControlMain2;
      private SyncBridgeControl syncBridgeControlMain1;
      private System.Windows.Forms.TableLayoutPanel tlpMain;
      private System.Windows.Forms.GroupBox grbxBerater;
      private System.Windows.Forms.GroupBox grbxAbrechnungszeitraum;
      private System.Windows.Forms.GroupBox grbxAusgabe;
      private System.Windows.Forms.TableLayoutPanel tlpBeraterMandant;
      private System.Windows.Forms.TableLayoutPanel tlpAbrechnungszeitraum;
      private System.Windows.Forms.TableLayoutPanel tlpSpeicherort;
      private System.Windows.Forms.Label lbFachPruefung;
      private System.Windows.Forms.Button btnDateienErstellen;
      private System.Windows.Forms.Button btnBeenden;
      private System.Windows.Forms.ProgressBar pbRzQuery;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.ComboBox cboAbrSystem;
      private System.Windows.Forms.Label lbAusgabeverzeichnis;
      private System.Windows.Forms.TextBox txtAusgabeverzeichnis;
      private System.Windows.Forms.Button btnAusgabepfadWaehlen;
      private System.Windows.Forms.Button btnZeigenAusgabepfad;
      private System.Windows.Forms.PictureBox picProgress;
      private System.Windows.Forms.Button btnKonfigLohnarten;
      private System.Windows.Forms.CheckBox chkSammel;
      private System.Windows.Forms.ToolTip toolTip;
      private System.Windows.Forms.DateTimePicker dateAbrechnung;
      private System.Windows.Forms.ErrorProvider errorProviderAbrechnung;
      private System.Windows.Forms.CheckBox chkNachberechnungen;
      private ExtendedGridComboBox cboBeraterMandant;
      private System.Windows.Forms.BindingSource bindingSourceBeraterMandant;
      private AppDataSet appDataSet;
   }
}
