/*
 * Pairs a tag name with its observations, starting from an empty list.
 */
using System.Collections.Generic;

public class Tag
{
    public string Name { get; set; }
    public List<Observation> Observations { get; set; }

    public Tag()
    {
        Observations = new List<Observation>();
    }
}
