/// <summary>
/// Holds one store product's name, description, price text and ID; GooglePlayInterface builds these
/// from SKU details.
/// </summary>
public class StoreProduct
{
    public StoreProduct(string productName, string productDesc, string productCost, string productID)
    {
        Name = productName;
        Desc = productDesc;
        Cost = productCost;
        ID = productID;
    }
    public string Name { get; set; }
    public string Desc { get; set; }
    public string Cost { get; set; }
    public string ID { get; set; }
}
