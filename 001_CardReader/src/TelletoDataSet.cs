namespace CardReader.TelletoDataSetTableAdapters
{
    /// <summary>
    /// Table adapter of TelletoDataSet.DataTable1, as OriginDataSGR's designer creates it; the report
    /// itself is filled by OriginDataSGR's own query.
    /// </summary>
    public partial class DataTable1TableAdapter : System.ComponentModel.Component
    {
        public bool ClearBeforeFill { get; set; }
    }
}
