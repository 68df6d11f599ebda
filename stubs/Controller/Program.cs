// A stand-in of the controller, for running the SDK here: it listens on 127.0.0.1 only, takes the
// agent's WebSocket at /v1 (binary frames, one Envelope each), refuses any token but --token T
// with HTTP 403, answers the NewAgentMessage with one InitialAugsCommand holding the rules of the
// JSON files named on the command line and the --config KEY=VALUE entries, sends `add FILE` and
// `remove ID` from its standard input, and prints every envelope it receives on one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Com.Solleto;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Exception = System.Exception;

class Program
{
    static readonly TypeRegistry registry = TypeRegistry.FromFiles(MessagesReflection.Descriptor);
    static readonly JsonFormatter formatter = new JsonFormatter(JsonFormatter.Settings.Default.WithTypeRegistry(registry));
    static readonly List<Agent> agents = new List<Agent>();
    static readonly List<string> rules = new List<string>();
    static readonly Dictionary<string, string> config = new Dictionary<string, string>();
    static string token;

    static void Main(string[] args)
    {
        int port = 7486;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[++i]); break;
                case "--token": token = args[++i]; break;
                case "--config":
                    string[] kv = args[++i].Split('=', 2);
                    config[kv[0]] = kv.Length > 1 ? kv[1] : "";
                    break;
                default: rules.Add(File.ReadAllText(args[i])); break;
            }
        }
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Print("# listening on ws://127.0.0.1:" + port + "/v1");
        new Thread(ReadCommands) { IsBackground = true }.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            Task.Run(() => Serve(context));
        }
    }

    static void Print(string line)
    {
        lock (agents)
        {
            Console.WriteLine(line);
        }
    }

    static async Task Serve(HttpListenerContext context)
    {
        string given = context.Request.Headers["X-Solleto-Token"];
        if (context.Request.Url.AbsolutePath != "/v1" || !context.Request.IsWebSocketRequest)
        {
            context.Response.StatusCode = 404;
            context.Response.Close();
            return;
        }
        if (token != null && given != token)
        {
            Print("# refused token " + (given ?? "(none)") + " with 403");
            context.Response.StatusCode = 403;
            context.Response.Close();
            return;
        }
        var agent = new Agent((await context.AcceptWebSocketAsync(null)).WebSocket);
        lock (agents)
        {
            agents.Add(agent);
        }
        Print("# connected, token " + (given ?? "(none)"));
        try
        {
            byte[] data;
            while ((data = await agent.Receive()) != null)
            {
                Any msg = Envelope.Parser.ParseFrom(data).Msg;
                MessageDescriptor descriptor = registry.Find(Any.GetTypeName(msg.TypeUrl));
                if (descriptor == null)
                {
                    Print(msg.TypeUrl + " " + msg.Value.ToBase64());
                    continue;
                }
                IMessage message = descriptor.Parser.ParseFrom(msg.Value);
                Print(descriptor.Name + " " + formatter.Format(message));
                if (message is NewAgentMessage)
                {
                    var initial = new InitialAugsCommand();
                    initial.Augs.Add(rules);
                    initial.SdkConfiguration.Add(config);
                    await agent.Send(initial);
                    Print("# sent InitialAugsCommand with " + rules.Count + " rule(s)");
                }
            }
        }
        catch (Exception e)
        {
            Print("# connection error: " + e.Message);
        }
        lock (agents)
        {
            agents.Remove(agent);
        }
        Print("# closed");
    }

    static void ReadCommands()
    {
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            string[] parts = line.Trim().Split(' ', 2);
            IMessage command;
            try
            {
                if (parts[0] == "add" && parts.Length == 2)
                {
                    command = new AddAugCommand { AugJson = File.ReadAllText(parts[1].Trim()) };
                }
                else if (parts[0] == "remove" && parts.Length == 2)
                {
                    command = new RemoveAugCommand { AugId = parts[1].Trim() };
                }
                else
                {
                    Print("# commands: add FILE, remove ID");
                    continue;
                }
            }
            catch (Exception e)
            {
                Print("# " + e.Message);
                continue;
            }
            Agent[] targets;
            lock (agents)
            {
                targets = agents.ToArray();
            }
            foreach (Agent agent in targets)
            {
                agent.Send(command).Wait();
            }
            Print("# sent " + command.Descriptor.Name + " to " + targets.Length + " agent(s)");
        }
    }

    class Agent
    {
        private readonly WebSocket socket;
        private readonly SemaphoreSlim sending = new SemaphoreSlim(1);

        public Agent(WebSocket socket)
        {
            this.socket = socket;
        }

        public async Task Send(IMessage message)
        {
            var envelope = new Envelope { Timestamp = Timestamp.FromDateTime(DateTime.UtcNow), Msg = Any.Pack(message) };
            await sending.WaitAsync();
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(envelope.ToByteArray()), WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            finally
            {
                sending.Release();
            }
        }

        // Gives the next whole frame, or null once the agent closes the connection.
        public async Task<byte[]> Receive()
        {
            var buffer = new byte[4096];
            using (var ms = new MemoryStream())
            {
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        return null;
                    }
                    ms.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);
                return ms.ToArray();
            }
        }
    }
}
