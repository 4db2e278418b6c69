#define DEBUG

using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;
using System.Net.Sockets;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Automation;
using System.Xml.Linq;
using System.Threading;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using mivaVel.Content;
using System.Windows.Media.Effects;
using mivaVel.Input;

namespace mivaVel.Overlay
{
    /// <summary>
    /// OverlayClient class that connects to fentaRelOverlay and sends teaching
    /// moments when the Overlay PC doesn't have a copy of the content.
    /// </summary>
    /// This will basically retrieve content from this application and 
    /// package it in such a way that fentaRelOverlay can display it.
    /// 
    /// Currently only teaching moments are supported, which includes playing
    /// an instruction, playing a compliment, and replaying the compliment.
    /// There are a variety of audio modes available, as well.
    public class OverlayClient
    {

        #region Data Members

        /*!
         * @var overlayServerPort
         * @static
         * @readonly
         * 
         * The port that fentaRelOverlay runs on.
         */
        public const int overlayServerPort = 32123;

        /*!
         * @var PACKET
         * @static
         * @readonly
         * 
         * The PACKET constant defines the node in the XML protocol
         * for naming a node Packet.
         * 
         * @internal
         */
        public const string PACKET = "Packet";

        /*! 
         * @var token
         * @readonly
         * @static
         * 
         * The token constants defines the attribute in the XML protocol which
         * is a unique number for each packet sent to fentaRelOverlay.
         * 
         * @internal
         */
        public const string TOKEN = "token";

        /*!
         * @var ROOT
         * @readonly
         * @static
         * 
         * The ROOT constant defines the node in the XML protocol for naming
         * a node Root.
         * 
         * @internal
         */
        public const string ROOT = "Root";

        /*!
         * @var COMPLIMENT_NODE
         * @readonly
         * @static
         * 
         * The COMPLIMENT constant defines the node in the XML protocol
         * for naming a node Compliment.
         * 
         * @internal
         */
        public const string COMPLIMENT_NODE = "Compliment";

        /*!
         * @var INSTRUCTION_NODE
         * @readonly
         * @static
         * 
         * The INSTRUCTION constant defines the node in the XML protocol
         * for naming a node Instruction.
         * 
         * @internal
         */
        public const string INSTRUCTION_NODE = "Instruction";

        /*!
         * @var AUDIO_NODE
         * @readonly
         * @static
         * 
         * The AUDIO constant defines the node in the XML protocol
         * for naming a node Audio.
         * 
         * @internal
         */
        public const string AUDIO_NODE = "Audio";

        /*!
         * @var AUDIO_MODE
         * @readonly
         * @static
         * 
         * The AUDIO constant defines the attribute in the XML protocol
         * for naming an attribute AudioMode.
         * 
         * @internal
         */
        public const string AUDIO_MODE = "audioMode";

        /*!
         * @var AUDIO_CONTENT
         * @readonly
         * @static
         * 
         * The AUDIO constant defines the attribute in the XML protocol
         * for naming an attribute AudioContent.
         * 
         * @internal
         */
        public const string AUDIO_CONTENT = "audioContent";

        /*! 
         * @var INSTRUCTION_TEXT
         * @readonly
         * @static
         * 
         * The INSTRUCTION_TEXT constant defines the attribute in the XML protocol
         * for naming an attribute InstructionText.
         * 
         * @internal
         */ 
        public const string INSTRUCTION_TEXT = "text";

        /*!
         * @var REPLAY_COMPLIMENT
         * @readonly
         * @static
         * 
         * The REPLAY_COMPLIMENT constant defines the node in the XML protocol
         * for naming a node ReplayCompliment.
         * 
         * @internal
         */
        public const string REPLAY_COMPLIMENT = "ReplayCompliment";

        /*! 
         * @var HOST
         * @static
         * @constant
         * 
         * Specifies the 127.0.0.1 loopback address by default.
         */
        private const string HOST = "localhost";

