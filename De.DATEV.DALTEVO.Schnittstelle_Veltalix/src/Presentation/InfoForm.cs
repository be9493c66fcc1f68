/*
 * About box opened from the main window's Help menu: shows the program's name, version and
 * description as the assembly states them, and closes with OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Presentation
{
   public class InfoForm : Form
   {
      private Label lblProdukt;
      private Label lblVersion;
      private Label lblBeschreibung;
      private Button btnOk;

      public InfoForm()
      {
         InitializeComponent();

         // The version shown is that of the assembly that contains InfoForm, read from its
         // assembly name.
         Assembly assembly = typeof(InfoForm).Assembly;
         this.lblProdukt.Text = Application.ProductName;
         this.lblVersion.Text = "Version " + assembly.GetName().Version;
         // GetCustomAttribute returns null when the assembly carries no description attribute, so
         // the label is then left empty.
         AssemblyDescriptionAttribute description = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyDescriptionAttribute));
         this.lblBeschreibung.Text = description != null ? description.Description : String.Empty;
      }

      /// <summary>
      /// OK is both AcceptButton and CancelButton, so Enter and Escape each close the dialog with
      /// DialogResult.OK.
      /// </summary>
      private void InitializeComponent()
      {
         this.lblProdukt = new Label();
         this.lblVersion = new Label();
         this.lblBeschreibung = new Label();
         this.btnOk = new Button();
         this.SuspendLayout();
         // 
         // lblProdukt
         // 
         this.lblProdukt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
         this.lblProdukt.Location = new System.Drawing.Point(12, 12);
         this.lblProdukt.Name = "lblProdukt";
         this.lblProdukt.Size = new System.Drawing.Size(360, 20);
         // 
         // lblVersion
         // 
         this.lblVersion.Location = new System.Drawing.Point(12, 38);
         this.lblVersion.Name = "lblVersion";
         this.lblVersion.Size = new System.Drawing.Size(360, 18);
         // 
         // lblBeschreibung
         // 
         this.lblBeschreibung.Location = new System.Drawing.Point(12, 62);
         this.lblBeschreibung.Name = "lblBeschreibung";
         this.lblBeschreibung.Size = new System.Drawing.Size(360, 36);
         // 
         // btnOk
         // 
         this.btnOk.DialogResult = DialogResult.OK;
         this.btnOk.Location = new System.Drawing.Point(297, 106);
         this.btnOk.Name = "btnOk";
         this.btnOk.Size = new System.Drawing.Size(75, 23);
         this.btnOk.TabIndex = 0;
         this.btnOk.Text = "OK";
         // 
         // InfoForm
         // 
         this.AcceptButton = this.btnOk;
         this.CancelButton = this.btnOk;
         this.ClientSize = new System.Drawing.Size(384, 141);
         this.Controls.Add(this.lblProdukt);
         this.Controls.Add(this.lblVersion);
         this.Controls.Add(this.lblBeschreibung);
         this.Controls.Add(this.btnOk);
         this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
         this.FormBorderStyle = FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "InfoForm";
         this.ShowInTaskbar = false;
         this.StartPosition = FormStartPosition.CenterParent;
         this.Text = "Info";
         this.ResumeLayout(false);
      }
   }
}
