namespace Automation.DataTable
{
    /// <summary>
    /// A row of a data table; ID is the key the table is indexed by.
    /// </summary>
    public interface IDataTableRow
    {
        string ID { get; }
    }
}
