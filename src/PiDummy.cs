/*
 * Builds fixed in-memory sample servers, databases and assets, and offers helpers to print, pick
 * and search them. A generated list can go to a Display method for console output and to a Select
 * method, which takes its first entry. The search helpers filter the asset list by substring.
 * Nothing is shared between calls, since each Generate method builds a fresh list.
 */
using System;
using System.Collections.Generic;
using PI;

public class PiDummy
{
    /// <summary>
    /// Each call returns a new list of three servers, so changing one result leaves the others
    /// untouched.
    /// </summary>
    public static List<PIServer> GenerateDummyServers()
    {
        List<PIServer> servers = new List<PIServer>
        {
            new PIServer("Server1"),
            new PIServer("Server2"),
            new PIServer("Server3")
        };

        return servers;
    }

    public static List<PIDatabase> GenerateDummyDatabases()
    {
        List<PIDatabase> databases = new List<PIDatabase>
        {
            new PIDatabase("Database1"),
            new PIDatabase("Database2"),
            new PIDatabase("Database3")
        };

        return databases;
    }

    /// <summary>
    /// Prints one line per server, a dash and then its name; an empty list prints nothing.
    /// </summary>
    public static void DisplayServers(List<PIServer> servers)
    {
        foreach (var server in servers)
        {
            Console.WriteLine("- " + server.Name);
        }
    }

    public static void DisplayDatabases(List<PIDatabase> databases)
    {
        foreach (var database in databases)
        {
            Console.WriteLine("- " + database.Name);
        }
    }

    /// <summary>
    /// Returns the first server, or null when the list is empty, so callers must check for null
    /// before reading Name.
    /// </summary>
    public static PIServer SelectServer(List<PIServer> servers)
    {
        if (servers.Count > 0)
        {
            return servers[0];
        }

        return null;
    }

    /// <summary>
    /// Follows the same rule as SelectServer: the first entry, or null for an empty list.
    /// </summary>
    public static PIDatabase SelectDatabase(List<PIDatabase> databases)
    {
        if (databases.Count > 0)
        {
            return databases[0];
        }

        return null;
    }

    /// <summary>
    /// Builds one asset holding two tags, each with two observations; both tags carry the same
    /// Name, so a tag search that matches one also returns the other.
    /// </summary>
    public static List<Asset> GenerateMockAssets()
    {
        List<Asset> assets = new List<Asset>
        {
            new Asset
            {
                Name = "Asset1",
                ECN = "1",
                Model = "Model1",
                Location = "Location1",
                ParentAsset = "",
                Tags = new List<Tag>
                {
                    new Tag
                    {
                        Name = "Temparature1",
                        Observations = new List<Observation>
                        {
                            new Observation
                            {
                                Code = "Obs1",
                                FormType = "Type1",
                                FunctionalCategory = "A",
                                Description = "observation description"
                            },
                            new Observation
                            {
                                Code = "Obs1",
                                FormType = "Type1",
                                FunctionalCategory = "A",
                                Description = "observation description"
                            }
                        }
                    },
                    new Tag
                    {
                        Name = "Temparature1",
                        Observations = new List<Observation>
                        {
                            new Observation
                            {
                                Code = "Obs1",
                                FormType = "Type1",
                                FunctionalCategory = "A",
                                Description = "observation description"
                            },
                            new Observation
                            {
                                Code = "Obs1",
                                FormType = "Type1",
                                FunctionalCategory = "A",
                                Description = "observation description"
                            }
                        }
                    }
                }
            }
        };

        return assets;
    }

    /// <summary>
    /// string.Contains is case-sensitive and ordinal, so "asset" does not find "Asset1"; every
    /// asset needs a non-null Name, and keyword must not be null.
    /// </summary>
    public static List<Asset> SearchAssetsByName(List<Asset> assets, string keyword)
    {
        return assets.FindAll(asset => asset.Name.Contains(keyword));
    }

    /// <summary>
    /// Collects matching tags from all assets into one list in asset order; with the mock data,
    /// keyword "Temp" yields both tags of Asset1.
    /// </summary>
    public static List<Tag> SearchTagsByName(List<Asset> assets, string keyword)
    {
        List<Tag> tags = new List<Tag>();

        foreach (var asset in assets)
        {
            tags.AddRange(asset.Tags.FindAll(tag => tag.Name.Contains(keyword)));
        }

        return tags;
    }
}
