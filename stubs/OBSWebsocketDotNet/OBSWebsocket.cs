// Stand-in for the OBS websocket client library the program names: a client of OBS's websocket
// protocol 4.x over ClientWebSocket, with only the requests the program sends.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OBSWebsocketDotNet.Types;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace OBSWebsocketDotNet
{
    public class OBSWebsocket
    {
        private ClientWebSocket socket;
        //requests of the current connection that wait for their response, by message-id
        private ConcurrentDictionary<string, TaskCompletionSource<JObject>> pending = new ConcurrentDictionary<string, TaskCompletionSource<JObject>>();
        private int messageId;

        public bool IsConnected
        {
            get { return socket != null && socket.State == WebSocketState.Open; }
        }

        /// <summary>
        /// A wrong password ends here in a plain Exception carrying OBS's error text; the public
        /// library throws AuthFailureException instead.
        /// </summary>
        public void Connect(string url, string password)
        {
            socket?.Dispose();
            socket = new ClientWebSocket();
            pending = new ConcurrentDictionary<string, TaskCompletionSource<JObject>>();
            socket.ConnectAsync(new Uri(url), CancellationToken.None).GetAwaiter().GetResult();
            var connection = socket;
            var requests = pending;
            Task.Run(() => Receive(connection, requests));

            var auth = Request("GetAuthRequired");
            if ((bool)auth["authRequired"])
            {
                var secret = Hash(password + (string)auth["salt"]);
                Request("Authenticate", new JObject { ["auth"] = Hash(secret + (string)auth["challenge"]) });
            }
        }

        public GetSceneListInfo GetSceneList()
        {
            return Request("GetSceneList").ToObject<GetSceneListInfo>();
        }

        public List<TransitionSettings> GetTransitionList()
        {
            return Request("GetTransitionList")["transitions"].ToObject<List<TransitionSettings>>();
        }

        public List<string> GetSourceNames()
        {
            return Request("GetSourcesList")["sources"].Select(source => (string)source["name"]).ToList();
        }

        public void SetCurrentScene(string sceneName)
        {
            Request("SetCurrentScene", new JObject { ["scene-name"] = sceneName });
        }

        public void SetCurrentTransition(string transitionName)
        {
            Request("SetCurrentTransition", new JObject { ["transition-name"] = transitionName });
        }

        public void SetTransitionDuration(int duration)
        {
            Request("SetTransitionDuration", new JObject { ["duration"] = duration });
        }

        public void SetPreviewScene(string sceneName)
        {
            Request("SetPreviewScene", new JObject { ["scene-name"] = sceneName });
        }

        public void ToggleMute(string sourceName)
        {
            Request("ToggleMute", new JObject { ["source"] = sourceName });
        }

        public float GetVolume(string sourceName)
        {
            return (float)Request("GetVolume", new JObject { ["source"] = sourceName })["volume"];
        }

        public void SetVolume(string sourceName, float volume)
        {
            Request("SetVolume", new JObject { ["source"] = sourceName, ["volume"] = volume });
        }

        public void StartStreaming()
        {
            Request("StartStreaming");
        }

        public void StopStreaming()
        {
            Request("StopStreaming");
        }

        public void StartStopStreaming()
        {
            Request("StartStopStreaming");
        }

        public void StartRecording()
        {
            Request("StartRecording");
        }

        public void StopRecording()
        {
            Request("StopRecording");
        }

        public void StartStopRecording()
        {
            Request("StartStopRecording");
        }

        public bool GetSceneItemVisible(string sceneName, string itemName)
        {
            return (bool)Request("GetSceneItemProperties", new JObject { ["scene-name"] = sceneName, ["item"] = itemName })["visible"];
        }

        //the position is left as it is when x and y are null
        public void SetSceneItemProperties(string sceneName, string itemName, bool visible, double? x, double? y)
        {
            var fields = new JObject { ["scene-name"] = sceneName, ["item"] = itemName, ["visible"] = visible };
            if (x.HasValue && y.HasValue)
            {
                fields["position"] = new JObject { ["x"] = x.Value, ["y"] = y.Value };
            }
            Request("SetSceneItemProperties", fields);
        }

        //sends a request and waits for the response that carries its message-id
        private JObject Request(string requestType, JObject fields = null)
        {
            var request = fields ?? new JObject();
            var id = Interlocked.Increment(ref messageId).ToString();
            request["request-type"] = requestType;
            request["message-id"] = id;
            var response = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending[id] = response;
            var bytes = Encoding.UTF8.GetBytes(request.ToString(Formatting.None));
            lock (socket)
            {
                socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
            }
            return response.Task.GetAwaiter().GetResult();
        }

        //hands each response to its request; events ("update-type") are ignored
        private async Task Receive(ClientWebSocket connection, ConcurrentDictionary<string, TaskCompletionSource<JObject>> requests)
        {
            var buffer = new byte[8192];
            try
            {
                while (connection.State == WebSocketState.Open)
                {
                    using (var message = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await connection.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                            message.Write(buffer, 0, result.Count);
                        }
                        while (!result.EndOfMessage);
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            break;
                        }
                        var response = JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
                        if (response["message-id"] != null && requests.TryRemove((string)response["message-id"], out var request))
                        {
                            if ((string)response["status"] == "error")
                            {
                                request.SetException(new Exception((string)response["error"]));
                            }
                            else
                            {
                                request.SetResult(response);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            foreach (var request in requests.Values)
            {
                request.TrySetException(new WebSocketException("The connection to OBS is closed."));
            }
        }

        private static string Hash(string text)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
