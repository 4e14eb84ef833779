/*
 * Keeps one IRC-style connection to the broadcaster's Twitch chat over a TcpClient, and runs it
 * from a per-frame Update subscription that Connect sets up. Each frame resets the send-rate
 * window when it runs out, sends queued lines within that limit, reads at most one incoming line,
 * then checks for a timeout and, once disconnected, for a reconnect. The delay before each
 * reconnect doubles with each try, up to a configured cap. Incoming lines are parsed into
 * StreamMSG: PING is answered at once, NOTICE drops the link, and PRIVMSG is pushed to
 * TwitchService.OnChatMSG. The first received line that is not a NOTICE moves the status from
 * Connecting to Connected, and Dispose ends both the subscription and the socket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Model.Twitch;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services.Twitch
{
    public class TwitchChatReader : Serviceable, IDisposable
    {
        private readonly TwitchUser broadcaster;
        private readonly CompositeDisposable disposables;
        /// <summary>
        /// Outgoing lines waiting for room in the rate limit. UpdateSending drains it, and it is
        /// cleared when a connection completes, so lines queued while still connecting are dropped.
        /// </summary>
        private readonly Queue<string> msgToSend = new Queue<string>();
        private ChatConnectionStatus status;
        private TcpClient twitchClient;
        private StreamWriter writer;
        private StreamReader reader;

        /// <summary>
        /// Rate limit of numLinesPerInterval lines per interval seconds. msgSent counts the lines
        /// sent in the current window, and msgSentIntervalLeft holds the seconds left in it.
        /// </summary>
        private const float interval = 30;
        private const int numLinesPerInterval = 15;

        private int msgSent;
        private float msgSentIntervalLeft;

        /// <summary>
        /// Seconds since the last line was read; any received line or reconnect resets it, and
        /// reaching the timeout drops the link.
        /// </summary>
        private float timeWithoutMessages;

        /// <summary>
        /// reconnectTries is the backoff exponent and drops back to 0 once a line arrives more than
        /// 15 s after the last try. lifetimeReconnectTries only grows and is 1 during the first
        /// connection. lastConnectionTry is the unscaled time of the latest try.
        /// </summary>
        private int reconnectTries;
        private int lifetimeReconnectTries;
        private float lastConnectionTry;

        private TwitchConfig Config => Settings.twitchConfig;

        private const string PassKey = "PASS oauth:";
        private const string NickKey = "NICK ";
        private const string UserKey = "USER ";
        private const string JoinKey = "JOIN #";

        private const string PingKey = "PING";
        private const string PongKey = "PONG";
        private const string PrivMsgKey = "PRIVMSG";
        private const string NoticeKey = "NOTICE";

        public TwitchChatReader(TwitchUser broadcaster)
        {
            this.broadcaster = broadcaster;
            disposables = new CompositeDisposable();
        }

        /// <summary>
        /// Hooks Update to every frame before the first try, so that a failure inside TryToConnect
        /// is still followed by timed reconnects.
        /// </summary>
        public void Connect()
        {
            Log.Info("[TW][CHAT] Create chat reader...");

            status = ChatConnectionStatus.Connecting;

            PrepareUpdate();

            SaveConnectionTry();
            TryToConnect();
        }

        /// <summary>
        /// A throw from CreateClient marks the link Disconnected so that CheckForReconnect can
        /// retry it. SendHandshake runs unawaited and handles its own errors.
        /// </summary>
        private void TryToConnect()
        {
            try
            {
                CreateClient();
                SendHandshake().Forget();
            }
            catch (Exception e)
            {
                Log.Info("[TW][CHAT] Chat reader failed to create");
                Disconnect(e.Message);
            }
        }

        /// <summary>
        /// There is no catch here: a throw from CreateClient reaches the catch in Update, which
        /// calls Disconnect. Because reconnectTries was already raised, the next try waits for a
        /// doubled cooldown.
        /// </summary>
        private void Reconnect()
        {
            Log.Info($"[TW][CHAT] Reconnecting nr {reconnectTries}...");

            status = ChatConnectionStatus.Connecting;
            // Zeroed so the new socket gets a full timeout period before CheckForDisconnect gives
            // up on it.
            timeWithoutMessages = 0;

            SaveConnectionTry();
            CreateClient();
            SendHandshake().Forget();
        }

        private void SaveConnectionTry()
        {
            reconnectTries++;
            lifetimeReconnectTries++;
            lastConnectionTry = Time.unscaledTime;
        }

        private void PrepareUpdate()
        {
            RXService.EveryUpdate()
                .Subscribe(_ => Update())
                .AddTo(disposables);
        }

        /// <summary>
        /// Token validation is awaited before anything is written. If validation or a write throws,
        /// the error is only logged and the status stays Connecting, which leaves the per-frame
        /// checks to drop the link.
        /// </summary>
        private async UniTask SendHandshake()
        {
            try
            {
                await TwitchService.ValidateToken();

                WriteLine(PassKey + TwitchService.Token.token);
                WriteLine(NickKey + broadcaster.login);
                WriteLine(UserKey + broadcaster.login);
                WriteLine(JoinKey + broadcaster.login);
                writer.Flush();

                // The handshake starts a fresh window that already holds its four lines. This
                // leaves 11 of the 15 lines for the first 30 seconds.
                msgSentIntervalLeft = interval;
                msgSent = 4;
            }
            catch (Exception e)
            {
                Log.Error("[TW][CHAT] Failed to connect to the chat!");
                Log.Exception(e);
            }
        }

        private void CreateClient()
        {
            // The reader wraps the stream in ArrivedStream so that reading never waits on the
            // socket. The writer uses the raw network stream and needs an explicit Flush after
            // each batch.
            twitchClient = new TcpClient(Config.chatUrl, Config.chatPort);
            reader = new StreamReader(new ArrivedStream(twitchClient.GetStream()));
            writer = new StreamWriter(twitchClient.GetStream());
        }

        /// <summary>
        /// The socket's stream as the reader sees it: a read takes what has arrived, or nothing, so Peek
        /// answers at once. On this runtime StreamReader.Peek waits for data once its buffer is empty,
        /// which would hold the frame until the server's next line.
        /// </summary>
        private class ArrivedStream : Stream
        {
            private readonly NetworkStream stream;
            public ArrivedStream(NetworkStream stream) => this.stream = stream;
            public override int Read(byte[] buffer, int offset, int count) => stream.DataAvailable ? stream.Read(buffer, offset, count) : 0;
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }

        /// <summary>
        /// Each step relies on the one before it: sending sees a freshly reset window, and the
        /// timeout check sees whether this frame's read reset the counter. Any exception, including
        /// one from a reconnect, is logged and turned into a Disconnect, which puts a broken socket
        /// on the reconnect path instead of letting it fail every frame.
        /// </summary>
        private void Update()
        {
            try
            {
                UpdateCallsLimit();
                UpdateSending();
                ReadStream();
                CheckForDisconnect();
                CheckForReconnect();
            }
            catch (Exception e)
            {
                Log.Error("[TW][CHAT] Chat reader update failed!");
                Log.Exception(e);
                Disconnect("Update ex: " + e.Message);
            }
        }

        private void UpdateCallsLimit()
        {
            msgSentIntervalLeft -= Time.unscaledDeltaTime;

            // Example: with 12 lines sent, when the window reaches 0 the counter goes back to 0
            // and the window back to 30 s.
            if (msgSentIntervalLeft <= 0)
            {
                msgSentIntervalLeft = interval;
                msgSent = 0;
            }
        }

        private void UpdateSending()
        {
            try
            {
                bool anyWrite = false;
                // Sends as many queued lines as the limit allows this frame. For example, with
                // msgSent at 13 and five lines queued, two are written and three wait for the next
                // window; the writer is flushed once, and only if something was written.
                while (!HasReachedCallsLimit() && !IsQueueEmpty())
                {
                    this.WriteLine(msgToSend.Dequeue());
                    msgSent++;
                    anyWrite = true;
                }

                if (anyWrite)
                {
                    writer.Flush();
                }
            }
            catch (Exception e)
            {
                Log.Error("[TW][CHAT] Failed to send msg to the chat!");
                Log.Exception(e);
            }
        }

        private void CheckForReconnect()
        {
            if (IsDisconnected() && CanTryReonnect())
            {
                Reconnect();
            }
        }

        private bool CanTryReonnect()
        {
            return GetTimeToNextReonnect() < 0;
        }

        /// <summary>
        /// Returns the seconds until the next reconnect may start, which turns negative once it is
        /// due. Example: with reconnectTries at 3 and a cap above 8, the cooldown is 8 s, so a try
        /// made at time 100 allows the next one after 108.
        /// </summary>
        public float GetTimeToNextReonnect()
        {
            return lastConnectionTry + GetReconnectCooldown() - Time.unscaledTime;
        }

        private float GetReconnectCooldown()
        {
            // 2 to the power of reconnectTries, capped by config, giving cooldowns of 2, 4, 8 and
            // so on seconds as failed tries pile up.
            return Mathf.Min(Mathf.Pow(2, reconnectTries), Config.maxReconnectCooldownSec);
        }

        /// <summary>
        /// Runs only while connecting or connected. The counter is advanced after the check, so the
        /// timeout fires on the frame after the counter reaches secondsToTimeoutChat.
        /// </summary>
        private void CheckForDisconnect()
        {
            if (!ShouldMonitorDisconnect())
            {
                return;
            }

            if (IsTimeout())
            {
                Disconnect("Timeout");
                return;
            }

            timeWithoutMessages += Time.unscaledDeltaTime;
        }

        /// <summary>
        /// Only the status and the socket change. The reader and writer keep their old references
        /// until CreateClient replaces them, and queued lines stay queued.
        /// </summary>
        private void Disconnect(string reason)
        {
            Log.Warning("[TW][CHAT] Chat disconnected: " + reason + "!");

            status = ChatConnectionStatus.Disconnected;

            twitchClient?.Dispose();
            twitchClient = null;
        }

        private bool ShouldMonitorDisconnect()
        {
            return status == ChatConnectionStatus.Connecting || status == ChatConnectionStatus.Connected;
        }

        private bool IsDisconnected()
        {
            return status == ChatConnectionStatus.Disconnected;
        }

        private bool IsTimeout()
        {
            // True when the socket reports it is no longer connected, or when no line has arrived
            // for secondsToTimeoutChat seconds.
            return !twitchClient.Connected || timeWithoutMessages >= Config.secondsToTimeoutChat;
        }

        private bool IsQueueEmpty()
        {
            return msgToSend.Count == 0;
        }

        private bool HasReachedCallsLimit()
        {
            return msgSent >= numLinesPerInterval;
        }

        /// <summary>
        /// At most one line is handled per frame, so a burst of server lines is worked off over
        /// several frames.
        /// </summary>
        private void ReadStream()
        {
            if (!CanReadStream())
            {
                return;
            }

            if (!AnyDataToRead())
            {
                return;
            }

            ProcessLine(ReadLine());
        }

        private string ReadLine()
        {
            try
            {
                return reader.ReadLine();
            }
            catch
            {
                Log.Error("[TW][CHAT] Failed to send msg to the chat!");
                throw;
            }
        }

        private bool AnyDataToRead()
        {
            // Available counts bytes still waiting in the socket. Peek also covers text that
            // StreamReader has already pulled into its own buffer, which Available no longer
            // counts, such as a second line read in together with the first.
            return twitchClient.Available > 0 || reader.Peek() >= 0;
        }

        private bool CanReadStream()
        {
            return status == ChatConnectionStatus.Connecting || status == ChatConnectionStatus.Connected;
        }

        /// <summary>
        /// NOTICE returns before AnyMessageReceived, so it neither resets the timeout nor completes
        /// a pending connection. Every other line, whatever its command, does both.
        /// </summary>
        private void ProcessLine(string line)
        {
            if (Config.ShouldLogDebug())
            {
                Log.Info("[TW][CHAT] R: " + line);
            }

            var msg = ParseMessage(line);
            if (msg.IsCommand(PingKey))
            {
                // Forced, so the reply skips the queue and the rate limit and goes out this frame.
                // It still counts toward msgSent.
                SendLine("PONG " + msg.content, force: true);
                AnyMessageReceived();
                return;
            }

            if (msg.IsCommand(NoticeKey))
            {
                Disconnect("Server: " + msg.content);
                return;
            }

            if (msg.IsCommand(PrivMsgKey))
            {
                ReactToMsg(msg);
            }

            AnyMessageReceived();
        }

        private void ReactToMsg(StreamMSG msg)
        {
            if (Config.ShouldLogDebug())
            {
                Log.Info($"[TW][CHAT] New command {msg}");
            }

            TwitchService.OnChatMSG.OnNext(msg);
        }

        /// <summary>
        /// Asserts that the status is above None and that the message is not empty, then queues a
        /// PRIVMSG to the broadcaster's own channel.
        /// </summary>
        public void SendChatMessage(string message)
        {
            Assert.IsTrue(status > ChatConnectionStatus.None);
            Assert.IsFalse(message.IsNone());
            const string privMsgPrefix = "PRIVMSG #";
            SendLine(privMsgPrefix + broadcaster.login + " :" + message);
        }

        /// <summary>
        /// Non-forced lines are queued for UpdateSending. In debug mode with blockWritingToChat
        /// set, they are only logged and never sent. Forced lines bypass both paths.
        /// </summary>
        private void SendLine(string line, bool force = false)
        {
            if (force)
            {
                this.WriteLine(line);
                writer.Flush();
                msgSent++;
                return;
            }

            if (IsDebugMode && Config.blockWritingToChat)
            {
                Log.Info("[TW][CHAT][W]: " + line);
                return;
            }

            msgToSend.Enqueue(line);
        }

        private void WriteLine(string line)
        {
            if (Config.ShouldLogDebug())
            {
                // The PASS line carries the OAuth token, so the debug log replaces everything
                // after the prefix with asterisks.
                Log.Info("[TW][CHAT] W: " + (line.StartsWith(PassKey) ? PassKey + "***" : line));
            }

            writer.WriteLine(line);
        }

        private void AnyMessageReceived()
        {
            timeWithoutMessages = 0;
            CheckForReconnectTriesReset();

            if (status == ChatConnectionStatus.Connecting)
            {
                ConnectionCompleted();
            }
        }

        /// <summary>
        /// The backoff is reset only when the line comes more than 15 s after the latest try. A
        /// connection that accepts lines and then drops right away therefore keeps the longer
        /// cooldown.
        /// </summary>
        private void CheckForReconnectTriesReset()
        {
            if (Time.unscaledTime > lastConnectionTry + 15)
            {
                reconnectTries = 0;
            }
        }

        /// <summary>
        /// Clearing the queue first drops the lines queued before the server answered, so the
        /// initial message queued afterwards is the first line in the new queue.
        /// </summary>
        private void ConnectionCompleted()
        {
            msgToSend.Clear();
            status = ChatConnectionStatus.Connected;
            if (ShouldSendInitialMsg())
            {
                SendChatMessage(GetInitialMsg());
            }

            Log.Info("[TW][CHAT] Chat connection completed!");
        }

        private string GetInitialMsg()
        {
            return GetTextByFlag(Config.initialMessage.key, !TwitchPrefsService.LocalizeChatCommands.Value);
        }

        private bool ShouldSendInitialMsg()
        {
            // lifetimeReconnectTries is 1 after Connect and grows with every reconnect, so the
            // greeting goes out only when the first connection completes.
            return lifetimeReconnectTries <= 1;
        }

        /// Format: Command Params :Content
        private StreamMSG ParseMessage(string input)
        {
            // Example: "@tags :nick!nick@host PRIVMSG #chan :hi there" has its tags cut off at the
            // first space and gives the source "nick!nick@host". The text up to the next colon is
            // "PRIVMSG #chan", so the command is "PRIVMSG", the user "nick" and the content "hi
            // there". "PING :host" has no source, so it gives the command "PING", the content
            // "host" and a null user.
            var result = new StreamMSG();
            int startPosition = 0;

            // Strip the tags at the beginning of the message in the format @[1 or more of any letter and maybe a '-']+ followed by the message proper (beginning with a colon)
            if (input[0] == '@')
            {
                int offsetPos = input.IndexOf(' ');
                startPosition = offsetPos + 1;
            }

            string source = null;
            if (input[startPosition] == ':')
            {
                startPosition += 1;
                var endPosition = input.IndexOf(' ', startPosition);
                source = input.Substring(startPosition, endPosition - startPosition);
                startPosition = endPosition + 1;
            }

            //Extract the contet if exists
            var colonLoc = input.IndexOf(':', startPosition);
            // When there is no colon after the source, the whole remainder is the command part and
            // the content stays null.
            if (colonLoc == -1)
            {
                colonLoc = input.Length;
            }

            var extractedCommand = input.Substring(startPosition, colonLoc - startPosition).Trim();
            string content = null;
            if (colonLoc != input.Length)
            {
                startPosition = colonLoc + 1;
                content = input.Substring(startPosition);
            }

            result.command = ParseCommand(extractedCommand);
            // User and content are filled only when a command was found. A blank command part
            // leaves all three fields null.
            if (result.command != null)
            {
                result.user = ParseSource(source);
                result.content = content?.Trim();
            }

            return result;
        }

        private string ParseCommand(string rawCommandComponent)
        {
            // Keeps the first word and drops parameters such as the channel in "PRIVMSG #chan".
            return rawCommandComponent.IsNone() ? null : rawCommandComponent.Split(' ')[0];
        }

        private string ParseSource(string rawSourceComponent)
        {
            if (rawSourceComponent.IsNone())
                return null;

            string[] usernameSplit = rawSourceComponent.Split('!');
            // A source like "nick!nick@host" splits into two parts and yields "nick", while a
            // server name without '!' yields null.
            return usernameSplit.Length == 2 ? usernameSplit[0] : null;
        }

        /// <summary>
        /// Setting the status to None makes CanReadStream and ShouldMonitorDisconnect false, and
        /// disposing the subscription stops Update altogether.
        /// </summary>
        public void Dispose()
        {
            Log.Info("[TW][CHAT] Dispose chat reader...");
            status = ChatConnectionStatus.None;
            disposables.Dispose();
            twitchClient?.Dispose();
            twitchClient = null;
        }

        public ChatConnectionStatus GetStatus()
        {
            return status;
        }
    }

    /// <summary>
    /// One parsed chat line: command is the first word of the command part, user is the nickname
    /// from the source, and content is the trimmed text after the colon.
    /// </summary>
    public class StreamMSG
    {
        public string command;
        public string user;
        public string content;

        public StreamMSG()
        {
        }

        public StreamMSG(string command, string user, string content)
        {
            this.command = command;
            this.user = user;
            this.content = content;
        }

        /// <summary>
        /// Exact, case-sensitive comparison of the stored command with the given string.
        /// </summary>
        public bool IsCommand(string pingKey)
        {
            return command == pingKey;
        }

        public override string ToString()
        {
            return "[TW][CMD] C:" + command + " S:" + user + " P:" + content;
        }
    }
}
