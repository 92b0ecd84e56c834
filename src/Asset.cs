/*
 * Holds one asset's identifying text fields and its tags; the constructor starts Tags as an empty
 * list, so a new Asset never has null Tags.
 */
using System.Collections.Generic;

public class Asset
{
    public string Name { get; set; }
    public string ECN { get; set; }
    public string Model { get; set; }
    public string Location { get; set; }
    public string ParentAsset { get; set; }
    public List<Tag> Tags { get; set; }

    public Asset()
    {
        Tags = new List<Tag>();
    }
}
