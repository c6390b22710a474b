/*
 * Shows a log of parameter transfers as rows in a four-column, owner-drawn list. Once
 * InitTransferLog has been given the parameter interface, each read-done and write-done event
 * appends one row holding "OK!", the parameter ID and the values in brackets. Both events produce
 * the same kind of row, with image 0. Column 0 is painted by hand as two icons, while the other
 * columns and the headers are painted by the control. The selected row's background colour is set
 * by hand during painting.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace TALTEDEX.Interface
{
    public class TransferLog : Form
    {
        /// <summary>
        /// Set only by InitTransferLog and null until then, so no rows are added before that call.
        /// </summary>
        private TALTEDEXParaInterface ParaInterface;

        #region Windows Form Erstellter Code
        private IContainer components;
        private TabControl TabTransfer;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private ListView listViewTransmission;
        private ColumnHeader columnDirection;
        private ColumnHeader columnSuccess;
        private ColumnHeader columnParaID;
        private ColumnHeader columnValue;
        private ImageList IconImageList;
        

        #endregion

        public TransferLog()
        {
            this.InitializeComponent();

            // The images are assigned after InitializeComponent because that call creates both the
            // list and the image list, and the draw handlers index into this same image list.
            this.listViewTransmission.LargeImageList = this.IconImageList;
            this.listViewTransmission.SmallImageList = this.IconImageList;

            this.listViewTransmission.DrawItem += this.listViewTransmission_DrawItem;
            this.listViewTransmission.DrawColumnHeader += this.listViewTransmission_DrawColumnHeader;
            this.listViewTransmission.DrawSubItem += this.listViewTransmission_DrawSubItem;

            // Without OwnerDraw the three draw handlers attached above are never raised, so the
            // hand-drawn icons and the selection colours depend on this line.
            this.listViewTransmission.OwnerDraw = true;
        }

        private void listViewTransmission_Invalidated(object sender, InvalidateEventArgs e)
        {

        }


        private void listViewTransmission_DrawItem(object sender, DrawListViewItemEventArgs e)
        {

        }

        private void listViewTransmission_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Headers keep the system look.
            e.DrawDefault = true;

        }

        private void listViewTransmission_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Selection colouring is applied per sub-item by hand because owner drawing replaces
            // the built-in highlight. Every row is white while nothing is selected.
            if (this.listViewTransmission.SelectedItems.Count > 0)
            {
                if (e.Item == this.listViewTransmission.SelectedItems[0])
                {
                    e.SubItem.BackColor = Color.Wheat;
                }
                else
                {
                    e.SubItem.BackColor = Color.White;
                }
            }
            else
            {
                e.SubItem.BackColor = Color.White;
            }

            // The first column shows two icons side by side: image 2, then the row's own image
            // (0 OK, 1 not OK) to its right.
            // Each is at most half the cell wide and no wider than image 2. For example, a
            // 65-pixel column with a 16-pixel icon gives two 16-pixel slots at X and X+16.
            if (e.ColumnIndex == 0)
            {
                Rectangle imgRect = e.Bounds;
                imgRect.Width = (e.Bounds.Width / 2);
                if (imgRect.Width > this.IconImageList.Images[2].Width)
                {
                    imgRect.Width = this.IconImageList.Images[2].Width;
                }
                Rectangle secondRect = imgRect;
                secondRect.X += secondRect.Width;

                e.Graphics.DrawImage(this.IconImageList.Images[2], imgRect);
                // The row's ImageIndex must be a valid index into IconImageList; rows added by
                // this form always use 0.
                e.Graphics.DrawImage(this.IconImageList.Images[e.Item.ImageIndex], secondRect);
            }
            else
            {
                e.DrawDefault = true;
            }

        }





        /// <summary>
        /// Each call adds another subscription to both events, so calling it twice logs every
        /// transfer twice.
        /// </summary>
        public void InitTransferLog(TALTEDEXParaInterface HParaInterface)
        {
            this.ParaInterface = HParaInterface;
            this.ParaInterface.ParameterReadDone += this.ParaInterface_ParameterGelesen;
            this.ParaInterface.ParameterWriteDone += this.ParaInterface_ParameterGeschrieben;

        }

        private void ParaInterface_ParameterGeschrieben(object sender, EventArgs e)
        {
            // If the event data is not a ParameterEventArg, Args is null and the later uses of
            // Args.Parameter throw NullReferenceException.
            ParameterEventArg Args = e as ParameterEventArg;

            ListViewItem lvItem = new ListViewItem();

            ListViewItem.ListViewSubItem[] lvSubitems = new ListViewItem.ListViewSubItem[3];

            lvSubitems[0] = new ListViewItem.ListViewSubItem();
            lvSubitems[1] = new ListViewItem.ListViewSubItem();
            lvSubitems[2] = new ListViewItem.ListViewSubItem();


            lvSubitems[0].Text = "OK!";
            lvSubitems[1].Text = Args.Parameter.ParaID.ToString();

            // For values "1" and "2" the cell text becomes "[1] [2] ", with a trailing space.
            foreach (string s in Args.Parameter.Values)
                lvSubitems[2].Text += "[" + s + "] ";

            lvItem.Text = "Test";

            lvItem.ImageIndex = 0;

            // The item text fills column 0 (Direction), and the three sub-items fill Success,
            // ParaID and Value in array order.
            lvItem.SubItems.AddRange(lvSubitems);

            this.listViewTransmission.Items.Add(lvItem);

        }

        /// <summary>
        /// A completed read is logged exactly like a completed write.
        /// </summary>
        private void ParaInterface_ParameterGelesen(object sender, EventArgs e)
        {
            ParaInterface_ParameterGeschrieben(sender, e);
        }


        #region Windows Form Generierter Code

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tab control, the list with its four columns, and the image list loaded from
        /// resources; DrawSubItem and the event handler pick images by the index order 0, 1, 2 set
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransferLog));
            this.TabTransfer = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.listViewTransmission = new System.Windows.Forms.ListView();
            this.columnDirection = new System.Windows.Forms.ColumnHeader();
            this.columnSuccess = new System.Windows.Forms.ColumnHeader();
            this.columnParaID = new System.Windows.Forms.ColumnHeader();
            this.columnValue = new System.Windows.Forms.ColumnHeader();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.IconImageList = new System.Windows.Forms.ImageList(this.components);
            this.TabTransfer.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            //
            // TabTransfer
            //
            this.TabTransfer.Controls.Add(this.tabPage1);
            this.TabTransfer.Controls.Add(this.tabPage2);
            this.TabTransfer.Location = new System.Drawing.Point(12, 12);
            this.TabTransfer.Name = "TabTransfer";
            this.TabTransfer.SelectedIndex = 0;
            this.TabTransfer.Size = new System.Drawing.Size(508, 242);
            this.TabTransfer.TabIndex = 0;
            //
            // tabPage1
            //
            this.tabPage1.Controls.Add(this.listViewTransmission);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(500, 216);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            //
            // listViewTransmission
            //
            this.listViewTransmission.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnDirection,
            this.columnSuccess,
            this.columnParaID,
            this.columnValue});
            this.listViewTransmission.Location = new System.Drawing.Point(3, 3);
            this.listViewTransmission.Name = "listViewTransmission";
            this.listViewTransmission.Size = new System.Drawing.Size(491, 210);
            this.listViewTransmission.TabIndex = 0;
            this.listViewTransmission.UseCompatibleStateImageBehavior = false;
            this.listViewTransmission.View = System.Windows.Forms.View.Details;
            //
            // columnDirection
            //
            this.columnDirection.Text = "Direction";
            this.columnDirection.Width = 65;
            //
            // columnSuccess
            //
            this.columnSuccess.Text = "Success";
            //
            // columnParaID
            //
            this.columnParaID.Text = "ParaID";
            //
            // columnValue
            //
            this.columnValue.Text = "Value";
            this.columnValue.Width = 301;
            //
            // tabPage2
            //
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(500, 216);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            //
            // IconImageList
            //
            this.IconImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("IconImageList.ImageStream")));
            this.IconImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.IconImageList.Images.SetKeyName(0, "Ok.png");
            this.IconImageList.Images.SetKeyName(1, "NotOK.png");
            this.IconImageList.Images.SetKeyName(2, "RunterSchreiben.ico");
            //
            // TransferLog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(532, 266);
            this.Controls.Add(this.TabTransfer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TransferLog";
            this.Text = "TransferLog";
            this.TabTransfer.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
