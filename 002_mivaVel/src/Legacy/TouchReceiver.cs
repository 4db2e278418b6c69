using System;
using System.Text;
using System.Windows.Threading;
using System.Net.Sockets;

namespace mivaVel.Legacy {
    public class TouchReceiver
    {
        const int kDataSize = 10000;
        byte[] m_data = new byte[kDataSize];
        TcpClient mySocket;
        MultitouchHandler myTouchHandler;
        DispatcherTimer m_myTimer;
        bool m_bDisconnected = false;

        public TouchReceiver(MultitouchHandler multi)
        {
            // Connecting is attempted only when table input is unavailable. Otherwise no timer or
            // socket is created.
            if (!multi.IsTableInputAvailable)
            {
                try
                {
                    m_myTimer = new DispatcherTimer();
                    m_myTimer.Interval = new TimeSpan(0, 0, 2);
                    m_myTimer.Tick += new EventHandler(StartConnectTimer);
                    myTouchHandler = multi;
                    mySocket = new TcpClient();
                    // Any exception during setup is swallowed, leaving the receiver inactive.
                    StartConnectTimer(null, null);
                }

                catch (Exception ) { }
            }
        }

        public void Disconnect()
        {
            // No socket or timer exists when table input was available.
            if (null == mySocket)
                return;
            m_bDisconnected = true;
            m_myTimer.Stop();
            mySocket.Close();
        }

        public void StartConnectTimer(object sender, EventArgs args)
        {
            m_myTimer.Stop();
            // Each attempt stops the timer first, so attempts never overlap. A failed attempt
            // restarts the timer, which retries every two seconds.
            mySocket.BeginConnect("127.0.0.1", 4530, ConnectDone, null); // Localhost
        }

        public void ConnectDone(IAsyncResult ar)
        {
            // A closed socket completes its pending call; after Disconnect nothing reconnects.
            if (m_bDisconnected)
                return;
            try
            {
                if (!mySocket.Connected) // This is not an error!!  It means the connection wasn't made yet.
                {
                    // The failed attempt is ended and its client closed, since a TcpClient whose
                    // connect failed is not reused. The next attempt gets a new one.
                    try { mySocket.EndConnect(ar); } catch (SocketException) { }
                    mySocket.Close();
                    mySocket = new TcpClient();
                    m_myTimer.Start();
                    return;
                }
                // Connected is true here. A failure here drops the socket, since a closed TcpClient
                // cannot be reused.
                mySocket.EndConnect(ar);
                mySocket.GetStream().BeginRead(m_data, 0, kDataSize, ReceiveCallback, null);
            }

            catch (Exception ) 
            {
                mySocket.Close();
                mySocket = new TcpClient();
                StartConnectTimer(null, null);
            }
        }

        public void ReceiveCallback(IAsyncResult ar)
        {
            if (m_bDisconnected)
                return;
            try
            {
                int bytesReceived = mySocket.GetStream().EndRead(ar);
                string message;
                // A trailing zero byte is dropped from the text. A zero-byte read makes the index
                // -1, which throws and takes the reconnect path.
                if (m_data[bytesReceived - 1] == 0)
                {
                    message = Encoding.ASCII.GetString(m_data, 0, bytesReceived - 1);
                }
                else
                {
                    message = Encoding.ASCII.GetString(m_data, 0, bytesReceived);
                }

                myTouchHandler.QueueIncomingMessage(message);

                // The next read reuses the same buffer, so the message must be decoded before it
                // is issued.
                mySocket.GetStream().BeginRead(m_data, 0, kDataSize, ReceiveCallback, null);
            }
            catch (Exception)
            {
                mySocket.Close();
                mySocket = new TcpClient();
                StartConnectTimer(null, null);
            }
        }
    }
}