        /*! 
         * @var MAX_TIMEOUT
         * @static
         * @constant
         * 
         * Specifies the maximum amount of time to wait for a packet to be
         * acknowledged before recalling the action anyway.
         */ 
        private const int MAX_TIMEOUT = 18000;

        /*! 
         * @var READ_TIMEOUT
         * @static
         * @constant
         * 
         * Specifies how long, in milliseconds, the acknowledgement thread waits
         * for data before it checks the timeouts again.
         */ 
        private const int READ_TIMEOUT = 1000;

        /*!
         * @var overlayClient
         * @private
         * 
         * Specifies the TCP client that connects to fentaRelOverlay.
         */
        private TcpClient overlayClient;

        /*! 
         * @var callbacks
         * @private
         * 
         * Specifies the list of callback functions and callback objects. Send threads add to it
         * while the acknowledgement thread enumerates and removes, so it is a concurrent one.
         * 
         * @internal
         */
        private ConcurrentDictionary<int, OverlayCallback> callbacks;

        /*!
         * @var packetToken
         * @private
         * 
         * Specifies the current packet token number.
         * 
         * @internal
         */
        private int packetToken;
        /// <summary>
        /// Guards packetToken so each send gets a distinct token that matches its callbacks entry.
        /// </summary>
        private object packetTokenLock = new object();

        /*! 
         * @var callbacksThread
         * @private
         * 
         * Specifies the thread that processes /Packet/token acknowledgements
         * and raises the callbacks.
         * 
         * @internal
         */
        private Thread callbacksThread;

        /*!
         * @var callbacksThreadWait
         * @private
         * 
         * Specifies the event object the callbacksThread will wait on.
         * 
         * @internal
         */
        private AutoResetEvent callbacksThreadWait;


        #endregion

        #region Methods

