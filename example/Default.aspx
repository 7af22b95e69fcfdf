<%@ Page Language="C#" %>
<%@ Register TagPrefix="zl" Namespace="ZENLEDOR.Web.Help" Assembly="ZENLEDOR.Web.Help" %>
<%@ Register TagPrefix="sky" Namespace="SkySword.Web.UI" Assembly="SkySword.Web.UI" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="ZENLEDOR.Web.Help" %>
<script runat="server">
	string Conn
	{
		get { return System.Web.Configuration.WebConfigurationManager.ConnectionStrings["site"].ConnectionString; }
	}

	const string BookSql = "select [id], [title], [kind], [price], [instock], [added] from [book] where 1=1";

	protected void Page_Load(object sender, EventArgs e)
	{
		string id = Request.QueryString["id"];
		if (!DataFormat.CheckSafeRequest(id))
		{
			DataFormat.GotoSafePage(this);
			return;
		}
		if (IsPostBack)
			return;
		DataSet kinds = DBOperator.GetDBOperator(Conn).ExeSqlForDataSet("select [name] from [kind]", "kind");
		UIDataShow.DropDownListBandData(sKind, true, kinds);
		UIDataShow.DropDownListBandData(eKind, true, kinds);
		int bookId;
		if (int.TryParse(id, out bookId))
			OpenBook(bookId);
	}

	protected void Search_Click(object sender, EventArgs e)
	{
		Message.Text = UIDataCheck.CheckDataOnControl(SearchPanel);
		if (Message.Text != "")
			return;
		ViewState["query"] = BookSql + UIQuery.GetSearchClause(SearchPanel) + " order by [id]";
		UIDataShow.BindDataGridWithZeroPage(Conn, (string)ViewState["query"], Grid);
	}

	protected void Grid_PageIndexChanged(object sender, DataGridPageChangedEventArgs e)
	{
		Grid.CurrentPageIndex = e.NewPageIndex;
		UIDataShow.BindDataGridWithCurrentPage(Conn, (string)ViewState["query"], Grid);
	}

	protected void Grid_SelectedIndexChanged(object sender, EventArgs e)
	{
		OpenBook((int)Grid.DataKeys[Grid.SelectedIndex]);
	}

	void OpenBook(int argId)
	{
		ViewState["book"] = argId;
		DataSet ds = DBOperator.GetDBOperator(Conn).ExeSqlForDataSet(BookSql + " and [id] = " + argId, "book");
		UIDataShow.LoadControlValueFromDataSet(EditPanel, ds, false, true);
		EditPanel.Visible = UIDataCheck.bHaveData(ds);
	}

	protected void Save_Click(object sender, EventArgs e)
	{
		Message.Text = UIDataCheck.CheckDataOnControl(EditPanel);
		if (Message.Text != "")
			return;
		string sql = BookSql + " and [id] = " + (int)ViewState["book"];
		DBOperator op = DBOperator.GetDBOperator(Conn);
		DataSet ds = op.ExeSqlForDataSet(sql, "book");
		UIDataSave.SaveControlValueToDataSet(EditPanel, ds, false);
		op.Update(sql, "book", ds);
		Message.Text = "已保存。";
	}
</script>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>图书</title>
</head>
<body>
	<form id="form1" runat="server">
		<asp:Panel ID="SearchPanel" runat="server">
			书名 <zl:DBTextBox ID="sTitle" runat="server" DataFieldName="title" ChineseFieldName="书名" DataFieldSize="50" QueryCondition="Like" />
			类别 <zl:DBDropDownList ID="sKind" runat="server" DataFieldName="kind" ChineseFieldName="类别" DDListType="Text" />
			最低价格 <zl:DBTextBox ID="sPrice" runat="server" DataFieldName="price" ChineseFieldName="最低价格" DataFieldType="DoubleType" QueryCondition="GreaterThanOrEqual" />
			<zl:DBCheckBox ID="sInStock" runat="server" DataFieldName="instock" QueryValue="XZ_1_BXZ_01" Text="只看有货" />
			<asp:Button ID="Search" runat="server" Text="查询" OnClick="Search_Click" />
		</asp:Panel>
		<p><asp:Label ID="Message" runat="server" ForeColor="Red" /></p>
		<sky:PowerDataGrid ID="Grid" runat="server" AllowPaging="true" PageSize="5" DataKeyField="id"
			OnPageIndexChanged="Grid_PageIndexChanged" OnSelectedIndexChanged="Grid_SelectedIndexChanged">
			<PagerStyle Mode="NumericPages" />
			<Columns>
				<asp:ButtonColumn CommandName="Select" Text="打开" />
			</Columns>
		</sky:PowerDataGrid>
		<asp:Panel ID="EditPanel" runat="server" Visible="false">
			<h3>编辑</h3>
			书名 <zl:DBTextBox ID="eTitle" runat="server" DataFieldName="title" ChineseFieldName="书名" DataFieldSize="50" CanBeNull="true" /><br />
			类别 <zl:DBDropDownList ID="eKind" runat="server" DataFieldName="kind" ChineseFieldName="类别" DDListType="Text" CanBeNull="true" /><br />
			价格 <zl:DBTextBox ID="ePrice" runat="server" DataFieldName="price" ChineseFieldName="价格" DataFieldType="DoubleType" /><br />
			入库日期 <zl:DBTextBox ID="eAdded" runat="server" DataFieldName="added" ChineseFieldName="入库日期" DataFieldType="DateType" DataFieldSize="10" /><br />
			<zl:DBCheckBox ID="eInStock" runat="server" DataFieldName="instock" DataFieldType="BooleanType" Text="有货" /><br />
			<asp:Button ID="Save" runat="server" Text="保存" OnClick="Save_Click" />
		</asp:Panel>
	</form>
</body>
</html>
