// Stand-in for a face-recognition terminal. It connects to the program's face server on 127.0.0.1
// and registers with its serial number, answers what it receives and keeps the persons it was sent;
// it can post a recognition to the program's HTTP API.
//   QuareLio kind: ws://127.0.0.1:8080, sends {"cmd":"reg_device","id":sn,"sn":sn}; a message with
//     "wnum" adds that person (wnum -> name), a message with "type"/"numb" removes one person
//     (type "1") or all (type "0"); {"cmd":"get_user_list"} is answered with
//     {"cmd":"get_user_list","id":sn,"wnums":[...]}. Recognitions go to POST api/QuareLio/Subscription.
//   RuiYing kind: ws://127.0.0.1:48502, subprotocol faceAccess, sends
//     {"operator":"DeviceInfo","requestID":n,"serialNo":sn}. Requests {"operator","requestID","data"} of
//     AddPerson (data code/name: adds that person), DeletePerson (data code), DeleteAllPerson and
//     GetPersons are answered with {"operator","requestID","success":true} (GetPersons: "data" = the codes).
//     Recognitions go to POST api/RuiYing/Subscription.
// Every text it receives is kept in Received.
// Usage: FaceTerminalStandIn quarelio|ruiying <serial> [<http port> <card id or 0 for a stranger>]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;

namespace FaceTerminalStandIn
{
    public class FaceTerminal : IDisposable
    {
        public readonly string Kind;
        public readonly string SerialNo;
        public readonly ConcurrentDictionary<string, string> Persons = new ConcurrentDictionary<string, string>();
        public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();
        readonly WebSocket socket;
        int requestId;

        public FaceTerminal(string kind, string serialNo)
        {
            Kind = kind;
            SerialNo = serialNo;
            socket = kind == "ruiying" ? new WebSocket("ws://127.0.0.1:48502/", "faceAccess") : new WebSocket("ws://127.0.0.1:8080/");
            socket.OnMessage += (s, e) => { if (e.IsText) Handle(e.Data); };
        }

        public bool Connected => socket.ReadyState == WebSocketState.Open;

        /// <summary>Connects and registers; true once the server has answered the registration.</summary>
        public bool Connect()
        {
            socket.Connect();
            if (!Connected) return false;
            if (Kind == "ruiying")
                socket.Send(JsonConvert.SerializeObject(new Dictionary<string, object> { ["operator"] = "DeviceInfo", ["requestID"] = ++requestId, ["serialNo"] = SerialNo }));
            else
                socket.Send(JsonConvert.SerializeObject(new { cmd = "reg_device", id = SerialNo, sn = SerialNo }));
            for (int i = 0; i < 50; i++)
            {
                foreach (string m in Received)
                    if (m.Contains("reg_device") || m.Contains("DeviceInfo")) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        void Handle(string text)
        {
            Received.Enqueue(text);
            JObject json;
            try { json = JObject.Parse(text); } catch (JsonReaderException) { return; }
            string op = (string)json["operator"];
            if (Kind == "ruiying" && op != null && op != "DeviceInfo" && op != "SetPersonApiInfo")
            {
                JToken data = json["data"];
                object reply = null;
                if (op == "AddPerson") Persons[(string)data["code"]] = (string)data["name"];
                else if (op == "DeletePerson") Persons.TryRemove((string)data["code"], out _);
                else if (op == "DeleteAllPerson") Persons.Clear();
                else if (op == "GetPersons") reply = Persons.Keys;
                socket.Send(JsonConvert.SerializeObject(new Dictionary<string, object> { ["operator"] = op, ["requestID"] = json["requestID"], ["success"] = op == "AddPerson" || op == "DeletePerson" || op == "DeleteAllPerson" || op == "GetPersons", ["data"] = reply }));
            }
            else if ((string)json["cmd"] == "get_user_list")
            {
                socket.Send(JsonConvert.SerializeObject(new { cmd = "get_user_list", id = SerialNo, wnums = Persons.Keys }));
            }
            else if (json["wnum"] != null)
            {
                Persons[(string)json["wnum"]] = (string)json["name"];
            }
            else if (json["type"] != null && json["numb"] != null)
            {
                if ((string)json["type"] == "0") Persons.Clear();
                else Persons.TryRemove((string)json["numb"], out _);
            }
        }

        /// <summary>
        /// Posts a recognition to the program (cardId 0: a stranger) with a small picture; returns
        /// the reply text.
        /// </summary>
        public string PostRecognition(int httpPort, int cardId)
        {
            string picture = Convert.ToBase64String(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9 });
            string route;
            object body;
            if (Kind == "ruiying")
            {
                route = "api/RuiYing/Subscription";
                var recognize = cardId == 0 ? new object[0] : new object[] { new { PersonInfo = new { Name = "", ID = cardId.ToString(), PersonID = cardId } } };
                body = new { PicID = Guid.NewGuid().ToString("N"), SendTimes = 1, Transfer = "", Events = new[] { new { Code = SerialNo, Image = picture, Pass = cardId == 0 ? 0 : 1, AccessInfo = new { PassResult = cardId == 0 ? 0 : 1 }, RecognizeResults = recognize } } };
            }
            else
            {
                route = "api/QuareLio/Subscription";
                body = new
                {
                    sequence_no = ++requestId,
                    cmd = "face",
                    device_sn = SerialNo,
                    cap_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    match_result = cardId == 0 ? 0 : 100,
                    match_failed_reson = cardId == 0 ? 1 : 0,
                    match = cardId == 0 ? null : new { person_id = cardId.ToString(), person_name = "", wg_card_id = cardId.ToString() },
                    closeup_pic_flag = true,
                    closeup_pic = new { data = picture },
                    overall_pic_flag = false
                };
            }
            using (var client = new HttpClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                return client.PostAsync($"http://127.0.0.1:{httpPort}/{route}", content).Result.Content.ReadAsStringAsync().Result;
            }
        }

        public void Dispose()
        {
            ((IDisposable)socket).Dispose();
        }

        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: FaceTerminalStandIn quarelio|ruiying <serial> [<http port> <card id or 0>]");
                return;
            }
            using (var terminal = new FaceTerminal(args[0], args[1]))
            {
                Console.WriteLine(terminal.Connect() ? "registered " + args[1] : "not registered");
                if (args.Length >= 4) Console.WriteLine(terminal.PostRecognition(int.Parse(args[2]), int.Parse(args[3])));
                int shown = 0;
                while (terminal.Connected)
                {
                    string[] received = terminal.Received.ToArray();
                    for (; shown < received.Length; shown++) Console.WriteLine("<< " + received[shown]);
                    Thread.Sleep(200);
                }
            }
        }
    }
}
