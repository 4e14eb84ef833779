// Stand-in for the streaming service's chat (Twitch IRC), on this machine only: a line server that the game's chat
// reader (src/Services/Twitch/TwitchChatReader.cs) joins with its token, and that anyone may join as a viewer by name
// (NICK name, JOIN #channel, PRIVMSG #channel :text), e.g. with `nc 127.0.0.1 <port>`. A chat message is relayed to the
// others in the channel and is a vote in the channel's running polls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Twitch
{
    public partial class TwitchServer
    {
        const string Host = "tmi";
        TcpListener chat;
        Timer ping;
        readonly List<Chatter> chatters = new List<Chatter>();

        public int ChatPort { get; private set; }

        void StartChat(int port)
        {
            chat = new TcpListener(IPAddress.Loopback, port);
            chat.Start();
            ChatPort = ((IPEndPoint)chat.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "Twitch chat stand-in" }.Start();
            // a server's keep-alive: every line keeps the game's link from timing out
            ping = new Timer(_ => { lock (gate) foreach (var c in chatters) c.Send("PING :" + Host); }, null, 10000, 10000);
        }

        void StopChat()
        {
            ping?.Dispose();
            chat.Stop();
            lock (gate) foreach (var c in chatters.ToArray()) c.tcp.Close();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = chat.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Talk(tcp)) { IsBackground = true }.Start();
            }
        }

        void Talk(TcpClient tcp)
        {
            var c = new Chatter { tcp = tcp, writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\r\n" } };
            lock (gate) chatters.Add(c);
            try
            {
                var reader = new StreamReader(tcp.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null && tcp.Connected)
                    lock (gate) Hear(c, line);
            }
            catch (Exception) { }
            finally
            {
                lock (gate) chatters.Remove(c);
                tcp.Close();
            }
        }

        void Hear(Chatter c, string line)
        {
            var space = line.IndexOf(' ');
            var command = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
            var rest = space < 0 ? "" : line.Substring(space + 1);
            var colon = rest.IndexOf(':');
            var text = colon < 0 ? "" : rest.Substring(colon + 1);
            var target = (colon < 0 ? rest : rest.Substring(0, colon)).Trim().ToLowerInvariant();
            switch (command)
            {
                case "PASS":
                    c.pass = rest.StartsWith("oauth:") ? rest.Substring(6) : rest;
                    break;
                case "NICK":
                    var token = c.pass == null ? null : ValidToken(c.pass);
                    // with a token, the name is the token's user; without one, a viewer chats under the name given
                    if (c.pass != null && (token == null || token.login != target))
                    {
                        c.Send($":{Host} NOTICE * :Login authentication failed");
                        c.tcp.Close();
                        return;
                    }
                    c.user = UserNamed(rest.Trim());
                    c.Send($":{Host} 001 {c.user.login} :Welcome");
                    break;
                case "JOIN" when c.user != null && target.StartsWith("#"):
                    c.channels.Add(target.Substring(1));
                    Tell(target.Substring(1), $":{c.Prefix} JOIN {target}", null);
                    break;
                case "PART" when c.user != null:
                    Tell(target.TrimStart('#'), $":{c.Prefix} PART {target}", null);
                    c.channels.Remove(target.TrimStart('#'));
                    break;
                case "PING":
                    c.Send($":{Host} PONG {Host} :{text}");
                    break;
                case "PRIVMSG" when c.user != null && c.channels.Contains(target.TrimStart('#')):
                    Vote(target.Substring(1), c.user.login, text);
                    Tell(target.Substring(1), $":{c.Prefix} PRIVMSG {target} :{text}", c);
                    break;
            }
        }

        // a line to everyone in the channel but the one who said it
        void Tell(string channel, string line, Chatter from)
        {
            foreach (var c in chatters.Where(c => c != from && c.channels.Contains(channel))) c.Send(line);
        }

        // the users in a channel now, in the order they joined
        List<User> InChannel(string channel) => chatters.Where(c => c.channels.Contains(channel)).Select(c => c.user).Distinct().ToList();

        class Chatter
        {
            public TcpClient tcp;
            public StreamWriter writer;
            public string pass;
            public User user;
            public readonly HashSet<string> channels = new HashSet<string>();
            public string Prefix => $"{user.login}!{user.login}@{user.login}.{Host}";

            public void Send(string line)
            {
                try { writer.WriteLine(line); }
                catch (Exception) { tcp.Close(); }
            }
        }
    }
}
