<%@ Control Language="C#" AutoEventWireup="true" Inherits="EasyXLSDemoApp.EasyXLSGrid.EasyXLSGridPager" %>
<table id="tblPager" runat="server">
    <tr>
        <td>
            <asp:Label ID="lblFirstDisplay" runat="server" /> - <asp:Label ID="lblLastDisplay" runat="server" />
            of <asp:Label ID="lblTotalNoRecords" runat="server" />
        </td>
        <td>
            Rows per page:
            <asp:DropDownList ID="ddlPagerRecordsPerPage" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlPagerRecordsPerPage_SelectedIndexChanged" />
        </td>
        <td>
            Page <asp:DropDownList ID="ddlPagerPage" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlPagerPage_SelectedIndexChanged" />
            of <asp:Label ID="lblPageNo" runat="server" />
        </td>
        <td>
            <asp:LinkButton ID="lbnFirst" runat="server" OnClick="lbnFirst_Click" ToolTip="First"><asp:Image ID="imgPagerFirst" runat="server" AlternateText="First" /></asp:LinkButton>
            <asp:LinkButton ID="lbnPrevious" runat="server" OnClick="lbnPrevious_Click" ToolTip="Previous"><asp:Image ID="imgPagerPrevious" runat="server" AlternateText="Previous" /></asp:LinkButton>
            <asp:LinkButton ID="lbnNext" runat="server" OnClick="lbnNext_Click" ToolTip="Next"><asp:Image ID="imgPagerNext" runat="server" AlternateText="Next" /></asp:LinkButton>
            <asp:LinkButton ID="lbnLast" runat="server" OnClick="lbnLast_Click" ToolTip="Last"><asp:Image ID="imgPagerLast" runat="server" AlternateText="Last" /></asp:LinkButton>
        </td>
    </tr>
</table>
