/*
 * Shows device parameters and linker-file parameters as rows of an owner-drawn WinForms list. A
 * parameter with several sub-IDs can be expanded into one row per sub-ID, and each listed sub-ID
 * can be expanded further into one row per substitution group. Rows are built by
 * ParameterInListeEinfuegen and LinkerParameterinListeEinfuegen and registered per parameter in
 * ItemDictionary or LinkerFileParameterDictionary; every expand or collapse call removes a
 * parameter's rows and rebuilds them from the expansion dictionaries. Each row and cell carries an
 * info object in its Tag naming parameter, sub-ID, group and column, which the drawing code and
 * the mouse handlers read to pick backgrounds, icons and the event to raise. Visible columns come
 * from the Show flags behind a leading ParaID column, and their widths are loaded from and saved
 * back to the application settings.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using TALTEDEX.Parametereditor.Forms;
using ZedGraph;
using System.Linq;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// A ListView subclass whose constructor turns on owner drawing, so the visible content of
    /// every cell comes from ParameterListView_DrawSubItem rather than from the control's own
    /// painting.
    /// </summary>
    public class ParameterListView : ListView
    {
        #region private-Variablen
        /// <summary>
        /// Column switches read by ColumnHeaderAnlegen, RecalculateHeaderWidth, the width-change
        /// handler and both row builders; all start false, so right after construction only the
        /// ParaID column exists.
        /// </summary>
        private bool _ShowParaID;
        private bool _ShowName;
        private bool _ShowValue;
        private bool _ShowDescription;
        private bool _ShowDataType;
        private bool _ShowDevice;

        /// <summary>
        /// Backing value of AcceptParameterDrop; its setter mirrors it into the control's
        /// AllowDrop.
        /// </summary>
        private bool _AcceptParameterDrop;

        /// <summary>
        /// True only while ColumnHeaderAnlegen rebuilds the headers, so the width changes that
        /// rebuild causes are ignored by ParameterListView_ColumnWidthChanged and are not written
        /// into the settings as if the user had resized a column.
        /// </summary>
        private bool updateInProgress;

        #endregion

        #region Ereignisse

        /// <summary>
        /// Raised by ParameterListView_MouseDoubleClick according to the column of the cell hit;
        /// handlers receive a ParameterListViewItemClickEventArgs and must cast the EventArgs to
        /// reach the row and the cell's info.
        /// </summary>
        public event EventHandler MouseDoubleClickParaID;
        public event EventHandler MouseDoubleClickName;
        public event EventHandler MouseDoubleClickValue;
        public event EventHandler MouseDoubleClickDescription;

        /// <summary>
        /// Raised from ParameterListView_MouseClick for right-button clicks only; clicks on Device
        /// and DataType cells raise none of these.
        /// </summary>
        public event EventHandler MouseRightClickParaID;
        public event EventHandler MouseRightClickName;
        public event EventHandler MouseRightClickValue;
        public event EventHandler MouseRightClickDescription;

        /// <summary>
        /// Raised on a left-button press over a Name cell, at mouse-down time rather than after a
        /// completed click.
        /// </summary>
        public event EventHandler MouseDownName;

        #endregion
        /// <summary>
        /// specialWriteEnable seeds the flag that decides whether rows needing a special write
        /// enable show the green lock; SetWriteEnableProtectedParameters changes it later.
        /// </summary>
        public ParameterListView(bool specialWriteEnable)
        {
            this.updateInProgress = false;

            #region Ereignisse
            // With OwnerDraw on, the sub-item handler paints all cell content, the item handler
            // paints nothing and the header handler hands headers back to default drawing.
            this.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(ParameterListView_DrawColumnHeader);
            this.DrawItem += new DrawListViewItemEventHandler(ParameterListView_DrawItem);
            this.DrawSubItem += new DrawListViewSubItemEventHandler(ParameterListView_DrawSubItem);
            this.MouseDoubleClick += new MouseEventHandler(ParameterListView_MouseDoubleClick);
            this.MouseClick += new MouseEventHandler(ParameterListView_MouseClick);
            this.MouseDown += new MouseEventHandler(ParameterListView_MouseDown);
            this.ColumnWidthChanged += new ColumnWidthChangedEventHandler(ParameterListView_ColumnWidthChanged);
            #endregion
            _writeEnableProtectedParameters = specialWriteEnable;


            // OwnerDraw makes the control call the Draw handlers; DoubleBuffered limits flicker
            // from the gradient fills repainted on every invalidation; ShowItemToolTips is what
            // makes the linker rows' ToolTipText appear.
            this.OwnerDraw = true;
            this.GridLines = true;
            this.DoubleBuffered = true;
            this.ShowItemToolTips = true;

            // Creates only the ParaID column here, since every Show flag is still false;
            // ColumnHeaderAnlegen does not touch the dictionaries, so it can run before they are
            // created below.
            this.ColumnHeaderAnlegen();

            // With a sort order set, ListView places each newly added item by its Text, which for
            // parameter rows begins with the zero-padded ParaID; CustomViewUpdateColumns later
            // switches the list to Descending.
            this.Sorting = SortOrder.Ascending;

            // Assigning a small image list also makes Details rows at least as tall as its images.
            this.SmallImageList = new ImageList();
            this.SmallImageList.Images.Add(Properties.Resources.Scope);

            // ParameterListeAnzeigen and CustomViewUpdateColumns clear these two registries, while
            // the expansion dictionaries created below are kept across those rebuilds.
            this.ItemDictionary = new Dictionary<TALTEDEX.Interface.Parameter, List<ListViewItem>>();
            this.LinkerFileParameterDictionary = new Dictionary<LinkerFileParameter, List<ListViewItem>>();

            this.ExpandedParameters = new Dictionary<TALTEDEX.Interface.Parameter, bool>();

            // Outer key is the parameter, inner key the sub-ID whose substitution groups are open
            // or closed.
            this.ExpandedSubstitutionGroups = new Dictionary<TALTEDEX.Interface.Parameter, Dictionary<ushort, bool>>();
        }
        #region Public
        /// <summary>
        /// ShowParaID does not hide column 0, because ColumnHeaderAnlegen always creates the ParaID
        /// column; this flag only decides whether that column's width is loaded from and saved to
        /// the settings. Like every Show setter it rebuilds only the headers, and rows already
        /// listed keep their old sub-items until CustomViewUpdateColumns rebuilds them.
        /// </summary>
        public bool ShowParaID
        {
            get { return _ShowParaID; }
            set
            {
                _ShowParaID = value;
                this.ColumnHeaderAnlegen();
            }
        }
        public bool ShowName
        {
            get { return _ShowName; }
            set
            {
                _ShowName = value;
                this.ColumnHeaderAnlegen();
            }

        }
        public bool ShowValue
        {
            get { return _ShowValue; }
            set
            {
                _ShowValue = value;
                this.ColumnHeaderAnlegen();
            }

        }
        public bool ShowDescription
        {
            get { return _ShowDescription; }
            set
            {
                _ShowDescription = value;
                this.ColumnHeaderAnlegen();
            }
        }
        public bool ShowDataType
        {
            get { return _ShowDataType; }
            set
            {
                _ShowDataType = value;
                this.ColumnHeaderAnlegen();
            }
        }
        public bool ShowDevice
        {
            get { return _ShowDevice; }
            set
            {
                _ShowDevice = value;
                this.ColumnHeaderAnlegen();
            }
        }

        /// <summary>
        /// Returns a new array of the parameters that currently have rows, in dictionary order;
        /// linker-file parameters are never included, and an empty list gives an empty array.
        /// </summary>
        public TALTEDEX.Interface.Parameter[] Parameters
        {
            get
            {
                TALTEDEX.Interface.Parameter[] AllPara = new TALTEDEX.Interface.Parameter[this.ItemDictionary.Count];
                this.ItemDictionary.Keys.CopyTo(AllPara, 0);
                return AllPara;
            }
        }

        /// <summary>
        /// Setting this also sets the control's AllowDrop, so the base control reports
        /// drag-and-drop only while it is true.
        /// </summary>
        public bool AcceptParameterDrop
        {
            get { return this._AcceptParameterDrop; }
            set
            {
                this._AcceptParameterDrop = value;
                this.AllowDrop = value;
            }
        }

        /// <summary>
        /// The sub-item whose cell the hosted control follows, or null when no control is hosted.
        /// </summary>
        public ListViewItem.ListViewSubItem SubItemWithCustomControl
        {
            get { return customControlSubItem; }
        }

        /// <summary>
        /// Hosts one control over a cell: an earlier control is removed and disposed first, then
        /// the new one joins Controls. It is moved onto the cell's bounds only when
        /// ParameterListView_DrawSubItem paints that sub-item, so it lands in place on the next
        /// repaint of the cell.
        /// </summary>
        public void SetCustomControl( ListViewItem.ListViewSubItem item, Control control ) {
            if ( customControl != null ) {
                RemoveCustomControl( );
            }
            customControl = control;
            customControlSubItem = item;
            Controls.Add(customControl);
        }

        /// <summary>
        /// Disposes the hosted control, so the caller cannot reuse that control object afterwards;
        /// with nothing hosted the call changes nothing.
        /// </summary>
        public void RemoveCustomControl() {
            if ( customControl != null ) {
                Controls.Remove(customControl);
                customControl.Dispose( );
                customControlSubItem = null;
                customControl = null;
            }
        }

        #endregion
        #region Mouse-Ereignisse
        /// <summary>
        /// Maps a right-button click to an event by the column of the cell hit, read from the
        /// sub-item's Tag; clicks outside any row or cell are ignored. The cast to the abstract
        /// ListViewItemInfo works for parameter rows and linker-file rows alike.
        /// </summary>
        private void ParameterListView_MouseClick(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hit = this.HitTest(e.Location);
            if ((hit.Item != null) && (hit.SubItem != null))
            {
                ListViewItemInfo Info = (ListViewItemInfo)hit.SubItem.Tag;
                if (e.Button == MouseButtons.Right)
                {
                    switch (Info.SubItemType)
                    {
                        // Device and DataType cells fall through to here and raise nothing.
                        default:
                            {
                                break;
                            }
                        case ListViewItemInfo.SubItemInfo.ParaID:
                            {
                                if (MouseRightClickParaID != null)
                                {
                                    MouseRightClickParaID(this, new ParameterListViewItemClickEventArgs(Info, hit.Item));
                                }
                                break;
                            }
                        case ListViewItemInfo.SubItemInfo.Name:
                            {
                                if (MouseRightClickName != null)
                                {
                                    MouseRightClickName(this, new ParameterListViewItemClickEventArgs(Info, hit.Item));
                                }
                                break;
                            }
                        case ListViewItemInfo.SubItemInfo.Value:
                            {
                                if (MouseRightClickValue != null)
                                {
                                    MouseRightClickValue(this, new ParameterListViewItemClickEventArgs(Info, hit.Item));
                                }
                                break;
                            }
                        case ListViewItemInfo.SubItemInfo.Description:
                            {
                                if (MouseRightClickDescription != null)
                                {
                                    MouseRightClickDescription(this, new ParameterListViewItemClickEventArgs(Info, hit.Item));
                                }
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Double clicks are dispatched by column like right clicks, but for any mouse button; the
        /// Name column has no case here, so a double click on a name raises no event.
        /// </summary>
        private void ParameterListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hit = this.HitTest(e.Location);
            if ((hit.Item != null) && (hit.SubItem != null))
            {
                ListViewItemInfo Info = (ListViewItemInfo)hit.SubItem.Tag;
                switch (Info.SubItemType)
                {
                    default:
                        {
                            break;
                        }
                    case ListViewItemInfo.SubItemInfo.ParaID:
                        {
                            if (MouseDoubleClickParaID != null)
                            {
                                MouseDoubleClickParaID(this, new ParameterListViewItemClickEventArgs(Info, hit.Item));
                            }
                            break;
                        }
                    case ListViewItemInfo.SubItemInfo.Value:
                        {
                            if (MouseDoubleClickValue != null)
                            {
                                MouseDoubleClickValue(this, new ParameterListViewItemClickEventArgs(Info, hit.Item));
                            }
                            break;
                        }
                    case ListViewItemInfo.SubItemInfo.Description:
                        {
                            if (MouseDoubleClickDescription != null)
                            {
                                MouseDoubleClickDescription(this, new ParameterListViewItemClickEventArgs(Info, hit.Item));
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Only a left press on a Name cell raises MouseDownName; a handler can tell parameter rows
        /// from linker rows by the runtime type of the info it receives.
        /// </summary>
        private void ParameterListView_MouseDown(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hit = this.HitTest(e.Location);
            if ((hit.Item != null) && (hit.SubItem != null))
            {
                ListViewItemInfo Info = (ListViewItemInfo)hit.SubItem.Tag;
                if ((e.Button == MouseButtons.Left) && (Info.SubItemType == ListViewItemInfo.SubItemInfo.Name))
                {
                    if (MouseDownName != null)
                    {
                        MouseDownName(this, new ParameterListViewItemClickEventArgs(Info, hit.Item));
                    }
                }
            }
        }

        #endregion

        #region Zeichnen
        /// <summary>
        /// Paints one cell in layers: background gradients first, each later fill painting over the
        /// earlier ones, then 16x16 icons at the cell's top-left, then the text on top. The row
        /// kind is chosen by the exact runtime type of the row Tag, and a Tag of any other type
        /// leaves the cell unpainted.
        /// </summary>
        private void ParameterListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Moves the hosted control onto its cell whenever that cell is repainted, so it
            // follows the cell after scrolling or a column resize.
            if ( e.SubItem == customControlSubItem ) {
                customControl.Bounds = e.Bounds;
            }

            if (e.Item.Tag.GetType() == typeof(ParameterListViewItemInfo))
            {
                ParameterListViewItemInfo iteminfo = (ParameterListViewItemInfo)e.Item.Tag;
                // The row Tag supplies parameter, sub-ID and group; the cell's own Tag adds which
                // column is being drawn.
                ParameterListViewItemInfo subiteminfo = (ParameterListViewItemInfo)e.SubItem.Tag;
                // Rows of an expanded multi-sub-ID parameter get a horizontal gradient,
                // LightSkyBlue on the sub-ID 0 row and paler Azure on the other sub-ID rows, which
                // sets the first row apart from the rest.
                if ( (iteminfo.Parameter.SubIDCount > 1) && ParameterExpanded(iteminfo.Parameter) )
                {
                    if ( iteminfo.ParameterSubID == 0 )
                    {
                        // The brush rectangle spans the whole control width from x = 0 rather than
                        // the cell, so the gradient runs continuously across all columns of a row
                        // instead of restarting in each cell.
                        LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, this.Width, 20), Color.LightSkyBlue, Color.White, LinearGradientMode.Horizontal);
                        e.Graphics.FillRectangle(brush, e.Bounds);
                        brush.Dispose();
                    }
                    else
                    {
                        LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, this.Width, 20), Color.Azure, Color.White, LinearGradientMode.Horizontal);
                        e.Graphics.FillRectangle(brush, e.Bounds);
                        brush.Dispose();
                    }
                }

                // Same scheme one level down: when the row's sub-ID has its substitution groups
                // open, the group 0 row (the sub-ID's own row) is blue and the group rows are
                // Azure; this fill comes after the one above and covers it.
                if ( ( iteminfo.Parameter.HasSubstitutionalGroups ) && ( this.SubstitutionGroupExpanded( iteminfo.Parameter, iteminfo.ParameterSubID ) ) ) 
                {
                    if ( iteminfo.Group == 0 )
                    {
                        LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, this.Width, 20), Color.LightSkyBlue, Color.White, LinearGradientMode.Horizontal);
                        e.Graphics.FillRectangle(brush, e.Bounds);
                        brush.Dispose();
                    }
                    else
                    {
                        LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, this.Width, 20), Color.Azure, Color.White, LinearGradientMode.Horizontal);
                        e.Graphics.FillRectangle(brush, e.Bounds);
                        brush.Dispose();
                    }
                }

                // Highlights the row whose parameter, sub-ID and group all match the first
                // selected item. Because DrawItem paints nothing and no default drawing is
                // requested, this Thistle fill is the only selection marking. With nothing
                // selected SelectedParameter is null, so no row matches.
                if ( iteminfo.Parameter == this.SelectedParameter && iteminfo.ParameterSubID == this.SelectedParameterSubId && iteminfo.Group == this.SelectedSubtitutionGroup )
                {
                    LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, this.Width, 20), Color.Thistle, Color.White, LinearGradientMode.Horizontal);
                    e.Graphics.FillRectangle(brush, e.Bounds);
                    brush.Dispose();
                }

                
                // Lock icons appear only in the Value cell: a plain lock for write-protected
                // parameters, otherwise a green lock when the parameter needs a special write
                // enable this view has not been given. The icon is drawn before the text, which is
                // then drawn right-aligned in the same cell.
                if ((iteminfo.Parameter.WriteProtected) && (subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.Value))
                {
                    Point p = e.Bounds.Location;
                    p.Offset(1, 2);
                    e.Graphics.DrawIconUnstretched(Properties.Resources.Schloss16x16, new Rectangle(p, new Size(16, 16)));
                }
                else if ((!_writeEnableProtectedParameters) && ( iteminfo.Parameter.FlagSpecialWriteEnableNeccessary ) && (subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.Value))
                {
                    Point p = e.Bounds.Location;
                    p.Offset(1, 2);
                    e.Graphics.DrawIconUnstretched(Properties.Resources.SchlossGreen16x16, new Rectangle(p, new Size(16, 16)));
                }

                // Folder icon on the ParaID cell of a multi-sub-ID parameter's head row (sub-ID 0,
                // group 0), open or closed according to ExpandedParameters; both collapsed and
                // expanded parameters have this row, since a collapsed one is built as sub-ID 0.
                if ((subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.ParaID) && (iteminfo.Parameter.SubIDCount > 1) && (iteminfo.ParameterSubID == 0) && ( iteminfo.Group == 0 ))
                {
                    Point p = e.Bounds.Location;
                    p.Offset(1, 2);
                    if (ParameterExpanded(iteminfo.Parameter))
                    {
                        e.Graphics.DrawIconUnstretched(Properties.Resources.Folder_Offen16x16, new Rectangle(p, new Size(16, 16)));
                    }
                    else
                    {
                        e.Graphics.DrawIconUnstretched(Properties.Resources.Folder_geschlossen16x16, new Rectangle(p, new Size(16, 16)));
                    }
                }

                // Substitution-group folders go on each group 0 row whose sub-ID is listed on its
                // own, which is the single row of a one-sub-ID parameter or any row of an expanded
                // one. On the sub-ID 0 row of an expanded multi-sub-ID parameter with groups, this
                // icon is drawn at the same spot after the parameter folder and covers it.
                if ((subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.ParaID) && (iteminfo.Parameter.HasSubstitutionalGroups) && (iteminfo.Group == 0) )
                {
                    if ((iteminfo.Parameter.SubIDCount == 1) || (ParameterExpanded(iteminfo.Parameter)))
                    {
                        Point p = e.Bounds.Location;
                        p.Offset(1, 2);
                        if (this.SubstitutionGroupExpanded(iteminfo.Parameter, iteminfo.ParameterSubID))
                        {
                            e.Graphics.DrawIconUnstretched(Properties.Resources.Folder_Offen16x16, new Rectangle(p, new Size(16, 16)));
                        }
                        else
                        {
                            e.Graphics.DrawIconUnstretched(Properties.Resources.Folder_geschlossen16x16, new Rectangle(p, new Size(16, 16)));
                        }
                    }
                }

                // The info icon marks parameters that have an extended description; the two spaces
                // ParameterInListeEinfuegen puts before the description text move the text right
                // from the spot where this icon sits.
                if ((subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.Description) && (iteminfo.Parameter.IsExtendedDescription))
                {
                    Point p = e.Bounds.Location;
                    p.Offset(1, 2);
                    e.Graphics.DrawIconUnstretched(Properties.Resources.info16x16, new Rectangle(p, new Size(16, 16)));
                }

                // The Value text of a collapsed multi-sub-ID row is not drawn, although the
                // sub-item still holds the sub-ID 0 value; the background and icons painted above
                // stay visible.
                if ((subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.Value) && (iteminfo.Parameter.SubIDCount > 1) && (!ParameterExpanded(iteminfo.Parameter)))
                {
                    return; //nicht zeichnen
                }

                // Name and Description are left-aligned, and every other column is right-aligned.
                if ((subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.Name) || (subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.Description))
                {
                    e.DrawText(TextFormatFlags.Default);
                }
                else
                {
                    e.DrawText(TextFormatFlags.Right);
                }
            }
            else if (e.Item.Tag.GetType() == typeof(LinkerFileParameterListViewItemInfo))
            {
                // Linker-file cells take the parameter from their own Tag. They are highlighted
                // when selected and always show the plain lock in the Value cell, offset by (1,0)
                // rather than the (1,2) used for parameter rows.
                LinkerFileParameterListViewItemInfo subiteminfo = (LinkerFileParameterListViewItemInfo)e.SubItem.Tag;
                if (subiteminfo.Parameter == SelectedLinkerFileParameter) //hervorheben
                {
                    LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, this.Width, 20), Color.Thistle, Color.White, LinearGradientMode.Horizontal);
                    e.Graphics.FillRectangle(brush, e.Bounds);
                    brush.Dispose();
                }
                if (subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.Value)
                {
                    Point p = e.Bounds.Location;
                    p.Offset(1, 0);
                    e.Graphics.DrawIconUnstretched(Properties.Resources.Schloss16x16, new Rectangle(p, new Size(16, 16)));
                }
                if ((subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.Name) || (subiteminfo.SubItemType == ListViewItemInfo.SubItemInfo.Description))
                {
                    e.DrawText(TextFormatFlags.Default);
                }
                else
                {
                    e.DrawText(TextFormatFlags.Right);
                }
            }
        }
        /// <summary>
        /// Paints nothing and leaves DrawDefault false, so neither the row background nor the
        /// system selection colour is drawn; all content comes from the sub-item handler.
        /// </summary>
        private void ParameterListView_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
        }

        /// <summary>
        /// Headers are drawn by the control itself.
        /// </summary>
        private void ParameterListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }
        #endregion

        /// <summary>
        /// Rebuilds the headers in a fixed order: ParaID first, even when ShowParaID is false, then
        /// Device, Name, Value, Description and DataType for whichever flags are set. Both row
        /// builders append sub-items in this same order, so a sub-item's index equals its column's
        /// index, and changing one order without the other misaligns the cells. The update bracket
        /// and updateInProgress keep the widths set by RecalculateHeaderWidth from being saved as
        /// user changes.
        /// </summary>
        private void ColumnHeaderAnlegen()
        {
            this.updateInProgress = true;
            BeginUpdate();
            Columns.Clear();

            ColumnHeader ParaID = new ColumnHeader();
            ParaID.TextAlign = HorizontalAlignment.Center;
            ParaID.Text = "ParaID";
            ParaID.Name = ParaID.Text;
            Columns.Add(ParaID);
            if (_ShowDevice)
            {
                ColumnHeader ch = new ColumnHeader();
                ch.TextAlign = HorizontalAlignment.Center;
                ch.Text = "Device";
                ch.Name = ch.Text;
                Columns.Add(ch);
            }
            if (_ShowName)
            {
                ColumnHeader cn = new ColumnHeader();
                cn.TextAlign = HorizontalAlignment.Center;
                cn.Text = "Name";
                cn.Name = cn.Text;
                Columns.Add(cn);
            }
            if (_ShowValue)
            {
                ColumnHeader cv = new ColumnHeader();
                cv.TextAlign = HorizontalAlignment.Center;
                cv.Text = "Value";
                cv.Name = cv.Text;
                Columns.Add(cv);
            }
            if (_ShowDescription)
            {
                ColumnHeader cd = new ColumnHeader();
                cd.TextAlign = HorizontalAlignment.Center;
                cd.Text = "Description";
                cd.Name = cd.Text;
                Columns.Add(cd);
            }
            if (_ShowDataType)
            {
                ColumnHeader cdt = new ColumnHeader();
                cdt.TextAlign = HorizontalAlignment.Center;
                cdt.Text = "Data type";
                cdt.Name = cdt.Text;
                Columns.Add(cdt);
            }
            RecalculateHeaderWidth();
            EndUpdate();
            this.updateInProgress = false;
        }

        /// <summary>
        /// Applies the saved widths to the visible columns; for example, with only ShowName and
        /// ShowValue on, Name is Columns[1] and Value is Columns[2]. Column 0 gets its saved width
        /// only when ShowParaID is set. Called from outside ColumnHeaderAnlegen, updateInProgress
        /// is false, so each width set here also raises ColumnWidthChanged and saves the settings.
        /// </summary>
        public void RecalculateHeaderWidth()
        {
            // column counts through the columns after the ParaID column, which ColumnHeaderAnlegen
            // always adds first, in the same order ColumnHeaderAnlegen adds them.
            int column = 1;
            if (this._ShowParaID)
            {
                Columns[0].Width = TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithParaID;
            }
            if (this._ShowDevice)
            {
                Columns[column++].Width = TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithDevice;
            }
            if (this._ShowName)
            {
                Columns[column++].Width = TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithName;
            }
            if (this._ShowValue)
            {
                Columns[column++].Width = TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithValue;
            }
            if (this._ShowDescription)
            {
                Columns[column++].Width = TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithDescription;
            }
            if (this._ShowDataType)
            {
                Columns[column++].Width = TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithDataType;
            }
        }

        /// <summary>
        /// On any width change, stores the widths of all visible columns, not just the one that
        /// changed, and saves the settings each time. The column walk repeats
        /// RecalculateHeaderWidth's so both agree on which column holds which setting.
        /// </summary>
        private void ParameterListView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (updateInProgress)
            {
                return;
            }

            int column = 1;
            if (this._ShowParaID)
            {
                TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithParaID = Columns[0].Width;
            }
            if (this._ShowDevice)
            {
                TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithDevice = Columns[column++].Width;
            }
            if (this._ShowName)
            {
                TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithName = Columns[column++].Width;
            }
            if (this._ShowValue)
            {
                TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithValue = Columns[column++].Width;
            }
            if (this._ShowDescription)
            {
                TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithDescription = Columns[column++].Width;
            }
            if (this._ShowDataType)
            {
                TALTEDEX.Parametereditor.Properties.Settings.Default.ColumnWithDataType = Columns[column++].Width;
            }
            TALTEDEX.Parametereditor.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Builds, without adding to the list, one row for p at the given sub-ID and group. Group 0
        /// is the sub-ID's own row, and groups 1..Count map to AllSubstitutionalGroups[group - 1].
        /// Expanded selects the "[sub-ID]" label form and is passed on to NameSubID.
        /// </summary>
        private ListViewItem ParameterInListeEinfuegen(TALTEDEX.Interface.Parameter p, int SubID, bool Expanded, ushort group)
        {
            ListViewItem lvi = new ListViewItem();
            // The row Tag and sub-item 0's Tag are one object, so when ParameterAktualisieren sets
            // Parameter on the row Tag, the ParaID cell's info changes too; every other cell gets
            // its own info object.
            lvi.Tag = new ParameterListViewItemInfo(p, (ushort)SubID, ListViewItemInfo.SubItemInfo.ParaID, group);
            lvi.SubItems[0].Tag = lvi.Tag;
            // ParaID padded to four digits, so 12 gives "0012"; this also makes text sorting
            // follow numeric order for IDs up to 9999.
            lvi.Text = p.ParameterID.ToString().PadLeft(4, '0');
            if (Expanded)
            {
                lvi.Text += " [";
                // Pads the sub-ID to the digit count of SubIDCount: with SubIDCount 150 and SubID
                // 7 the first two tests each add a zero, giving "0012 [007]"; with SubID 42 only
                // the second does, giving "[042]"; with SubIDCount 8 none does, giving "[7]".
                if ((p.SubIDCount > 9) & (SubID < 10))
                {
                    lvi.Text += "0";
                }
                if ((p.SubIDCount > 99) & (SubID < 100))
                {
                    lvi.Text += "0";
                }
                if ((p.SubIDCount > 999) & (SubID < 1000))
                {
                    lvi.Text += "0";
                }
                lvi.Text += SubID.ToString() + "]";
            }
            else
            {
                // A collapsed multi-sub-ID row shows the count instead, e.g. "0012 (150)"; a
                // single-sub-ID row shows only the ID.
                if (p.SubIDCount > 1)
                {
                    lvi.Text += " (" + p.SubIDCount.ToString() + ")";
                }
            }

            if (_ShowDevice)
            {
                ListViewItem.ListViewSubItem disp_Device = new ListViewItem.ListViewSubItem();
                disp_Device.Font = this.Font;
                // The user-assigned device name wins when it is not empty; otherwise the device's
                // own name is shown.
                if (p.Device.UserName != "")
                {
                    disp_Device.Text = p.Device.UserName;
                }
                else
                {
                    disp_Device.Text = p.Device.Name;
                }
                disp_Device.Tag = new ParameterListViewItemInfo(p, (ushort)SubID, ListViewItemInfo.SubItemInfo.Device, group);
                lvi.SubItems.Add(disp_Device);
            }
            if (_ShowName)
            {
                ListViewItem.ListViewSubItem disp_Name = new ListViewItem.ListViewSubItem();
                disp_Name.Font = this.Font;
                disp_Name.Text = p.NameSubID((ushort)SubID, Expanded );
                // Group rows replace the sub-ID name with a tree glyph, the group's name and its
                // bits value in parentheses. The last group (group == Count) gets the corner
                // glyph, so with three groups rows 1 and 2 start with "├" and row 3 with "└".
                if (group > 0)
                {
                    if ( group < p.AllSubstitutionalGroups.Count ) {
                        disp_Name.Text = "\u251c";
                    } else {
                        disp_Name.Text = "\u2514";
                    }
                    disp_Name.Text += p.AllSubstitutionalGroups[group - 1].Name;
                    disp_Name.Text += " (" + p.AllSubstitutionalGroups[group - 1].bits + ")";
                }
                disp_Name.Tag = new ParameterListViewItemInfo(p, (ushort)SubID, ListViewItemInfo.SubItemInfo.Name, group);
                lvi.SubItems.Add(disp_Name);
            }
            if (_ShowValue)
            {
                ListViewItem.ListViewSubItem disp_Value = new ListViewItem.ListViewSubItem();
                disp_Value.Font = this.Font;
                // The parameter itself formats the value for this sub-ID and group.
                disp_Value.Text = p.Value((ushort)SubID, group);
                disp_Value.Tag = new ParameterListViewItemInfo(p, (ushort)SubID, ListViewItemInfo.SubItemInfo.Value, group );
                lvi.SubItems.Add(disp_Value);
            }
            if (_ShowDescription)
            {
                ListViewItem.ListViewSubItem disp_Description = new ListViewItem.ListViewSubItem();
                disp_Description.Font = this.Font;
                disp_Description.Text = "  " + p.ShortDescription;
                disp_Description.Tag = new ParameterListViewItemInfo(p, (ushort)SubID, ListViewItemInfo.SubItemInfo.Description, group);
                lvi.SubItems.Add(disp_Description);
            }
            if (_ShowDataType)
            {
                ListViewItem.ListViewSubItem disp_DataType = new ListViewItem.ListViewSubItem();
                disp_DataType.Font = this.Font;
                // Group rows show the group's own data type; all other rows show the parameter's.
                if (group > 0)
                {
                    disp_DataType.Text = p.AllSubstitutionalGroups[group - 1].Datatype;
                }
                else
                {
                    disp_DataType.Text = p.DataTypeString();
                }
                disp_DataType.Tag = new ParameterListViewItemInfo(p, (ushort)SubID, ListViewItemInfo.SubItemInfo.DataType, group);
                lvi.SubItems.Add(disp_DataType);
            }
            return lvi;
        }

        /// <summary>
        /// Adds p's rows unless p already has rows, in which case nothing changes; the expand and
        /// collapse methods remove the rows first so that this call rebuilds them. A collapsed
        /// parameter gets one head row; an expanded one gets one row per sub-ID plus one per
        /// substitution group under each sub-ID whose groups are open. Example: 3 sub-IDs,
        /// expanded, 2 groups open for sub-ID 1 only gives rows (0,0), (1,0), (1,1), (1,2), (2,0).
        /// </summary>
        public void ParameterAnzeigen(TALTEDEX.Interface.Parameter p)
        {
            List<ListViewItem> ItemList;
            if (ItemDictionary.TryGetValue(p, out ItemList))//p bereits vorhanden
            {
                return;
            }


            ItemList = new List<ListViewItem>();
            if (p.SubIDCount > 1)
            {
                bool expanded;
                // A parameter that was never expanded has no entry, and TryGetValue then leaves
                // expanded false.
                ExpandedParameters.TryGetValue(p, out expanded);
                if (expanded)
                {
                    for (ushort i = 0; i < p.SubIDCount; i++)
                    {
                        if ( p.HasSubstitutionalGroups )
                        {
                            bool subGroupExpanded = false;
                            Dictionary<ushort, bool> ExpandedSubGroups;
                            // A missing entry at either dictionary level leaves subGroupExpanded
                            // false, meaning the groups are closed.
                            ExpandedSubstitutionGroups.TryGetValue(p, out ExpandedSubGroups);

                            if (ExpandedSubGroups != null)
                            {
                                ExpandedSubGroups.TryGetValue(i, out subGroupExpanded);
                            }

                            if ( subGroupExpanded )
                            {
                                // j runs up to Count inclusive: j = 0 is the sub-ID's own row, and
                                // j = 1..Count are the group rows.
                                for ( ushort j = 0; j < p.AllSubstitutionalGroups.Count + 1; j++ )
                                {
                                    ListViewItem lvi = ParameterInListeEinfuegen(p, i, true, j);
                                    ItemList.Add(lvi);
                                    this.Items.Add(lvi);
                                }
                            }
                            else
                            {
                                ListViewItem lvi = ParameterInListeEinfuegen(p, i, true, 0);
                                ItemList.Add(lvi);
                                this.Items.Add(lvi);
                            }
                        }
                        else
                        {
                            ListViewItem lvi = ParameterInListeEinfuegen(p, i, true, 0);
                            ItemList.Add(lvi);
                            this.Items.Add(lvi);
                        }
                    }
                }
                else
                {
                    ListViewItem lvi = ParameterInListeEinfuegen(p, 0, false, 0);
                    ItemList.Add(lvi);
                    this.Items.Add(lvi);
                }
            }
            else
            {
                // A single-sub-ID parameter keeps its group state under sub-ID 0 and is built with
                // Expanded false, so its label has no "[..]" suffix.
                if (p.HasSubstitutionalGroups)
                {
                    bool subGroupExpanded = false;
                    Dictionary<ushort, bool> ExpandedSubGroups;
                    ExpandedSubstitutionGroups.TryGetValue(p, out ExpandedSubGroups);

                    if (ExpandedSubGroups != null)
                    {
                        ExpandedSubGroups.TryGetValue(0, out subGroupExpanded);
                    }

                    if (subGroupExpanded)
                    {
                        for (ushort j = 0; j < p.AllSubstitutionalGroups.Count + 1; j++)
                        {
                            ListViewItem lvi = ParameterInListeEinfuegen(p, 0, false, j);
                            ItemList.Add(lvi);
                            this.Items.Add(lvi);
                        }
                    }
                    else
                    {
                        ListViewItem lvi = ParameterInListeEinfuegen(p, 0, false, 0);
                        ItemList.Add(lvi);
                        this.Items.Add(lvi);
                    }
                }
                else
                {
                    ListViewItem lvi = ParameterInListeEinfuegen(p, 0, false, 0);
                    ItemList.Add(lvi);
                    this.Items.Add(lvi);
                }
            }
            // Registers the rows so later update, remove and rebuild calls find them.
            ItemDictionary[p] = ItemList;
        }
        /// <summary>
        /// Replaces the whole content: clears both registries, all items, columns and hosted
        /// controls, rebuilds the columns, then adds each parameter that is visible, or every
        /// parameter when showInvisible is set. Linker-file rows are dropped and not restored,
        /// while expansion state survives, so parameters return expanded as before. A parameter
        /// listed twice in PList is added once.
        /// </summary>
        public void ParameterListeAnzeigen(TALTEDEX.Interface.Parameter[] PList, bool showInvisible)
        {
            this.ItemDictionary.Clear();
            this.LinkerFileParameterDictionary.Clear();

            this.BeginUpdate();
            this.Clear();
            this.Controls.Clear();

            this.ColumnHeaderAnlegen();
            foreach (TALTEDEX.Interface.Parameter p in PList)
            {
                if (showInvisible || p.visible)
                {
                    ParameterAnzeigen(p);
                }
            }
            this.EndUpdate();
        }
        /// <summary>
        /// Refreshes the Value text of p's rows from p's current values, changing only cells whose
        /// text differs; other columns keep their text. p is found through the dictionary's key
        /// equality, the row infos are pointed at the object passed in, and a parameter without
        /// rows is ignored.
        /// </summary>
        public void ParameterAktualisieren(TALTEDEX.Interface.Parameter p)
        {
            List<ListViewItem> ItemList;
            if (this.ItemDictionary.TryGetValue(p, out ItemList))
            {
                foreach (ListViewItem lvi in ItemList)
                {
                    ParameterListViewItemInfo itemInfo = (ParameterListViewItemInfo)lvi.Tag;
                    // Because the ParaID cell shares this Tag, its info is updated as well; the
                    // infos of the other cells keep their earlier Parameter reference.
                    itemInfo.Parameter = p;
                    lvi.Tag = itemInfo;
                    for ( int i = 0; i < lvi.SubItems.Count; i++ )
                    {
                        ParameterListViewItemInfo subitemInfo = (ParameterListViewItemInfo)lvi.SubItems[i].Tag;
                        if (subitemInfo.SubItemType == ListViewItemInfo.SubItemInfo.Value)
                        {
                            if ( subitemInfo.Group == 0 )
                            { 
                                // Group 0 rows show the sub-ID's own value and group rows ask for
                                // their group's value; either branch stops at the first Value
                                // cell, since a row has at most one.
                                if (lvi.SubItems[i].Text != p.Value(itemInfo.ParameterSubID, 0))
                                {
                                    lvi.SubItems[i].Text = p.Value(itemInfo.ParameterSubID, 0);
                                    // Only this row's rectangle is repainted, and only when its
                                    // text changed.
                                    this.Invalidate(lvi.Bounds);
                                }
                            } 
                            else 
                            {
                                string txt = p.Value(itemInfo.ParameterSubID, subitemInfo.Group);
                                if ( lvi.SubItems[i].Text != txt )
                                {
                                    lvi.SubItems[i].Text = txt;
                                    this.Invalidate(lvi.Bounds);
                                    break;
                                }
                            }
                            break;
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Refreshes each parameter in turn; ParameterAktualisieren skips any that have no rows.
        /// </summary>
        public void ParameterListeAktualisieren(TALTEDEX.Interface.Parameter[] PList)
        {
            foreach (TALTEDEX.Interface.Parameter p in PList)
            {
                this.ParameterAktualisieren(p);
            }
        }
        /// <summary>
        /// Removes p's rows and its sub-ID expansion flag but keeps its entries in
        /// ExpandedSubstitutionGroups, so if p is shown again its groups open as before while its
        /// sub-IDs start collapsed. A null p is ignored.
        /// </summary>
        public void ParameterRemove(TALTEDEX.Interface.Parameter p)
        {
            if (p == null)
                return;

            this.BeginUpdate();
            if (ExpandedParameters.ContainsKey(p))
            {
                ExpandedParameters.Remove(p);
            }

      

            List<ListViewItem> ItemList;
            if (this.ItemDictionary.TryGetValue(p, out ItemList))
            {
                foreach (ListViewItem lvi in ItemList)
                {
                    this.Items.Remove(lvi);
                }
                this.ItemDictionary.Remove(p);
            }
            this.EndUpdate();
        }
        /// <summary>
        /// Marks p expanded and rebuilds its rows; if p had no rows, this also adds p to the list.
        /// The new rows are placed by the current sort order.
        /// </summary>
        public void ExpandParameter(TALTEDEX.Interface.Parameter p)
        {
            if (p == null)
                return;

            ExpandedParameters[p] = true;
            
            this.BeginUpdate();
            List<ListViewItem> ItemList;
            if (this.ItemDictionary.TryGetValue(p, out ItemList))
            {
                foreach (ListViewItem lvi in ItemList)
                {
                    this.Items.Remove(lvi);
                }
                this.ItemDictionary.Remove(p);
            }

            ParameterAnzeigen(p);
            this.EndUpdate();
        }
        /// <summary>
        /// Works like ExpandParameter with the flag cleared; the flag is stored even when p had no
        /// rows, and p is then added collapsed.
        /// </summary>
        public void CollapseParameter(TALTEDEX.Interface.Parameter p)
        {
            if (p == null)
                return;

            ExpandedParameters[p] = false;

            this.BeginUpdate();
            List<ListViewItem> ItemList;
            if (this.ItemDictionary.TryGetValue(p, out ItemList))
            {
                foreach (ListViewItem lvi in ItemList)
                {
                    this.Items.Remove(lvi);
                }
                this.ItemDictionary.Remove(p);
            }

            ParameterAnzeigen(p);
            this.EndUpdate();
        }
        /// <summary>
        /// Returns false for a parameter that was never expanded.
        /// </summary>
        public bool ParameterExpanded(TALTEDEX.Interface.Parameter p)
        {
            bool itemExpanded = false;
            ExpandedParameters.TryGetValue(p, out itemExpanded);
            return itemExpanded;
        }

        /// <summary>
        /// LinkerFile Parameter (keine TALTEDEX Parameter)
        /// </summary>
        public bool LinkerFileParameterAnzeigen(LinkerFileParameter para)
        {
            // Returns false and changes nothing when para already has a row; otherwise appends its
            // single row and returns true.
            List<ListViewItem> ItemList;
            if (this.LinkerFileParameterDictionary.TryGetValue(para, out ItemList))//p befindet sich bereits in der Liste
            {
               return false;
            }

            ItemList = new List<ListViewItem>();
            ListViewItem lvi = LinkerParameterinListeEinfuegen(para);
            ItemList.Add(lvi);
            this.Items.Add(lvi);
            LinkerFileParameterDictionary[para] = ItemList;
            return true;
        }
        /// <summary>
        /// Builds one row for a linker-file parameter in the same column order as
        /// ParameterInListeEinfuegen; the ParaID cell stays empty and the parameter's details
        /// appear as the row tooltip instead.
        /// </summary>
        private ListViewItem LinkerParameterinListeEinfuegen(LinkerFileParameter para)
        {
            ListViewItem lvi = new ListViewItem();
            lvi.Tag = new LinkerFileParameterListViewItemInfo(para, ListViewItemInfo.SubItemInfo.ParaID);
            lvi.SubItems[0].Tag = lvi.Tag;
            lvi.Text = "";
            lvi.ToolTipText = para.Details;

            if (_ShowDevice)
            {
                ListViewItem.ListViewSubItem disp_Device = new ListViewItem.ListViewSubItem();
                disp_Device.Font = this.Font;
                // The device comes from the parameter's memory area, with the user-assigned name
                // preferred as for parameter rows.
                if (para.MemArea.Device.UserName != "")
                {
                    disp_Device.Text = para.MemArea.Device.UserName;
                }
                else
                {
                    disp_Device.Text = para.MemArea.Device.Name;
                }
                disp_Device.Tag = new LinkerFileParameterListViewItemInfo(para, ListViewItemInfo.SubItemInfo.Device);
                lvi.SubItems.Add(disp_Device);
            }
            if (_ShowName)
            {
                ListViewItem.ListViewSubItem disp_Name = new ListViewItem.ListViewSubItem();
                disp_Name.Font = this.Font;
                disp_Name.Text = para.Name;
                disp_Name.Tag = new LinkerFileParameterListViewItemInfo(para, ListViewItemInfo.SubItemInfo.Name);
                lvi.SubItems.Add(disp_Name);
            }
            if (_ShowValue)
            {
                ListViewItem.ListViewSubItem disp_Value = new ListViewItem.ListViewSubItem();
                disp_Value.Font = this.Font;
                disp_Value.Text = para.Value();
                disp_Value.Tag = new LinkerFileParameterListViewItemInfo(para, ListViewItemInfo.SubItemInfo.Value);
                lvi.SubItems.Add(disp_Value);
            }
            if (_ShowDescription)
            {
                ListViewItem.ListViewSubItem disp_Description = new ListViewItem.ListViewSubItem();
                disp_Description.Font = this.Font;
                disp_Description.Text = para.Description;
                disp_Description.Tag = new LinkerFileParameterListViewItemInfo(para, ListViewItemInfo.SubItemInfo.Description);
                lvi.SubItems.Add(disp_Description);
            }
            if (_ShowDataType)
            {
                ListViewItem.ListViewSubItem disp_DataType = new ListViewItem.ListViewSubItem();
                disp_DataType.Font = this.Font;
                disp_DataType.Text = para.DataTypeString;
                disp_DataType.Tag = new LinkerFileParameterListViewItemInfo(para, ListViewItemInfo.SubItemInfo.DataType);
                lvi.SubItems.Add(disp_DataType);
            }
            return lvi;
        }
        /// <summary>
        /// Removes para's row; a null or unlisted para changes nothing.
        /// </summary>
        public void LinkerFileParameterRemove(LinkerFileParameter para)
        {
            if (para == null)
                return;

            this.BeginUpdate();

            List<ListViewItem> ItemList;
            if (this.LinkerFileParameterDictionary.TryGetValue(para, out ItemList))
            {
                foreach (ListViewItem lvi in ItemList)
                {
                    this.Items.Remove(lvi);
                }
                this.LinkerFileParameterDictionary.Remove(para);
            }
            this.EndUpdate();
        }
        #region Custom View
        /// <summary>
        /// Clears and sets up the ListView base.
        /// Uses also to Update / Insert new Subitems (cause of settingschange)
        /// </summary>
        public void CustomViewUpdateColumns()
        {

            // Takes the keys before the registries are cleared, because ParameterAnzeigen and
            // LinkerFileParameterAnzeigen skip anything still registered. Unlike
            // ParameterListeAnzeigen, no visibility filter applies: everything that had rows gets
            // them again, built for the current Show flags and expansion state.
            List<TALTEDEX.Interface.Parameter> PList = new List<TALTEDEX.Interface.Parameter>();
            List<LinkerFileParameter> LPList = new List<LinkerFileParameter>();
            foreach (KeyValuePair<TALTEDEX.Interface.Parameter, List<ListViewItem>> entry in this.ItemDictionary)
            {
                PList.Add(entry.Key);
            }
            foreach (KeyValuePair<LinkerFileParameter, List<ListViewItem>> entry in this.LinkerFileParameterDictionary)
            {
                LPList.Add(entry.Key);
            }
            this.ItemDictionary.Clear();
            this.LinkerFileParameterDictionary.Clear();

            this.BeginUpdate();
            // Clear removes items and columns, and Controls.Clear takes hosted controls out of the
            // view.
            this.Clear();
            this.Controls.Clear();
            ColumnHeaderAnlegen();
            foreach (TALTEDEX.Interface.Parameter p in PList)
            {
                ParameterAnzeigen(p);
            }
            // Switches the list to Descending: this sort and every later insertion, including the
            // linker rows added next and rows rebuilt by expand or collapse calls, follow
            // descending text order instead of the Ascending order set by the constructor.
            this.Sorting = SortOrder.Descending;
            this.Sort();
            foreach (LinkerFileParameter p in LPList)
            {
                LinkerFileParameterAnzeigen(p);
            }


            this.EndUpdate();
        }
        #endregion
        /// <summary>
        /// First selected item of either kind, or null.
        /// </summary>
        public ListViewItem SelectedListViewItem
        {
            get
            {
                if (this.SelectedItems.Count > 0)
                {
                    return this.SelectedItems[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Delegate with the handler's own signature so the call can be marshalled through Invoke.
        /// </summary>
        private delegate void LinkerFileParameterAktualisieren_Delegate(object sender, EventArgs arg);
        /// <summary>
        /// Event handler that refreshes linker-file values when a memory area reports a change.
        /// Called off the UI thread, it re-invokes itself on the UI thread with Invoke, which
        /// blocks the caller until the update is done.
        /// </summary>
        public void LinkerFileParameterAktualisieren(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                LinkerFileParameterAktualisieren_Delegate aktualisieren = new LinkerFileParameterAktualisieren_Delegate(LinkerFileParameterAktualisieren);
                this.Invoke(aktualisieren, new object[2] { sender, e });
            }
            else
            {
                // Only a sender whose exact type is MemoryArea is handled. Each linker parameter
                // whose MemArea compares equal to it gets its Value cell reset and repainted,
                // whether or not the text changed.
                if (sender.GetType() == typeof(TALTEDEX.Interface.MemoryArea))
                {
                    TALTEDEX.Interface.MemoryArea ma = (TALTEDEX.Interface.MemoryArea)sender;
                    foreach (KeyValuePair<LinkerFileParameter, List<ListViewItem>> entry in this.LinkerFileParameterDictionary)
                    {
                        if (entry.Key.MemArea == ma)
                        { //gefunden //Liste der zugehörigen ListViewItems gefunden

                            foreach (ListViewItem lvi in entry.Value)
                            {
                                ListViewItemInfo itemInfo = (ListViewItemInfo)lvi.Tag;
                                for (int i = 0; i < lvi.SubItems.Count; i++)
                                {
                                    ListViewItemInfo subitemInfo = (ListViewItemInfo)lvi.SubItems[i].Tag;
                                    if (subitemInfo.SubItemType == ListViewItemInfo.SubItemInfo.Value)
                                    {
                                        lvi.SubItems[i].Text = entry.Key.Value();
                                        this.Invalidate(lvi.Bounds);
                                        break;
                                    }
                                }

                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Opens the substitution groups of one sub-ID, creating p's inner dictionary on first use,
        /// then rebuilds p's rows. The flag is stored even when p is not shown, and p is then
        /// added; for a collapsed multi-sub-ID parameter the flag is kept but no group rows appear
        /// until p is expanded.
        /// </summary>
        public void ExpandSubstitutionGroup(TALTEDEX.Interface.Parameter p, ushort SubID )
        {
            if (p == null)
                return;

            if (this.ExpandedSubstitutionGroups.ContainsKey(p))
            {
                this.ExpandedSubstitutionGroups[p][SubID] = true;
            }
            else
            {
                ExpandedSubstitutionGroups.Add(p, new Dictionary<ushort, bool>());
                ExpandedSubstitutionGroups[p][SubID] = true;
            }

            this.BeginUpdate();
            List<ListViewItem> ItemList;
            if (this.ItemDictionary.TryGetValue(p, out ItemList))
            {
                foreach (ListViewItem lvi in ItemList)
                {
                    this.Items.Remove(lvi);
                }
                this.ItemDictionary.Remove(p);
            }

            ParameterAnzeigen(p);
            this.EndUpdate();


        }

        /// <summary>
        /// Closes one sub-ID's groups the same way; the entry is stored as false rather than
        /// removed.
        /// </summary>
        public void CollapseSubstitutionGroup(TALTEDEX.Interface.Parameter p, ushort SubID)
        {
            if (p == null)
                return;

            if (this.ExpandedSubstitutionGroups.ContainsKey(p)) 
            { 
                this.ExpandedSubstitutionGroups[p][SubID] = false;
            } 
            else 
            {
                ExpandedSubstitutionGroups.Add(p, new Dictionary<ushort, bool>());
                ExpandedSubstitutionGroups[p][SubID] = false;
            }

            this.BeginUpdate();
            List<ListViewItem> ItemList;
            if (this.ItemDictionary.TryGetValue(p, out ItemList))
            {
                foreach (ListViewItem lvi in ItemList)
                {
                    this.Items.Remove(lvi);
                }
                this.ItemDictionary.Remove(p);
            }

            ParameterAnzeigen(p);
            this.EndUpdate();

        }
        /// <summary>
        /// Returns false when p or the sub-ID has no stored entry.
        /// </summary>
        public bool SubstitutionGroupExpanded(TALTEDEX.Interface.Parameter p, ushort SubID)
        {
            bool returnval = false;
            Dictionary<ushort, bool> ExpandedSubGroups;
            this.ExpandedSubstitutionGroups.TryGetValue(p, out ExpandedSubGroups);

            if (ExpandedSubGroups != null)
            {
                ExpandedSubGroups.TryGetValue(SubID, out returnval  );
            }
            return returnval;
        }
        #region Properties
        /// <summary>
        /// Parameter of the first selected row, or null when nothing or a linker-file row is
        /// selected; the row Tag's exact type is checked.
        /// </summary>
        public TALTEDEX.Interface.Parameter SelectedParameter
        {
            get
            {
                if (this.SelectedItems.Count > 0)
                {
                    ListViewItem item = this.SelectedItems[0];
                    if (item.Tag.GetType() == typeof(ParameterListViewItemInfo))
                    {
                        return ((ParameterListViewItemInfo)item.Tag).Parameter;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Returns 0 both for sub-ID 0 and when no parameter row is selected, so callers check
        /// SelectedParameter to tell the two apart.
        /// </summary>
        public ushort SelectedParameterSubId
        {
            get
            {
                if (this.SelectedItems.Count > 0)
                {
                    ListViewItem item = this.SelectedItems[0];
                    if (item.Tag.GetType() == typeof(ParameterListViewItemInfo))
                    {
                        return ((ParameterListViewItemInfo)item.Tag).ParameterSubID;
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// Like SelectedParameterSubId, 0 means either the sub-ID's own row or no parameter row
        /// selected.
        /// </summary>
        public ushort SelectedSubtitutionGroup
        {
            get
            {
                if (this.SelectedItems.Count > 0)
                {
                    ListViewItem item = this.SelectedItems[0];
                    if (item.Tag.GetType() == typeof(ParameterListViewItemInfo))
                    {
                        return ((ParameterListViewItemInfo)item.Tag).Group;
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// Linker-file counterpart of SelectedParameter, null unless the first selected row is a
        /// linker-file row.
        /// </summary>
        public LinkerFileParameter SelectedLinkerFileParameter
        {
            get
            {
                if (this.SelectedItems.Count > 0)
                {
                    ListViewItem item = this.SelectedItems[0];
                    if (item.Tag.GetType() == typeof(LinkerFileParameterListViewItemInfo))
                    {
                        return ((LinkerFileParameterListViewItemInfo)item.Tag).Parameter;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Selects the first row in display order whose parameter has the given ID, which for an
        /// expanded parameter is whichever of its rows the current sort puts first; the as-cast
        /// skips linker rows. If no row matches, the selection stays unchanged.
        /// </summary>
        public void SelectParameter(ushort paraID)
        {
            foreach (ListViewItem lvi in Items)
            {
                ParameterListViewItemInfo info = lvi.Tag as ParameterListViewItemInfo;
                if (info != null && info.Parameter.ParameterID == paraID)
                {
                    // Clearing first leaves exactly this row selected; Focused and EnsureVisible
                    // move the focus rectangle to it and scroll it into view.
                    this.SelectedItems.Clear();
                    lvi.Selected = true;
                    lvi.Focused = true;
                    lvi.EnsureVisible();
                    break;
                }
            }
        }

        /// <summary>
        /// True means parameters needing a special write enable count as writable, so
        /// ParameterListView_DrawSubItem leaves out their green lock.
        /// </summary>
        private bool _writeEnableProtectedParameters;
        /// <summary>
        /// Repaints every parameter row, only when the flag actually changes, so the lock icons
        /// match the new state; linker rows are not repainted because their lock does not depend on
        /// this flag.
        /// </summary>
        public void SetWriteEnableProtectedParameters(bool value)
        {
            if (this._writeEnableProtectedParameters != value)
            {
                _writeEnableProtectedParameters = value;
                foreach (TALTEDEX.Interface.Parameter para in this.ItemDictionary.Keys)
                {
                    List<ListViewItem> ItemList = this.ItemDictionary[para];
                    foreach (ListViewItem lvi in ItemList)
                    {
                        this.Invalidate(lvi.Bounds);
                    }
                }
            }
        }

        #endregion
        #region Sub-/Classen
        /// <summary>
        /// Common base of all row and cell Tags; the subclasses fix the column type when they are
        /// constructed.
        /// </summary>
        public abstract class ListViewItemInfo
        {
            protected SubItemInfo _SubItemType;

            public SubItemInfo SubItemType
            {
                get
                {
                    return this._SubItemType;
                }
            }
            /// <summary>
            /// The enum order differs from the column order (Device is the second column but comes
            /// last here), so cells are identified by this value and not by converting it to an
            /// index.
            /// </summary>
            public enum SubItemInfo
            {
                ParaID,
                Name,
                Value,
                Description,
                DataType,
                Device
            }
        }

        /// <summary>
        /// Info for one cell of a parameter row. Parameter can be replaced so that refreshes can
        /// point a row at a newer object, while sub-ID and group are fixed, so changing them means
        /// building new rows.
        /// </summary>
        public class ParameterListViewItemInfo : ListViewItemInfo
        {
            TALTEDEX.Interface.Parameter Para;
            private ushort SubID;
            private ushort _group;

            public TALTEDEX.Interface.Parameter Parameter
            {
                get { return Para; }
                set { this.Para = value; }
            }
            public ushort ParameterSubID
            {
                get { return SubID; }
            }
            public ushort Group
            {
                get { return _group; }
            }

            public ParameterListViewItemInfo(TALTEDEX.Interface.Parameter Parameter, ushort SubID, ListViewItemInfo.SubItemInfo type, ushort Group )
            {
                Para = Parameter;
                this.SubID = SubID;
                _group = Group;
                this._SubItemType = type;
            }
        }
        /// <summary>
        /// Info for one cell of a linker-file row; it has no sub-ID or group because each linker
        /// parameter gets exactly one row.
        /// </summary>
        public class LinkerFileParameterListViewItemInfo : ListViewItemInfo
        {
            private TALTEDEX.Parametereditor.Forms.LinkerFileParameter _para;

            public LinkerFileParameterListViewItemInfo(LinkerFileParameter para, SubItemInfo type)
            {
                this._para = para;
                this._SubItemType = type; ;
            }

            public LinkerFileParameter Parameter
            {
                get { return this._para; }
            }
        }

        /// <summary>
        /// Sent with every click, double-click and mouse-down event: Info is the clicked cell's
        /// info, of either parameter or linker-file kind, and Item is the whole row.
        /// </summary>
        public class ParameterListViewItemClickEventArgs : EventArgs
        {
            ListViewItemInfo info;
            ListViewItem item;

            public ListViewItemInfo Info
            {
                get { return this.info; }
            }
            public ListViewItem Item
            {
                get { return this.item; }
            }

            public ParameterListViewItemClickEventArgs(ListViewItemInfo info, ListViewItem item)
            {
                this.info = info;
                this.item = item;
            }
        }
        #endregion

        /// <summary>
        /// Rows of each shown parameter, in creation order; a parameter is a key exactly while it
        /// has rows in the list, and keys are compared by Parameter's own equality.
        /// </summary>
        private Dictionary<TALTEDEX.Interface.Parameter, List<ListViewItem>> ItemDictionary;
        /// <summary>
        /// Sub-ID expansion flag per parameter, where a missing entry means collapsed;
        /// ParameterRemove deletes a parameter's entry.
        /// </summary>
        private Dictionary<TALTEDEX.Interface.Parameter, bool> ExpandedParameters;
        /// <summary>
        /// Per parameter and per sub-ID, whether the substitution groups are open; no method here
        /// removes entries, so the state outlives removal of the rows.
        /// </summary>
        Dictionary<TALTEDEX.Interface.Parameter, Dictionary<ushort, bool>> ExpandedSubstitutionGroups;
        /// <summary>
        /// One-row lists for each linker-file parameter currently shown.
        /// </summary>
        private Dictionary<TALTEDEX.Parametereditor.Forms.LinkerFileParameter, List<ListViewItem>> LinkerFileParameterDictionary;
        #region Custom Control

        /// <summary>
        /// At most one hosted control at a time, paired with the sub-item it covers; both are set
        /// by SetCustomControl and cleared by RemoveCustomControl.
        /// </summary>
        Control customControl;
        ListViewItem.ListViewSubItem customControlSubItem;
        #endregion

    }
}
