/*
 * Paging bar for a grid: it fills a page-size list and a page list, enables or disables the first,
 * previous, next and last links, and shows which records are displayed out of the total. The host
 * page sets its state through PublicPagerElements, which turns a record count, zero-based page
 * index and page size into a page count and a one-based current page. Each user action reads
 * choices back from the dropdowns, asks the host to reload its grid through a public
 * ReloadTheGridView(pageSize, zeroBasedPage) found by reflection, then redraws the bar with
 * ShowCustomPager.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;

namespace EasyXLSDemoApp.EasyXLSGrid
{
    public class EasyXLSGridPager : System.Web.UI.UserControl
    {
        #region attributes
        public string PagerScreenName = null;
        public string PagerListURL = null;
        /// <summary>
        /// PagerPageNo holds the page count and PagerUserPageNo the one-based current page. As
        /// plain fields they start from these initial values on each postback unless the host sets
        /// them again, which is why the handlers read page and size from the dropdowns.
        /// </summary>
        public int PagerRecordsPerPage = 50;
        public int PagerPageNo = 1;
        public int PagerUserPageNo = 1;
        public int PagerTotalNoRecords;
        #endregion

        #region controls
        protected HtmlTable tblPager;
        protected DropDownList ddlPagerPage;
        protected Label lblPageNo;
        protected LinkButton lbnFirst;
        protected Image imgPagerFirst;
        protected LinkButton lbnPrevious;
        protected Image imgPagerPrevious;
        protected Label lblFirstDisplay;
        protected Label lblLastDisplay;
        protected Label lblTotalNoRecords;
        protected LinkButton lbnNext;
        protected Image imgPagerNext;
        protected LinkButton lbnLast;
        protected Image imgPagerLast;
        protected DropDownList ddlPagerRecordsPerPage;
        #endregion

        /// <summary>
        /// Postbacks are redrawn by the event handlers instead.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowCustomPager();
            }
        }
        public void ShowCustomPager()
        {
            int j = 0;
            int i;
            bool pageSizeInAdded = false;
            //ddlPagerRecordsPerPage
            ddlPagerRecordsPerPage.Items.Clear();
            // Offers 5 to 50 in fives, then 100 and 500, inserting the current size in order when
            // it is not among them; a size of 12 goes just before 15, while a size above 500 is
            // never added and so not selected.
            for (i = 5; i <= 50; i += 5)
            {
                if (PagerRecordsPerPage < i && pageSizeInAdded == false && ddlPagerRecordsPerPage.Items.FindByValue(PagerRecordsPerPage.ToString()) == null)
                {
                    ddlPagerRecordsPerPage.Items.Insert(j, new System.Web.UI.WebControls.ListItem(PagerRecordsPerPage.ToString(), PagerRecordsPerPage.ToString()));
                    j++;
                    pageSizeInAdded = true;
                }
                ddlPagerRecordsPerPage.Items.Insert(j, new System.Web.UI.WebControls.ListItem(i.ToString(), i.ToString()));
                j++;
            }
            for (i = 100; i <= 500; i += 400)
            {
                if (PagerRecordsPerPage < i && pageSizeInAdded == false && ddlPagerRecordsPerPage.Items.FindByValue(PagerRecordsPerPage.ToString()) == null)
                {
                    ddlPagerRecordsPerPage.Items.Insert(j, new System.Web.UI.WebControls.ListItem(PagerRecordsPerPage.ToString(), PagerRecordsPerPage.ToString()));
                    j++;
                    pageSizeInAdded = true;
                }
                ddlPagerRecordsPerPage.Items.Insert(j, new System.Web.UI.WebControls.ListItem(i.ToString(), i.ToString()));
                j++;
            }

            ddlPagerRecordsPerPage.SelectedIndex = ddlPagerRecordsPerPage.Items.IndexOf(ddlPagerRecordsPerPage.Items.FindByValue(PagerRecordsPerPage.ToString()));

            //ddlPagerPage
            j = 0;
            ddlPagerPage.Items.Clear();
            // With no records the page count is 0 and this list stays empty.
            for (i = 1; i <= PagerPageNo; i++)
            {
                ddlPagerPage.Items.Insert(j, new System.Web.UI.WebControls.ListItem(i.ToString(), i.ToString()));
                j++;
            }
            ddlPagerPage.SelectedIndex = ddlPagerPage.Items.IndexOf(ddlPagerPage.Items.FindByValue(PagerUserPageNo.ToString()));

            //If page 1
            //First and Previous links
            if (PagerUserPageNo == 1)
            {
                lbnFirst.Enabled = false;
                imgPagerFirst.ImageUrl = "../EasyXLSImage/firstD.gif";

                lbnPrevious.Enabled = false;
                imgPagerPrevious.ImageUrl = "../EasyXLSImage/previousD.gif";
            }
            else
            {
                lbnFirst.Enabled = true;
                imgPagerFirst.ImageUrl = "../EasyXLSImage/first.gif";

                lbnPrevious.Enabled = true;
                imgPagerPrevious.ImageUrl = "../EasyXLSImage/previous.gif";
            }
            // Also true for a page count of 0.
            if (PagerUserPageNo >= PagerPageNo)
            {
                lbnNext.Enabled = false;
                imgPagerNext.ImageUrl = "../EasyXLSImage/nextD.gif";

                lbnLast.Enabled = false;
                imgPagerLast.ImageUrl = "../EasyXLSImage/lastD.gif";
            }
            else
            {
                lbnNext.Enabled = true;
                imgPagerNext.ImageUrl = "../EasyXLSImage/next.gif";

                lbnLast.Enabled = true;
                imgPagerLast.ImageUrl = "../EasyXLSImage/last.gif";
            }

            //Show which of the records are
            int firstDisplay = (PagerUserPageNo - 1) * PagerRecordsPerPage + 1;
            // Example: 123 records at 50 per page show 51 to 100 on page 2 and 101 to 123 on page
            // 3.
            int lastDisplay = 0;
            if (PagerUserPageNo >= PagerPageNo)
                lastDisplay = PagerTotalNoRecords;
            else
                lastDisplay = PagerUserPageNo * PagerRecordsPerPage;


            lblFirstDisplay.Text = firstDisplay.ToString();
            lblLastDisplay.Text = lastDisplay.ToString();
            lblTotalNoRecords.Text = PagerTotalNoRecords.ToString();
            lblPageNo.Text = PagerPageNo.ToString();
        }
        /// <summary>
        /// Takes a zero-based page index; the page count is the total divided by the size, rounded
        /// up, so 123 records at 50 per page give 3 pages.
        /// </summary>
        public void PublicPagerElements(GridView grvXLS, int PublicTotalNoRecords, int PublicUserPage, int PublicRecordsPerPage)
        {
            PagerRecordsPerPage = PublicRecordsPerPage; //So many records in each page
            int i = PublicTotalNoRecords / PagerRecordsPerPage; //So many pages
            if (PublicTotalNoRecords % PagerRecordsPerPage > 0)
            {
                i++;
            }
            PagerPageNo = i;
            PagerTotalNoRecords = PublicTotalNoRecords;
            PagerUserPageNo = PublicUserPage + 1;

            ShowCustomPager();
        }
        protected void ddlPagerRecordsPerPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reloads at the new size, then recomputes the page count from PagerTotalNoRecords and
            // returns the bar to page 1.
            int pagerRecordsPerPage = 100000;//default max pager
            Int32.TryParse(ddlPagerRecordsPerPage.SelectedItem.Value, out pagerRecordsPerPage);
            PagerRecordsPerPage = pagerRecordsPerPage;

            // Looked up by name on the page's runtime type on each event; a page without a public
            // instance ReloadTheGridView gets no reload, but the bar is still redrawn.
            MethodInfo reloadTheGridView = this.Page.GetType().GetMethod("ReloadTheGridView", BindingFlags.Instance | BindingFlags.Public);
            if (reloadTheGridView != null)
                reloadTheGridView.Invoke(this.Page, new object[2] { PagerRecordsPerPage, PagerUserPageNo - 1 });

            int i = PagerTotalNoRecords / PagerRecordsPerPage; //So many pages
            if (PagerTotalNoRecords % PagerRecordsPerPage > 0)
            {
                i++;
            }

            PagerPageNo = i;
            PagerUserPageNo = 1;

            if (PagerPageNo < PagerUserPageNo)
                PagerUserPageNo = 1;

            ShowCustomPager();
        }
        protected void ddlPagerPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The host receives the chosen page as a zero-based index, with the size read from the
            // size list.
            int pagerUserPageNo = 0;
            Int32.TryParse(ddlPagerPage.SelectedItem.Value, out pagerUserPageNo);
            PagerRecordsPerPage = int.Parse(ddlPagerRecordsPerPage.SelectedItem.Value);

            MethodInfo reloadTheGridView = this.Page.GetType().GetMethod("ReloadTheGridView", BindingFlags.Instance | BindingFlags.Public);
            if (reloadTheGridView != null)
                reloadTheGridView.Invoke(this.Page, new object[2] { PagerRecordsPerPage, pagerUserPageNo - 1 });

            PagerUserPageNo = int.Parse(ddlPagerPage.SelectedItem.Value);

            ShowCustomPager();
        }
        protected void lbnFirst_Click(object sender, EventArgs e)
        {
            PagerUserPageNo = 1;
            PagerRecordsPerPage = int.Parse(ddlPagerRecordsPerPage.SelectedItem.Value);

            MethodInfo reloadTheGridView = this.Page.GetType().GetMethod("ReloadTheGridView", BindingFlags.Instance | BindingFlags.Public);
            if (reloadTheGridView != null)
                reloadTheGridView.Invoke(this.Page, new object[2] { PagerRecordsPerPage, PagerUserPageNo - 1 });

            ShowCustomPager();
        }
        protected void lbnPrevious_Click(object sender, EventArgs e)
        {
            // The page list holds the current page after each redraw, so one less than it is the
            // previous page.
            PagerUserPageNo = int.Parse(ddlPagerPage.SelectedItem.Value); //Display the page
            PagerUserPageNo = PagerUserPageNo - 1;

            PagerRecordsPerPage = int.Parse(ddlPagerRecordsPerPage.SelectedItem.Value);

            MethodInfo reloadTheGridView = this.Page.GetType().GetMethod("ReloadTheGridView", BindingFlags.Instance | BindingFlags.Public);
            if (reloadTheGridView != null)
                reloadTheGridView.Invoke(this.Page, new object[2] { PagerRecordsPerPage, PagerUserPageNo - 1 });

            ShowCustomPager();

        }
        protected void lbnNext_Click(object sender, EventArgs e)
        {
            // One more than the selected page.
            PagerUserPageNo = int.Parse(ddlPagerPage.SelectedItem.Value); //Display the page
            PagerUserPageNo = PagerUserPageNo + 1;

            PagerRecordsPerPage = int.Parse(ddlPagerRecordsPerPage.SelectedItem.Value);

            MethodInfo reloadTheGridView = this.Page.GetType().GetMethod("ReloadTheGridView", BindingFlags.Instance | BindingFlags.Public);
            if (reloadTheGridView != null)
                reloadTheGridView.Invoke(this.Page, new object[2] { PagerRecordsPerPage, PagerUserPageNo - 1 });


            ShowCustomPager();

        }
        protected void lbnLast_Click(object sender, EventArgs e)
        {
            // The page list's length gives the page count, since PagerPageNo is only a field.
            PagerPageNo = ddlPagerPage.Items.Count;

            PagerUserPageNo = PagerPageNo;

            PagerRecordsPerPage = int.Parse(ddlPagerRecordsPerPage.SelectedItem.Value);

            MethodInfo reloadTheGridView = this.Page.GetType().GetMethod("ReloadTheGridView", BindingFlags.Instance | BindingFlags.Public);
            if (reloadTheGridView != null)
                reloadTheGridView.Invoke(this.Page, new object[2] { PagerRecordsPerPage, PagerUserPageNo - 1 });

            ShowCustomPager();
        }
    }
}