        /*!
         * @function OverlayClient
         * @public
         * 
         * OverlayClient initializes the OverlayClient
         * and connects to fentaRelOverlay.
         * 
         * @class OverlayClient
         * @constructor
         * @returns Nothing
         */
        public OverlayClient()
        {
            try
            {
                // The dictionary and the wait event must exist before Start, because
                // ProcessAcknowledgements uses both as soon as it runs.
                callbacks = new ConcurrentDictionary<int, OverlayCallback>();
                callbacksThread = new Thread(ProcessAcknowledgements);
                // A background thread does not keep the process alive on exit.
                callbacksThread.IsBackground = true;
                callbacksThreadWait = new AutoResetEvent(false);
                callbacksThread.Start();
                packetToken = 0;

                // A failed connect is swallowed inside ConnectOverlayClient, and each send tries
                // again.
                ConnectOverlayClient();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }

        /*!
         * @function ConnectOverlayClient
         * @private
         * 
         * This function connects to the instance of fentaRelOverlay.
         * If it can't immediately connect, it is tried again on the next send.
         * 
         * @class OverlayClient
         * @returns Nothing
         */
        private void ConnectOverlayClient()
        {
            try
            {
                // A client whose read or write failed is closed before it is replaced, so its
                // socket is released.
                if (overlayClient != null)
                    overlayClient.Close();
                overlayClient = new TcpClient(HOST, overlayServerPort);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }


        /*!
         * @function PlayInstruction
         * @public
         * 
         * Plays an instruction with audio set to a certain mode and a
         * root-relative content URL.
         *  
         * @class OverlayClient
         * @param instruction A string instruction to display to the user.
         * @param audioMode The audio mode to display it in: AudioMode.None, AudioMode.SpeakerAndPenHolder, AudioMode.OnScreen, AudioMode.Wireless
         * @param audioContent The root-relative content URL to use, for example /intro/audio.mp3
         * @param callback A function to call once the Page has closed (or timed out).
         * @returns Nothing
         */
        public void PlayInstruction(string text, AudioMode audioMode, string audioContent, Action callback)
        {
            // Root is only a wrapper. The send step moves its children into the Packet, giving a
            // Packet with a token attribute that holds Instruction and Audio.
            XElement packet = new XElement(ROOT);

            XElement instruction = new XElement(INSTRUCTION_NODE);
            // XAttribute rejects a null value, so missing text is sent as an empty attribute.
            if (text == null)
                text = "";
            instruction.Add(new XAttribute(INSTRUCTION_TEXT, text));
            packet.Add(instruction);

            // With AudioMode.None only the Instruction node is sent.
            if (audioMode != AudioMode.None)
            {
                // File mode prefixes the app's content folder, so /intro/audio.mp3 becomes that
                // folder followed by /intro/audio.mp3. Null content yields the folder alone.
                if (audioMode == AudioMode.File)
                {
                    ContentManager cm = new ContentManager();
                    audioContent = cm.GetContentFolderForApp() + audioContent;
                }

                XElement audio = new XElement(AUDIO_NODE);
                // The mode goes over the wire as its enum name.
                audio.Add(new XAttribute(AUDIO_MODE, audioMode.ToString()));
                if (audioContent != null)
                {
                    audio.Add(new XAttribute(AUDIO_CONTENT, audioContent));
                }
                packet.Add(audio);
            }

            SendMessageToOverlay(packet, callback);
        }

        /*!
         * @function PlayCompliment
         * @public
         * 
         * Plays the current compliment.
         * 
         * @class OverlayClient
         * @param callback A function to call once the Page has closed (or timed out).
         * @returns Nothing
         */
        public void PlayCompliment(Action callback)
        {
            XElement packet = new XElement(ROOT);

            XElement compliment = new XElement(COMPLIMENT_NODE);
            packet.Add(compliment);

            SendMessageToOverlay(packet, callback);
        }

        /*!
         * @function ReplayCompliment
         * @public
         * 
         * Replays the last played compliment.
         * 
         * @class OverlayClient
         * @param callback A function to call once the Page has closed (or timed out).
         * @returns Nothing
         */
        public void ReplayCompliment(Action callback)
        {
            // Sent without a Root wrapper, so the Packet holds the ReplayCompliment node itself.
            XElement packet = new XElement(REPLAY_COMPLIMENT);

            SendMessageToOverlay(packet, callback);
        }

        /*!
         * @function PlayAudio
         * @public
         * 
         * Plays a sound file over the themed container in fentaRelOverlay.
         * 
         * @class OverlayClient
         * @param audioMode The audio mode to play it in: AudioMode.None, AudioMode.SpeakerAndPenHolder, AudioMode.OnScreen, AudioMode.Wireless
         * @param audioContent The root-relative content URL to use, for example /intro/audio.mp3
         * @param callback A function to call once the sound has finished playing.
         * @returns Nothing
         */
        public void PlayAudio(AudioMode audioMode, string audioContent, Action callback)
        {
            if (audioMode != AudioMode.None)
            {
                if (audioMode == AudioMode.File)
                {
                    ContentManager cm = new ContentManager();
                    audioContent = cm.GetContentFolderForApp() + audioContent;
                }

                XElement audio = new XElement(AUDIO_NODE);
                audio.Add(new XAttribute(AUDIO_MODE, audioMode.ToString()));
                if (audioContent != null)
                {
                    audio.Add(new XAttribute(AUDIO_CONTENT, audioContent));
                }

                SendMessageToOverlay(audio, callback);
            }
            else
            {
                // Nothing is sent for AudioMode.None. The callback runs at once on the calling
                // thread.
                if (callback != null)
                    callback();
            }
        }

        /*!
         * @function SendMessageToOverlay
         * @private
         * 
         * Writes the Overlay XML element to fentaRelOverlay via TCP and invokes
         * the callback function once the message has been acknowledged.
         * 
         * @param element XElement to send to fentaRelOverlay.
         * @param callback A function to call once the Page has closed (or timed out).
         * @class OverlayClient
         * @returns Nothing
         */
        private void SendMessageToOverlay(XElement element, Action callback)
        {
            // Runs the send on a thread-pool thread so the caller does not block on connect or
            // write. The caller's Dispatcher is captured here so the callback later runs on the
            // caller's thread.
            Action<XElement, Action, Dispatcher> del = DoSendMessageToOverlay;
            del.BeginInvoke(element, callback, Dispatcher.CurrentDispatcher, null, null);
        }

        private void DoSendMessageToOverlay(XElement element, Action callback, Dispatcher dispatcher)
        {
            XDocument doc = new XDocument();
            XElement packet = new XElement(PACKET);
            doc.Add(packet);
            XAttribute xToken;
            int thisToken = 0;
            // The token is read inside the lock so the attribute and the callbacks key are the
            // same number even when sends overlap. The first token is 1.
            lock (packetTokenLock)
            {
                Interlocked.Increment(ref packetToken);
                xToken = new XAttribute(TOKEN, packetToken);
                thisToken = packetToken;
            }
            packet.Add(xToken);
            // Children of a Root element go straight into the Packet. Any other element becomes
            // the Packet's single child.
            if (element.Name == ROOT)
            {
                packet.Add(element.Elements());
            }
            else
            {
                packet.Add(element);
            }

            // The connection is made lazily here, which is where a failed connect from the
            // constructor is retried.
            if (overlayClient == null || !overlayClient.Connected)
                ConnectOverlayClient();

            // Write!
            if (overlayClient != null && overlayClient.Connected)
            {
                string request = doc.ToString();
                // UTF-16 little-endian. ProcessAcknowledgements decodes replies with the same
                // encoding, and the helper must use it too.
                Byte[] send = Encoding.Unicode.GetBytes(request);

                Console.WriteLine("Writing:\n" + request);

                try
                {
                    NetworkStream stream = overlayClient.GetStream();
                    stream.Write(send, 0, send.Length);
                }
                catch (Exception ex)
                {
                    if (callback != null)
                    {
                        dispatcher.Invoke(callback);
                    }
                    // The callback has run, so nothing is left waiting for an acknowledgement.
                    return;
                }

                // Keyed by token so the acknowledgement carrying the same token can find and run
                // this entry.
                callbacks.TryAdd(thisToken, new OverlayCallback()
                {
                    Action = callback,
                    Dispatcher = dispatcher,
                    SentTime = DateTime.Now
                });
                // Wakes the acknowledgement thread, which sleeps while nothing is pending.
                callbacksThreadWait.Set();
                

            }
            else
            {
                // With no connection the callback runs at once, so the caller is not left waiting.
                if (callback != null)
                {
                    dispatcher.Invoke(callback);
                }
            }
        }

        /*!
         * @function ProcessAcknowledgements
         * @private
         * 
         * Reads [Packet/token] acknowledgements and invokes the associated
         * callback function once the Page has closed.
         * 
         * @class OverlayClient
         * @returns Nothing
         */
        private void ProcessAcknowledgements()
        {
            while (true)
            {
                // Timed-out tokens are collected first and removed after the loop, because
                // removing entries while enumerating a dictionary throws.
                List<int> timedOut = new List<int>();
                foreach (var entry in callbacks)
                {
                    // Entries without an Action never time out. They leave only on acknowledgement
                    // or disconnect.
                    if (entry.Value.Action != null)
                    {
                        TimeSpan elapsed = DateTime.Now - entry.Value.SentTime;
                        // Example: a packet sent at 0 ms is due at 18000 ms. It runs only when the
                        // loop next reaches here, so the wait for data below holds it back by up to
                        // READ_TIMEOUT.
                        if (elapsed.TotalMilliseconds > MAX_TIMEOUT)
                        {
                            entry.Value.Dispatcher.Invoke(entry.Value.Action);
                            timedOut.Add(entry.Key);
                        }
                    }
                }
                foreach (int expired in timedOut)
                {
                    callbacks.TryRemove(expired, out _);
                }

                // Reads only while the connection is up and something is pending. It waits at
                // most READ_TIMEOUT for data, then the loop checks the timeouts again.
                if (overlayClient != null && overlayClient.Connected && callbacks.Count > 0)
                {
                    try
                    {
                        NetworkStream stream = overlayClient.GetStream();
                        if (!overlayClient.Client.Poll(READ_TIMEOUT * 1000, SelectMode.SelectRead))
                            continue;
                        Byte[] buffer = new Byte[1024];
                        // One read may hold several packets, which the regex below separates. 1024
                        // bytes is 512 UTF-16 characters.
                        int length = stream.Read(buffer, 0, buffer.Length);
                        // Zero bytes means the overlay closed the connection. Shutting down and
                        // closing this end clears Connected, so the catch below runs the pending
                        // callbacks.
                        if (length == 0)
                        {
                            overlayClient.Client.Shutdown(SocketShutdown.Both);
                            overlayClient.Close();
                            throw new IOException("The overlay closed the connection.");
                        }

                        string text = Encoding.Unicode.GetString(buffer, 0, length);
                        // The capture group makes Split keep each matched Packet in the result,
                        // alongside the text between matches.
                        Regex wholeRe = new Regex(@"(<Packet.*?</Packet>)", RegexOptions.Singleline);

                        string[] sections = wholeRe.Split(text);
                        foreach (string section in sections)
                        {
                            if (!string.IsNullOrEmpty(section))
                            {
                                // A section that is not well-formed XML throws and ends in the
                                // catch below.
                                XDocument response = XDocument.Parse(section);



                                // Read token
                                XElement xPacket = response.Element(PACKET);
                                if (xPacket != null)
                                {
                                    XAttribute token = xPacket.Attribute(TOKEN);
                                    if (token != null)
                                    {
                                        // A non-numeric token makes int.Parse throw, which also
                                        // ends in the catch below.
                                        int ackToken = int.Parse(token.Value);
                                        // Tokens with no pending entry, such as ones that already
                                        // timed out, are ignored.
                                        if (callbacks.ContainsKey(ackToken))
                                        {
                                            // invoke the callback
                                            if (callbacks[ackToken].Action != null)
                                            {
                                                // Invoke blocks this thread until the callback has
                                                // run on the sender's dispatcher.
                                                callbacks[ackToken].Dispatcher.Invoke(callbacks[ackToken].Action);
                                            }

                                            // remove it from the list
                                            callbacks.TryRemove(ackToken, out _);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e.Message);

                        // On a dropped connection every pending callback runs and the table is
                        // cleared, so no caller waits for an acknowledgement that cannot arrive.
                        if (!overlayClient.Connected)
                        {
                            foreach (var entry in callbacks)
                            {
                                if (entry.Value.Action != null)
                                    entry.Value.Dispatcher.Invoke(entry.Value.Action);
                            }
                            callbacks.Clear();
                        }

                    }
                }
                else
                {
                    // Sleeps until a send signals or 18000 ms pass, then checks timeouts again.
                    callbacksThreadWait.WaitOne(MAX_TIMEOUT);
                }
            }
        }

        #endregion

        #region Overlay Callback Class
        /*!
         * @class OverlayCallback
         * @private
         * 
         * Binds a dispatcher (to Invoke the callback on), an Action (callback),
         * time of where the message was sent (Overlay's timestamp differs from
         * the timestamp we get since the packets are asynchronous).
         */
        private class OverlayCallback
        {
            /// <summary>
            /// The dispatcher the callback is invoked on, captured from the sending thread.
            /// </summary>
            public Dispatcher Dispatcher;
            public Action Action;
            /// <summary>
            /// Local send time, used only for the MAX_TIMEOUT check.
            /// </summary>
            public DateTime SentTime;
        }

        #endregion
    }
}
