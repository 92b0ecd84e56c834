/*
 * Tests the WELLEVIO code: the PiDummy mock helpers, PIAFSDK reading an AF model from a JSON file,
 * and WebSocketServer command replies. Connect writes the JSON to a temp file, points AF_DATA_FILE
 * at it and calls PIAFSDK.Init, which sets the static PIAFSDK.database. Tests that read that
 * static therefore call Connect first. Parallel runs are turned off for the whole assembly, so
 * tests do not race on that static, the environment variables or the swapped Console.Out.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using OSIsoft.AF.Asset;
using WELLEVIO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WellevioTests
{
    /// <summary>
    /// The data includes a decoy system "Other" that also has a Database1, plus a "Spare" database
    /// ahead of the target. Init must still land on OSI's Database1, which holds one Site element
    /// with a Well7 child.
    /// </summary>
    const string Content = @"[{ 'Name': 'Other', 'Databases': [{ 'Name': 'Database1' }] },
      { 'Name': 'OSI', 'Databases': [{ 'Name': 'Spare' }, { 'Name': 'Database1',
        'Elements': [{ 'Name': 'Site', 'Attributes': [{ 'Name': 'Depth', 'Value': 7 }],
                       'Elements': [{ 'Name': 'Well7' }] }],
        'EnumerationSets': [{ 'Name': 'Mode', 'Values': [{ 'Name': 'Auto', 'Value': 3 }] }],
        'ElementCategories': [{ 'Name': 'Wells' }], 'AttributeCategories': [{ 'Name': 'Gauges' }] }],
      'UOMDatabase': { 'UOMClasses': [{ 'Name': 'Energy', 'UOMs': [{ 'Name': 'calorie', 'Abbreviation': 'cal' }] }] } }]";

    static void Connect(string content)
    {
        string file = Path.GetTempFileName();
        // Single quotes keep the verbatim string readable, and every one of them becomes a double
        // quote to produce valid JSON.
        File.WriteAllText(file, content.Replace('\'', '"'));
        Environment.SetEnvironmentVariable("AF_DATA_FILE", file);
        PIAFSDK.Init();
    }

    [Fact]
    public void MockSearchFindsAssetsAndTagsAndConvertsThemToJson()
    {
        var assets = PiDummy.GenerateMockAssets();
        Assert.Single(PiDummy.SearchAssetsByName(assets, "Asset1"));
        // Lowercase "asset" finds nothing while "Asset1" finds exactly one asset.
        Assert.Empty(PiDummy.SearchAssetsByName(assets, "asset"));
        Assert.Equal(2, PiDummy.SearchTagsByName(assets, "Temp").Count);
        // ConvertAssetsToJson is a private static method, so it is reached by reflection and
        // invoked with a null target.
        var convert = typeof(PIAFSDK).Assembly.GetType("WELLEVIO.Program")
            .GetMethod("ConvertAssetsToJson", BindingFlags.NonPublic | BindingFlags.Static);
        var json = JArray.Parse((string)convert.Invoke(null, new object[] { assets }));
        Assert.Equal("Obs1", (string)json[0]["Tags"][1]["Observations"][0]["Code"]);
    }

    [Fact]
    public void DummyServersAreListedAndTheFirstIsSelected()
    {
        var output = new StringWriter();
        var console = Console.Out;
        // Console.Out is swapped to capture the listing and put back before any assertion runs.
        Console.SetOut(output);
        PiDummy.DisplayServers(PiDummy.GenerateDummyServers());
        PiDummy.DisplayDatabases(PiDummy.GenerateDummyDatabases());
        Console.SetOut(console);
        // Carriage returns are stripped so the expected text holds under either line-ending style.
        Assert.Equal("- Server1\n- Server2\n- Server3\n- Database1\n- Database2\n- Database3\n", output.ToString().Replace("\r", ""));
        Assert.Equal("Server1", PiDummy.SelectServer(PiDummy.GenerateDummyServers()).Name);
        Assert.Equal("Database1", PiDummy.SelectDatabase(PiDummy.GenerateDummyDatabases()).Name);
        // Empty lists select null instead of throwing.
        Assert.Null(PiDummy.SelectServer(new()));
        Assert.Null(PiDummy.SelectDatabase(new()));
    }

    [Fact]
    public void InitConnectsToTheNamedDatabaseOrFails()
    {
        Connect(Content);
        Assert.Equal("Database1", PIAFSDK.database.Name);
        Assert.Equal("OSI", PIAFSDK.database.PISystem.Name);
        Assert.Equal("Site", PIAFSDK.database.Elements[0].Name);
        // A system with no databases makes Init throw NullReferenceException carrying the message
        // "Database is null".
        var e = Assert.Throws<NullReferenceException>(() => Connect("[{ 'Name': 'Empty' }]"));
        Assert.Equal("Database is null", e.Message);
    }

    [Fact]
    public void FeederStructureIsBuiltOnceAndNeedsItsTemplate()
    {
        Connect(Content);
        var db = PIAFSDK.database;
        // Before the template exists, CreateFeederElements adds no feeder and leaves the database
        // unchanged.
        PIAFSDK.CreateFeedersRootElement(db);
        PIAFSDK.CreateFeederElements(db);
        Assert.Empty(db.Elements["Feeders"].Elements);
        Assert.False(db.IsDirty);
        // Running the three steps twice checks they add nothing on the second run. The result is
        // two root elements (Site and Feeders), one template and one feeder.
        for (int run = 0; run < 2; run++)
        {
            PIAFSDK.CreateFeedersRootElement(db);
            PIAFSDK.CreateElementTemplate(db);
            PIAFSDK.CreateFeederElements(db);
        }
        Assert.Equal(2, db.Elements.Count);
        Assert.Single(db.ElementTemplates);
        AFElement feeder = db.Elements["Feeders"].Elements.Single();
        Assert.Equal("Feeder001", feeder.Name);
        Assert.Equal("London", feeder.Attributes["City"].GetValue().Value);
        Assert.Null(feeder.Attributes["Power"].GetValue().Value);
        // IsDirty false means the created objects were checked in rather than left pending.
        Assert.False(db.IsDirty);
    }

    [Fact]
    public void ElementsAreListedFoundAndPopulated()
    {
        Connect(Content);
        var roots = JArray.Parse(PIAFSDK.GetRootElements());
        var well = roots[0]["Elements"][0];
        Assert.Equal("Well7", (string)well["Name"]);
        // Parents lists ancestor names, so Well7 under Site yields "Site".
        Assert.Equal("Site", (string)well["Parents"][0]);
        Assert.Equal("Depth", (string)roots[0]["Attributes"][0]["Name"]);
        var hierarchy = JArray.Parse(PIAFSDK.GetElementsHierarchy());
        Assert.Equal((string)well["ID"], (string)hierarchy[0]["Elements"][0]["ID"]);
        Assert.Equal("Well7", (string)JArray.Parse(PIAFSDK.GetElementById((string)well["ID"]))[0]["Name"]);
        // An unknown id returns a JSON object with an error field instead of an array.
        Assert.Equal("object not found", (string)JObject.Parse(PIAFSDK.GetElementById(Guid.NewGuid().ToString()))["error"]);
        // A fresh rootInfo is assigned so the assertions see only what PopulateElementInfo adds
        // for Site.
        PIAFSDK.rootInfo = new AFElementInfo();
        PIAFSDK.PopulateElementInfo(PIAFSDK.database.Elements["Site"], PIAFSDK.rootInfo);
        Assert.Equal("7", PIAFSDK.rootInfo.Attributes[0].Value.ToString());
        Assert.Equal("Well7", PIAFSDK.rootInfo.Children.Single().Name);
    }

    [Fact]
    public void TemplatesAreListedAndAnUnknownNameGivesNothing()
    {
        Connect(Content);
        PIAFSDK.CreateElementTemplate(PIAFSDK.database);
        var templates = JArray.Parse(PIAFSDK.GetElementTemplates());
        Assert.Equal("FeederTemplate", (string)templates.Single()["Name"]);
        Assert.Equal("City", (string)templates[0]["AttributeTemplates"][0]["Name"]);
        var attributes = JArray.Parse(PIAFSDK.GetAttributeTemplates("FeederTemplate"));
        Assert.Equal(new[] { "City", "Power" }, attributes.Select(a => (string)a["Name"]));
        // An unknown template name returns an empty string, not an empty JSON array.
        Assert.Equal("", PIAFSDK.GetAttributeTemplates("NoSuchTemplate"));
    }

    [Fact]
    public void ReferenceDataComesFromTheDatabase()
    {
        Connect(Content);
        Assert.Equal("cal", (string)JArray.Parse(PIAFSDK.GetEnergyUOMs())[0]["Abbreviation"]);
        var set = JArray.Parse(PIAFSDK.GetEnumerationSets()).Single();
        Assert.Equal("Mode", (string)set["Name"]);
        Assert.Equal(3, (int)set["Values"][0]["Value"]);
        Assert.Equal("Wells", (string)JArray.Parse(PIAFSDK.GetElementCategories()).Single()["Name"]);
        Assert.Equal("Gauges", (string)JArray.Parse(PIAFSDK.GetAttributeCategories()).Single()["Name"]);
    }

    [Fact]
    public async System.Threading.Tasks.Task WebSocketClientsGetEachCommandsJson()
    {
        // Binding to port 0 makes the OS pick a free port. The listener is stopped to release that
        // port for the server.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Connect(Content);
        Environment.SetEnvironmentVariable("WELLEVIO_PREFIX", "http://localhost:" + port + "/");
        await new WebSocketServer().SetupWSServer();
        using var client = new ClientWebSocket();
        await client.ConnectAsync(new Uri("ws://localhost:" + port + "/"), CancellationToken.None);
        // Ask sends one text frame and reads one receive of at most 65536 bytes, so each reply
        // must arrive in a single frame within that size.
        async System.Threading.Tasks.Task<string> Ask(string command)
        {
            await client.SendAsync(Encoding.UTF8.GetBytes(command), WebSocketMessageType.Text, true, CancellationToken.None);
            var buffer = new byte[65536];
            var received = await client.ReceiveAsync(buffer, CancellationToken.None);
            return Encoding.UTF8.GetString(buffer, 0, received.Count);
        }
        Assert.Equal("Site", (string)JArray.Parse(await Ask("GetElementsHierarchy"))[0]["Name"]);
        // Commands that take an argument pass it after a space, here the element name Site.
        Assert.Equal("Well7", (string)JObject.Parse(await Ask("PopulateElementInfo Site"))["Children"][0]["Name"]);
        // Unrecognised commands come back as a JSON error naming the command.
        Assert.Equal("unknown command: Nope", (string)JObject.Parse(await Ask("Nope"))["error"]);
        Assert.NotNull((string)JObject.Parse(await Ask("GetTags"))["error"]);
        Assert.Equal("cal", (string)JArray.Parse(await Ask("GetEnergyUOMs"))[0]["Abbreviation"]);
    }
}
