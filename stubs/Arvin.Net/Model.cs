// Stand-in for Arvin.Net's data types (Radin scale PLUs and receipts): plain data holders.
namespace Arvin.Model
{
    public class netPLU
    {
        public string name;
        public int price;
        public byte attrib;
        public string barcode;
        public bool change_price;
        public int prod_id;
        public int plu_index;
        public byte unit;
        public int memory;
    }

    public class netReceiptHeader
    {
    }

    public class netReceiptDetail
    {
        public int Product_id;
        public decimal Weight_quantity;
    }
}
