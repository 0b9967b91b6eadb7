using System.Collections.Generic;

/// <summary>
/// One declaration the server offers: 100-199 chow, 200 pong, 300 kong, 400 win.
/// </summary>
public class Declaration
{
    /// <summary>
    /// Follows starts as an empty list, so a chow with no follow-up has an empty list, not null.
    /// </summary>
    public Declaration()
    {
        Follows = new List<Declaration>();
    }

    public int Type { get; set; }

    /// <summary>
    /// The chows that must follow this one.
    /// </summary>
    public List<Declaration> Follows { get; set; }

    public PlayCards PlayCards { get; set; }
}
