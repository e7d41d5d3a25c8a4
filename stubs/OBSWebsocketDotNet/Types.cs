// Stand-in for the OBS websocket client library the program names: the types its requests
// answer with, read from OBS's JSON (protocol 4.x).
using Newtonsoft.Json;
using System.Collections.Generic;

namespace OBSWebsocketDotNet.Types
{
    public class GetSceneListInfo
    {
        public List<OBSScene> Scenes { get; set; }
    }

    public class OBSScene
    {
        public string Name { get; set; }

        [JsonProperty("sources")]
        public List<SceneItem> Items { get; set; }
    }

    public class SceneItem
    {
        [JsonProperty("name")]
        public string SourceName { get; set; }
    }

    public class TransitionSettings
    {
        public string Name { get; set; }
    }
}
