/*
 * A dialog that adds a new spot row to the Cards table, or edits an existing one, depending on
 * pLocusID (0 means add). The constructor opens one OleDb connection that every query in the form
 * reuses, and FormClosing closes it. Card ID keystrokes are filtered, and the field is zero-padded
 * to eight hex digits when focus leaves it. The OK handler repeats those checks, rejects values
 * below 300 and card IDs already used in Cards or Users, then inserts or updates and mirrors the
 * change into pParent's bound DataTable. In add mode the dialog can stay open for further spots
 * after the first is saved.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;

namespace CardReader
{
	public class LocusEditor : DevComponents.DotNetBar.Office2007Form
	{
		private const string mName = "LocusEditor";
		private ButtonX buttonX2;
		private ButtonX buttonX1;
		private Label label5;
		public TextBoxX textBoxX3;
		private Label label4;
		public TextBoxX textBoxX2;
		private Label label2;
		public TextBoxX textBoxX1;
		private Label label1;
		/// <summary>
		/// Shared by the insert, update, new-ID and duplicate queries; it is opened in the
		/// constructor and closed and disposed in FormClosing.
		/// </summary>
		private OleDbConnection cnn = new OleDbConnection();
		private Boolean bAskForMore = false; //询问添加更多的定位点
		/// <summary>
		/// Zero selects add mode (title, insert and ID generation); any other value is the Cards ID
		/// being edited. After an add that closes the dialog, it holds the new ID for the caller.
		/// </summary>
		public int  pLocusID;
		/// <summary>
		/// Grid that receives the new or changed row; null, or a data source that is not a
		/// DataTable, skips the grid update.
		/// </summary>
		public DataGridViewX pParent = null;

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public LocusEditor()
		{
			InitializeComponent();
			// If opening fails, the message is shown and the form still opens with a closed
			// connection; later queries then throw and are reported by their own catch blocks.
			try
			{
				CConnection con = new CConnection(Application.StartupPath);				
				cnn.ConnectionString = con.getConnection();
				cnn.Open();
			}
			catch(Exception Err)
			{
				MessageBox.Show(Err.Message);
			}
		}

		private void LocusEditor_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if(cnn.State == ConnectionState.Open)
			{
				cnn.Close();
			}

			cnn.Dispose();
		}

		private void LocusEditor_Load(object sender, System.EventArgs e)
		{
			LoadInterface();

			// Only the form's direct children are reset to the system default font; an exception
			// from one control is ignored so the rest still change.
			for(Int32 i=0; i<Controls.Count; i++)
			{
				try
				{
					Controls[i].Font = SystemFonts.DefaultFont;			
				}
				catch
				{
				}// try
			}// for	
		}

		private void LoadInterface()
		{
			// Load calls this, so pLocusID must be set before the form is shown for the title to
			// match the mode.
			if( pLocusID == 0 )
				this.Text = cStr.GetStr(mName, "Title1", "Add New Spot");
			else
				this.Text = cStr.GetStr(mName, "Title2", "Edit Spot Information");

			label1.Text  = cStr.GetStr(mName, "CheckSpot", "Check Spot:");
			label2.Text  = cStr.GetStr(mName, "SpotCard", "Spot Card:");
			label4.Text  = cStr.GetStr(mName, "Comments", "Comments:");
			buttonX1.Text = cStr.GetStr(mName, "OK", "&OK");
			buttonX2.Text = cStr.GetStr(mName, "Cancel",  "&Cancel");
		}

		private void textBoxX2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{			
			// Accepts hex digits, backspace (0x08) and '/', upper-casing letters so 'a' becomes
			// 'A'; every other key is swallowed by setting Handled.
			if( (e.KeyChar >= '0' && e.KeyChar <= '9') ||
				(e.KeyChar >= 'a' && e.KeyChar <= 'f') ||
				(e.KeyChar >= 'A' && e.KeyChar <= 'F') ||
				e.KeyChar == 0x08 || 
				e.KeyChar == '/' ||
				e.KeyChar == '0' || e.KeyChar=='1' || e.KeyChar =='2')
			{
				e.KeyChar = char.ToUpper(e.KeyChar);
			}
			else
			{
				e.Handled = true;				
			}//if
		}

		private void textBoxX2_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			string sID;
			string sCardID = textBoxX2.Text.Trim();

			// An empty field is left as is; the OK handler reports it.
			if( sCardID.Length == 0 )
				return;

			// The error is shown without setting e.Cancel, so focus can still leave the field.
			if( !ValidCardID(sCardID) )
			{
				MessageBox.Show( cStr.GetStr(mName, "CardIDError", "There is invalid character in card id, The card id is composed of Number and character A~F"), 
							this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			// Left-pads short IDs with zeros to eight characters, the field's MaxLength, e.g.
			// "A1F" becomes "00000A1F".
			if( sCardID.Length < 8 )
			{				
				sID = new String( '0', 8-sCardID.Length );
				textBoxX2.Text = sID + sCardID;
			}
		}

		private bool ValidCardID( string sCard )
		{
			// An ID of only zeros or blanks, such as "0000", becomes empty here and counts as
			// valid without parsing; its value is then caught by the 300 minimum in the OK
			// handler.
			string s0 = sCard.Replace('0', ' ').Trim();
			if( s0.Length == 0 ) return true;

			try
			{
				// Any non-hex character makes the base-16 parse throw, e.g. "12G4", and the throw
				// is turned into false.
				Convert.ToInt64( sCard, 16);
			}
			catch 
			{
				return false;
			}
			
			return true;
		}

		private string FillCardID( string sCard )
		{
			if( sCard.Trim().Length >=8 )
				return sCard.Substring(0, 8);
			else
			{
				string s = new String( '0', 8 - sCard.Length );				
				return s + sCard;
			}				
		}

		private void buttonX1_Click(object sender, System.EventArgs e)
		{		
			//检查输入
			if(textBoxX1.Text.Trim().Length==0)
			{
				MessageBox.Show( cStr.GetStr(mName, "NoName", "Please input the name of this patrol spot"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			if( textBoxX1.Text.Length > 50 )
			{
				MessageBox.Show( cStr.GetStr(mName, "NameTooLong", "The address name is too long, it is limit to 20 characters or 10 words."), 
								this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}//if
			if( textBoxX2.Text.Trim().Length == 0 )
			{
				MessageBox.Show( cStr.GetStr(mName, "NoCard", "Please input the card id"), 
								this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
		
			if( !ValidCardID( textBoxX2.Text ) )
			{
				MessageBox.Show( cStr.GetStr(mName, "CardIDError", "There is invalid character in card id, The card id is composed of Number and character A~F"), 
									this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// The ID is compared as a hex number: "0000012C" is 300 and passes, while "0000012B"
			// is 299 and is rejected.
			if( Convert.ToInt64(textBoxX2.Text.Trim(), 16) < 300 )
			{
				MessageBox.Show( cStr.GetStr(mName, "CardError", "Spot Card ID Error, The Card ID must larger than 300"), 
								this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			//检查卡号重复
			if( MatchCard(textBoxX2.Text, pLocusID) != 0 )
			{
				MessageBox.Show( cStr.GetStr(mName, "CardRepeat", "The card id has been occupied by another spot or user,please change the card id"));				
				return;
			}

			OleDbCommand cmd = new OleDbCommand();
			Boolean bExit = false;			

			Int32 iNewID=0;
			try
			{
				if( pLocusID == 0 )
				{
					iNewID = GenNewLocusID();
					// OleDb binds '?' placeholders by position, so the AddWithValue calls must
					// stay in the statement's column order; the @ names play no part in matching.
					cmd.CommandText = "Insert into Cards (ID,CardID,Name,Comments) values (?,?,?,?)";
					cmd.Parameters.AddWithValue("@ID", iNewID);
					cmd.Parameters.AddWithValue("@CardID", textBoxX2.Text);
					cmd.Parameters.AddWithValue("@Name", textBoxX1.Text.Trim());
					cmd.Parameters.AddWithValue("@Comments", textBoxX3.Text);

					cmd.Connection = cnn;
					cmd.ExecuteNonQuery();

					if( pParent != null )
					{
						// The row is added positionally, so the DataTable's columns must be
						// ordered ID, CardID, Name, Comments; the grid gets the card ID trimmed
						// and upper-cased.
						DataTable dt = pParent.DataSource as DataTable;
						if( dt != null )
						{
							dt.Rows.Add( new object[]{ iNewID,
										textBoxX2.Text.Trim().ToUpper(),
										textBoxX1.Text.Trim(),
										textBoxX3.Text} );
						}
					}

					// The first add asks whether to continue. No sets bExit so the dialog closes
					// below; Yes clears the fields and sets bAskForMore, after which later adds
					// take the next branch and clear the fields without asking, leaving the dialog
					// open.
					if( bAskForMore == false && pLocusID == 0 )
					{
						if( MessageBox.Show( cStr.GetStr(mName,"AskForMore", "Spot has been added, do you want to add more spots?"),
										"", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
							bExit = true;
						else
						{
							textBoxX1.Text = "";
							textBoxX2.Text = "";
							textBoxX3.Text = "";

							textBoxX1.Focus();
							bAskForMore = true;
						}//if
					}
					else if( bAskForMore ==true )
					{
						textBoxX1.Text = "";
						textBoxX2.Text = "";
						textBoxX3.Text = "";

						textBoxX1.Focus();
						bAskForMore = true;
					}//if
				}
				else
				{
					cmd.CommandText = "Update Cards Set CardID=?, Name=?, Comments=? Where ID=?";
					cmd.Parameters.AddWithValue("@CardID", textBoxX2.Text);
					cmd.Parameters.AddWithValue("@Name", textBoxX1.Text.Trim());
					cmd.Parameters.AddWithValue("@Comments", textBoxX3.Text);
					cmd.Parameters.AddWithValue("@ID", pLocusID);
					cmd.Connection = cnn;
					cmd.ExecuteNonQuery();

					if( pParent != null )
					{
						DataTable dt = pParent.DataSource as DataTable;
						if( dt != null )
						{
							// This writes to the DataTable row bound to the grid's selected row. It
							// needs a selected row.
							DataRow row = ((DataRowView)pParent.SelectedRows[0].DataBoundItem).Row;
							row["CardID"] = textBoxX2.Text.Trim().ToUpper();
							row["Name"] = textBoxX1.Text.Trim();
							row["Comments"] = textBoxX3.Text.Trim();
						}
					}

					// Setting DialogResult closes a modally shown dialog, so an edit ends here
					// without going through bExit.
					this.DialogResult = DialogResult.OK;
				}
			}
			catch(Exception Err)
			{
				// After a failed insert or update the dialog stays open with the entered values.
				bExit=false;
				MessageBox.Show(Err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			cmd.Dispose();
			
			if( bExit == true )
			{
				// Hands the new row's ID back through pLocusID before closing.
				pLocusID = iNewID;
				this.DialogResult = DialogResult.OK;
				this.Close();
			}//if
		}//buttonX1_Click
		
		private int GenNewLocusID()
		{
			OleDbCommand cmd = new OleDbCommand();
			int iID = -1;

			try
			{
				// The next ID is the highest existing ID plus one, counting removed rows too: a
				// highest ID of 41 gives 42, and an empty table gives 1. If the query fails, the
				// message is shown and -1 is returned.
				cmd.CommandText = "Select top 1 ID from Cards Order by ID DESC";
				cmd.Connection = cnn;

				OleDbDataReader dr = cmd.ExecuteReader();
				if( dr.Read() )
				{
					iID = int.Parse(dr[0].ToString()) + 1;
				}
				else
				{
					iID = 1;
				}
				dr.Close();
				dr.Dispose();				
			}
			catch(Exception Err)
			{				
				MessageBox.Show(Err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			
			cmd.Dispose();

			return iID;
		}

		private int MatchCard( string CardID, int LocusID )
		{
			OleDbCommand cmd = new OleDbCommand();
			int iCount=0;

			// With LocusID 0, any non-removed Cards or Users row holding the card is a clash. When
			// editing, ID<>? excludes the spot's own row, so keeping its card is allowed;
			// parameters are added in placeholder order.
			if( LocusID == 0)
			{
				cmd.CommandText = "Select CardID from Cards Where CardID=? And Removed=0" 
				+ " union all Select CardID from Users Where CardID=? And Removed=0";
				cmd.Parameters.AddWithValue("@CardID1", CardID);
				cmd.Parameters.AddWithValue("@CardID2", CardID);
			}
			else
			{
				cmd.CommandText = "Select CardID from Cards Where CardID=? And ID<>? And Removed=0"
				+ " union all Select CardID from Users Where CardID=? And Removed=0";
				cmd.Parameters.AddWithValue("@CardID1", CardID);
				cmd.Parameters.AddWithValue("@ID", LocusID);
				cmd.Parameters.AddWithValue("@CardID2", CardID);
			}

			try
			{
				cmd.Connection = cnn;
				OleDbDataReader dr = cmd.ExecuteReader();
				// Only whether a first row exists matters, so the result is 1 or 0 rather than a
				// true count; a query error also yields 1.
				if(dr.Read())
				{
					iCount=1;
				}
				else
				{
					iCount = 0;
				}
				dr.Close();
				dr.Dispose();
			}
			catch(Exception Err)
			{
				iCount = 1;
				MessageBox.Show(Err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			
			cmd.Dispose();

			return iCount;
		}//MatchCard

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonX2 = new DevComponents.DotNetBar.ButtonX();
			this.buttonX1 = new DevComponents.DotNetBar.ButtonX();
			this.label5 = new System.Windows.Forms.Label();
			this.textBoxX3 = new DevComponents.DotNetBar.Controls.TextBoxX();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxX2 = new DevComponents.DotNetBar.Controls.TextBoxX();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxX1 = new DevComponents.DotNetBar.Controls.TextBoxX();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonX2
			// 
			this.buttonX2.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.buttonX2.ColorTable = DevComponents.DotNetBar.eButtonColor.Flat;
			this.buttonX2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonX2.Location = new System.Drawing.Point(257, 241);
			this.buttonX2.Name = "buttonX2";
			this.buttonX2.Size = new System.Drawing.Size(75, 25);
			this.buttonX2.TabIndex = 20;
			this.buttonX2.Text = "取消(&C)";
			// 
			// buttonX1
			// 
			this.buttonX1.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.buttonX1.ColorTable = DevComponents.DotNetBar.eButtonColor.Flat;
			this.buttonX1.Location = new System.Drawing.Point(176, 241);
			this.buttonX1.Name = "buttonX1";
			this.buttonX1.Size = new System.Drawing.Size(75, 25);
			this.buttonX1.TabIndex = 19;
			this.buttonX1.Text = "确定(&O)";
			this.buttonX1.Click += new System.EventHandler(this.buttonX1_Click);
			// 
			// label5
			// 
			this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label5.Location = new System.Drawing.Point(13, 225);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(319, 2);
			this.label5.TabIndex = 18;
			// 
			// textBoxX3
			// 
			this.textBoxX3.Border.Class = "TextBoxBorder";
			this.textBoxX3.Location = new System.Drawing.Point(13, 91);
			this.textBoxX3.MaxLength = 200;
			this.textBoxX3.Multiline = true;
			this.textBoxX3.Name = "textBoxX3";
			this.textBoxX3.Size = new System.Drawing.Size(319, 119);
			this.textBoxX3.TabIndex = 17;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(11, 75);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(31, 13);
			this.label4.TabIndex = 16;
			this.label4.Text = "备注";
			// 
			// textBoxX2
			// 
			this.textBoxX2.Border.Class = "TextBoxBorder";
			this.textBoxX2.ImeMode = System.Windows.Forms.ImeMode.Close;
			this.textBoxX2.Location = new System.Drawing.Point(97, 36);
			this.textBoxX2.MaxLength = 8;
			this.textBoxX2.Name = "textBoxX2";
			this.textBoxX2.Size = new System.Drawing.Size(235, 20);
			this.textBoxX2.TabIndex = 15;
			this.textBoxX2.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxX2_Validating);
			this.textBoxX2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxX2_KeyPress);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(11, 43);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(58, 13);
			this.label2.TabIndex = 14;
			this.label2.Text = "地点卡号:";
			// 
			// textBoxX1
			// 
			this.textBoxX1.Border.Class = "TextBoxBorder";
			this.textBoxX1.Location = new System.Drawing.Point(97, 7);
			this.textBoxX1.MaxLength = 50;
			this.textBoxX1.Name = "textBoxX1";
			this.textBoxX1.Size = new System.Drawing.Size(235, 20);
			this.textBoxX1.TabIndex = 13;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(11, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(58, 13);
			this.label1.TabIndex = 12;
			this.label1.Text = "巡检地点:";
			// 
			// LocusEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(344, 272);
			this.Controls.Add(this.buttonX2);
			this.Controls.Add(this.buttonX1);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.textBoxX3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBoxX2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxX1);
			this.Controls.Add(this.label1);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LocusEditor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "LocusEditor";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LocusEditor_FormClosing);
			this.Load += new System.EventHandler(this.LocusEditor_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only designer components are released here; the database connection is closed in
			// FormClosing.
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

	
	}
}
