namespace DataLayerEF.Entities
{
    /// <summary>
    /// A row of the Northwind Categories table; Picture holds the image's bytes.
    /// </summary>
    public class Category
    {
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string Description { get; set; }
        public byte[] Picture { get; set; }
    }
}
