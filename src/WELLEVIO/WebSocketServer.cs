using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WELLEVIO
{
    /// <summary>
    /// Serves PIAFSDK over WebSocket: each text message is a command (a PIAFSDK call's name, then its one
    /// argument after a space), and the reply is that call's JSON. The listen prefix is the setting
    /// WELLEVIO_PREFIX, by default http://localhost:8181/.
    /// </summary>
    public class WebSocketServer
    {
        private HttpListener listener;

        /// <summary>
        /// Connects to the asset server, starts listening and returns; clients are accepted in the
        /// background.
        /// </summary>
        public Task SetupWSServer()
        {
            PIAFSDK.Init();
            string prefix = Environment.GetEnvironmentVariable("WELLEVIO_PREFIX") ?? "http://localhost:8181/";
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("WebSocket server listening on " + prefix);
            _ = AcceptClients();
            return Task.CompletedTask;
        }

        private async Task AcceptClients()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                if (!context.Request.IsWebSocketRequest)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                    context.Response.Close();
                    continue;
                }
                WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                _ = Serve(socket);
            }
        }

        private static async Task Serve(WebSocket socket)
        {
            byte[] buffer = new byte[4096];
            while (socket.State == WebSocketState.Open)
            {
                MemoryStream message = new MemoryStream();
                WebSocketReceiveResult received;
                do
                {
                    received = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        return;
                    }
                    message.Write(buffer, 0, received.Count);
                } while (!received.EndOfMessage);
                string reply = Execute(Encoding.UTF8.GetString(message.ToArray()));
                await socket.SendAsync(Encoding.UTF8.GetBytes(reply), WebSocketMessageType.Text, true, CancellationToken.None);
            }
        }

        /// <summary>Runs one command; an unknown command, or a call that throws, gets an error reply.</summary>
        public static string Execute(string command)
        {
            string[] parts = command.Trim().Split(' ', 2);
            string argument = parts.Length > 1 ? parts[1] : null;
            try
            {
                switch (parts[0])
                {
                    case "GetRootElements": return PIAFSDK.GetRootElements();
                    case "GetElementsHierarchy": return PIAFSDK.GetElementsHierarchy();
                    case "GetElementById": return PIAFSDK.GetElementById(argument);
                    case "GetElementTemplates": return PIAFSDK.GetElementTemplates();
                    case "GetAttributeTemplates": return PIAFSDK.GetAttributeTemplates(argument);
                    case "GetEnergyUOMs": return PIAFSDK.GetEnergyUOMs();
                    case "GetEnumerationSets": return PIAFSDK.GetEnumerationSets();
                    case "GetElementCategories": return PIAFSDK.GetElementCategories();
                    case "GetAttributeCategories": return PIAFSDK.GetAttributeCategories();
                    case "GetTags": return PIAFSDK.GetTags();
                    case "CreateFeedersRootElement": PIAFSDK.CreateFeedersRootElement(PIAFSDK.database); break;
                    case "CreateElementTemplate": PIAFSDK.CreateElementTemplate(PIAFSDK.database); break;
                    case "CreateFeederElements": PIAFSDK.CreateFeederElements(PIAFSDK.database); break;
                    case "PopulateElementInfo":
                        PIAFSDK.rootInfo = new AFElementInfo();
                        PIAFSDK.PopulateElementInfo(PIAFSDK.database.Elements[argument], PIAFSDK.rootInfo);
                        return PIAFSDK.ConvertToJson(PIAFSDK.rootInfo);
                    default: return PIAFSDK.ConvertToJson(new { error = "unknown command: " + parts[0] });
                }
                return PIAFSDK.ConvertToJson(new { done = parts[0] });
            }
            catch (Exception e)
            {
                return PIAFSDK.ConvertToJson(new { error = e.Message });
            }
        }
    }
}
