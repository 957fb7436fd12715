/// <summary>
/// One item of the bookshelf: the product, where its store page is, its URL scheme, its texture type and its strap.
/// </summary>
public class BookshelfItemDesc
{
    public string product;
    public string storeUrl;
    public string urlScheme;
    public ElmeRo.TextureType type;
    public ElmeRo.Promo strap;

    /// <summary>
    /// The constructor stores each argument as given, with no checks, so null strings stay null.
    /// </summary>
    public BookshelfItemDesc(string product, string storeUrl, string urlScheme, ElmeRo.TextureType type, ElmeRo.Promo strap)
    {
        this.product = product;
        this.storeUrl = storeUrl;
        this.urlScheme = urlScheme;
        this.type = type;
        this.strap = strap;
    }
}
