<%@ Page Language="C#" AutoEventWireup="true" Inherits="EasyXLSDemoApp.EasyXLSGrid.EasyXLSGridDemo" %>
<%@ Register TagPrefix="uc" TagName="EasyXLSGridPager" Src="EasyXLSGridPager.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>EasyXLS Excel grid viewer</title>
    <style type="text/css">
        .tdComment { position: relative; }
        .tdComment .tooltip { display: none; position: absolute; z-index: 1; left: 100%; top: 0; background: #ffffe1; border: 1px solid #000; padding: 2px; white-space: normal; }
        .tdComment:hover .tooltip { display: block; }
        .table_DASH { border: none; border-collapse: collapse; }
        .table_td_DASH { border: none; }
    </style>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <input type="hidden" id="hidFileName" runat="server" />
        <input type="hidden" id="hidSheetName" runat="server" />
        <input type="hidden" id="hidLeftCorner" runat="server" />
        <input type="hidden" id="hidRightCorner" runat="server" />
        <input type="hidden" id="hidShowPopulated" runat="server" />
        <table>
            <tr>
                <td>Excel file (.xls, .xlsx):</td>
                <td><asp:FileUpload ID="txtBoxFileUrl" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblSheetNo" runat="server" Text="Sheet number:" AssociatedControlID="txtSheetNo" /></td>
                <td><asp:TextBox ID="txtSheetNo" runat="server" Text="1" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblLeft" runat="server" Text="Left corner:" AssociatedControlID="txtLeftCorner" /></td>
                <td><asp:TextBox ID="txtLeftCorner" runat="server" Text="A1" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblRight" runat="server" Text="Right corner:" AssociatedControlID="txtRightCorner" /></td>
                <td><asp:TextBox ID="txtRightCorner" runat="server" Text="H40" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblShowOnlyExisting" runat="server" Text="Show only populated:" AssociatedControlID="cbShowPopulated" /></td>
                <td><asp:CheckBox ID="cbShowPopulated" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblHideGridlines" runat="server" Text="Hide gridlines:" AssociatedControlID="cbHideGridlines" /></td>
                <td><asp:CheckBox ID="cbHideGridlines" runat="server" /></td>
            </tr>
            <tr>
                <td></td>
                <td><asp:LinkButton ID="lbnSaveURL" runat="server" Text="Load" OnClick="lbnSaveURL_Click" /></td>
            </tr>
        </table>
        <div id="divImgError" runat="server" visible="false">!</div>
        <div id="divError" runat="server" visible="false">
            <asp:Label ID="lblErrorURL" runat="server" ForeColor="Red" />
        </div>
        <div id="divImage" runat="server">
            <% if (hidFileName.Value != "" && grvEasyXLSGrid.Visible) { %>
            <a id="lnkPrint" target="_blank" href="EasyXLSGridDemo.aspx?Print=1&amp;FileName=<%= Server.UrlEncode(ServerRootPath) %>&amp;SheetNumber=<%= sheetNumber %>&amp;LeftCorner=<%= Server.UrlEncode(leftCornerReference) %>&amp;RightCorner=<%= Server.UrlEncode(rightCornerReference) %>&amp;ShowPopulated=<%= cbShowPopulated.Checked %>&amp;PageSize=<%= grvEasyXLSGrid.PageSize %>&amp;PageNo=<%= grvEasyXLSGrid.PageIndex %><%= cbHideGridlines.Checked ? "&amp;IsDashboard=True" : "" %>">Print</a>
            <% } %>
        </div>
        <div id="divScroll" runat="server" style="overflow: auto; width: 100%; height: 600px;">
            <asp:GridView ID="grvEasyXLSGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="50"
                PagerSettings-Visible="false" CellPadding="0" GridLines="Both" OnRowDataBound="grvEasyXLSGrid_RowDataBound" />
        </div>
        <div id="divPager" runat="server">
            <uc:EasyXLSGridPager ID="ucPager" runat="server" />
        </div>
    </form>
</body>
</html>
