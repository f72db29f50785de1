using System;
using System.Web.UI.WebControls;
using EasyXLSDemoApp.EasyXLSData;

namespace EasyXLSDemoApp.EasyXLSGrid
{
    /// <summary>
    /// Page that loads a cell range of an uploaded workbook sheet into a GridView with a custom
    /// pager. Per session it keeps the workbook under EasyXLSFile, drawn charts under
    /// EasyXLSChartFiles and extracted images under EasyXLSImage.
    /// </summary>
    public class EasyXLSGridDemo : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected System.Web.UI.HtmlControls.HtmlInputHidden hidFileName;

        protected System.Web.UI.HtmlControls.HtmlInputHidden hidSheetName;

        protected System.Web.UI.HtmlControls.HtmlInputHidden hidLeftCorner;

        protected System.Web.UI.HtmlControls.HtmlInputHidden hidRightCorner;

        protected System.Web.UI.HtmlControls.HtmlInputHidden hidShowPopulated;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divImage;

        protected System.Web.UI.WebControls.FileUpload txtBoxFileUrl;

        protected System.Web.UI.WebControls.Label lblSheetNo;

        protected System.Web.UI.WebControls.TextBox txtSheetNo;

        protected System.Web.UI.WebControls.CheckBox cbHideGridlines;

        protected System.Web.UI.WebControls.Label lblHideGridlines;

        protected System.Web.UI.WebControls.Label lblLeft;

        protected System.Web.UI.WebControls.TextBox txtLeftCorner;

        protected System.Web.UI.WebControls.CheckBox cbShowPopulated;

        protected System.Web.UI.WebControls.Label lblShowOnlyExisting;

        protected System.Web.UI.WebControls.Label lblRight;

        protected System.Web.UI.WebControls.TextBox txtRightCorner;

        protected System.Web.UI.WebControls.LinkButton lbnSaveURL;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divImgError;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divError;

        protected System.Web.UI.WebControls.Label lblErrorURL;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divScroll;

        protected System.Web.UI.WebControls.GridView grvEasyXLSGrid;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divPager;

        protected EasyXLSGridPager ucPager;

        #region Variable

        EasyXLSGridData gridData = new EasyXLSGridData();
        EasyXLSGridChart gridChart = new EasyXLSGridChart();
        public string leftCornerReference;
        public string rightCornerReference;
        public string filePath;
        public int sheetNumber;

        System.Data.DataTable dtValues = new System.Data.DataTable();
        System.Data.DataTable dtCharting = new System.Data.DataTable();
        System.Data.DataTable dtAll = new System.Data.DataTable();

        /// <summary>
        /// These hold the query-string settings for print mode. They are filled only on the first
        /// load, or on every request in dashboard mode.
        /// </summary>
        int isPrinting = 0;
        string isFileName = "", isLeftCorner = "", isRightCorner = "";
        int isSheetNumber = 0;
        string isShowPopulated = "";
        int isPageSize = 0, isPageNo = 0;
        string isDashboard = "";
        bool checkDashboard = false;

        #endregion

        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // IsDashboard is read before the postback check so that dashboard mode also rereads
            // the query string on postbacks.
            if (Request.QueryString["IsDashboard"] != null)
            {
                isDashboard = Request.QueryString["IsDashboard"];
                // bool.Parse accepts only "True" or "False" (any case). Any other value throws and
                // fails the request.
                checkDashboard = bool.Parse(isDashboard);
            }

