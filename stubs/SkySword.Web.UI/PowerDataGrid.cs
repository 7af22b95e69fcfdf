// Stand-in for SkySword.Web.UI.PowerDataGrid, an outside control that no registry serves.
// It holds only what ZENLEDOR.Web.Help calls: a DataGrid that fills itself from QueryCommand
// over ConnectionString, and leaves paging to DataGrid's own DataBind.
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;

namespace SkySword.Web.UI
{
    public class PowerDataGrid : DataGrid
    {
        public string ConnectionString { get; set; }

        /// <summary>"SQL" for SqlClient, anything else for OLE DB.</summary>
        public string TypeOfConnection { get; set; }

        public string QueryCommand { get; set; }

        public override void DataBind()
        {
            DataSet ds = new DataSet();
            if (TypeOfConnection == "SQL")
                new SqlDataAdapter(QueryCommand, ConnectionString).Fill(ds);
            else
                new OleDbDataAdapter(QueryCommand, ConnectionString).Fill(ds);
            DataSource = ds;
            base.DataBind();
            // DataGrid on .NET refuses a page index at or past PageCount; Mono's only past it.
            if (AllowPaging && PageCount > 0 && CurrentPageIndex >= PageCount)
                throw new HttpException("Invalid CurrentPageIndex value. It must be >= 0 and < the PageCount.");
        }
    }
}
