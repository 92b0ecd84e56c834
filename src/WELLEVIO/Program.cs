using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace WELLEVIO
{
    class Program
    {
        async static Task Main(string[] args)
        {
            // Every search and the JSON below work on this in-memory mock list, not on the asset
            // server.
            List<Asset> mockAssets = PiDummy.GenerateMockAssets();

            // Get tag specific data for Asset1 by name
            string searchKeyword = "Asset1";
            List<Asset> foundAssets = PiDummy.SearchAssetsByName(mockAssets, searchKeyword);

            // Find tags that contain "Temp" in their name
            searchKeyword = "Temp";
            List<Tag> foundTags = PiDummy.SearchTagsByName(mockAssets, searchKeyword);

            // The server is created before the JSON conversion but only started by SetupWSServer
            // below.
            var webSocket = new WebSocketServer();
            // Convert assets to JSON
            string assetsJson = ConvertAssetsToJson(mockAssets);

            // Main stays alive until a line is read from the console, so the process does not exit
            // while the server runs.
            await webSocket.SetupWSServer();

            // Wait for user input to exit
            Console.ReadLine();
        }

        static string ConvertAssetsToJson(List<Asset> assets)
        {
            return JsonConvert.SerializeObject(assets, Formatting.Indented);
        }
    }
}