            if (!this.Page.IsPostBack || checkDashboard)
            {
                //auto cleaning section
                DeleteExpiredSessionFolders();

                #region Settings For Print Mode

                if (Request.QueryString["Print"] != null)
                    isPrinting = Int32.Parse(Request.QueryString["Print"]);

                // SessionFilePath keeps only the file name, so FileName can only point into the
                // current session's folder.
                if (Request.QueryString["FileName"] != null)
                    isFileName = SessionFilePath(Request.QueryString["FileName"]);

                // In print mode this value is used as it stands (zero-based). The hidden field
                // holds the one-based number the user typed.
                if (Request.QueryString["SheetNumber"] != null)
                    isSheetNumber = Int32.Parse(Request.QueryString["SheetNumber"]);

                if (Request.QueryString["LeftCorner"] != null)
                    isLeftCorner = Request.QueryString["LeftCorner"];

                if (Request.QueryString["RightCorner"] != null)
                    isRightCorner = Request.QueryString["RightCorner"];

                if (Request.QueryString["ShowPopulated"] != null)
                    isShowPopulated = Request.QueryString["ShowPopulated"];

                if (Request.QueryString["PageSize"] != null)
                    isPageSize = Int32.Parse(Request.QueryString["PageSize"]);

                if (Request.QueryString["PageNo"] != null)
                    isPageNo = Int32.Parse(Request.QueryString["PageNo"]);

                if (Request.QueryString["IsDashboard"] != null)
                {
                    isDashboard = Request.QueryString["IsDashboard"];
                    checkDashboard = bool.Parse(isDashboard);
                }
                // The first page with 50 rows matches the defaults SaveFileOnTheServer uses for a
                // newly chosen file.
                grvEasyXLSGrid.PageIndex = 0;
                grvEasyXLSGrid.PageSize = 50;
                #endregion
            }

