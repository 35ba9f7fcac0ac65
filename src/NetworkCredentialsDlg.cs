using System.Windows.Forms;

namespace BelneLia.AlroNo
{
	/// <summary>
	/// A dialog that asks for the name of a host to connect to.
	/// </summary>
	public class NetworkCredentialsDlg : System.Windows.Forms.Form
	{
		#region Constructors
		/// <summary>
		/// Initializes the dialog.
		/// </summary>
		public NetworkCredentialsDlg()
		{
			InitializeComponent();
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.HostNameLB = new System.Windows.Forms.Label();
			this.HostNameTB = new System.Windows.Forms.TextBox();
			this.OkBTN = new System.Windows.Forms.Button();
			this.CancelBTN = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// HostNameLB
			// 
			this.HostNameLB.Location = new System.Drawing.Point(8, 11);
			this.HostNameLB.Name = "HostNameLB";
			this.HostNameLB.Size = new System.Drawing.Size(72, 20);
			this.HostNameLB.TabIndex = 0;
			this.HostNameLB.Text = "Host Name";
			// 
			// HostNameTB
			// 
			this.HostNameTB.Location = new System.Drawing.Point(80, 8);
			this.HostNameTB.Name = "HostNameTB";
			this.HostNameTB.Size = new System.Drawing.Size(200, 20);
			this.HostNameTB.TabIndex = 1;
			// 
			// OkBTN
			// 
			this.OkBTN.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkBTN.Location = new System.Drawing.Point(124, 40);
			this.OkBTN.Name = "OkBTN";
			this.OkBTN.Size = new System.Drawing.Size(75, 23);
			this.OkBTN.TabIndex = 2;
			this.OkBTN.Text = "OK";
			// 
			// CancelBTN
			// 
			this.CancelBTN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBTN.Location = new System.Drawing.Point(205, 40);
			this.CancelBTN.Name = "CancelBTN";
			this.CancelBTN.Size = new System.Drawing.Size(75, 23);
			this.CancelBTN.TabIndex = 3;
			this.CancelBTN.Text = "Cancel";
			// 
			// NetworkCredentialsDlg
			// 
			this.AcceptButton = this.OkBTN;
			this.CancelButton = this.CancelBTN;
			this.ClientSize = new System.Drawing.Size(288, 72);
			this.Controls.Add(this.HostNameLB);
			this.Controls.Add(this.HostNameTB);
			this.Controls.Add(this.OkBTN);
			this.Controls.Add(this.CancelBTN);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NetworkCredentialsDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add/Connect Server";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Prompts for a host name.
		/// </summary>
		/// <param name="hostName">The host name shown at first.</param>
		/// <returns>The host name entered; null on Cancel or when none was entered.</returns>
		public string ShowDialog(string hostName)
		{
			HostNameTB.Text = hostName;

			if (ShowDialog() != DialogResult.OK || HostNameTB.Text == "")
			{
				return null;
			}

			return HostNameTB.Text;
		}
		#endregion

		#region Private Members
		private System.Windows.Forms.Label HostNameLB;
		private System.Windows.Forms.TextBox HostNameTB;
		private System.Windows.Forms.Button OkBTN;
		private System.Windows.Forms.Button CancelBTN;
		#endregion
	}
}
