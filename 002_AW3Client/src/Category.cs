/*
 * Holds one category record: an integer ID, a name and a description. CategoryFormatter fills it
 * from CSV text and turns it back into CSV text.
 */
namespace AW3Client
{
    public class Category
    {
        int categoryId;
        string categoryName;
        string description;

        public int CategoryID
        {
            get { return categoryId; }
            set { categoryId = value; }
        }

        public string CategoryName
        {
            get { return categoryName; }
            set { categoryName = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    }
}