            // Postbacks load the grid only through lbnSaveURL_Click or the pager's call to
            // ReloadTheGridView.
            if (!IsPostBack)
            {
                LoadFile(grvEasyXLSGrid.PageSize, grvEasyXLSGrid.PageIndex, checkDashboard);
            }
        }

        /// <summary>
        /// This method loads a file from a relative path and cell references of an excel file.
        /// </summary>
        /// <param name="pageSize">an integer that defines the desired number of rows the grid will display at a time.</param>
        /// <param name="pageIndex">an integer that defines the current page at which the grid is positioned.</param>
        /// <param name="isDashboard">a boolean value that sets the load to be in "dashboard" mode or not.</param>
        protected void LoadFile(int pageSize, int pageIndex, bool isDashboard)
        {
            // Without a file name from the hidden field or the query string nothing is loaded, and
            // the pager is hidden.
            if ((hidFileName.Value != "") || (isFileName != ""))
            {

                // delete all images from the previous loading
                DeleteAllImages_and_Charts();
                // in order to treat the hide-gridlines case, the dashboard flag will become "on"
                // because in the hide gridlines mode all charts are hidden anyway.
                if (!isDashboard && cbHideGridlines.Checked)
                    isDashboard = true;
                divPager.Visible = true;

                filePath = isPrinting == 1 ? isFileName : SessionFilePath(hidFileName.Value);
                // The extension is the text after the last dot and is compared case-sensitively,
                // so "Book.XLSX" is rejected.
                if ((filePath.Substring(filePath.LastIndexOf(".") + 1) != "xls") &&
                        (filePath.Substring(filePath.LastIndexOf(".") + 1) != "xlsx"))
                {
                    this.setError("Please select only xls or xlsx files ! ");
                }
                else
                {
                    // The hidden field is one-based: "1" becomes sheet 0. If the field is not a
                    // number, TryParse leaves 0, which becomes -1.
                    Int32.TryParse(hidSheetName.Value, out sheetNumber);
                    sheetNumber--;
                    leftCornerReference = hidLeftCorner.Value;
                    rightCornerReference = hidRightCorner.Value;

                    // for the print mode, add values from the query string
                    if (isPrinting == 1)
                    {
                        //do not show the pager in Print Mode
                        divImage.Visible = false;
                        divPager.Visible = false;
                        //no Scroll-bars in Print Mode - to avoid displaying them.
                        divScroll.Attributes["Style"] = "";

                        //active paging for Print Mode SAVE TO FILE option TO work ok.
                        grvEasyXLSGrid.AllowPaging = true;

                        // define values for filename,sheetnumber etc
                        filePath = isFileName;
                        // Print mode replaces every screen value with the query-string values.
                        sheetNumber = isSheetNumber;
                        leftCornerReference = isLeftCorner;
                        rightCornerReference = isRightCorner;
                        // bool.Parse throws on an empty string, so a print URL must carry
                        // ShowPopulated. This line is outside the try block.
                        cbShowPopulated.Checked = (bool.Parse(isShowPopulated));
                        // A print URL must also carry PageSize. The pager divides by this size.
                        grvEasyXLSGrid.PageSize = isPageSize;
                        pageSize = isPageSize;
                        grvEasyXLSGrid.PageIndex = isPageNo;
                    }

                    // Any failure from here on, such as an unreadable cell reference or file,
                    // hides the scroll area and shows the exception message.
                    try
                    {
                    int rightCell_Col, rightCell_Row;

                    // Index 0 of the result is stored as the column and index 1 as the row.
                    int leftCell_Col = EasyXLS.Util.FormulaParser.get2DCellElements(leftCornerReference)[0];
                    int leftCell_Row = EasyXLS.Util.FormulaParser.get2DCellElements(leftCornerReference)[1];
                    rightCell_Col = EasyXLS.Util.FormulaParser.get2DCellElements(rightCornerReference)[0];
                    rightCell_Row = EasyXLS.Util.FormulaParser.get2DCellElements(rightCornerReference)[1];

                    gridData.CellLeftCornerX = leftCell_Col;
                    gridData.CellLeftCornerY = leftCell_Row;
                    gridData.CellRightCornerX = rightCell_Col;
                    gridData.CellRightCornerY = rightCell_Row;
                    gridData.SheetNumber = sheetNumber;
                    gridData.FilePath = filePath;
                    gridData.ShowOnlyPopulated = cbShowPopulated.Checked;
                        // A null document is reported to the user as a missing sheet number.
                        EasyXLS.ExcelDocument objExcel = gridData.getExcelDocument(filePath);

                        if (objExcel != null)
                        {

                            // Charts are drawn only when the sheet has charts or images. Otherwise
                            // dtCharting stays an empty table and is passed on as such.
                            bool containsCharts = gridData.DoesFileContainCharts(objExcel, sheetNumber);
                            bool containsImages = gridData.DoesFileContainImages(objExcel, sheetNumber);
                            // only load charts if an image / chart was found
                            if (containsCharts || containsImages)
                            {
                                // clear the current session's charts - only show the current ones
                                gridChart.UserSession = Session.SessionID;
                                dtCharting = gridChart.DrawCharts(objExcel, sheetNumber, leftCornerReference, rightCornerReference, isDashboard);
                            }
                            // dtAll holds every row of the range. The GridView pages over it, and
                            // the pager counts its rows.
                            dtAll = gridData.LoadDataTableUsingFile(filePath, grvEasyXLSGrid, dtCharting);

                            grvEasyXLSGrid.Width = gridData.gridViewWidth;
                            //logic for the table cell's custom width
                            //table-layout: fixed so that the set width is respected.
                            grvEasyXLSGrid.Attributes["Style"] = "table-layout: fixed;";

                            //save the pageSize into a variable and set it afterwards on the gridView to its original magnitude

                            int oldPageSize = pageSize;

                            // Hide images and charts after the first mentioned row.
                            if (containsCharts && !isDashboard)
                            {
                                // This must run after dtAll is filled and before binding, because
                                // it blanks chart cells in dtAll itself. Dashboard mode skips it
                                // because nothing is paged there.
                                HideChartsATPager(pageSize, pageIndex);
                            }


                            // set the new pagesize ...

                            grvEasyXLSGrid.PageSize = pageSize;

                            grvEasyXLSGrid.PageIndex = grvEasyXLSGrid.PageIndex;

                            // if no PAGING is allowed in the dashboard mode
                            if (isDashboard)
                            {
                                // With paging off, every row of dtAll is bound at once.
                                grvEasyXLSGrid.AllowPaging = false;
                                divPager.Visible = false;
                            }
                            gridData.BoundTheGridView(grvEasyXLSGrid, dtAll);

                            // The pager gets the zero-based page index and turns it into a
                            // one-based page number.
                            ucPager.PublicPagerElements(grvEasyXLSGrid, dtAll.Rows.Count, grvEasyXLSGrid.PageIndex, grvEasyXLSGrid.PageSize);
                        }
                        else
                        {
                            this.setError("Please provide an existing Sheet Number.");
                        }
                    }
                    catch (Exception ex)
                    {
                        divScroll.Visible = false;
                        this.setError("Please review your settings above. The error you encountered is : '" + ex.Message + "'.");
                    }
                    // This runs after binding, even after an error, because it restyles only rows
                    // that already exist.
                    if (isDashboard)
                    {
                        this.changeCSSForDashboard();
                    }
                }
            }
            else
            {
                divPager.Visible = false;
            }
        }

        /// <summary>
        /// In order to compile the page, we need this override method - because the GridView control
        /// is not enclosed in a Form element tag as would normal be.
        /// </summary>
        /// <param name="control"></param>
        public override void VerifyRenderingInServerForm(System.Web.UI.Control control)
        {
        }

        protected override void OnPreInit(EventArgs e)
        {
            // This header is added on every request, before the base pre-init runs.
            Response.AddHeader("X-UA-Compatible", "IE=8");

            base.OnPreInit(e);
        }

        /// <summary>
        /// For the header row, each cell takes its pixel width from the first dtStyles row, or
        /// emptyCellWidth past its columns. The text is cleared and the height set to 0, so the row
        /// only fixes the column widths under table-layout: fixed.
        /// </summary>
        protected void grvEasyXLSGrid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                int j = 0;
                foreach (TableCell item in e.Row.Cells)
                {
                    int colWidth = EasyXLSGridData.emptyCellWidth;

                    if (j < gridData.dtStyles.Columns.Count)
                    {
                        colWidth = (((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)(gridData.dtStyles.Rows[0][j])).XlsWidth);
                    }

                    item.Width = Unit.Pixel(colWidth);
                    item.Text = "";
                    j++;
                }
                e.Row.Height = Unit.Pixel(0);
                e.Row.BorderStyle = BorderStyle.None;
                e.Row.BorderColor = System.Drawing.Color.White;

            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                GridView sourceGridView = (GridView)sender;

                int rowHeight = EasyXLSGridData.emptyCellHeight;
                // RowIndex counts from 0 within the current page. The row height comes from the
                // row's first style cell, or emptyCellHeight when dtStyles has no such row.
                if ((e.Row.RowIndex < gridData.dtStyles.Rows.Count) && 0 < gridData.dtStyles.Columns.Count)
                {
                    rowHeight = (((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)(gridData.dtStyles.Rows[e.Row.RowIndex][0])).XlsHeight);
                }
                e.Row.Height = Unit.Pixel(rowHeight);
                gridData.RowDataBound(grvEasyXLSGrid, e.Row, e.Row.RowIndex, sourceGridView.PageIndex, dtCharting);
            }
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// This method returns the server path of the named file in the current session's EasyXLSFile folder: only the file name counts, never a folder.
        /// </summary>
        /// <param name="fileName">the file's name or path, as the query string or the hidden field holds it.</param>
        /// <returns>the file's path on the server.</returns>
        private string SessionFilePath(string fileName)
        {
            // GetFileName drops any folders, so "C:\docs\Book1.xls" or "..\Book1.xls" both map to
            // ~/EasyXLSFile/<session id>/Book1.xls.
            return Server.MapPath("~/EasyXLSFile/" + Session.SessionID + "/" + System.IO.Path.GetFileName(fileName));
        }

        /// <summary>
        /// Function that mocing the file url into the openning location (server EasyXLSFile folder).
        /// </summary>
        /// <param name="fileURL">string holding the file's path.</param>
        /// <returns>returns string with the location for the file in the server.</returns>
        private string MoveFileOnTheServer(string fileURL)
        {
            // This returns only the stored file name, not the full path. For example, "C:\My
            // Files\Book 1.xls" is saved as "Book1.xls", with its spaces removed. An upload with
            // another extension is not saved, but its name is still returned, and LoadFile's
            // extension check then rejects it.
            string source = fileURL;
            string extension = source.Substring(source.LastIndexOf('.') + 1);
            string myfileName = System.IO.Path.GetFileName(fileURL.Substring(fileURL.LastIndexOf('\\') + 1));
            string saveFileName = myfileName.Replace(" ", "");

            // save the new file on the server
            //initialize a variable for the final file location on the server
            string thePath = "";
            //determine the new path in the /EasyXLSFile/ folder, by the current session
            System.IO.DirectoryInfo dirSession = new System.IO.DirectoryInfo(Server.MapPath("~/EasyXLSFile/" + Session.SessionID + "/"));
            // The session folder is created on the first upload of a session.
            if (dirSession.Exists == true)
                thePath = dirSession.FullName + saveFileName;
            else
            {
                //not found, therefore the directory will have to be created
                System.IO.DirectoryInfo dir = System.IO.Directory.CreateDirectory(Server.MapPath("~/EasyXLSFile/" + Session.SessionID + "/"));
                thePath = dir.FullName + saveFileName;
            }

            //before saving the file, first we determine wheter it actually is a physical path on the client computer or an url pointing to the server
            if (txtBoxFileUrl.PostedFile.FileName != "")
            {
                //the path is physical - the file is uploaded on the server, if it is an Excel file
                if (extension == "xls" || extension == "xlsx")
                    txtBoxFileUrl.PostedFile.SaveAs(thePath);
            }
            else
            {
                //the path is on the server- copy it into the directory
                System.IO.FileInfo sourceFile = new System.IO.FileInfo(fileURL);
                // The true argument overwrites an existing file of the same name.
                sourceFile.CopyTo(thePath,true);
            }

            return saveFileName;
        }

        /// <summary>
        /// This method saves a file on the server and loads it into the grid.
        /// </summary>
        /// <param name="fileURL"></param>
        /// <param name="leftCorner"></param>
        /// <param name="rightCorner"></param>
        /// <param name="sheetNo"></param>
        /// <param name="showPopulated"></param>
        /// <param name="isDashboard"></param>
        /// <returns></returns>
        private int SaveFileOnTheServer(string fileURL, string leftCorner, string rightCorner, string sheetNo, bool showPopulated, bool isDashboard)
        {
            // Returns -1 when any input is empty, 0 when the sheet number is not a number, and
            // otherwise the typed one-based number.
            int sheetNumber1 = -1;
            if ((fileURL != "") && (leftCorner != "") && (rightCorner != "") && (sheetNo != ""))
            {
                if (Int32.TryParse(sheetNo, out sheetNumber1))
                {
                    // Columns are cleared so that columns from the previous workbook do not stay
                    // on the grid.
                    grvEasyXLSGrid.Columns.Clear();

                    // save the file on the server
                    // modify the given path and return it to be stored.

                    string saveFileName = "";
                    if (txtBoxFileUrl.PostedFile.FileName != "")
                    {
                        // the image url is a value from the client OS - upload it on the server.
                        saveFileName = MoveFileOnTheServer(fileURL);
                    }
                    else
                    {
                        saveFileName = fileURL;
                    }

                    // The hidden fields carry the settings across postbacks, where LoadFile and
                    // pager reloads read them back. The path keeps its "~" so that SessionFilePath
                    // and ServerRootPath can map it. The sheet number is stored as typed
                    // (one-based).
                    hidFileName.Value = "~/EasyXLSFile/" + Session.SessionID + "/" + saveFileName;
                    hidSheetName.Value = sheetNo;
                    hidLeftCorner.Value = leftCorner;
                    hidRightCorner.Value = rightCorner;
                    hidShowPopulated.Value = showPopulated.ToString();

                    // Make the above controls visible here
                    grvEasyXLSGrid.Visible = true;
                    divScroll.Visible = true;
                    divPager.Visible = true;
                    lblErrorURL.Visible = false;

                    // A newly chosen file always starts on the first page with 50 rows.
                    grvEasyXLSGrid.PageIndex = 0;
                    grvEasyXLSGrid.PageSize = 50;
                    LoadFile(grvEasyXLSGrid.PageSize, grvEasyXLSGrid.PageIndex, isDashboard);
                }
                else
                {
                    this.setError("Please insert a valid number for the Sheet Number.");
                }
            }
            else
            {
                this.setError("Please insert all 4 relevant values !");
            }

            return sheetNumber1;
        }

        #endregion

        #region Events 

        /// <summary>
        /// The session's earlier workbooks are deleted before the new one is saved, so its folder
        /// holds one workbook at a time. Loading from here is never in dashboard mode.
        /// </summary>
        protected void lbnSaveURL_Click(object sender, EventArgs e)
        {
            int sheetNumber = -1;
            divError.Visible = false;
            divImgError.Visible = false;

            // delete all previous files
            DeleteAllFiles();

            sheetNumber = SaveFileOnTheServer(txtBoxFileUrl.PostedFile.FileName, txtLeftCorner.Text, txtRightCorner.Text, txtSheetNo.Text, cbShowPopulated.Checked, false);
        }

        #endregion

        #region Manipulation Methods

        //this method sets the gridview into "Dashboard mode" - without pagination and scrollbars, and borders, 
        //and entire region comprising of values only.
        protected void changeCSSForDashboard()
        {
            // set the cssClass.
            grvEasyXLSGrid.CssClass = "table_DASH";

            // Only rows bound at the time of the call get the dashboard class, so this must follow
            // binding.
            foreach (GridViewRow gv in grvEasyXLSGrid.Rows)
            {
                foreach (TableCell tc in gv.Cells)
                {
                    tc.CssClass = "table_td_DASH";
                }
            }
        }

        /// <summary>
        /// This method retuns the formatted root path of the chosen file.
        /// </summary>
        public string ServerRootPath
        {
            // Maps the virtual path in hidFileName and turns backslashes into forward slashes.
            get
            {
                //remove the leading "~" symbol and replace backslashes with forward slashes
                return (this.Server.MapPath(this.hidFileName.Value)).Replace("\\", "/");
            }
        }

        /// <summary>
        /// Sets Error Visible
        /// </summary>
        /// <param name="errorMessage"></param>
        protected void setError(string errorMessage)
        {
            // The scroll area is left as it is. The catch in LoadFile hides it itself.
            lblErrorURL.Text = errorMessage;
            grvEasyXLSGrid.Visible = false;
            divPager.Visible = false;
            lblErrorURL.Visible = true;
            divError.Visible = true;
            divImgError.Visible = true;
        }

        /// <summary>
        /// This method removes all previously generated chart and image files of the current session on the server
        /// </summary>
        private void DeleteAllImages_and_Charts()
        {
            // Delete all charts from the previous session
            string serverChartFilesPath = Server.MapPath("~/EasyXLSChartFiles/" + Session.SessionID + "/");
            // Only the files directly in the session folder are deleted. The folder itself is
            // kept.
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(serverChartFilesPath);
            if (di.Exists)
            {
                System.IO.FileInfo[] files = di.GetFiles();
                foreach (System.IO.FileInfo file in files)
                {
                    file.Delete();
                }
            }
            // Delete all images extracted from the excel files - from the server.
            string serverFilesPath = Server.MapPath("~/EasyXLSImage/" + Session.SessionID + "/");
            di = new System.IO.DirectoryInfo(serverFilesPath);
            if (di.Exists)
            {
                System.IO.FileInfo[] files = di.GetFiles();
                foreach (System.IO.FileInfo file in files)
                {
                    // Only files whose name contains "Image" (case-sensitive) are deleted. Other
                    // files in the folder are kept.
                    if (file.Name.Contains("Image")) file.Delete();
                }
            }
        }

        /// <summary>
        /// This method removes all previous .xls | .xlsx files on the server
        /// </summary>
        private void DeleteAllFiles()
        {
            string serverFilesPath = Server.MapPath("~/EasyXLSFile/" + Session.SessionID + "/");
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(serverFilesPath);
            if (di.Exists)
            {
                System.IO.FileInfo[] files = di.GetFiles();
                foreach (System.IO.FileInfo file in files)
                {
                    // Extension includes the dot, for example ".xlsx". Contains("xls") matches
                    // .xls, .xlsx and any other extension containing "xls".
                    if (file.Extension.Contains("xls") || file.Extension.Contains("xlsx")) file.Delete();
                }
            }
        }

        /// <summary>
        /// This method performs a cleaning: it deletes all session folders (excel files, charts and images) that are more than one day old
        /// </summary>
        private void DeleteExpiredSessionFolders()
        {
            //declare the paths of the directories
            string excelEasyXLS = Server.MapPath("~/EasyXLSFile/");
            // This cleanup covers every session's folders, not just the current session's, and
            // runs on each first page load.
            string chartsEasyXLS = Server.MapPath("~/EasyXLSChartFiles/");
            string imageEasyXLS = Server.MapPath("~/EasyXLSImage/");
            //point to the directories
            System.IO.DirectoryInfo dirExcelEasyXLS = new System.IO.DirectoryInfo(excelEasyXLS);
            System.IO.DirectoryInfo dirChartsEasyXLS = new System.IO.DirectoryInfo(chartsEasyXLS);
            System.IO.DirectoryInfo dirImageEasyXLS = new System.IO.DirectoryInfo(imageEasyXLS);
            //perform cleanup for session directories that are more than 1 day old.
            //1. test by session path name - in /EasyXLSFile/
            if (dirExcelEasyXLS.Exists)
            {
                System.IO.DirectoryInfo[] sessionsExcelEasyXLS = dirExcelEasyXLS.GetDirectories();
                foreach (System.IO.DirectoryInfo session in sessionsExcelEasyXLS)
                {
                    DateTime created = session.CreationTime;
                    TimeSpan interval = DateTime.Now.Subtract(created);
                    // Days counts whole days only. A folder created 47 hours ago has Days = 1 and
                    // is kept, while one created 48 hours ago has Days = 2 and is deleted with
                    // everything in it.
                    if (interval.Days > 1)
                    {
                        session.Delete(true);
                    }
                }
            }
            //2. test by session path name - in /EasyXLSChartFiles/
            if (dirChartsEasyXLS.Exists)
            {
                System.IO.DirectoryInfo[] sessionsChartsEasyXLS = dirChartsEasyXLS.GetDirectories();
                foreach (System.IO.DirectoryInfo session in sessionsChartsEasyXLS)
                {
                    DateTime created = session.CreationTime;
                    if (DateTime.Now.Subtract(created).Days > 1)
                    {
                        session.Delete(true);
                    }
                }
            }
            //3. test by session path name - in /EasyXLSImage/
            if (dirImageEasyXLS.Exists)
            {
                System.IO.DirectoryInfo[] sessionsImageEasyXLS = dirImageEasyXLS.GetDirectories();
                foreach (System.IO.DirectoryInfo session in sessionsImageEasyXLS)
                {
                    DateTime created = session.CreationTime;
                    if (DateTime.Now.Subtract(created).Days > 1)
                    {
                        session.Delete(true);
                    }
                }
            }
        }

        /// <summary>
        /// This method is for the Pageable element of the grid - for the size of charts - in case they span over multiple rows.
        /// </summary>
        /// <param name="thePageSize"></param>
        /// <param name="thePageIndex"></param>
        protected void HideChartsATPager(int thePageSize, int thePageIndex)
        {
            // Pages after the first start one row further on. With 50 rows per page, page index 2
            // starts at dtAll row 101.
            int addValue = 0;
            if (thePageIndex > 0) addValue = 1;

            int j = 0;
            // j is the number of rows returned from the excel object.
            for (int i = (thePageSize * thePageIndex) + addValue; i < dtAll.Rows.Count; i++)
            {
                // j runs from 0 to thePageSize, so thePageSize + 1 rows are checked before the
                // break.
                if (j <= thePageSize)
                {
                    // search for each value in the datatable dtAll.
                    for (int k = 0; k < dtAll.Columns.Count; k++)
                    {
                        // if no indication of chart url nor height found - the display will remain 1:1 with the old one.
                        if (dtAll.Rows[i][k].ToString().Contains("EasyXLSChartFiles"))
                        {
                            // obtain the chart
                            ChartData ch = ChartData.FindChartByURL(dtAll.Rows[i][k].ToString(), dtCharting);

                            int chRowSpan = ch.RowSpan;

                            // A chart cell is blanked when its row span does not fit in the rest
                            // of the page. For example, with 50 rows per page, a chart at j = 45
                            // spanning 10 rows has 5 < 10 and is blanked. The blank stays in dtAll
                            // until the table is reloaded.
                            if (thePageSize - j < chRowSpan)
                            {
                                // for dtvalues too - (to prevent chart from actually showing when paging between rows with the showpopulated checkbox checked).
                                dtAll.Rows[i][k] = "";
                            }
                        }
                    }
                }
                else
                {
                    break;
                }
                j++;
            }
        }

        /// <summary>
        /// This method is for refreshing the view - if Remove -> Replace Chart button is pressed (that modifies the dtAll Datatable Object for the Bound GridView).
        /// </summary>
        /// <param name="PageSize">the size of a current page.</param>
        /// <param name="PageIndex">the index of the chosen page.</param>
        public void ReloadTheGridView(int PageSize, int PageIndex)
        {
            // The pager calls this public method by name through reflection. Renaming it or
            // changing its parameters stops pager reloads without any error. Dashboard mode is
            // recognized by the CSS class that changeCSSForDashboard sets.
            string cssInformation = grvEasyXLSGrid.CssClass;
            bool isDashboard = false;
            if (cssInformation == "table_DASH") isDashboard = true;

            grvEasyXLSGrid.Columns.Clear();
            dtAll.Clear();
            grvEasyXLSGrid.PageIndex = PageIndex;

            LoadFile(PageSize, PageIndex, isDashboard);
        }

        #endregion
    }
}
